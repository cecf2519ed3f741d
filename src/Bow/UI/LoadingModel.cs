/*
 * Records which loading stage is running; LoadingView reads it when progress completes.
 */
using UnityEngine;
using Bow.UI.Interface;

namespace Bow.UI
{
    public enum LoadState
    {
        Check_Res,
        Update,
        Unzip
    }
    public class LoadingModel : UIModel
    {
        public LoadState LoadState;
    }
}
