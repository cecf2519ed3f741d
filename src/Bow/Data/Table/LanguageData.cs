/*
 * Turns the loaded translation rows into one lookup from text Id to text in the configured
 * language. TransforListData reads the "Language" setting, picks the matching column of each
 * LanguageInfo row, and stores Id → text in LanguageDic, which is rebuilt from scratch on each
 * call. The setting must be readable when this runs. The Language list must be filled before the
 * call, or the loop throws.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Bow.Data.Table
{
    /// <summary>
    /// 语言类型数据.
    /// </summary>
    [ProtoContract]
    public class LanguageData : TableData
    {
        /// <summary>
        /// 语言相关的信息.
        /// </summary>
        [ProtoMember(1)]
        public List<LanguageInfo> Language;

        /// <summary>
        /// 语言信息字典.
        /// </summary>
        public Dictionary<string, string> LanguageDic;

        /// <summary>
        /// 按当前语言转换语言数据.
        /// </summary>
        public override void TransforListData()
        {
            // The setting is read once, before the loop, so every row takes the same column. It is
            // compared as an int against the TranslateType values cast to int.
            int language = DataManager.Instance.GetConfigDataByName<int>("Language");
            LanguageDic = new Dictionary<string, string>();
            for (int i = 0; i < Language.Count; i++)
            {
                // The switch has no default, so an unmatched setting maps every Id to this empty
                // string instead of skipping the row.
                string value = string.Empty;
                switch (language)
                {
                    case (int)TranslateType.Chinese:
                        value = Language[i].Chinese;
                        break;
                    case (int)TranslateType.English:
                        value = Language[i].English;
                        break;
                    case (int)TranslateType.Portuguese:
                        value = Language[i].Portuguese;
                        break;
                    case (int)TranslateType.German:
                        value = Language[i].German;
                        break;
                    case (int)TranslateType.Russian:
                        value = Language[i].Russian;
                        break;
                    case (int)TranslateType.Arabic:
                        value = Language[i].Arabic;
                        break;
                    case (int)TranslateType.French:
                        value = Language[i].French;
                        break;
                    case (int)TranslateType.Spanish:
                        value = Language[i].Spanish;
                        break;
                    case (int)TranslateType.Vietnamese:
                        value = Language[i].Vietnamese;
                        break;
                }
                // Dictionary.Add throws ArgumentException on a repeated Id and
                // ArgumentNullException on a null Id, so each Id must be unique and set. A row
                // whose chosen column is null stores null as its text.
                LanguageDic.Add(Language[i].Id, value);
            }
        }
    }

    /// <summary>
    /// 语言类型数据.
    /// </summary>
    [ProtoContract]
    public class LanguageInfo
    {
        /// <summary>
        /// Id.
        /// </summary>
        [ProtoMember(1)]
        public string Id;

        /// <summary>
        /// 中文翻译.
        /// </summary>
        [ProtoMember(2)]
        public string Chinese;

        /// <summary>
        /// 英语翻译.
        /// </summary>
        [ProtoMember(3)]
        public string English;

        /// <summary>
        /// 葡萄牙语翻译.
        /// </summary>
        [ProtoMember(4)]
        public string Portuguese;

        /// <summary>
        /// 德语翻译.
        /// </summary>
        [ProtoMember(5)]
        public string German;

        /// <summary>
        /// 俄语翻译.
        /// </summary>
        [ProtoMember(6)]
        public string Russian;

        /// <summary>
        /// 阿拉伯语翻译.
        /// </summary>
        [ProtoMember(7)]
        public string Arabic;

        /// <summary>
        /// 法语翻译.
        /// </summary>
        [ProtoMember(8)]
        public string French;

        /// <summary>
        /// 西班牙语翻译.
        /// </summary>
        [ProtoMember(9)]
        public string Spanish;

        /// <summary>
        /// 越南语翻译.
        /// </summary>
        [ProtoMember(10)]
        public string Vietnamese;
    }
}
