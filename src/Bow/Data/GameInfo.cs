/*
 * Holds the current scene type and game type as plain get and set pairs; nothing is checked or
 * derived.
 */
using PublicData;
/// <summary>
/// 个人保存的对象
/// </summary>
namespace Bow.Data
{
    public class GameInfo 
    {
        SceneType m_sceneType;
        public SceneType SceneType
        {
            get { return m_sceneType; }
            set { m_sceneType = value; }
        }
        GameType m_gameType;
        public GameType GameType
        {
            get { return m_gameType; }
            set { m_gameType = value; }
        }

    }
}
