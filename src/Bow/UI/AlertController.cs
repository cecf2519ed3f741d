/*
 * Controller for the alert dialog: the constructor names the prefab, SetData fills the model's
 * type, title, text and button label, and InitView initializes the view and passes it the model.
 */
using Bow.UI.Interface;
using UnityEngine;

namespace Bow.UI
{
    public class AlertController : UIController<AlertModel,AlertView>
    {

        public AlertController()
        {
            sPrefabName = PrefabsName.AlertView;
        }

        protected override void InitView()
        {
            view.Init();     
            view.SetView(model);
        }

        internal void SetData(string title, string desc, string btnText, AlertType type)
        {
            model.AlertType = type;
            model.Title = title;
            model.Desc = desc;
            model.BtnText = btnText;

        }

        /// <summary>
        /// No event handlers are registered for the alert.
        /// </summary>
        protected override void InitEventHandler()
        {
           
        }
    }
}
