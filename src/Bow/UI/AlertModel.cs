/*
 * Plain data the alert view shows: type, title, description and button text.
 */
using Bow.UI.Interface;
using UnityEngine;

namespace Bow.UI
{
    public class AlertModel : UIModel
    {
        public AlertType AlertType ;
        public string Title;
        public string Desc;
        public string BtnText;

    }

}
