/*
 * Serves the program's table data through one shared instance: the constructor creates a
 * TableManager, Init loads its tables, and each getter then reads from TableManager's soldier,
 * fight, config and language data. Init must run before any getter, because every lookup goes to
 * the loaded tables. Soldier lookups either return the stored entry or build a new SoldierInfo
 * from it. Config values are converted to the requested type, and language strings can have
 * placeholders filled in order.
 */
using Bow.Data.Table;
using Bow.Scripts.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Bow.Data
{
    /// <summary>
    /// 数据管理器 单例 负责读取 装载管理 所有数据
    /// </summary>
    public class DataManager
    {
        /// <summary>
        /// 各种表的数据的管理
        /// </summary>
        TableManager m_tableMgr;
        /// <summary>
        /// Created on first access to Instance and reused afterwards.
        /// </summary>
        private static DataManager _instance;
        private DataManager()
        {
            m_tableMgr = new TableManager();
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // Must run before any getter, since they all read the tables loaded here.
            m_tableMgr.LoadTables();
        }
        public static DataManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DataManager();
                }
                return _instance;
            }
        }
        #region 士兵信息
        /// <summary>
        /// 返回士兵信息类的引用
        /// </summary>
        /// <param name="id">士兵id</param>
        internal SoldierInfo GetSoldierInfoById(int id, GetObjectWay way = GetObjectWay.Create)
        {
            // Stays null when the id is not in the table, or when way is neither Find nor Create.
            SoldierInfo soldierInfo = null;
            if (m_tableMgr.SoldierData.SoldierInfoDic.ContainsKey(id))
            {
                if (way == GetObjectWay.Find)
                {
                    soldierInfo = m_tableMgr.SoldierData.SoldierInfoDic[id];
                }
                else if (way == GetObjectWay.Create)
                {
                    // Create builds a new SoldierInfo from the table entry, while Find returns the
                    // stored entry itself.
                    soldierInfo = new SoldierInfo(m_tableMgr.SoldierData.SoldierInfoDic[id]);
                }
            }
            return soldierInfo;
        }
        internal List<SoldierRestrainInfo> GetSoldierRestrainInfoListByIdAndKindType(int id, int kindType)
        {
            List<SoldierRestrainInfo> list = new List<SoldierRestrainInfo>();
            for (int i = 0; i < m_tableMgr.SoldierData.SoldierRestrainInfo.Count; i++)
            {
                SoldierRestrainInfo soldierRestrain = m_tableMgr.SoldierData.SoldierRestrainInfo[i];
                // SoldierIDType 1 compares SoldierID with kindType, and 2 compares it with id. For
                // example, with id 1003 and kindType 2, a type-1 row with SoldierID 2 and a type-2
                // row with SoldierID 1003 both match.
                if ((soldierRestrain.SoldierIDType == 1 && kindType == soldierRestrain.SoldierID)
                    || (soldierRestrain.SoldierIDType == 2 && id == soldierRestrain.SoldierID))
                {
                    list.Add(soldierRestrain);
                }
            }
            return list;
        }
        internal List<SoldierRestrainInfo> GetSoldierBeRestrainedInfoListByIdAndKindType(int id, int kindType)
        {
            List<SoldierRestrainInfo> list = new List<SoldierRestrainInfo>();
            for (int i = 0; i < m_tableMgr.SoldierData.SoldierRestrainInfo.Count; i++)
            {
                SoldierRestrainInfo soldierRestrain = m_tableMgr.SoldierData.SoldierRestrainInfo[i];
                // Uses the same type rule as the method above, but matches on EffectID, so it
                // returns the rows whose effect targets this soldier or kind.
                if ((soldierRestrain.SoldierIDType == 1 && kindType == soldierRestrain.EffectID)
                    || (soldierRestrain.SoldierIDType == 2 && id == soldierRestrain.EffectID))
                {
                    list.Add(soldierRestrain);
                }
            }
            return list;
        }
        /// <summary>
        /// 获取士兵字典
        /// </summary>
        internal Dictionary<int, SoldierInfo> GetSoldierDic()
        {
            // Returns the table's own dictionary, so any change to it affects every later lookup.
            return m_tableMgr.SoldierData.SoldierInfoDic;
        }
        /// <summary>
        /// 获取防御塔的列表
        /// </summary>
        internal List<SoldierInfo> GetTurretSoldierList()
        {
            return m_tableMgr.SoldierData.TurretInfoList;
        }
        /// <summary>
        /// 根据士兵id返回升级士兵的信息
        /// </summary>
        internal SoldierUpgradeInfo GetSoldierUpgradeInfoById(int id)
        {
            SoldierUpgradeInfo info = null;
            if (m_tableMgr.SoldierData.SoldierUpInfoDic.ContainsKey(id))
            {
                info = m_tableMgr.SoldierData.SoldierUpInfoDic[id];
            }
            else
            {
                // A missing id is logged and returns null; per the message, this also covers a
                // soldier already at max level.
                Debug.Log("升级信息表里面没有这条数据，id为：" + id + "  或者已经满级了！");
            }

            return info;
        }
        #endregion

        #region 魔法信息

        /// <summary>
        /// 获取魔法的字典
        /// </summary>
        internal Dictionary<int, MagicInfo> GetSkillDic()
        {
            return m_tableMgr.FightData.SkillDic;
        }
        #endregion

        #region 子弹播放的信息

        /// <summary>
        /// 根据士兵的id获得该士兵发射子弹表现的信息
        /// </summary>
        internal BulletInfo GetSoldierBulletInfoById(int id)
        {
            // The indexer throws KeyNotFoundException for an id with no bullet entry.
            return m_tableMgr.FightData.BulletDic[id];
        }

        #endregion

        #region 全局配置表的相关信息

        /// <summary>
        /// 通过key返回配置表里面的数据
        /// </summary>
        internal T GetConfigDataByName<T>(string key)
        {
            object value = m_tableMgr.ConfigData.ConfigDic[key];
            // Int requests go through Convert.ToInt32, so a stored value of another numeric type
            // or a numeric string still converts. Any other T is cast directly and throws
            // InvalidCastException on a type mismatch.
            if(typeof(T)==typeof(int))
            {
                return (T)(object)Convert.ToInt32(value);
            }
            return (T)value;

        }
        #endregion

        #region 语言表的相关信息
        /// <summary>
        /// 根据key获得对应的语言信息
        /// </summary>
        internal string GetLanguageByKey(string key)
        {
            // Throws KeyNotFoundException for an unknown key.
            return m_tableMgr.LanguageData.LanguageDic[key];
        }
        internal string GetLanguageByParams(string key, string[] paras)
        {
            string text = m_tableMgr.LanguageData.LanguageDic[key];
            for (int i = 0; i < paras.Length; i++)
            {
                // Each parameter replaces the first remaining placeholder. For example, "Cost
                // |NUMBER| of |NUMBER|" with ["5","10"] becomes "Cost 5 of 10". Extra parameters
                // are ignored once no placeholder is left, and extra placeholders stay in the
                // text.
                int index = text.IndexOf("|NUMBER|");
                if (index < 0)
                {
                    break;
                }
                text = text.Substring(0, index) + paras[i] + text.Substring(index + "|NUMBER|".Length);
            }
            return text;
        }

        #endregion
    }
}
