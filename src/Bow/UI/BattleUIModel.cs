/*
 * Holds the battle HUD counters and the self player's battle data. BattleModel starts
 * SoldierCountDic with zero entries for land, guard and dragon, which the controller's += and -=
 * rely on; the other dictionaries and the queue start empty. BattlePlayerInfo recomputes
 * TroopsCount or DragonCount as the sum of the values whenever a limit dictionary is assigned.
 */
using System.Collections.Generic;
using Bow.UI.Interface;
using Bow.Data;

namespace Bow.UI
{
    public class BattleModel:UIModel
    {
        
        /// <summary>
        /// 士兵数量记录
        /// </summary>
        public Dictionary<PublicData.Player.SoldierType, int> SoldierCountDic;
        public int SkillCount;
        public int CreatSoldierCount;
        /// <summary>
        /// Soldiers waiting to spawn. Index 0 is the one whose bar is running, and the controller
        /// queues no more than five.
        /// </summary>
        public List<SoldierInfo> SoldierCreateList=new List<SoldierInfo>();
        public Dictionary<KindType, int> TroopsLimitCount = new Dictionary<KindType, int>();
        public Dictionary<PublicData.Player.SoldierType, int> DragonKnightLimitCount = new Dictionary<PublicData.Player.SoldierType, int>();
        public bool FightFlag = true;
        public BattleModel():base()
        {
            SoldierCountDic = new Dictionary<PublicData.Player.SoldierType, int>();
            SoldierCountDic.Add(PublicData.Player.SoldierType.LAND_SOLDIER, 0);
            SoldierCountDic.Add(PublicData.Player.SoldierType.GUARD_SOLDIER, 0);
            SoldierCountDic.Add(PublicData.Player.SoldierType.DragonKnight, 0);
        }
    }
    public class BattlePlayerInfo
    {
        public string PlayerName;
        public int PlayerHeadId;
        public int CupCount;
        public int AddGoldNum;
        public int TroopsCount;
        public int DragonCount;
        private Dictionary<int, int> m_troopsLimitCountDic;
        private Dictionary<int, int> m_dragonKnightLimitCountDic;

        public Dictionary<int, int> TroopsLimitCountDic
        {
            get
            {
                return m_troopsLimitCountDic;
            }

            // The sum is recomputed on each assignment; for example, {1:4, 2:6} sets TroopsCount
            // to 10. A value set directly on TroopsCount is overwritten by the next assignment,
            // and assigning null throws in the foreach after the field is stored.
            set
            {
                m_troopsLimitCountDic = value;
                TroopsCount = 0;
                foreach(KeyValuePair<int,int> kvp in m_troopsLimitCountDic)
                {
                    TroopsCount += kvp.Value;
                }
            }
        }
        public Dictionary<int, int> DragonKnightLimitCountDic
        {
            get
            {
                return m_dragonKnightLimitCountDic;
            }

            // Same recalculation for DragonCount, where the dragon and air keys are summed
            // together.
            set
            {
                m_dragonKnightLimitCountDic = value;
                DragonCount = 0;
                foreach (KeyValuePair<int, int> kvp in m_dragonKnightLimitCountDic)
                {
                    DragonCount += kvp.Value;
                }
            }
        }
    }
}
