using ProtoBuf;
using UnityEngine;

namespace Bow.Data
{
    /// <summary>
    /// 战士数据.
    /// </summary>
    [ProtoContract]
    public class SoldierInfo
    {
        /// <summary>
        /// 攻击点.
        /// </summary>
        private string m_attackPos;

        /// <summary>
        /// 战士数据.
        /// </summary>
        public SoldierInfo()
        {
        }

        /// <summary>
        /// 单位数据拷贝.
        /// </summary>
        /// <param name="info">单位数据.</param>
        public SoldierInfo(SoldierInfo info)
        {
            // Copies every table field plus BuildDamage and the Base values. Name, Count and
            // LivingId are not copied and keep their defaults in the new object. AttackPos is not
            // copied directly; the AttackEffectPos assignment below rebuilds it.
            Id = info.Id;
            ReadyTime = info.ReadyTime;
            Attack = info.Attack;
            Defense = info.Defense;
            Blood = info.Blood;
            SoldierType = info.SoldierType;
            TroopsIcon = info.TroopsIcon;
            TroopsAnimation = info.TroopsAnimation;
            KindType = info.KindType;
            Speed = info.Speed;
            AttackSpeed = info.AttackSpeed;
            DisplayOrder = info.DisplayOrder;
            TabOrder = info.TabOrder;
            MovieSpeed = info.MovieSpeed;
            TroopSize = info.TroopSize;
            BuildDamage = info.BuildDamage;
            SoldierName = info.SoldierName;
            SoldierTypeName = info.SoldierTypeName;
            AttackStar = info.AttackStar;
            DefenseStar = info.DefenseStar;
            BloodStar = info.BloodStar;
            AttackSpeedStar = info.AttackSpeedStar;
            TroopsIconSmall = info.TroopsIconSmall;
            // This assignment goes through the setter, which parses the string again into
            // AttackPos. A null string, like "0", leaves AttackPos at zero.
            AttackEffectPos = info.AttackEffectPos;
            AttackEffect = info.AttackEffect;
            CostGold = info.CostGold;
            WalkSpeed = info.WalkSpeed;
            GoldMax = info.GoldMax;
            PowerMax = info.PowerMax;
            AttackAudio = info.AttackAudio;
            SoldierTypeIcon = info.SoldierTypeIcon;
            Level = info.Level;
            BulletId = info.BulletId;
            EffectTime = info.EffectTime;
            BaseAttack = info.BaseAttack;
            BaseBlood = info.BaseBlood;
            BaseDefense = info.BaseDefense;
            BeAttackEffect = info.BeAttackEffect;
        }

        /// <summary>
        /// 兵种id.
        /// </summary>
        /// <value>The identifier.</value>
        [ProtoMember(1)]
        public int Id { get; set; }

        /// <summary>
        /// 兵种名称.
        /// </summary>
        [ProtoMember(2)]
        public string Name { get; set; }

        /// <summary>
        /// 单位类型.
        /// </summary>
        [ProtoMember(3)]
        public KindType KindType { get; set; }

        /// <summary>
        /// 攻击力.
        /// </summary>
        [ProtoMember(4)]
        public int Attack { get; set; }

        /// <summary>
        /// 防御力.
        /// </summary>
        [ProtoMember(5)]
        public int Defense { get; set; }

        /// <summary>
        /// 血量.
        /// </summary>
        [ProtoMember(6)]
        public int Blood { get; set; }

        /// <summary>
        /// 行走速度.
        /// </summary>
        [ProtoMember(7)]
        public int Speed { get; set; }

        /// <summary>
        /// 准备时间.
        /// </summary>
        [ProtoMember(8)]
        public int ReadyTime { get; set; }

        /// <summary>
        /// 兵种类型.
        /// </summary>
        [ProtoMember(9)]
        public int SoldierType { get; set; }

        /// <summary>
        /// 攻击速度.
        /// </summary>
        [ProtoMember(10)]
        public int AttackSpeed { get; set; }

        /// <summary>
        /// 动画速度.
        /// </summary>
        [ProtoMember(11)]
        public int MovieSpeed { get; set; }

        /// <summary>
        /// 显示的顺序.
        /// </summary>
        [ProtoMember(12)]
        public int DisplayOrder { get; set; }

        /// <summary>
        /// 急速行动 UI按钮排序.
        /// </summary>
        [ProtoMember(13)]
        public int TabOrder { get; set; }

        /// <summary>
        /// 兵种静态图标.
        /// </summary>
        [ProtoMember(14)]
        public string TroopsIcon { get; set; }

        /// <summary>
        /// 小兵图标.
        /// </summary>
        [ProtoMember(15)]
        public string TroopsAnimation { get; set; }

