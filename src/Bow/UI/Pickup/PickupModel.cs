/*
 * Model for the pickup panel; it holds no data.
 */
using UnityEngine;
using Bow.UI.Interface;

namespace Bow.UI.Pickup
{
    public class PickupModel: UIModel
    {
        public PickupModel()
        {

        }


    }
}
