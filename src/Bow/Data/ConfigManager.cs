/*
 * Keeps client-wide settings in one MonoBehaviour reached through the static Instance, which is
 * only set when Start runs, so it is null before that. Settings fall into three kinds: public
 * scene tuning values, in-memory flags and strings that last only for the session, and properties
 * that read and write ObscuredPrefs keys directly on every access. Assigning AccountInfo copies
 * its fields into the persisted account properties. Pause events are passed to Lua once
 * InitLuaFramework is set. Tracking events are sent by downloading a built URL through one shared
 * static WebClient.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using LuaFramework;
using PublicData;
using PublicData.Player;
using System.Collections;
using System.Net;
using UnityEngine;

namespace Bow.Data
{
    public class ConfigManager : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Public, so Unity serializes these and values set in the Inspector replace the defaults;
        /// three guard positions here, four dust positions on the next line.
        /// </summary>
        public Vector3[] GuardPosVec = new Vector3[] { new Vector3(8.38f, 0.54f, -1f), new Vector3(9.7f, 0.54f, -1f), new Vector3(9.88f, 1.67f, -1f) };
        public Vector3[] CastleDustPosVec = new Vector3[] { new Vector3(-0.53f, 2.37f, 0), new Vector3(1.07f, 1.98f, 0), new Vector3(1f, 1.03f, 0), new Vector3(-0.64f, 0.95f, 0) };
        public float BattleCameraSize = 1f;
        public string PushUserId = string.Empty;
        /// <summary>
        /// The left and right soldier x bounds mirror each other around zero.
        /// </summary>
        public float SoldierLeftPosX = -8.506f;
        public float SoldierRightPosX = 8.506f;
        public float DragonRightPosX = 7.46f;
        public bool VibrationFlag = true;//是否开启震动
        /// <summary>
        /// Static, so every SendTrackRickEvent call goes through this one WebClient.
        /// </summary>
        private static WebClient m_webClient = new WebClient();

        private bool m_reconnectFlag;
        public bool ReconnectFlag
        {
            get { return m_reconnectFlag; }
            set { m_reconnectFlag = value; }
        }
        private bool m_isNewPlayer;
        public bool IsNewPlayer
        {
            // Reads true if either this flag or GameStart's NewPlayer flag is set, so setting
            // false here does not make it read false while GameStart still reports a new player.
            get { return m_isNewPlayer || GameStart.Instance.NewPlayer; }
            set { m_isNewPlayer = value; }
        }

        private bool m_isEnterMain;
        public bool IsEnterMain
        {
            get { return m_isEnterMain; }
            set { m_isEnterMain = value; }
        }
        private AccountInfo m_accountInfo;
        public AccountInfo AccountInfo
        {
            get { return m_accountInfo; }
            // Needs a non-null value, since its fields are read at once. AccountType is written
            // before AccountName, and the order matters: AccountName's setter reads the stored
            // AccountType to decide whether to copy the account to the Android side.
            set
            {
                m_accountInfo = value;
                AccountType = m_accountInfo.AccountType;
                AccountName = m_accountInfo.Account;
                Password = m_accountInfo.Password;
            }
        }

        public long AccountID
        {
            // Falls back to 1 when no account info has been assigned; ScenesData compares fight
            // players against this id.
            get { if (m_accountInfo != null) return m_accountInfo.Id; return 1; }
        }

        public int LoginTick
        {
            get { if (m_accountInfo != null) return m_accountInfo.LoginTick; return 0; }
        }

        public string BuyReceiptData
        {
            // This and the prefs-backed properties below go to ObscuredPrefs on every get and set;
            // nothing is cached in fields.
            get { return ObscuredPrefs.GetString("ReceiptData"); }
            set { ObscuredPrefs.SetString("ReceiptData", value); }
        }

        public string FightIp
        {
            get { return ObscuredPrefs.GetString("FightIp"); }
            set { ObscuredPrefs.SetString("FightIp", value); }
        }

        public int FightPort
        {
            get { return ObscuredPrefs.GetInt("FightPort"); }
            set { ObscuredPrefs.SetInt("FightPort", value); }
        }

        public int AccountType
        {
            get { return ObscuredPrefs.GetInt("AccountType"); }
            set { ObscuredPrefs.SetInt("AccountType", value); }
        }

        public string IsNewUser
        {
            get { return ObscuredPrefs.GetString("IsNewUser"); }
            set { ObscuredPrefs.SetString("IsNewUser", "1"); }
        }

        public string AccountName
        {
            get { return ObscuredPrefs.GetString("account"); }
            set
            {
                ObscuredPrefs.SetString("account", value);
                // Only when the stored AccountType is 1 is the account also passed to the current
                // Android activity's SaveAccountToSD method. The prefs value is already written by
                // then, so a missing activity only logs and skips the Java call.
                if (AccountType == 1)
                {
                    AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                    if (jo == null)
                    {
                        Debug.LogError("获得不到JAVA对象");
                        return;
                    }
                    jo.Call("SaveAccountToSD", value);
                }
            }
        }

        public string Password
        {
            get { return ObscuredPrefs.GetString("password"); }
            set { ObscuredPrefs.SetString("password", value); }
        }

        public int Music
        {
            get { return ObscuredPrefs.GetInt("Music"); }
            set { ObscuredPrefs.SetInt("Music", value); }
        }

        public int Sound
        {
            get { return ObscuredPrefs.GetInt("Sound"); }
            set { ObscuredPrefs.SetInt("Sound", value); }
        }

        public int Language
        {
            get { return ObscuredPrefs.GetInt("Language"); }
            set { ObscuredPrefs.SetInt("Language", value); }
        }

        public int FeedBackCount
        {
            get { return ObscuredPrefs.GetInt("FeedBackCount"); }
            set { ObscuredPrefs.SetInt("FeedBackCount", value); }
        }
        public void DeleteAccountInfo()
        {
            // Clears all ObscuredPrefs data, not only the account keys, so music, sound, language,
            // feedback count, guide data and fight address reset too.
            ObscuredPrefs.DeleteAll();
        }

        public string NewBieGuideData
        {
            get { return ObscuredPrefs.GetString("NewBieGuideData"); }
            set { ObscuredPrefs.SetString("NewBieGuideData", value); }
        }

        public string GetPlayerPrefsValue(string key)
        {
            // Reads any prefs key as a string, for keys that have no dedicated property.
            return ObscuredPrefs.GetString(key);

        }

        void Start()
        {
            // The singleton is published in Start, so Instance is null to anything that reads it
            // before this object's Start has run.
            _instance = this;
        }

        internal void SaveMusic(int isOpen)
        {
            // Writes the same Music key that the Music property reads; SaveSound below does the
            // same for Sound.
            ObscuredPrefs.SetInt("Music", isOpen);
        }

        internal void SaveSound(int isOpen)
        {
            ObscuredPrefs.SetInt("Sound", isOpen);
        }
        private string m_iosPushToken = string.Empty;
        public string IosPushToken
        {
            get { return m_iosPushToken; }
            set { m_iosPushToken = value; }
        }

        private string m_uuid = string.Empty;
        public string Uuid
        {
            get { return m_uuid; }
            set { m_uuid = value; }
        }

        /// <summary>
        /// Defaults to 64, and an empty assignment also reads back as 64.
        /// </summary>
        private string m_iosSysBit = "64";
        public string IosSysBit
        {
            get
            {
                if (m_iosSysBit == string.Empty)
                {
                    m_iosSysBit = "64";
                }
                return m_iosSysBit;
            }
            set { m_iosSysBit = value; }
        }

        private string m_filesName = "files.txt";
        public string FilesName
        {
            get
            {
                // When IosSysBit is 32, the 32-bit list name is stored into the field and
                // returned; otherwise the stored name, files.txt by default, is returned.
                if (this.IosSysBit == "32")
                {
                    m_filesName = "files32.txt";
                }
                return m_filesName;
            }
            set { m_filesName = value; }
        }

        bool m_isDragingModel = false;
        public bool IsDragingModel
        {
            get { return m_isDragingModel; }
            set { m_isDragingModel = value; }
        }

        bool m_fightWinFlag;
        public bool FightWinFlag
        {
            get { return m_fightWinFlag; }
            set { m_fightWinFlag = value; }
        }

        void OnDestroy()
        {
            Debug.Log("PoolManager被毁掉了！" + Bow.Util.UnityUtils.GetStackTraceModelName());
        }

        bool m_initLuaFramework;
        public bool InitLuaFramework
        {
            get { return m_initLuaFramework; }
            set { m_initLuaFramework = value; }
        }

        void OnApplicationPause(bool isPause)
        {
            // Lua is not called until InitLuaFramework has been set true; pausing maps to
            // GameEnterBackground and resuming to GameEnterForeground.
            if (m_initLuaFramework == false) { return; }
            if (isPause)
            {
                LuaToCS.LuaToCSFunction.CallToCommonLuaFunctionWithNoParam("GameEnterBackground");
            }
            else
            {
                LuaToCS.LuaToCSFunction.CallToCommonLuaFunctionWithNoParam("GameEnterForeground");
            }
        }

        private static ConfigManager _instance;
        /// <summary>
        /// ConfigManager的单例
        /// </summary>
        public static ConfigManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// 发送统计事件
        /// </summary>
        internal void SendTrackRickEvent(string eventKey)
        {
            // The coroutine is wrapped in a Task object that this method does not keep.
            Task task = new Task(SendTrackRickTask(eventKey), true);
        }

        private IEnumerator SendTrackRickTask(string eventKey)
        {
            // The URL is LogUrl followed by Uuid, event key and Time.time joined with vertical
            // bars; for Uuid abc and key login at 12.5 seconds the suffix is abc|login|12.5. The
            // response string is discarded.
            string url = AppConst.LogUrl + Instance.Uuid + "|" + eventKey + "|" + Time.time;
            m_webClient.DownloadString(url);
            yield return null;
        }

    }
}
