using PublicLibrary.Helper;
using UnityEngine;

namespace Bow.Data.Table
{
    /// <summary>
    /// 表格管理器.
    /// </summary>
    public class TableManager
    {
        /// <summary>
        /// 当前使用的语言.
        /// </summary>
        public string Language;

        /// <summary>
        /// 配置数据.
        /// </summary>
        public ConfigData ConfigData;

        /// <summary>
        /// 战士数据.
        /// </summary>
        public SoldierData SoldierData;

        /// <summary>
        /// 语言数据.
        /// </summary>
        public LanguageData LanguageData;

        /// <summary>
        /// 战斗数据.
        /// </summary>
        public FightData FightData;

        /// <summary>
        /// 获取数据.
        /// </summary>
        public void LoadTables()
        {
            // Config loads first because the language table's transform reads the Language setting
            // while it loads.
            ConfigData = LoadData<ConfigData>("config_sc"); //配置数据.
            SoldierData = LoadData<SoldierData>("troops_sc"); //战士数据.
            LanguageData = LoadData<LanguageData>("language_c"); //语言数据.
            FightData = LoadData<FightData>("fight_sc"); //战斗数据.
        }

        /// <summary>
        /// 获取数据.
        /// </summary>
        private T LoadData<T>(string fileName) where T : TableData
        {
            byte[] bytes = null;

            // Loads Resources/Tables/fileName, given without extension. A missing asset, or one
            // that is not a TextAsset, gives null and throws NullReferenceException here.
            bytes = (Resources.Load("Tables/" + fileName) as TextAsset).bytes;

            T table = JsonHelper.JsonParseClass<T>(bytes);
            // The maps are built before the table is returned, so callers never get a table
            // without them.
            table.TransforListData();
            return table;
        }
    }
}
