/*
 * Drives the battle screen: the two castle health bars, gold and award counters, the fight
 * countdown, the anger bar with its skill buttons, and three tabbed scroll panels of soldier
 * buttons. The widget fields are bound by name through UIWidgetAttribute, and Init reads them, so
 * they must be populated before Init runs. Init also creates the soldier-button dictionary.
 * Outside callers then push state in through the internal setters, while NGUI click and drag
 * events come back through the private handlers. The handlers share m_currentPanel, the panel of
 * the selected tab, and m_curAnger, which both colours the skill buttons and gates skill clicks.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using Bow.UI.Interface;
using PublicData.Player;
using Bow.Util;
using Bow.Data;
using Bow.Scene;
using Bow.LuaToCS;
using Bow.Audio;
using Bow.Event;
using Bow.Data.Table;
using Bow.Animations;

namespace Bow.UI
{
    /// <summary>
    /// Widget references are filled from child objects whose names match the attribute strings. The
    /// effect objects and dictionaries below are built in code.
    /// </summary>
    public class BattleView : UIView
    {
        [UIWidgetAttribute("SelfBlood")]
        private UIProgressBar m_selfBlood;

        [UIWidgetAttribute("EnemyBlood")]
        private UIProgressBar m_enemyBlood;

        [UIWidgetAttribute("GoldIcon")]
        private UISprite m_goldIcon;

        [UIWidgetAttribute("GoldNum")]
        private UILabel m_goldNum;

        [UIWidgetAttribute("AwardIcon")]
        private UISprite m_awardIcon;

        [UIWidgetAttribute("AwardNum")]
        private UILabel m_awardNum;

        [UIWidgetAttribute("TotalTime")]
        private UILabel m_totalTime;

        [UIWidgetAttribute("ShowCreateSoldier")]
        private GameObject m_showCreateSoldier;

        [UIWidgetAttribute("ProgressBar")]
        private UIProgressBar m_progressBar;

        [UIWidgetAttribute("CreateGrid")]
        private UIGrid m_createGrid;

        [UIWidgetAttribute("Anger")]
        private UISprite m_anger;

        [UIWidgetAttribute("Skill")]
        private GameObject m_skill;

        [UIWidgetAttribute("SkillIcon")]
        private UISprite m_skillIcon;

        [UIWidgetAttribute("FlipBtn")]
        private UISprite m_filpBtn;

        [UIWidgetAttribute("SelfInfo")]
        private GameObject m_selfInfo;

        [UIWidgetAttribute("EnemyInfo")]
        private GameObject m_enemyInfo;

        [UIWidgetAttribute("StartGame")]
        private UISprite m_startGame;

        [UIWidgetAttribute("DragonBtn")]
        private UIToggle m_DragonBtn;

        [UIWidgetAttribute("GuardBtn")]
        private UIToggle m_GuardBtn;

        [UIWidgetAttribute("TroopBtn")]
        private UIToggle m_TroopBtn;

        [UIWidgetAttribute("TabBtn")]
        private GameObject m_tabBtn;

        [UIWidgetAttribute("TabView")]
        private GameObject m_tabView;

        [UIWidgetAttribute("DragonKnightView")]
        private GameObject m_dragonKninghtView;

        [UIWidgetAttribute("GuardView")]
        private GameObject m_guardView;

        [UIWidgetAttribute("TroopView")]
        private GameObject m_troopView;

        [UIWidgetAttribute("SelfHeadIcon")]
        private UISprite m_selfHeadIcon;

        [UIWidgetAttribute("SelfPlayerName")]
        private UILabel m_selfPlayerName;

        [UIWidgetAttribute("SelfCupNum")]
        private UILabel m_selfCupNum;

        [UIWidgetAttribute("EnemyHeadIcon")]
        private UISprite m_enemyHeadIcon;

        [UIWidgetAttribute("EnemyPlayerName")]
        private UILabel m_enemyPlayerName;

        [UIWidgetAttribute("EnemyCupNum")]
        private UILabel m_enemyCupNum;

        [UIWidgetAttribute("SkillLock")]
        private UISprite m_skillLock;

        [UIWidgetAttribute("SkillBtnGrid")]
        private UIGrid m_skillBtnGrid;

        /// <summary>
        /// The three anger effects are loaded from the object pool in AddAnimation and start
        /// inactive. Later they are switched on by AngerEffetTask, SetAngerOverFull and
        /// SetAngerValue.
        /// </summary>
        private GameObject m_angerAddLight;

        private GameObject m_angerStarLight;

        private GameObject m_angerOver;

        /// <summary>
        /// SpringPanel of the selected tab. Drag snapping, the flip button and OnMovePanelFinished
        /// all move or clamp this panel, not the view that raised the event.
        /// </summary>
        private SpringPanel m_currentPanel;

        /// <summary>
        /// Skill ID to its button sprite, filled by CreatSkillBtn. Its keys always match
        /// m_skillCostAngerDic, because both are added in the same loop.
        /// </summary>
        private Dictionary<int, UISprite> m_skillDic;

        private Dictionary<int, int> m_skillCostAngerDic;

        /// <summary>
        /// Holds exactly three keys, added in Init: Enum_Fly, Enum_Guard and Enum_Melee. Looking up
        /// any other SoldierType through the indexer throws KeyNotFoundException.
        /// </summary>
        private Dictionary<SoldierType, SoldierLeaveNumScript> m_leaveNumDic;

        //技能位置半径
        private float m_skillPosRadius = 120f;

        /// <summary>
        /// Keyed by SoldierInfo.Id. The upgrade lookups further down resolve an upgraded id to its
        /// BeginSoldierID before indexing, so buttons are expected to sit under the base soldier
        /// id.
        /// </summary>
        private Dictionary<int, SoldierCreateBtn> m_soldierBtnDic;

        //奖杯数量
        private float m_awardCount = 0;

        /// <summary>
        /// Cached on the first StartProgressBar call.
        /// </summary>
        private ProgressBarScript m_barScript;

        /// <summary>
        /// Three tab slots, captured from the initial positions of the dragon, guard and troop
        /// buttons. TabCutHandle always moves the selected tab into the B slot and rotates the
        /// other two.
        /// </summary>
        private Vector3 m_tabTpos;
        private Vector3 m_tabCpos;
        private Vector3 m_tabBpos;

        //动画切换速度
        private float m_cut = 0.2f;

        /// <summary>
        /// Capped at m_maxAnger by SetAngerValue. Note that UpdateAngerSprite divides by the
        /// literal 100, not by m_maxAnger.
        /// </summary>
        private float m_curAnger = 0;

        private float m_maxAnger = 100f;

        private Vector3 m_shakeVec = new Vector3(0.01f, 0.01f, 0);

        //技能图标隐藏状态
        private bool m_skillIconHide = true;

        /// <summary>
        /// Scratch colour reused by SetSkillBtnColor so it does not allocate a Color per button.
        /// </summary>
        private Color m_skillColor = new Color();

        /// <summary>
        /// Sets the UI camera's orthographic size from config and creates the skill and leave-count
        /// dictionaries. m_soldierBtnDic is only created in Init, so no soldier button may be added
        /// before Init runs.
        /// </summary>
        public BattleView()
        {
            Camera camera = AppConfig.UIRoot.Find("Camera").GetComponent<Camera>();
            camera.orthographicSize = ConfigManager.Instance.BattleCameraSize;
            m_skillDic = new Dictionary<int, UISprite>();
            m_skillCostAngerDic = new Dictionary<int, int>();
            m_leaveNumDic = new Dictionary<SoldierType, SoldierLeaveNumScript>();

        }

        /// <summary>
        /// Order matters here. The HUD is hidden first, tab positions are recorded before any tween
        /// can move them, and effect prefabs are loaded before any anger update can touch them.
        /// </summary>
        internal void Init()
        {
            InitLabelAtlas();

            // A duration of 0 hides the HUD at once. ShowBattleParts does nothing while
            // ReconnectFlag is set, so a reconnecting player keeps the HUD visible.
            ShowBattleParts(false, 0f);

            //当前视图面板
            m_currentPanel = m_troopView.GetComponent<SpringPanel>();

            m_soldierBtnDic = new Dictionary<int, SoldierCreateBtn>();

            //兵种标签按钮
            m_tabTpos = m_DragonBtn.transform.localPosition;
            m_tabCpos = m_GuardBtn.transform.localPosition;
            m_tabBpos = m_TroopBtn.transform.localPosition;

            // These three entries are the only keys the leave-count lookups ever see.
            m_leaveNumDic.Add(SoldierType.Enum_Fly, m_DragonBtn.GetComponent<SoldierLeaveNumScript>());
            m_leaveNumDic.Add(SoldierType.Enum_Guard, m_GuardBtn.GetComponent<SoldierLeaveNumScript>());
            m_leaveNumDic.Add(SoldierType.Enum_Melee, m_TroopBtn.GetComponent<SoldierLeaveNumScript>());

            AddAnimation();
            //玩家信息
            SetPlayerInfo();

            // Passing false only disables the colliders. The tab selection stays on troops.
            if (ConfigManager.Instance.IsNewPlayer)
            {
                SetDragonBtnEnable(false);
                SetGuardBtnEnable(false);
            }

            UIEventListener.Get(m_skillIcon.gameObject).onClick += this.ShowSkillBtnHandle;
            UIEventListener.Get(m_DragonBtn.gameObject).onClick += this.TabCutHandle;
            UIEventListener.Get(m_GuardBtn.gameObject).onClick += this.TabCutHandle;
            UIEventListener.Get(m_TroopBtn.gameObject).onClick += this.TabCutHandle;
            UIEventListener.Get(m_filpBtn.gameObject).onClick += this.OnFlipClickHandle;

            // Each scroll view snaps to the 140-unit button step when a drag ends.
            m_troopView.GetComponent<UIScrollView>().onDragFinished += this.OnTroopDragFinished;
            m_dragonKninghtView.GetComponent<UIScrollView>().onDragFinished += this.OnKnightDragFinished;
            m_guardView.GetComponent<UIScrollView>().onDragFinished += this.OnGuardDragFinished;

        }

        private void InitLabelAtlas()
        {
        }

        //动画更换
        private void AddAnimation()
        {
            m_angerStarLight = LuaFramework.ObjectPoolManager.Instance.LoadObjectByName(PrefabsName.AngerStarLight, m_anger.transform, true);
            m_angerStarLight.transform.localPosition = Vector3.zero;
            m_angerStarLight.GetComponent<RenderQueueModifier>().Target = m_anger;
            m_angerStarLight.gameObject.SetActive(false);

            m_angerAddLight = LuaFramework.ObjectPoolManager.Instance.LoadObjectByName(PrefabsName.AngerAddLight, m_skillIcon.transform, true);
            m_angerAddLight.transform.localPosition = new Vector3(-9f, -7f, 0);
            m_angerAddLight.GetComponent<RenderQueueModifier>().Target = m_skillIcon;
            m_angerAddLight.gameObject.SetActive(false);

            m_angerOver = LuaFramework.ObjectPoolManager.Instance.LoadObjectByName(PrefabsName.AngerOver, m_skillIcon.transform, true);
            // The full-anger effect sits under the skill icon but takes its render order from the
            // m_skill sprite.
            m_angerOver.GetComponent<RenderQueueModifier>().Target = m_skill.GetComponent<UISprite>();
            m_angerOver.transform.localPosition = new Vector3(5.57f, 0, 0);
            m_angerOver.gameObject.SetActive(false);

        }

        //玩家信息
        private void SetPlayerInfo()
        {
            BattlePlayerInfo selfInfo = ScenesManager.Instance.ScenesData.GetPlayerInfoByCamp(BattleCamp.Self);
            m_selfHeadIcon.spriteName = "PlayerHead" + selfInfo.PlayerHeadId;
            m_selfPlayerName.text = UnityUtils.SubstringByLength(selfInfo.PlayerName, 8);
            m_selfCupNum.text = selfInfo.CupCount.ToString();

            BattlePlayerInfo enemyInfo = ScenesManager.Instance.ScenesData.GetPlayerInfoByCamp(BattleCamp.Enemy);
            m_enemyHeadIcon.spriteName = "PlayerHead" + enemyInfo.PlayerHeadId;
            m_enemyPlayerName.text = UnityUtils.SubstringByLength(enemyInfo.PlayerName, 8);
            m_enemyCupNum.text = enemyInfo.CupCount.ToString();
        }

        private void OnTroopDragFinished()
        {
            // Snapping only applies while the scroll view is set to move horizontally.
            if (m_troopView.GetComponent<UIScrollView>().shouldMoveHorizontally)
            {
                // The troop buttons are laid out on a 140-unit step, so the panel snaps to a whole
                // multiple of 140 after a drag. Integer division and remainder truncate toward
                // zero and keep the sign of x. For positive offsets 200 gives x = 1 and remainder = 60,
                // which snaps back to 140, while 230 gives remainder = 90, which snaps forward to 280.
                // The far step goes the remainder's way, so -230 snaps to -280.
                if ((int)m_troopView.transform.localPosition.x % 140 != 0)
                {
                    // For example, x = -100 gives x = 0 and remainder = -100. The magnitude is
                    // over 70, so the panel springs to 140 * (0 - 1) = -140.
                    int x = (int)m_troopView.transform.localPosition.x / 140;

                    int remainder = (int)m_troopView.transform.localPosition.x % 140;

                    // Math.Abs lets negative offsets use the same half-step threshold of 70.
                    if (Math.Abs(remainder) <= 70)
                    {
                        SpringPanel.Begin(m_currentPanel.gameObject, new Vector3(140 * x, m_currentPanel.transform.localPosition.y
                                            , m_currentPanel.transform.localPosition.z), 13f);
                        // When the spring settles, OnMovePanelFinished pulls the panel back inside
                        // the scroll bounds.
                        m_currentPanel.onFinished += this.OnMovePanelFinished;
                    }
                    else
                    {
                        SpringPanel.Begin(m_currentPanel.gameObject, new Vector3(140 * (x + Math.Sign(remainder)), m_currentPanel.transform.localPosition.y
                            , m_currentPanel.transform.localPosition.z), 13f);
                        m_currentPanel.onFinished += this.OnMovePanelFinished;
                    }

                }
            }
        }

        /// <summary>
        /// Uses the same 140-step snapping as the troop view, but reads the dragon knight view's
        /// position. The spring targets m_currentPanel, which is this view only while its tab is
        /// selected.
        /// </summary>
        private void OnKnightDragFinished()
        {
            if (m_dragonKninghtView.transform.GetComponent<UIScrollView>().shouldMoveHorizontally)
            {
                if ((int)m_dragonKninghtView.transform.localPosition.x % 140 != 0)
                {
                    int x = (int)m_dragonKninghtView.transform.localPosition.x / 140;

                    int remainder = (int)m_dragonKninghtView.transform.localPosition.x % 140;

                    if (Math.Abs(remainder) <= 70)
                    {
                        SpringPanel.Begin(m_currentPanel.gameObject, new Vector3(140 * x, m_currentPanel.transform.localPosition.y
                                            , m_currentPanel.transform.localPosition.z), 13f);
                        m_currentPanel.onFinished += this.OnMovePanelFinished;

                    }
                    else
                    {
                        SpringPanel.Begin(m_currentPanel.gameObject, new Vector3(140 * (x + Math.Sign(remainder)), m_currentPanel.transform.localPosition.y
                            , m_currentPanel.transform.localPosition.z), 13f);
                        m_currentPanel.onFinished += this.OnMovePanelFinished;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same 140-step snapping, reading the guard view's position and springing
        /// m_currentPanel.
        /// </summary>
        private void OnGuardDragFinished()
        {
            if (m_guardView.transform.GetComponent<UIScrollView>().shouldMoveHorizontally)
            {
                if ((int)m_guardView.transform.localPosition.x % 140 != 0)
                {
                    int x = (int)m_guardView.transform.localPosition.x / 140;

                    int remainder = (int)m_guardView.transform.localPosition.x % 140;

                    if (Math.Abs(remainder) <= 70)
                    {
                        SpringPanel.Begin(m_currentPanel.gameObject, new Vector3(140 * x, m_currentPanel.transform.localPosition.y
                                            , m_currentPanel.transform.localPosition.z), 13f);
                        m_currentPanel.onFinished += this.OnMovePanelFinished;
                    }
                    else
                    {
                        SpringPanel.Begin(m_currentPanel.gameObject, new Vector3(140 * (x + Math.Sign(remainder)), m_currentPanel.transform.localPosition.y
                            , m_currentPanel.transform.localPosition.z), 13f);
                        m_currentPanel.onFinished += this.OnMovePanelFinished;
                    }
                }
            }
        }

        /// <summary>
        /// Springs the selected panel one 140-unit step right of where it stands now. If that
        /// overshoots the content, the bounds clamp in OnMovePanelFinished pulls it back.
        /// </summary>
        private void OnFlipClickHandle(GameObject go)
        {
            SpringPanel.Begin(m_currentPanel.gameObject, new Vector3(m_currentPanel.transform.localPosition.x + 140f, m_currentPanel.transform.localPosition.y
                                            , m_currentPanel.transform.localPosition.z), 13f);
            m_currentPanel.onFinished += this.OnMovePanelFinished;
        }

        /// <summary>
        /// RestrictWithinBounds(false) asks NGUI for an animated, not instant, correction when the
        /// panel has left its scroll bounds.
        /// </summary>
        private void OnMovePanelFinished()
        {
            m_currentPanel.transform.GetComponent<UIScrollView>().RestrictWithinBounds(false);
        }

        /// <summary>
        /// Slides the clicked tab into the B slot and rotates the others. With dragon selected,
        /// guard goes to T and troop to C. With guard selected, dragon goes to C and troop to T.
        /// With troop selected, dragon goes to T and guard to C, which is the layout Init records.
        /// The panel of the clicked tab becomes m_currentPanel.
        /// </summary>
        private void TabCutHandle(GameObject go)
        {
            SoldierType type = SoldierType.Enum_Melee;
            #region
            if (go == m_DragonBtn.gameObject)
            {
                TweenPosition.Begin(m_DragonBtn.gameObject, m_cut, m_tabBpos);
                TweenPosition.Begin(m_GuardBtn.gameObject, m_cut, m_tabTpos);
                TweenPosition.Begin(m_TroopBtn.gameObject, m_cut, m_tabCpos);
                m_currentPanel = m_dragonKninghtView.GetComponent<SpringPanel>();
                type = SoldierType.Enum_Fly;
            }
            else if (go == m_GuardBtn.gameObject)
            {
                TweenPosition.Begin(m_GuardBtn.gameObject, m_cut, m_tabBpos);
                TweenPosition.Begin(m_DragonBtn.gameObject, m_cut, m_tabCpos);
                TweenPosition.Begin(m_TroopBtn.gameObject, m_cut, m_tabTpos);
                m_currentPanel = m_guardView.GetComponent<SpringPanel>();
                type = SoldierType.Enum_Guard;
            }
            else if (go == m_TroopBtn.gameObject)
            {
                TweenPosition.Begin(m_TroopBtn.gameObject, m_cut, m_tabBpos);
                TweenPosition.Begin(m_DragonBtn.gameObject, m_cut, m_tabTpos);
                TweenPosition.Begin(m_GuardBtn.gameObject, m_cut, m_tabCpos);
                m_currentPanel = m_troopView.GetComponent<SpringPanel>();
                type = SoldierType.Enum_Melee;
            }
            #endregion

            // If go matched none of the three tabs, nothing moved, but the flip button is still
            // sized for the troop view.
            SetFilpBtnVisible(type);
        }


        /// <summary>
        /// Counts the buttons in the tab's Grid child and shows the flip button only when they
        /// overflow six. For example, 7 buttons show it and 6 hide it. Any type other than Melee or
        /// Guard is read from the dragon knight view.
        /// </summary>
        internal void SetFilpBtnVisible(SoldierType type)
        {
            int count = 0;
            if (type == SoldierType.Enum_Melee)
            {
                count = m_troopView.transform.FindChild("Grid").childCount;
            }
            else if (type == SoldierType.Enum_Guard)
            {
                count = m_guardView.transform.FindChild("Grid").childCount;
            }
            else
            {
                count = m_dragonKninghtView.transform.FindChild("Grid").childCount;
            }
            m_filpBtn.gameObject.SetActive(count > 6);
        }

        /// <summary>
        /// Each skill gets a pooled button at alpha 0, so the buttons start hidden, in line with
        /// m_skillIconHide. Its ID and anger cost are stored for click checks and colouring. A
        /// repeated skill ID makes Dictionary.Add throw ArgumentException.
        /// </summary>
        internal void CreatSkillBtn(List<SkillInfo> skillList)
        {
            for (int i = 0; i < skillList.Count; i++)
            {
                SkillInfo skillInfo = skillList[i];
                GameObject skillObj = LuaFramework.ObjectPoolManager.Instance.LoadObjectByName(PrefabsName.SkillBtn,
                    m_skillBtnGrid.transform, false);
                UISprite skillSp = skillObj.GetComponent<UISprite>();
                skillSp.spriteName = skillInfo.IconName;
                skillSp.alpha = 0;
                skillSp.transform.localPosition = Vector3.zero;
                UIEventListener.Get(skillSp.gameObject).onClick += this.ShowSkillHandle;
                m_skillDic.Add(skillInfo.ID, skillSp);
                m_skillCostAngerDic.Add(skillInfo.ID, skillInfo.CostPower);
            }

            // The grid is laid out once, after all buttons have been added.
            m_skillBtnGrid.Reposition();

            //初始时要刷新怒气条，显示哪些技能
            SetAngerValue(m_curAnger, 1);
        }

        /// <summary>
        /// The click handler is added only when the lock is shown and removed when it is hidden.
        /// </summary>
        internal void SetSkillLockActive(bool active)
        {
            m_skillLock.gameObject.SetActive(active);
            if (active)
            {
                UIEventListener.Get(m_skillLock.gameObject).onClick += this.OnSkillLockClickHandle;
            }
            else
            {
                UIEventListener.Get(m_skillLock.gameObject).onClick -= this.OnSkillLockClickHandle;
            }
        }

        /// <summary>
        /// Hands the alert key to the Lua side for display.
        /// </summary>
        private void OnSkillLockClickHandle(GameObject go)
        {
            LuaToCSFunction.CallToLuaFunction("ShowBattleAlertInfo", new object[] { "Error37" });
        }

        /// <summary>
        /// A total of zero or less locks that tab. Its Lock child is shown and the tab's collider
        /// is disabled, so the tab cannot be selected, and clicks land on the lock instead. The
        /// type must be one of the three keys registered in Init, or the first lookup throws.
        /// </summary>
        internal void SetSoldierLeaveTotalNum(SoldierType type, int total)
        {
            m_leaveNumDic[type].SetTotalSoldierCount(total);

            GameObject lockObj = null;
            BoxCollider collider = null;
            bool isLocked = total <= 0;

            if (type == SoldierType.Enum_Melee)
            {
                lockObj = m_TroopBtn.transform.FindChild("Lock").gameObject;
                collider = m_TroopBtn.GetComponent<BoxCollider>();
            }
            else if (type == SoldierType.Enum_Guard)
            {
                lockObj = m_GuardBtn.transform.FindChild("Lock").gameObject;
                collider = m_GuardBtn.GetComponent<BoxCollider>();
            }
            else
            {
                lockObj = m_DragonBtn.transform.FindChild("Lock").gameObject;
                collider = m_DragonBtn.GetComponent<BoxCollider>();
            }

            lockObj.SetActive(isLocked);
            collider.enabled = !isLocked;

            if (isLocked)
            {
                UIEventListener.Get(lockObj).onClick += this.OnLockClickHandle;
            }
        }

        /// <summary>
        /// Tells which tab was clicked from the lock's parent. Guard and dragon locks raise
        /// different alert keys. A troop lock raises nothing.
        /// </summary>
        private void OnLockClickHandle(GameObject go)
        {
            if (go.transform.parent == m_GuardBtn.transform)
            {
                LuaToCSFunction.CallToLuaFunction("ShowBattleAlertInfo", new object[] { "Error39" });
            }
            else if (go.transform.parent == m_DragonBtn.transform)
            {
                LuaToCSFunction.CallToLuaFunction("ShowBattleAlertInfo", new object[] { "Error38" });
            }
        }

        internal void UpdateBtnLeaveNumText(SoldierType type, int leaveCount)
        {
            m_leaveNumDic[type].UpdateLeaveNumText(leaveCount);
        }

        private void ShowSkillBtnHandle(GameObject go)
        {
            SetSkillPosAndAlpha();
        }

        /// <summary>
        /// Scans the skill dictionary to find the clicked button. A skill that costs 0 anger, or
        /// more than the current anger, only toggles the buttons away. Otherwise, if fighting is
        /// under way, the skill icon takes the button's sprite name with "Icon" appended. A
        /// PlaySkill event then carries the skill ID, and the buttons are toggled away. No anger is
        /// deducted here.
        /// </summary>
        private void ShowSkillHandle(GameObject go)
        {
            foreach (var item in m_skillDic)
            {
                if (go == item.Value.gameObject)
                {
                    int costAnger = m_skillCostAngerDic[item.Key];
                    
                    if (costAnger == 0 || costAnger > m_curAnger)
                    {
                        SetSkillPosAndAlpha();
                        Debug.Log("怒气值不够！");
                    }
                    else
                    {
                        // Outside a fight the click is dropped and the buttons stay visible.
                        if (GUIManager.Instance.BattleUI.uiModel.FightFlag == false)
                        {
                            return; 
                        }

                        m_skillIcon.spriteName = item.Value.spriteName + "Icon";
                        vp_GlobalEvent<int>.Send(EventName.PlaySkill, item.Key);
                        SetSkillPosAndAlpha();
                    }
                }
            }
        }

        /// <summary>
        /// Flips every skill button between alpha 1 and 0 over 0.2 seconds and keeps
        /// m_skillIconHide in step, so repeated calls alternate show and hide.
        /// </summary>
        internal void SetSkillPosAndAlpha()
        {
            if (m_skillIconHide)
            {
                foreach (var item in m_skillDic)
                {
                    TweenAlpha.Begin(item.Value.gameObject, 0.2f, 1f);
                }
                m_skillIconHide = false;
            }
            else
            {
                foreach (var item in m_skillDic)
                {
                    TweenAlpha.Begin(item.Value.gameObject, 0.2f, 0);
                }
                m_skillIconHide = true;
            }
        }


        /// <summary>
        /// Any camp other than Self or Enemy is ignored.
        /// </summary>
        internal void UpdateCastleBlood(float bloodValue, BattleCamp camp)
        {
            if (camp == BattleCamp.Self)
            {
                UpdateBloodAniamtion(bloodValue, m_selfBlood);
            }
            else if (camp == BattleCamp.Enemy)
            {
                UpdateBloodAniamtion(bloodValue, m_enemyBlood);
            }
        }

        /// <summary>
        /// Tweens the bar's value property from its current value to the target over 0.2 seconds,
        /// and shakes the bar by m_shakeVec for 0.5 seconds.
        /// </summary>
        internal void UpdateBloodAniamtion(float bloodValue, UIProgressBar blood)
        {
            Hashtable hash = new Hashtable();
            hash.Add("from", blood.value);
            hash.Add("to", bloodValue);
            hash.Add("duration", 0.2f);
            hash.Add("property", "value");
            TweenProperty.Begin<UIProgressBar>(blood.gameObject, hash);
            iTween.ShakePosition(blood.gameObject, m_shakeVec, 0.5f);
        }

        /// <summary>
        /// On reconnect the value is set directly, with no tween or shake.
        /// </summary>
        internal void UpdateCastleBloodByReconnect(float blood, BattleCamp camp)
        {
            if (camp == BattleCamp.Self)
            {
                m_selfBlood.value = blood;
            }
            else if (camp == BattleCamp.Enemy)
            {
                m_enemyBlood.value = blood;
            }
        }

        //金币信息
        internal void SetGoldNumText(int count)
        {
            m_goldNum.text = count.ToString();
            foreach (var item in m_soldierBtnDic)
            {
                item.Value.UpdateSoldierUpGold();
            }
        }

        //资源信息
        public void SetAwardNumText(int count)
        {
            m_awardCount += count;
            m_awardNum.text = m_awardCount.ToString();
        }

        //倒计时
        internal void StartFightTimeCountDown(int totalTime, EventDelegate.Callback callback)
        {
            CountDownScript cds = m_totalTime.GetComponent<CountDownScript>();
            cds.PerCallBack = callback;
            cds.SetTotalTime(totalTime, false);
        }

        internal void StopFightTimeCountDown()
        {
            CountDownScript cds = m_totalTime.GetComponent<CountDownScript>();
            cds.StopTotalTime();
        }

        internal void StartProgressBar(int changeTime, int totalTime, UIEventListener.VoidDelegate callback)
        {
            if (m_barScript == null)
            {
                m_barScript = m_progressBar.GetComponent<ProgressBarScript>();
            }
            
            m_barScript.StartProgress(changeTime, totalTime, callback);
        }

        //创建士兵造型图标
        internal void CreateSoldierBtn(SoldierInfo info)
        {
            TabOrder order = (TabOrder)info.TabOrder;
            UIGrid grid = ui.transform.FindChild("TabView/" + order.ToString() + "View/Grid").GetComponent<UIGrid>();
            SoldierCreateBtn btnIcon = new SoldierCreateBtn(grid.transform);
            btnIcon.Init(info);
            vp_TargetEvent<SoldierInfo>.Register(btnIcon, EventName.RemoveSoldierBtn, this.RemoveSoldierBtnHandle);
            grid.Reposition();
            m_soldierBtnDic.Add(info.Id, btnIcon);
        }

        /// <summary>
        /// Single fight puts every button in the troop view, whatever its TabOrder.
        /// </summary>
        internal void CreateSoldierBtnSingleFight(SoldierInfo info)
        {
            UIGrid grid = ui.transform.FindChild("TabView/TroopView/Grid").GetComponent<UIGrid>();
            SoldierCreateBtn btnIcon = new SoldierCreateBtn(grid.transform);
            btnIcon.Init(info);
            vp_TargetEvent<SoldierInfo>.Register(btnIcon, EventName.RemoveSoldierBtn, this.RemoveSoldierBtnHandle);
            grid.Reposition();
            m_soldierBtnDic.Add(info.Id, btnIcon);
        }

        /// <summary>
        /// Matching ids are collected first, because removing from m_soldierBtnDic while
        /// enumerating it would throw InvalidOperationException. Melee matches on KindBtnType,
        /// while Fly and Aircraft match on SoldierBtnType. A guard type matches nothing, but the
        /// guard grid is still repositioned.
        /// </summary>
        internal void RemoveSoldierBtnByType(SoldierType type,KindType kind)
        {
            List<int> removeIds = new List<int>();
            foreach (var item in m_soldierBtnDic)
            {
                if ((type == SoldierType.Enum_Melee && kind == item.Value.KindBtnType) 
                    || ((type == SoldierType.Enum_Fly || type == SoldierType.Enum_Aircraft) && type == item.Value.SoldierBtnType))
                {
                    removeIds.Add(item.Key);
                }
            }

            for (int i = 0; i < removeIds.Count; i++)
            {
                RemoveSoldierBtnById(removeIds[i]);
            }

            UIGrid grid = null;
            if (type == SoldierType.Enum_Melee)
            {
                grid = ui.transform.FindChild("TabView/TroopView/Grid").GetComponent<UIGrid>();
            }
            else if (type == SoldierType.Enum_Fly || type == SoldierType.Enum_Aircraft)
            {
                grid = ui.transform.FindChild("TabView/DragonKnightView/Grid").GetComponent<UIGrid>();
            }
            else
            {
                grid = ui.transform.FindChild("TabView/GuardView/Grid").GetComponent<UIGrid>();
            }
            grid.Reposition();
        }

        /// <summary>
        /// Raised by a soldier button through its targeted event. After removal, the grid of that
        /// button's tab is laid out again.
        /// </summary>
        private void RemoveSoldierBtnHandle(SoldierInfo info)
        {
            RemoveSoldierBtnById(info.Id);

            TabOrder order = (TabOrder)info.TabOrder;
            UIGrid grid = ui.transform.FindChild("TabView/" + order.ToString() + "View/Grid").GetComponent<UIGrid>();
            grid.Reposition();
        }


        /// <summary>
        /// The event is unregistered before the button is destroyed, so no further removal can
        /// reach a destroyed entry. An unknown id throws KeyNotFoundException.
        /// </summary>
        internal void RemoveSoldierBtnById(int soldierId)
        {
            vp_TargetEvent<SoldierInfo>.Unregister(m_soldierBtnDic[soldierId], EventName.RemoveSoldierBtn, this.RemoveSoldierBtnHandle);

            m_soldierBtnDic[soldierId].Destroy();
            m_soldierBtnDic.Remove(soldierId);
        }

        //创建士兵要放置的图标
        internal void CreateSoldierIconInGrid(SoldierInfo info)
        {
            m_showCreateSoldier.SetActive(true);
            GameObject go = LuaFramework.ObjectPoolManager.Instance.LoadObjectByName(PrefabsName.SoldierCreateIcon,
                m_createGrid.transform, false);
            UISprite sprite = go.GetComponent<UISprite>();
            sprite.spriteName = info.TroopsIcon + "_Little";
            sprite.transform.localPosition = Vector3.zero;
            m_createGrid.Reposition();
        }

        /// <summary>
        /// Icons are removed oldest first. DestroyImmediate drops childCount in the same frame, so
        /// the empty check below sees the removal. Calling this with an empty grid makes
        /// GetChild(0) throw.
        /// </summary>
        internal void RemoveSoldierIconInGrid()
        {
            UnityEngine.Object.DestroyImmediate(m_createGrid.transform.GetChild(0).gameObject);
            m_createGrid.Reposition();
            if (m_createGrid.transform.childCount <= 0)
            {
                m_showCreateSoldier.SetActive(false);
            }
        }

        #region
        /// <summary>
        /// Unknown ids are silently ignored, unlike the lookups below.
        /// </summary>
        internal void UpdateSoldierLeaveNumById(int id, int subCount)
        {
            if (m_soldierBtnDic.ContainsKey(id))
            {
                m_soldierBtnDic[id].UpdateSoldierLeaveNum(subCount);
            }

        }

        /// <summary>
        /// An upgraded id is mapped through the upgrade table to BeginSoldierID to find its button,
        /// but the button still receives the original id with the level.
        /// </summary>
        internal void UpdateSoldierLevelById(int id, int level)
        {
            int soldierId = id;
            SoldierUpgradeInfo info = DataManager.Instance.GetSoldierUpgradeInfoById(id);
            if (info != null)
            {
                soldierId = info.BeginSoldierID;
            }
            m_soldierBtnDic[soldierId].UpdateSoldierLevel(id, level);
        }

        /// <summary>
        /// Resets the button to its base soldier id, resolved in the same way as in
        /// UpdateSoldierLevelById.
        /// </summary>
        internal void ResetSoldierBtnId(int id)
        {
            int soldierId = id;
            SoldierUpgradeInfo info = DataManager.Instance.GetSoldierUpgradeInfoById(id);
            if (info != null)
            {
                soldierId = info.BeginSoldierID;
            }
            m_soldierBtnDic[soldierId].ResetSoldierLevel(soldierId);
        }

        internal void PlayGuardBtnUpEffect(int id)
        {
            int soldierId = id;
            SoldierUpgradeInfo info = DataManager.Instance.GetSoldierUpgradeInfoById(id);
            if (info != null)
            {
                soldierId = info.BeginSoldierID;
            }

            m_soldierBtnDic[soldierId].PlayGuardUpEffect();
        }

        #endregion

        //技能效果
        internal void AddSkillHeadEffect(BattleCamp camp,string effectName)
        {
            GameObject go = AnimationManager.Instance.PlayAnimation(AnimationType.UISprite,effectName, 2f, null);

            if (camp == BattleCamp.Self)
            {
                go.transform.parent = m_selfInfo.transform;
                go.transform.localPosition = new Vector3(-239, -51, 1);
            }
            else if (camp == BattleCamp.Enemy)
            {
                go.transform.parent = m_enemyInfo.transform;
                go.transform.localPosition = new Vector3(239, -51, 1);
            }
        }

        //怒气设置
        internal void SetAngerValue(float value,int mark)
        {
            if (m_curAnger <= m_maxAnger)
            {
                m_curAnger += mark * value;

                m_curAnger = Math.Min(m_curAnger, m_maxAnger);

                if (m_curAnger < m_maxAnger)
                {
                    m_angerOver.SetActive(false);
                }
            }
            else
            {
                m_curAnger = m_maxAnger;
            }

            // Button colours are refreshed on every change, so affordability always tracks the new
            // value.
            SetSkillBtnColor();

            if(mark == -1)
            {
                UpdateAngerSprite();
            }
        }

        /// <summary>
        /// Tweens the bar's fill to m_curAnger / 100 over 0.2 seconds. For example, 70 anger gives
        /// a fill of 0.7.
        /// </summary>
        internal void UpdateAngerSprite()
        {
            Hashtable hash = new Hashtable();
            hash.Add("from", m_anger.fillAmount);
            hash.Add("to", m_curAnger / 100f);
            hash.Add("duration", 0.2f);
            hash.Add("property", "fillAmount");
            TweenProperty.Begin<UISprite>(m_anger.gameObject, hash);
        }

        internal void SetAngerOverFull()
        {
            m_angerOver.SetActive(true);
        }

        /// <summary>
        /// A button turns grey when its cost exceeds the current anger and white otherwise. Its
        /// existing alpha is copied over, so a faded-out button stays invisible. A zero-cost skill
        /// shows white even though ShowSkillHandle rejects it.
        /// </summary>
        private void SetSkillBtnColor()
        {
            foreach (var item in m_skillDic)
            {
                int costAnger = m_skillCostAngerDic[item.Key];
                if (costAnger > m_curAnger)
                {
                    m_skillColor = Color.gray;
                }
                else
                {
                    m_skillColor = Color.white;
                }
                m_skillColor.a = item.Value.color.a;
                item.Value.color = m_skillColor;
            }
        }

        /// <summary>
        /// Plays the energy sound and runs AngerEffetTask as a coroutine.
        /// </summary>
        internal void ShowAngerEffect()
        {
            AudioManager.Instance.Play(AudioName.GetEnergy, true);

            Task task = new Task(AngerEffetTask(), true);
        }

        /// <summary>
        /// Waits out the 0.2-second bar tween, so the fillAmount read below is the new value. The
        /// star sits at x = -46 * fill, held at no less than -23: fill 0.3 gives -13.8, and 0.6
        /// gives -23. Its y is fill times height minus half the height, so with height 200 and fill
        /// 0.3, y is -40. A full bar plays the full sound and effect instead, except for new
        /// players.
        /// </summary>
        private IEnumerator AngerEffetTask()
        {
            Task task1 = new Task(ShowParticleTask(m_angerAddLight), true);

            UpdateAngerSprite();
            yield return new WaitForSeconds(0.2f);

            if (m_anger.fillAmount < 1)
            {
                float x = -23f * m_anger.fillAmount * 2f;
                x = Math.Max(x, -23f);
                float y = m_anger.height * m_anger.fillAmount - m_anger.height / 2;
                m_angerStarLight.transform.localPosition = new Vector3(x, y, 0);
                Task task2 = new Task(ShowParticleTask(m_angerStarLight), true);
            }
            else
            {
                //怒气充满
                if (!ConfigManager.Instance.IsNewPlayer)
                {
                    AudioManager.Instance.Play(AudioName.EnergyFull, true);
                    m_angerOver.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Plays every particle system under the effect and waits for the first one's duration
        /// before stopping them all. The effect object stays active afterwards. It needs at least
        /// one ParticleSystem child, or particleArr[0] throws.
        /// </summary>
        private IEnumerator ShowParticleTask(GameObject effect)
        {
            effect.SetActive(true);
            ParticleSystem[] particleArr = effect.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < particleArr.Length; i++)
            {
                particleArr[i].Play();
            }

            yield return new WaitForSeconds(particleArr[0].duration);
            for (int i = 0; i < particleArr.Length; i++)
            {
                particleArr[i].Stop();
            }
        }

        internal void PlayStartGameEffect()
        {
            Task task = new Task(ShowStartEffectTask(), true);
        }

        /// <summary>
        /// The start banner fades out over 0.8 seconds while the HUD fades in over 0.4. The banner
        /// is then hidden and its alpha reset to 1, ready for the next use.
        /// </summary>
        private IEnumerator ShowStartEffectTask()
        {
            m_startGame.alpha = 1;
            m_startGame.gameObject.SetActive(true);
            TweenAlpha.Begin(m_startGame.gameObject, 0.8f, 0);

            ShowBattleParts(true, 0.4f);

            yield return new WaitForSeconds(0.8f);
            m_startGame.gameObject.SetActive(false);
            m_startGame.alpha = 1f;
        }

        /// <summary>
        /// Does nothing while ReconnectFlag is set. Otherwise it fades the six HUD groups to fully
        /// shown or fully hidden.
        /// </summary>
        internal void ShowBattleParts(bool showFlag, float duration = 0.4f)
        {
            if (!ConfigManager.Instance.ReconnectFlag)
            {
                if (showFlag)
                {
                    TweenAlpha.Begin(m_selfInfo, duration, 1f);
                    TweenAlpha.Begin(m_enemyInfo, duration, 1f);
                    TweenAlpha.Begin(m_totalTime.gameObject, duration, 1f);
                    TweenAlpha.Begin(m_skill, duration, 1f);
                    TweenAlpha.Begin(m_tabBtn, duration, 1f);
                    TweenAlpha.Begin(m_tabView, duration, 1f);
                }
                else
                {
                    TweenAlpha.Begin(m_selfInfo, duration, 0);
                    TweenAlpha.Begin(m_enemyInfo, duration, 0);
                    TweenAlpha.Begin(m_totalTime.gameObject, duration, 0);
                    TweenAlpha.Begin(m_skill, duration, 0);
                    TweenAlpha.Begin(m_tabBtn, duration, 0);
                    TweenAlpha.Begin(m_tabView, duration, 0);
                }
            }
        }

        /// <summary>
        /// Unlike ShowBattleParts, this ignores ReconnectFlag, always uses 0.4 seconds, and leaves
        /// m_tabBtn untouched.
        /// </summary>
        internal void ShowBattlePartView()
        {
            TweenAlpha.Begin(m_selfInfo, 0.4f, 1f);
            TweenAlpha.Begin(m_enemyInfo, 0.4f, 1f);
            TweenAlpha.Begin(m_totalTime.gameObject, 0.4f, 1f);
            TweenAlpha.Begin(m_skill, 0.4f, 1f);
            TweenAlpha.Begin(m_tabView, 0.4f, 1f);
        }

        /// <summary>
        /// Destroys every soldier button and empties the dictionary before the view's asset bundle
        /// is unloaded.
        /// </summary>
        internal override void Release()
        {
            foreach (var item in m_soldierBtnDic)
            {
                item.Value.Destroy();
            }
            m_soldierBtnDic.Clear();

            LuaToCSFunction.UnloadAssetBundle(ui, "BattleView", false, "BattleAtls");
        }

        internal override void Show()
        {
            SetMaskShow(false);
            base.Show();
        }

        /// <summary>
        /// Enabling also selects the dragon tab and switches panels to it. Disabling only turns off
        /// the collider and leaves the current tab selected.
        /// </summary>
        internal void SetDragonBtnEnable(bool enable)
        {
            m_DragonBtn.GetComponent<BoxCollider>().enabled = enable;
            if (enable)
            {
                m_DragonBtn.value = true;
                TabCutHandle(m_DragonBtn.gameObject);
            }
        }

        internal void SetGuardBtnEnable(bool enable)
        {
            m_GuardBtn.GetComponent<BoxCollider>().enabled = enable;
            if (enable)
            {
                m_GuardBtn.value = true;
                TabCutHandle(m_GuardBtn.gameObject);
            }
        }

        /// <summary>
        /// Gold pulses the gold icon and label, and Database pulses the award pair. Other goods
        /// types do nothing.
        /// </summary>
        internal void PlayIconNumAnimation(GoodsType type)
        {
            if (type == GoodsType.Gold)
            {
                Task task = new Task(PlayIconNum(m_goldIcon.gameObject, m_goldNum.gameObject), true);
            }
            else if (type == GoodsType.Database)
            {
                Task task = new Task(PlayIconNum(m_awardIcon.gameObject, m_awardNum.gameObject), true);
            }
        }

        /// <summary>
        /// Scales both objects up to 1.2 over 0.2 seconds, waits that long, then scales them back
        /// to 1.
        /// </summary>
        private IEnumerator PlayIconNum(GameObject icon,GameObject numLabel)
        {
            TweenScale.Begin(icon, 0.2f, 1.2f * Vector3.one);
            TweenScale.Begin(numLabel, 0.2f, 1.2f * Vector3.one);
            yield return new WaitForSeconds(0.2f);
            TweenScale.Begin(icon, 0.2f, Vector3.one);
            TweenScale.Begin(numLabel, 0.2f, Vector3.one);
        }

    }
}