        /// <summary>
        /// 兵种出动数量.
        /// </summary>
        [ProtoMember(16)]
        public int TroopSize { get; set; }

        /// <summary>
        /// 攻击特效
        /// </summary>
        [ProtoMember(17)]
        public string AttackEffect { get; set; }

        /// <summary>
        /// 攻击力星级.
        /// </summary>
        [ProtoMember(18)]
        public float AttackStar { get; set; }

        /// <summary>
        /// 防御力星级.
        /// </summary>
        [ProtoMember(19)]
        public float DefenseStar { get; set; }

        /// <summary>
        /// 生命值星级.
        /// </summary>
        [ProtoMember(20)]
        public float BloodStar { get; set; }

        /// <summary>
        /// 攻速星级.
        /// </summary>
        [ProtoMember(21)]
        public float AttackSpeedStar { get; set; }

        /// <summary>
        /// 战士名称.
        /// </summary>
        [ProtoMember(22)]
        public string SoldierName { get; set; }

        /// <summary>
        /// 战士类型名称.
        /// </summary>
        [ProtoMember(23)]
        public string SoldierTypeName { get; set; }

        /// <summary>
        /// 战士小图标资源.
        /// </summary>
        [ProtoMember(24)]
        public string TroopsIconSmall { get; set; }

        /// <summary>
        /// 攻击特效挂接位置.
        /// </summary>
        [ProtoMember(25)]
        public string AttackEffectPos
        {
            // Returns the raw string as stored; the parsed position lives only in AttackPos.
            get { return m_attackPos; }
            set
            {
                // The raw string is stored before parsing, so it is kept even when the parsing
                // below throws.
                m_attackPos = value;
                // "0" or null means no attack point. In that case AttackPos is left as it was
                // (Vector3.zero on a new object), not reset. The test is an exact string match,
                // so "0,0,0" is parsed instead and also gives the zero vector.
                if (m_attackPos != null && m_attackPos != "0")
                {
                    // Expects "x,y,z" in hundredths, so "150,80,-20" gives (1.5, 0.8, -0.2). Fewer
                    // than three parts throws IndexOutOfRangeException, and parts past the third
                    // are ignored.
                    string[] parts = value.Split(',');
                    // float.Parse uses the current culture and throws FormatException on a
                    // non-number, leaving AttackPos unchanged.
                    float x = float.Parse(parts[0]) / 100;
                    float y = float.Parse(parts[1]) / 100;
                    float z = float.Parse(parts[2]) / 100;

                    // Written only when all three parts parse.
                    AttackPos = new Vector3(x, y, z);
                }
            }
        }

        /// <summary>
        /// 出现消耗金额.
        /// </summary>
        [ProtoMember(26)]
        public int CostGold { get; set; }

        /// <summary>
        /// 行走速度.
        /// </summary>
        [ProtoMember(27)]
        public int WalkSpeed { get; set; }

        /// <summary>
        /// 最大携带金额.
        /// </summary>
        [ProtoMember(28)]
        public int GoldMax { get; set; }

        /// <summary>
        /// 体力上限.
        /// </summary>
        [ProtoMember(29)]
        public int PowerMax { get; set; }

        /// <summary>
        /// 攻击声音.
        /// </summary>
        [ProtoMember(30)]
        public string AttackAudio { get; set; }

        /// <summary>
        /// 兵种类型按钮图标.
        /// </summary>
        [ProtoMember(31)]
        public string SoldierTypeIcon { get; set; }

        /// <summary>
        /// 兵种等级.
        /// </summary>
        [ProtoMember(32)]
        public int Level { get; set; }

        /// <summary>
        /// 子弹id.
        /// </summary>
        [ProtoMember(33)]
        public int BulletId { get; set; }

        /// <summary>
        /// 效果持续时间.
        /// </summary>
        [ProtoMember(34)]
        public float EffectTime { get; set; }

        /// <summary>
        /// 受到攻击特效.
        /// </summary>
        [ProtoMember(35)]
        public string BeAttackEffect { get; set; }

        /// <summary>
        /// 转生点的攻击伤害.
        /// </summary>
        public int BuildDamage { get; set; }

        /// <summary>
        /// 攻击点.
        /// </summary>
        public Vector3 AttackPos { get; set; }

        /// <summary>
        /// 出现数量(同时出现).
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// 出生点.
        /// </summary>
        public int LivingId { get; set; }

        /// <summary>
        /// 基础攻击力.
        /// </summary>
        public int BaseAttack { get; set; }

        /// <summary>
        /// 基础血量.
        /// </summary>
        public int BaseBlood { get; set; }

        /// <summary>
        /// 基础防御.
        /// </summary>
        public int BaseDefense { get; set; }
    }
}
