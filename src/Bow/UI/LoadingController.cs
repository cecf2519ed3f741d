using UnityEngine;
using Bow.UI.Interface;
using Bow.Util;
using Bow.Scene;
using Bow;

namespace Bow.UI
{
    /// <summary>
    /// Controller for the loading screen. The view is shown through either progress or status
    /// updates.
    /// </summary>
    public class LoadingController : UIController<LoadingModel , LoadingView>
    {
        public LoadingController()
        {
            sPrefabName = PrefabsName.LoadingView;
        }

        protected override void InitView()
        {
            view.Init();
        }

        /// <summary>
        /// doneCount divided by sum sets the slider, and when doneCount reaches sum the load counts as
        /// finished.
        /// </summary>
        public void UpdateProgress(int doneCount, int sum)
        {
            view.UpdateProgress(doneCount, sum);
        }

        public void SetUpdateInfo(string value, LoadState state)
        {
            // The state must be set before the view is updated, because TweenFinished reads it
            // when the progress completes.
            uiModel.LoadState = state;
            view.SetUpdateLabel(value, state);
        }

        protected override void InitEventHandler()
        {
        }


    }
}
