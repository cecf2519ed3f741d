using Bow.Data;

namespace LuaFramework
{
    public partial class GameManager
    {
        private GameInfo m_gameInfo = new GameInfo();

        /// <summary>
        /// The GameManager that AppFacade.StartUp added; null before that.
        /// </summary>
        public static GameManager Instance
        {
            get { return AppFacade.Instance.GetManager<GameManager>("GameManager"); }
        }

        /// <summary>
        /// The current scene and game type.
        /// </summary>
        public GameInfo GameInfo
        {
            get { return m_gameInfo; }
        }
    }
}
