using PublicData.Player;
using System.Collections.Generic;
using ProtoBuf;

namespace Bow.Data.Table
{
    /// <summary>
    /// 士兵相关数据.
    /// </summary>
    [ProtoContract]
    public class SoldierData : TableData
    {
        /// <summary>
        /// 士兵数据.
        /// </summary>
        [ProtoMember(1)]
        public List<SoldierInfo> SoldierFightInfo;

        /// <summary>
        /// 士兵相克数据.
        /// </summary>
        [ProtoMember(2)]
        public List<SoldierRestrainInfo> SoldierRestrainInfo;

        /// <summary>
        /// 士兵升级数据.
        /// </summary>
        [ProtoMember(3)]
        public List<SoldierUpgradeInfo> SoldierUpInfo;

        /// <summary>
        /// 士兵数据字典.
        /// </summary>
        public Dictionary<int, SoldierInfo> SoldierInfoDic;

        /// <summary>
        /// 士兵升级数据字典.
        /// </summary>
        public Dictionary<int, SoldierUpgradeInfo> SoldierUpInfoDic;

        /// <summary>
        /// 炮塔数据列表.
        /// </summary>
        public List<SoldierInfo> TurretInfoList;

        /// <summary>
        /// 转换士兵数据.
        /// </summary>
        public override void TransforListData()
        {
            // All three collections are replaced on each call. SoldierFightInfo and SoldierUpInfo
            // must be non-null.
            SoldierInfoDic = new Dictionary<int, SoldierInfo>();
            SoldierUpInfoDic = new Dictionary<int, SoldierUpgradeInfo>();
            TurretInfoList = new List<SoldierInfo>();

            for (int i = 0; i < SoldierFightInfo.Count; i++)
            {
                // Ids must be unique. A duplicate throws ArgumentException and stops the transform
                // with the collections only partly filled.
                SoldierInfoDic.Add(SoldierFightInfo[i].Id, SoldierFightInfo[i]);
                // Turrets also stay in SoldierInfoDic. TurretInfoList holds the same objects, in
                // table order.
                if (SoldierFightInfo[i].SoldierType == (int)SoldierType.Turret) //炮塔.
                {
                    TurretInfoList.Add(SoldierFightInfo[i]);
                }
            }

            for (int i = 0; i < SoldierUpInfo.Count; i++)
            {
                // Keyed by the new SoldierID, not OldSoldierID, so each soldier has at most one
                // upgrade row; a duplicate throws. SoldierRestrainInfo is left as a list.
                SoldierUpInfoDic.Add(SoldierUpInfo[i].SoldierID, SoldierUpInfo[i]);
            }
        }
    }

    /// <summary>
    /// 士兵升级数据.
    /// </summary>
    [ProtoContract]
    public class SoldierUpgradeInfo
    {
        /// <summary>
        /// 士兵Id.
        /// </summary>
        [ProtoMember(1)]
        public int SoldierID;

        /// <summary>
        /// 旧的士兵Id.
        /// </summary>
        [ProtoMember(2)]
        public int OldSoldierID;

        /// <summary>
        /// 升级价格.
        /// </summary>
        [ProtoMember(3)]
        public int CostGold;

        /// <summary>
        /// 基础补偿数量.
        /// </summary>
        [ProtoMember(4)]
        public int DelGold;

        /// <summary>
        /// 是否是该土地属性的基础召唤士兵.
        /// </summary>
        [ProtoMember(5)]
        public int BeginSoldierID;
    }

    /// <summary>
    /// 士兵相克数据.
    /// </summary>
    [ProtoContract]
    public class SoldierRestrainInfo
    {
        /// <summary>
        /// 士兵id.
        /// </summary>
        [ProtoMember(1)]
        public int SoldierID { get; set; }

        /// <summary>
        /// 相克的id.
        /// </summary>
        [ProtoMember(2)]
        public int EffectID { get; set; }

        /// <summary>
        /// 士兵类型.
        /// </summary>
        [ProtoMember(3)]
        public int SoldierIDType { get; set; }

        /// <summary>
        /// 士兵类型.
        /// </summary>
        [ProtoMember(4)]
        public int EffectIDType { get; set; }

        /// <summary>
        /// 有效程度.
        /// </summary>
        [ProtoMember(5)]
        public int AddCount { get; set; }

        /// <summary>
        /// 效果类型.
        /// </summary>
        [ProtoMember(6)]
        public int CountType { get; set; }
    }
}
