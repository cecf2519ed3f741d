using System.Collections.Generic;
using Bow.Scripts.Data;
using ProtoBuf;

namespace Bow.Data.Table
{
    /// <summary>
    /// 战斗相关数据.
    /// </summary>
    [ProtoContract]
    public class FightData : TableData
    {
        /// <summary>
        /// 技能数据.
        /// </summary>
        [ProtoMember(1)]
        public List<MagicInfo> MagicInfo;

        /// <summary>
        /// 技能-UI.
        /// </summary>
        public Dictionary<int, MagicInfo> SkillDic;

        /// <summary>
        /// 子弹数据.
        /// </summary>
        public Dictionary<int, BulletInfo> BulletDic;

        /// <summary>
        /// 特效.
        /// </summary>
        [ProtoMember(2)]
        public List<SoldierEffectInfo> SoldierEffectInfo;

        /// <summary>
        /// 子弹.
        /// </summary>
        [ProtoMember(3)]
        public List<Bullet> AttackBullet;

        /// <summary>
        /// 战斗相关的数据.
        /// </summary>
        public override void TransforListData()
        {
            // Skills are mapped before bullets, so a duplicate MagicId throws ArgumentException
            // here and leaves BulletDic null. SoldierEffectInfo stays a plain list; no map is
            // built for it.
            SkillDic = new Dictionary<int, MagicInfo>();
            for (int i = 0; i < MagicInfo.Count; i++)
            {
                MagicInfo info = MagicInfo[i];
                // MagicId must be unique per row. The map holds the same MagicInfo objects as the
                // list, so a change made through either is seen by both.
                SkillDic.Add(info.MagicId, info);
            }

            //子弹.
            BulletDic = new Dictionary<int, BulletInfo>();
            // AttackBullet must be non-null; an empty list leaves BulletDic empty.
            for (int i = 0; i < AttackBullet.Count; i++)
            {
                // Each raw Bullet row is wrapped in a new BulletInfo. The map stores the wrapper,
                // not the Bullet from the list.
                BulletInfo info = new BulletInfo(AttackBullet[i]);
                // Keyed by the ID the wrapper exposes; two rows giving the same ID throw
                // ArgumentException.
                BulletDic.Add(info.ID, info);
            }
        }
    }

    /// <summary>
    /// One skill row, found by MagicId in SkillDic. The ProtoMember numbers are the protobuf field
    /// tags. Keep them fixed when adding or reordering properties, or existing table data maps to
    /// the wrong fields.
    /// </summary>
    [ProtoContract]
    public class MagicInfo
    {
        /// <summary>
        /// 技能ID.
        /// </summary>
        [ProtoMember(1)]
        public int MagicId { get; set; }

        /// <summary>
        /// 技能类别： 03，04:主技能仅服务器保存，战斗中不开放； 06, 07, 09, 10,该技能是被动触发.
        /// </summary>
        [ProtoMember(2)]
        public int SkillType { get; set; }

        /// <summary>
        /// 最小值.
        /// </summary>
        [ProtoMember(3)]
        public int MinValue { get; set; }

        /// <summary>
        /// 最大值
        /// </summary>
        [ProtoMember(4)]
        public int MaxValue { get; set; }

        /// <summary>
        /// 持续时间.
        /// </summary>
        [ProtoMember(5)]
        public int EffectTime { get; set; }

        /// <summary>
        /// 类型： 2：以英雄为中心，3:找敌方攻击点，4：随机点，6：回到自己基地，7：回到基地后再回来，10： 不挡人东西而且反向移动的技能.
        /// </summary>
        [ProtoMember(6)]
        public int MagicType { get; set; }

        /// <summary>
        /// 最小召唤范围.
        /// </summary>
        [ProtoMember(7)]
        public int MinRange { get; set; }

        /// <summary>
        /// 最大召唤范围.
        /// </summary>
        [ProtoMember(8)]
        public int MaxRange { get; set; }

