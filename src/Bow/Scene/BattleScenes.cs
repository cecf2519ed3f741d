/*
 * Sets up and runs the battle scene. Start fills the shared AppConfig roots, shows the battle UI,
 * binds both castles to the fight data and subscribes to the PlaySkill event. Other code reaches
 * it through the static Instance to spawn soldiers and guards, remove dead soldiers and play
 * skills. A skill plays in two steps: StartPlaySkillEffect loads the effect into m_skill, then
 * each ball is parented under it and placed from the caster's camp, leading walking targets.
 */
using PublicData;
using UnityEngine;
using System;
using System.Collections.Generic;
using LuaFramework;
using Bow.Network;
using Bow.Data;
using Bow.Util;
using Bow.UI;
using Bow.Solider;
using Bow.Event;
using Bow.Animations;
using Bow.Audio;
using Bow.Soldier;
using PublicData.Player;
using PublicData.SocketData;
using PublicData.SocketData.CtoS.Game;

namespace Bow.Scene
{
    public class BattleScenes : MonoBehaviour
    {

        /// <summary>
        /// This is the current skill effect root, and every ball is parented to it.
        /// StartPlaySkillEffect must therefore run before SinglePlaySkillEffect or PlaySkillEffect
        /// spawns a ball.
        /// </summary>
        private GameObject m_skill;
        private static BattleScenes m_instance;

        //初始化
        void Start()
        {
            // Scene objects are found by name, so EffectRoot, EffectCamera, UI_Root and a sibling
            // GameCamera must exist; pooled UI such as the blood bars is parented under
            // AppConfig.UIRoot.
            m_instance = this;
            AppConfig.EffectRoot = GameObject.Find("EffectRoot").transform;
            AppConfig.GameCamera = transform.parent.FindChild("GameCamera");;
            AppConfig.EffectCamera = GameObject.Find("EffectCamera").transform;
            AppConfig.UIRoot = GameObject.Find("UI_Root").transform;

            GUIManager.Instance.ShowScene(GUIManager.Instance.BattleUI);
            AddCastle();

            vp_GlobalEvent<int>.Register(EventName.PlaySkill, OnPlaySkillHandle);
        }

        internal SoldierContext AddSoldier(int team, SoldierInfo info, int posIndex = -1)
        {
            BattleCamp camp = ScenesManager.Instance.ScenesData.GetPlayerCampByTeam(team);
            // The prefab name is PrefabsName.Soldier plus the troop animation, and the living id
            // is appended to the object name so copies of one prefab are told apart.
            GameObject soldier =  ObjectPoolManager.Instance.LoadObjectByName(PrefabsName.Soldier + info.TroopsAnimation, transform.parent, false);
            soldier.name = soldier.name + "_" + info.LivingId;
            //根据兵种类型放置兵
            if (info.SoldierType == (int)SoldierType.Common || info.SoldierType == (int)SoldierType.SpecialUnit)
            {
                // Common and special units enter at the right spawn x on the ground line and
                // dragons higher at their own x. Guards go to a fixed slot, and any other type
                // keeps the pooled object's position.
                soldier.transform.position = new Vector3(ConfigManager.Instance.SoldierRightPosX, -2.7f, -1);
            }
            else if (info.SoldierType == (int)SoldierType.Dragon)
            {
                AudioManager.Instance.Play(AudioName.DragonAppear, true);
                soldier.transform.position = new Vector3(ConfigManager.Instance.DragonRightPosX, 1.03f, -1);
            }
            else if (info.SoldierType == (int)SoldierType.Guard)
            {
                // Only guards use posIndex, which indexes GuardPosVec.
                soldier.transform.position = ConfigManager.Instance.GuardPosVec[posIndex];
                ObjectUtil.AddComponent<DelGuardScript>(soldier);
            }
            // The context is attached after placement and then registered under the team's camp,
            // which is how later lookups by living id find it.
            SoldierContext context = ObjectUtil.AddComponent<SoldierContext>(soldier);
            context.SetSoldierInfo(camp, info, info.LivingId);
            //添加Buff状态
            ObjectUtil.AddComponent<Bow.Soldier.BuffEffectIconGrid>(soldier);
            ScenesManager.Instance.ScenesData.AddSoldierContext(camp, context);
            return context;
        }

