/*
 * Holds the soldier type the info tips view reads on Show.
 */
using UnityEngine;
using Bow.UI.Interface;
namespace Bow.UI
{
    public class InfoTipsModel: UIModel
    {
        public int SoldierType;

    }
}
