using Bow.UI.Interface;

namespace Bow.UI
{
    /// <summary>
    /// Controller of the battle result screen.
    /// </summary>
    public class ResultController : UIController<ResultModel, ResultView>
    {
        public ResultController()
        {
            sPrefabName = PrefabsName.ResultView;
        }

        protected override void InitView()
        {
            view.Init();
        }

        /// <summary>
        /// Copies the current result into the view on every Show.
        /// </summary>
        protected override void InitEventHandler()
        {
            view.SetView(model);
        }
    }
}
