/*
 * Controls the pickup panel; StopPickup calls the view's StopEstimatedTime when a view exists and
 * releases the panel only while it is shown, so a hidden panel stays loaded.
 */
using UnityEngine;
using Bow.UI.Interface;
using Bow.UI.Pickup;
using Bow.Data.Table;
using Bow.Data;

namespace Bow.UI.Pickup
{
    public class PickupController : UIController<PickupModel, PickupView>
    {
        public PickupController()
        {
            sPrefabName = PrefabsName.Pickup;
        }

        protected override void InitView()
        {
            view.Init();
        }

        protected override void InitEventHandler()
        {
        }
        internal void StopPickup()
        {
            if (view != null)
            {
                view.StopEstimatedTime();
            }
            if (IsShow)
            {
                Release();
            }
        }

    }
}
