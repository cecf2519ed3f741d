/*
 * Drives the info tips panel: the soldier type set through UpdateData is stored in the model and
 * copied into the view on each Show, before the view fills its labels.
 */
using UnityEngine;
using Bow.UI.Interface;
using Bow.UI.Pickup;
using Bow.Data.Table;
using Bow.Data;

namespace Bow.UI
{
    public class InfoTipsController : UIController<InfoTipsModel, InfoTipsView>
    {
        public InfoTipsController()
        {
            sPrefabName = PrefabsName.InfoTipsView;
        }

        protected override void InitView()
        {
            view.Init();
        }

        public void UpdateData(int soldierType)
        {
            model.SoldierType = soldierType;
        }

        protected override void InitEventHandler()
        {
            view.UpdateInfo(model);
        }

    }
}
