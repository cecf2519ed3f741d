using System.Collections.Generic;
using ProtoBuf;

namespace Bow.Data.Table
{
    /// <summary>
    /// 配置相关数据.
    /// </summary>
    [ProtoContract]
    public class ConfigData : TableData
    {
        /// <summary>
        /// 配置相关的信息.
        /// </summary>
        [ProtoMember(1)]
        public List<ConfigInfo> ConfigInfo;

        /// <summary>
        /// 配置相关的信息.
        /// </summary>
        public Dictionary<string, string> ConfigDic;

        /// <summary>
        /// 转换配置数据.
        /// </summary>
        public override void TransforListData()
        {
            // Rebuilt on every call, so it always mirrors ConfigInfo. ConfigInfo must not be null;
            // an empty list gives an empty map.
            ConfigDic = new Dictionary<string, string>();
            for (int i = 0; i < ConfigInfo.Count; i++)
            {
                // Names must be unique and non-null. A duplicate throws ArgumentException, a null
                // name throws ArgumentNullException, and the transform stops there.
                ConfigDic.Add(ConfigInfo[i].Name, ConfigInfo[i].Value);
            }
        }
    }

    /// <summary>
    /// 配置相关的信息.
    /// </summary>
    [ProtoContract]
    public class ConfigInfo
    {
        /// <summary>
        /// 配置项名称.
        /// </summary>
        [ProtoMember(1)]
        public string Name;

        /// <summary>
        /// 值.
        /// </summary>
        [ProtoMember(2)]
        public string Value;
    }
}