        /// <summary>
        /// 被动技能才用到的技能操作ID.
        /// </summary>
        [ProtoMember(9)]
        public int BufferID { get; set; }

        /// <summary>
        /// 最小生成数量.
        /// </summary>
        [ProtoMember(10)]
        public int SKillMinCount { get; set; }

        /// <summary>
        /// 最大生成数量.
        /// </summary>
        [ProtoMember(11)]
        public int EffectMaxCount { get; set; }

        /// <summary>
        /// 使用法力值.
        /// </summary>
        [ProtoMember(12)]
        public int CostPower { get; set; }

        /// <summary>
        /// 生成距离.
        /// </summary>
        [ProtoMember(13)]
        public int EffectRange { get; set; }

        /// <summary>
        /// 技能图片名称.
        /// </summary>
        [ProtoMember(14)]
        public string IconName { get; set; }

        /// <summary>
        /// 技能动作.
        /// </summary>
        [ProtoMember(15)]
        public string AnimationName { get; set; }

        /// <summary>
        /// 技能名称.
        /// </summary>
        [ProtoMember(16)]
        public string Name { get; set; }

        /// <summary>
        /// 技能特效.
        /// </summary>
        [ProtoMember(17)]
        public string HeadSkillEffect { get; set; }

        /// <summary>
        /// 技能描述.
        /// </summary>
        [ProtoMember(18)]
        public string SkillDesc { get; set; }
    }

    /// <summary>
    /// 兵种特效数据.
    /// </summary>
    [ProtoContract]
    public class SoldierEffectInfo
    {
        /// <summary>
        /// 兵种ID.
        /// </summary>
        [ProtoMember(1)]
        public int SoldierId { get; set; }

        /// <summary>
        /// 兵种类型.
        /// </summary>
        [ProtoMember(2)]
        public int KindType { get; set; }

        /// <summary>
        /// 技能类型.
        /// </summary>
        [ProtoMember(3)]
        public int SkillType { get; set; }

        /// <summary>
        /// 附加数值倍数.
        /// </summary>
        [ProtoMember(4)]
        public int Value { get; set; }

        /// <summary>
        /// 持续时间.
        /// </summary>
        [ProtoMember(5)]
        public int EffectTime { get; set; }

        /// <summary>
        /// 持续效果类型.
        /// </summary>
        [ProtoMember(6)]
        public int EffectType { get; set; }
    }

    /// <summary>
    /// 子弹数据.
    /// </summary>
    [ProtoContract]
    public class Bullet
    {
        /// <summary>
        /// 子弹Id.
        /// </summary>
        [ProtoMember(1)]
        public int ID { get; set; }

        /// <summary>
        /// 自己发射点.
        /// </summary>
        [ProtoMember(2)]
        public string FirePos { get; set; }

        /// <summary>
        /// 子弹大小.
        /// </summary>
        [ProtoMember(3)]
        public int BulletSize { get; set; }

        /// <summary>
        /// 重力.
        /// </summary>
        [ProtoMember(4)]
        public int Gravity { get; set; }

        /// <summary>
        /// 力量乘数.
        /// </summary>
        [ProtoMember(5)]
        public float PowModules { get; set; }

        /// <summary>
        /// 发射角度.
        /// </summary>
        [ProtoMember(6)]
        public int FireAngle { get; set; }

        /// <summary>
        /// 飞行毫秒时间.
        /// </summary>
        [ProtoMember(7)]
        public int FlyTime { get; set; }

        /// <summary>
        /// 子弹名字.
        /// </summary>
        [ProtoMember(8)]
        public string BulletName { get; set; }

        /// <summary>
        /// 发射延迟.
        /// </summary>
        [ProtoMember(9)]
        public int ShowDelay { get; set; }

        /// <summary>
        /// 受到攻击特效.
        /// </summary>
        [ProtoMember(10)]
        public string BeAttackEffect { get; set; }
    }
}
