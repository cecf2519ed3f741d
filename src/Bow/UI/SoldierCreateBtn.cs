/*
 * Builds and drives one soldier-creation button in battle: the constructor loads the button prefab
 * and caches its child widgets, and Init binds it to a SoldierInfo, setting icons, stars, cost
 * label and a click handler. A click, when fighting is on and gold suffices, either requests the
 * soldier (from the server, or locally for new players) or, for guards up to level 5, plays an
 * upgrade effect and raises a local add-soldier event. Guard level and shown cost are advanced
 * from outside, and Destroy drops the click subscription and returns the object to the pool.
 * SoldierLeaveNumScript shows a current-over-total count in two labels.
 */
using System.Collections.Generic;
using UnityEngine;
using LuaFramework;
using Bow.Data;
using Bow.Scene;

namespace Bow.UI
{
    public class SoldierCreateBtn
    {
        UISprite m_soldierBtn;
        GameObject m_levelInfo;
        UILabel m_levelNum;
        UILabel m_upgradeGold;
        GameObject m_star;
        UISprite m_soldierTypeIcon;
        List<GameObject> StarList;
        SoldierInfo m_info;
        int m_leaveNum;
        int m_costGold;
        ParticleSystem m_guardParticle;
        UIButtonScale m_btnScaleScript;

        int m_level = 1;

        public SoldierCreateBtn(Transform parent)
        {
            GameObject go = ObjectPoolManager.Instance.LoadObjectByName(PrefabsName.SoldierCreateBtn, parent, false);
            go.transform.localPosition = Vector3.zero;
            m_btnScaleScript = go.GetComponent<UIButtonScale>();
            m_soldierBtn = go.GetComponent<UISprite>();
            m_levelInfo = go.transform.FindChild("LevelInfo").gameObject;
            m_levelNum = m_levelInfo.transform.FindChild("LevelNum").GetComponent<UILabel>();
            m_upgradeGold = go.transform.FindChild("UpgradeGold").GetComponent<UILabel>();
            m_soldierTypeIcon = go.transform.FindChild("SoldierType").GetComponent<UISprite>();
            m_star = go.transform.FindChild("Star").gameObject;
            StarList = new List<GameObject>();
            // Caches the four star objects named 1 to 4 under Star/Level, in that order, so index
            // i holds star i+1.
            for (int i = 1; i <= 4; i++)
            {
                GameObject star = go.transform.FindChild("Star/Level/" + i).gameObject;
                StarList.Add(star);
            }
        }
        /// <summary>
        /// Both properties read m_info, so they need Init to have run first.
        /// </summary>
        public PublicData.Player.SoldierType SoldierBtnType
        {
            get
            {
                return (PublicData.Player.SoldierType)m_info.SoldierType;
            }
        }
        public KindType KindBtnType
        {
            get
            {
                return m_info.KindType;
            }
        }
        
        internal void Init(SoldierInfo info)
        {
            m_info = info;
            m_leaveNum = m_info.Count;
            m_soldierBtn.spriteName = m_info.TroopsIcon;
            // The Id is appended on each Init call, so a reused object collects one suffix per
            // call.
            m_soldierBtn.gameObject.name += "_" + info.Id;
            m_soldierTypeIcon.spriteName = m_info.SoldierTypeIcon;
            m_btnScaleScript.enabled = true;
            SetStarLevel(m_info.Level);
            // Every branch refreshes the cost; only Dragon shows the level info block.
            switch ((PublicData.Player.SoldierType)info.SoldierType)
            {
                case PublicData.Player.SoldierType.Troops://可指派：士兵
                case PublicData.Player.SoldierType.Knight://可指派：勇士
                    {
                        m_levelInfo.SetActive(false);
                        UpdateSoldierUpGold();
                    }
                    break;
                case PublicData.Player.SoldierType.Dragon://可指派：初级龙、中级龙、高级龙
                    {
                        m_levelInfo.SetActive(true);
                        UpdateSoldierUpGold();
                    }
                    break;
                default:
                    {
                        m_levelInfo.SetActive(false);
                        UpdateSoldierUpGold();
                    }
                    break;
            }
            // Each Init adds one click subscription, and Destroy removes one.
            InitEvent();
        }
        int GetCostGoldNum()
        {
            int costGold = 0;
            // Guard costs come from the upgrade table for the current Id, which UpdateSoldierLevel
            // advances; a missing row gives 0, which hides the cost label.
            if (m_info.SoldierType == (int)PublicData.Player.SoldierType.Guard)//守卫
            {
                Data.Table.SoldierUpgradeInfo upgradeInfo = DataManager.Instance.GetSoldierUpgradeInfoById(m_info.Id);
                if (upgradeInfo != null)
                    costGold = upgradeInfo.CostGold;
            }
            else
            {
                costGold = m_info.CostGold;
            }
            return costGold;
        }

        void SetStarLevel(int level)
        {
            // Shows the first level stars; for example, level 2 turns on stars 1 and 2 and turns
            // off 3 and 4, any level above 4 shows all four, and 0 or less hides the star group.
            if (level > 0)
            {
                m_star.SetActive(true);
                for (int i = 0; i < 4; i++)
                {
                    StarList[i].SetActive(i < level);
                }
            }
            else
            {
                m_star.SetActive(false);
            }
        }