        //给自己添加卫士
        internal void AddGuard(GuardInfo info, SoldierInfo soldierInfo)
        {
            SoldierContext context = AddSoldier(info.Team, soldierInfo, info.PosIndex);
            ScenesManager.Instance.ScenesData.AddGuardInfo(info);
            BattleCamp camp = ScenesManager.Instance.ScenesData.GetPlayerCampByTeam(info.Team);
            if (camp == BattleCamp.Self)
            {
                GUIManager.Instance.BattleUI.UpdateSoldierLevel(info.GuardId, SoldierType.Guard);
            }
        }

        internal void PlayGuardUpEffect(int id)
        {
            // The effect sits 1 unit above the guard slot, mirrored on x: a slot at (3, -1) puts
            // it at (-3, 0, 0). The guard's info must already be recorded.
            GameObject effect = AnimationManager.Instance.PlayAnimation(AnimationType.Particle, PrefabsName.GuardUp, 2.0f, null);
            int posIndex = ScenesManager.Instance.ScenesData.GetBattleGuardInfoById(id).PosIndex;
            Vector3 pos = ConfigManager.Instance.GuardPosVec[posIndex];
            effect.transform.position = new Vector3(-1 * pos.x, pos.y + 1f, 0.0f);
        }

        //开始战斗添加城堡，如果可以点击升级之类的，就在这里添加单击事件
        internal void AddCastle()
        {
            List<FightPlayerInfo> list = ScenesManager.Instance.ScenesData.FightData.FightList;
            for (int i = 0; i < list.Count; i++)
            {
                var castle = new CastleInfo();
                // The fight entry matching this account becomes the Self castle and every other
                // entry the Enemy one; the camp name picks the scene object, e.g. "CastleSelf".
                if (ConfigManager.Instance.AccountID == list[i].PlayerID)
                {
                    castle.Camp = BattleCamp.Self;
                }
                else
                {
                    castle.Camp = BattleCamp.Enemy;
                }
                castle.CampLevel = list[i].HostLevel;
                castle.Blood = list[i].Blood;
                castle.MapId = ScenesManager.Instance.ScenesData.FightData.FightMapId;
                BattleCastleScript script = GameObject.Find("Castle" + castle.Camp.ToString()).GetComponent<BattleCastleScript>();
                script.UpdateCastleInfo(castle);
                ScenesManager.Instance.ScenesData.AddCastleScript(castle.Camp, script);
            }
        }

        //清理掉城堡的血，避免投石兵伤到城堡
        internal void ClearCastleBlood(BattleCamp camp)
        {
            // Looked up with team -1 and the camp; the castle's whole current Blood is passed to
            // Dot.
            BattleCastleScript script = ScenesManager.Instance.ScenesData.GetCastleScriptByTeam(-1, camp);
            script.Dot(script.CastleInfo.Blood);
        }

        //隐藏城堡的呼吸灯
        internal void HideCastleAlert()
        {
            // Walks integer values from 0 up to, but not including, BattleCamp.None, casting each
            // one to a camp; each must have a registered castle script.
            for (int i = 0; i < (int)BattleCamp.None; i++)
            {
                BattleCastleScript script = ScenesManager.Instance.ScenesData.GetCastleScriptByTeam(-1, (BattleCamp)i);
                script.HideAlert();
            }
        }


        //把对应Context里面的兵杀掉
        internal void RemoveSoldier(DieData dieData)
        {
            SoldierContext context = ScenesManager.Instance.ScenesData.GetSoldierContextByLivingId(dieData.LivingId);
            if (context != null)
            {
                // Removed from the scene data before Die runs, so lookups during the death no
                // longer return it. A missing context is only logged.
                ScenesManager.Instance.ScenesData.RemoveSoldierContext(context);
                context.Die(dieData);
            }
            else
            {
                Debug.Log("没找到兵的Context！,livingId = " + dieData.LivingId);
            }
        }

        //播放技能出场之类的
        private void OnPlaySkillHandle(int skillId)
        {
            AudioManager.Instance.Play(skillId == 1 ? AudioName.FireSkill : AudioName.IceSkill, true);

            // New players get a local simulation: the start effect plays, then one ball falls at
            // every enemy soldier's x.
            if (ConfigManager.Instance.IsNewPlayer)
            {
                StartUseMagicSCData start = new StartUseMagicSCData();
                start.SkillID = skillId;
                // Locally the tutorial player casts as its own team 1, as its soldiers spawn.
                start.Team = 1;
                StartPlaySkillEffect(start);

                List<SoldierContext> list = ScenesManager.Instance.ScenesData.GetSoldierContextByCamp(-1, BattleCamp.Enemy);
                for (int i = 0; i < list.Count; i++)
                {
                    UseMagicSCData data = new UseMagicSCData();
                    data.SkillID = skillId;
                    data.Team = 1;
                    data.Place = list[i].transform.position.x;
                    // Guards and dragons get a ball with no target, which takes the untargeted
                    // placement; every other enemy is targeted with the fixed attack of 1000 from
                    // AddLivingTest.
                    if (list[i].Info.SoldierType != (int)SoldierType.Guard && list[i].Info.SoldierType != (int)SoldierType.Dragon)
                    {
                        data.LivingIdList = new List<MagicEffectLivingSCData>();
                        data.LivingIdList.Add(AddLivingTest(list[i].LivingId));
                    }
                    SinglePlaySkillEffect(data);
                }
            }
            else
            {
                UseMagicCSData data = new UseMagicCSData();
                data.ID = skillId;
                SocketManager.Instance.Out.SendPlaySkill(data);
            }
        }

        private MagicEffectLivingSCData AddLivingTest(int id)
        {
            MagicEffectLivingSCData data = new MagicEffectLivingSCData();
            data.LivingID = id;
            data.Attack = 1000;
            return data;
        }

        internal void StartPlaySkillEffect(StartUseMagicSCData data)
        {
            SkillInfo skill = ScenesManager.Instance.ScenesData.GetSkillByTeamAndId(data.Team, data.SkillID);

            // Loaded under the game camera's parent and zeroed locally, so the effect sits at that
            // parent's origin; the battle UI also shows the caster camp's skill head effect.
            m_skill = LuaFramework.ObjectPoolManager.Instance.LoadObjectByName("Effect/" + skill.AnimationName, AppConfig.GameCamera.parent,true);
            m_skill.transform.localPosition = Vector3.zero;
            BattleCamp camp = ScenesManager.Instance.ScenesData.GetPlayerCampByTeam(data.Team);
            GUIManager.Instance.BattleUI.AddSkillHeadEffect(camp, skill.HeadSkillEffectName);
        }

        private void SinglePlaySkillEffect(UseMagicSCData data)
        {
            SkillInfo skill = ScenesManager.Instance.ScenesData.GetSkillByTeamAndId(data.Team, data.SkillID);
            // Without targets, GetSkillBallPos places the ball from Place. With targets, only the
            // first entry is used: the ball gets that soldier and attack and starts at Place plus
            // a lead.
            GameObject ball = LuaFramework.ObjectPoolManager.Instance.LoadObjectByName("Effect/" + skill.AnimationName + "Ball", m_skill.transform,true);

            if (data.LivingIdList == null || data.LivingIdList.Count <= 0)
            {
                //如果没有兵士
                float posX = GetSkillBallPos(data.Team, (float)data.Place);
                ball.transform.position = new Vector3(posX, 0f, 0f);
            }
            else
            {
                SkillBallScript script = ball.transform.FindChild("ball").GetComponent<SkillBallScript>();

                SoldierContext target = ScenesManager.Instance.ScenesData.GetSoldierContextByLivingId(data.LivingIdList[0].LivingID);
                script.SetAttackObjectInfo(target, data.LivingIdList[0].Attack);
                BattleCamp camp = ScenesManager.Instance.ScenesData.GetPlayerCampByTeam(data.Team);
                float offX = GetSkillBallOffX(camp, target.CurrentAction, target.Info.Speed);
                float posX = (float)data.Place + offX;
                ball.transform.position = new Vector3(posX, 0f, 0f);  
            }
        }