        void InitEvent()
        {
            UIEventListener.Get(m_soldierBtn.gameObject).onClick += OnCreateSoldierClickHandle;
        }
        //创建兵种
        void OnCreateSoldierClickHandle(GameObject go)
        {
            // Clicks do nothing while the battle UI's FightFlag is false.
            if (GUIManager.Instance.BattleUI.uiModel.FightFlag == false)
                return;
            if (ScenesManager.Instance.ScenesData.BattleGold >= m_costGold || ConfigManager.Instance.IsNewPlayer)//新手引导用
            {
                if (m_info.SoldierType != (int)PublicData.Player.SoldierType.Guard)
                {
                    SendCostGoldPkg();
                }
                else if (m_info.SoldierType == (int)PublicData.Player.SoldierType.Guard && m_level <= 5)
                {
                    // Guards react only through level 5; once UpdateSoldierLevel has raised
                    // m_level to 6 the click does nothing.
                    PlayGuardUpEffect();
                    vp_GlobalEvent<SoldierInfo>.Send(Event.EventName.AddSOLDIERBYTYPE, m_info);
                }
            }
        }

        internal void PlayGuardUpEffect()
        {
            // The effect is loaded once under the button and replayed on later calls.
            if (m_guardParticle == null)
            {
                GameObject go = ObjectPoolManager.Instance.LoadObjectByName(PrefabsName.GuardUpEffect, m_soldierBtn.transform, true);
                go.transform.localPosition = Vector3.zero;
                go.GetComponent<RenderQueueModifier>().Target = m_soldierBtn;
                m_guardParticle = go.GetComponent<ParticleSystem>();
            }
            m_guardParticle.Play(true);
        }

        void SendCostGoldPkg()
        {
            // New players skip the server and raise the add-soldier event directly; others send
            // the soldier Id in a cost-gold packet.
            if (ConfigManager.Instance.IsNewPlayer)
            {
                vp_GlobalEvent<SoldierInfo>.Send(Event.EventName.AddSOLDIERBYTYPE, m_info);
            }
            else
            {
                PublicData.SocketData.CtoS.Game.CostGoldSoldierCSData costGoldSoldier = new PublicData.SocketData.CtoS.Game.CostGoldSoldierCSData();
                costGoldSoldier.ID = m_info.Id;
                Network.SocketManager.Instance.Out.SendCostGoldSoldier(costGoldSoldier);
            }
        }

        //自动升级守卫
        internal void UpdateSoldierLevel(int id, int level)
        {
            // Stores the next Id and level, so the next cost lookup uses the following table row;
            // for example, id 101 and level 2 give Id 102 and Lv 3.
            m_info.Id = id + 1;
            m_level = level + 1;
            SetLevelNumColor();
        }

        internal void ResetSoldierLevel(int id)
        {
            // Unlike UpdateSoldierLevel, the Id is stored as given, not advanced by one.
            m_info.Id = id;
            m_level = 1;
            SetLevelNumColor();
        }

        void SetLevelNumColor()
        {
            // Level 6, reached from UpdateSoldierLevel with level 5, is the first to show MAX and
            // hide the cost.
            if (m_level > 5)
            {
                m_levelNum.text = "MAX";
                m_levelNum.color = Color.yellow;
                m_upgradeGold.gameObject.SetActive(false);
            }
            else
            {
                m_levelNum.text = "Lv " + m_level.ToString();
                m_levelNum.color = Color.white;
                m_upgradeGold.gameObject.SetActive(true);
            }
        }
        //更新升级所需金币
        internal void UpdateSoldierUpGold()
        {
            // The cost label turns red when battle gold is below the cost, except for new players,
            // who are never blocked by gold.
            m_costGold = GetCostGoldNum();
            if (m_costGold > 0)
            {
                m_upgradeGold.gameObject.SetActive(true);
                m_upgradeGold.text = m_costGold.ToString();
                if (ScenesManager.Instance.ScenesData.BattleGold < m_costGold && !ConfigManager.Instance.IsNewPlayer)
                {
                    m_upgradeGold.color = Color.red;
                }
                else
                {
                    m_upgradeGold.color = Color.white;
                }
            }
            else
            {
                m_upgradeGold.gameObject.SetActive(false);
            }
        }
        //兵种剩余数量
        internal void UpdateSoldierLeaveNum(int subCount)
        {
            // Sends the remove event on every call once the count is 0 or below, except for
            // dragons, whose button stays.
            m_leaveNum -= subCount;
            if (m_leaveNum <= 0 && m_info.SoldierType != (int)PublicData.Player.SoldierType.Dragon)
            {
                vp_TargetEvent<SoldierInfo>.Send(this, Event.EventName.RemoveSoldierBtn, m_info, vp_TargetEventOptions.DontRequireReceiver);
            }
        }

        internal void Destroy()
        {
            // Disabling the scale script and removing the handler before pooling keeps a reused
            // object from carrying this button's click.
            m_btnScaleScript.enabled = false;
            UIEventListener.Get(m_soldierBtn.gameObject).onClick -= OnCreateSoldierClickHandle;
            ObjectPoolManager.Instance.PoolDestroy(m_soldierBtn.gameObject, false);
        }
    }
}

public class SoldierLeaveNumScript:MonoBehaviour
{
    UILabel m_leaveNum;
    UILabel m_hightLeaveNum;
    int m_totalCount;
    void Start()
    {
        
    }

    /// <summary>
    /// Finds the two labels only on the first call, so this must run before UpdateLeaveNumText.
    /// </summary>
    internal void SetTotalSoldierCount(int total)
    {
        if (m_leaveNum == null)
        {
            m_leaveNum = transform.FindChild("LeaveNum").GetComponent<UILabel>();
            m_hightLeaveNum = transform.FindChild("HightLight/HightLeaveNum").GetComponent<UILabel>();
        }
        m_totalCount = total;
    }

    internal void UpdateLeaveNumText(int current)
    {
        // Both labels get the same text; for example, 3 with total 10 gives 3/10.
        m_leaveNum.text = m_hightLeaveNum.text = current + "/" + m_totalCount;
    }

    void Update()
    {
        
    }
}