        //播放技能
        internal void PlaySkillEffect(UseMagicSCData data)
        {
            SkillInfo skill = ScenesManager.Instance.ScenesData.GetSkillByTeamAndId(data.Team,data.SkillID);
            // Without IsEffect, the message only spawns a ball at the mapped position. With
            // IsEffect, nothing is spawned; each listed attack goes to its target's Dot, skipping
            // soldiers no longer in the scene data.
            if (!data.IsEffect)
            {
                GameObject ball = LuaFramework.ObjectPoolManager.Instance.LoadObjectByName("Effect/" + skill.AnimationName + "Ball", m_skill.transform,true);
                float posX = GetSkillBallPos(data.Team, (float)data.Place);
                ball.transform.position = new Vector3(posX, 0f, 0f);             
            }
            else
            {
                if (data.LivingIdList != null)
                {
                    for (int i = 0; i < data.LivingIdList.Count; i++)
                    {
                        SoldierContext target = ScenesManager.Instance.ScenesData.GetSoldierContextByLivingId(data.LivingIdList[i].LivingID);
                        if (target != null)
                        {
                            target.Dot(data.LivingIdList[i].Attack);
                        }
                    }
                }                            
            }
        }

        private float GetSkillBallPos(int team, float place)
        {
            // Self casts land at SoldierLeftPosX plus place, and Enemy casts mirror place against
            // twice SoldierRightPosX. With left -5 and right 5, place 3 gives -2 for Self and 2
            // for Enemy; any other camp gives 0.
            float posX = 0;
            BattleCamp camp = ScenesManager.Instance.ScenesData.GetPlayerCampByTeam(team);
            if (camp == BattleCamp.Self)
            {
                posX = ConfigManager.Instance.SoldierLeftPosX + place;
            }
            else if (camp == BattleCamp.Enemy)
            {
                posX = ConfigManager.Instance.SoldierLeftPosX + (ConfigManager.Instance.SoldierRightPosX * 2 - place);
            }
            return posX;
        }

        internal float GetSkillBallOffX(BattleCamp camp, SoldierAction soldierAction, float speed)
        {
            float offX = 0f;
            // Self casters shift the ball left and Enemy casters right. Only walking targets get a
            // lead: drop time over the fixed step, times speed / 10000. For example, 2 / 0.02 =
            // 100 at speed 50 gives 0.5.
            int direction = camp == BattleCamp.Self ? -1 : 1;
            if (soldierAction != SoldierAction.Walk)
            {
                offX = 0;
            }
            else
            {
                offX = (SkillBallScript.BALLDROPPED_TIME / Time.fixedDeltaTime) * speed / 10000f * direction;
            }
            return offX;
        }

        void OnDestroy()
        {
            // Disconnects the socket unless the current scene type is Login, then drops the skill
            // handler registered in Start.
            if (GameManager.Instance.GameInfo.SceneType != SceneType.Login)
            {
                SocketManager.Instance.DisConnect();
            }
            vp_GlobalEvent<int>.Unregister(EventName.PlaySkill, OnPlaySkillHandle);
        }

        public static BattleScenes Instance
        {
            get
            {
                return m_instance;
            }
        }


        void OnGUI()
        {
        }
    }
}
