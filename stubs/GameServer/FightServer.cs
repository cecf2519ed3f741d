// Stand-in for the game's battle server (a plain stand-in; not the real server).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Bow.Data;
using Bow.Data.Table;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PublicData.Player;
using PublicData.SocketData;
using PublicLibrary.Helper;
using ServerLibrary;

namespace GameServer
{
    /// <summary>
    /// Answers the fight client's requests from the tables and keeps, per account, what it has
    /// sent of the battle, so a reconnect can be answered. Packets with other codes (the main
    /// client's) are only printed. Nothing runs by itself except the answers that come due later
    /// (match found, soldier ready, skill damage).
    /// </summary>
    public class FightServer : IRecvHandler
    {
        #region Field
        /// <summary>Team of the requesting player and of the opponent.</summary>
        private const int SelfTeam = 1, EnemyTeam = 2;
        /// <summary>Gold per second of the battle timer, castle guard places, queue length.</summary>
        private const int AddGoldNum = 5, GuardPosCount = 3, MaxQueue = 5;
        /// <summary>The client starts its battle timer this many seconds after the battle loads.</summary>
        private const int TimerDelay = 5;
        /// <summary>RemoveGuard reason of an upgrade: anything but ChangeGuard refunds nothing.</summary>
        private const int RemoveForUpgrade = 2;

        private readonly object m_lock = new object();
        private readonly BaseServer m_server;
        private readonly Dictionary<int, SoldierInfo> m_soldiers;
        private readonly Dictionary<int, SoldierUpgradeInfo> m_upgrades;
        private readonly Dictionary<int, MagicInfo> m_skills;
        private readonly Dictionary<string, string> m_config;
        private readonly Dictionary<long, Battle> m_battles = new Dictionary<long, Battle>();
        private readonly List<KeyValuePair<DateTime, Action>> m_due = new List<KeyValuePair<DateTime, Action>>();
        private readonly Random m_random = new Random();
        private int m_gameId;
        private bool m_running;

        /// <summary>Time a pick-up waits for its match (a cancel within it is accepted).</summary>
        public TimeSpan MatchTime = TimeSpan.FromSeconds(3);

        /// <summary>Where the received and sent packets are printed.</summary>
        public Action<string> Log = Console.WriteLine;
        #endregion

        /// <summary>
        /// A server reading the tables (troops_sc, fight_sc, config_sc) from tablesPath.
        /// </summary>
        public FightServer(string tablesPath)
        {
            SoldierData soldierData = Load<SoldierData>(tablesPath, "troops_sc");
            FightData fightData = Load<FightData>(tablesPath, "fight_sc");
            m_soldiers = soldierData.SoldierInfoDic;
            m_upgrades = soldierData.SoldierUpInfoDic;
            m_skills = fightData.SkillDic;
            m_config = Load<ConfigData>(tablesPath, "config_sc").ConfigDic;
            m_server = new BaseServer(this);
        }

        #region 主体功能
        /// <summary>
        /// Listens on the loopback port (0 picks one) and starts the clock of due answers; returns
        /// the port.
        /// </summary>
        public int Start(int port)
        {
            m_server.Start(port);
            m_running = true;
            Thread thread = new Thread(RunDue);
            thread.IsBackground = true;
            thread.Start();
            return m_server.Port;
        }

        /// <summary>
        /// Stops listening, closes the clients and the clock.
        /// </summary>
        public void Stop()
        {
            m_running = false;
            m_server.Stop();
        }

        /// <summary>
        /// A typed line "code sub-code {json}" (sub-code -1 or any for codes other than 3): sent as
        /// is to every client and remembered by every battle. Returns false for a line that does
        /// not parse.
        /// </summary>
        public bool SendLine(string line)
        {
            string[] parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            short code;
            int sub;
            JObject msg;
            try
            {
                code = short.Parse(parts[0]);
                sub = int.Parse(parts[1]);
                msg = parts.Length > 2 ? JObject.Parse(parts[2]) : new JObject();
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is JsonException || e is OverflowException)
            {
                Log("bad line (code sub-code {json}): " + line);
                return false;
            }
            lock (m_lock)
            {
                foreach (Battle battle in m_battles.Values)
                {
                    try
                    {
                        Remember(battle, code, sub, (JObject)msg.DeepClone());
                    }
                    catch (Exception e) when (e is ArgumentException || e is InvalidCastException || e is KeyNotFoundException || e is NullReferenceException || e is FormatException)
                    {
                        Log("not kept for reconnect (" + e.Message + "): " + line);
                    }
                }
                foreach (BaseClient client in m_server.Clients)
                {
                    Send(client, 0, code, sub, parts.Length > 2 ? parts[2] : "");
                }
            }
            return true;
        }

        /// <summary>
        /// One request from a client, on its receive thread.
        /// </summary>
        public void OnRecvPacket(Packet pkg, BaseClient client, BaseServer server)
        {
            int sub = pkg.Code == 3 ? pkg.ReadByte() : -1;
            string text = Encoding.UTF8.GetString(pkg.ReadBytes());
            Log("recv " + pkg.Code + " " + sub + " from " + pkg.ClientID + ": " + text);
            if (pkg.Code != 2 && pkg.Code != 3 && pkg.Code != 5)
            {
                return;
            }
            lock (m_lock)
            {
                try
                {
                    Answer(pkg.Code, sub, pkg.ClientID, client, text.Length > 0 ? JObject.Parse(text) : new JObject());
                }
                catch (Exception e)
                {
                    Log("not answered: " + e.Message);
                }
            }
        }

        private void Answer(short code, int sub, long account, BaseClient client, JObject req)
        {
            Battle battle;
            m_battles.TryGetValue(account, out battle);
            if (code == 2)
            {
                PickUp(account, client);
            }
            else if (code == 5)
            {
                bool pending = battle != null && battle.Info == null;
                if (pending)
                {
                    m_battles.Remove(account);
                }
                Send(client, account, 5, -1, new JObject { ["IsCancel"] = pending });
            }
            else if (battle != null && battle.Info != null && !battle.Over)
            {
                battle.Conn = client;
                Answer(battle, sub, req);
            }
        }
        #endregion

        #region 应答
        /// <summary>
        /// A new battle for the account; the match (FightInfo) is sent after MatchTime unless
        /// cancelled.
        /// </summary>
        private void PickUp(long account, BaseClient client)
        {
            Battle battle = new Battle { Account = account, Conn = client };
            m_battles[account] = battle;
            Later(MatchTime, () =>
            {
                if (m_battles.TryGetValue(account, out Battle b) && b == battle)
                {
                    battle.Info = FightInfo(account);
                    battle.Start = DateTime.UtcNow;
                    battle.Blood = (int)battle.Info["FightList"][0]["Blood"];
                    battle.EnemyBlood = (int)battle.Info["FightList"][1]["Blood"];
                    foreach (JObject s in battle.Info["FightList"][0]["FightSoldierList"])
                    {
                        battle.Left[(int)s["ID"]] = (int)s["Count"];
                    }
                    Send(battle.Conn, account, 2, -1, battle.Info);
                }
            });
        }

        /// <summary>
        /// The answer to a fight request with sub-code sub.
        /// </summary>
        private void Answer(Battle b, int sub, JObject req)
        {
            int id = (int)(req["ID"] ?? 0);
            switch (sub)
            {
                case 15:
                    // Bought when the player still has one left and the queue has room; built
                    // after its ready time, the queue one after the other.
                    bool ok = m_soldiers.ContainsKey(id) && b.Left.TryGetValue(id, out int left) && left > 0
                        && b.Queue.Count < MaxQueue && m_soldiers[id].SoldierType != (int)SoldierType.Guard;
                    SendTo(b, 15, new JObject { ["ID"] = id, ["IsOK"] = ok });
                    if (ok)
                    {
                        b.Queue.Add(id);
                        if (b.Queue.Count == 1)
                        {
                            BuildHead(b);
                        }
                    }
                    break;
                case 11:
                    SendTo(b, 11, NewGuard(b, id, (int)req["GuardPlace"]));
                    break;
                case 5:
                    JObject guard = b.Guards.GetValueOrDefault(id);
                    SoldierUpgradeInfo next = guard == null ? null
                        : m_upgrades.Values.FirstOrDefault(u => u.OldSoldierID == (int)guard["Id"]);
                    SendTo(b, 5, new JObject { ["UpgradeSuccess"] = next != null, ["LivingId"] = id,
                        ["GuardId"] = next != null ? next.SoldierID : guard == null ? 0 : (int)guard["Id"], ["Team"] = SelfTeam });
                    if (next != null)
                    {
                        // The upgraded guard replaces the old one at its place.
                        SendTo(b, 4, new JObject { ["RemoveMode"] = RemoveForUpgrade, ["GoldNum"] = 0, ["GuardId"] = guard["Id"], ["LivingId"] = id });
                        SendTo(b, 11, NewGuard(b, next.SoldierID, (int)guard["PosIndex"]));
                    }
                    break;
                case 4:
                    if (b.Guards.TryGetValue(id, out JObject removed))
                    {
                        SendTo(b, 4, new JObject { ["RemoveMode"] = (int)GuardRemoveReason.ChangeGuard, ["GoldNum"] = m_upgrades[(int)removed["Id"]].DelGold,
                            ["GuardId"] = removed["Id"], ["LivingId"] = id });
                    }
                    break;
                case 6:
                    CastSkill(b, id);
                    break;
                case 16:
                    // From the main scene the battle is loaded again first, then rebuilt.
                    if (req["FightingFlag"] != null && !(bool)req["FightingFlag"])
                    {
                        Send(b.Conn, b.Account, 2, -1, b.Info);
                        Later(TimeSpan.FromSeconds(2), () => SendTo(b, 16, ReconnectInfo(b)));
                    }
                    else
                    {
                        SendTo(b, 16, ReconnectInfo(b));
                    }
                    break;
            }
        }

        /// <summary>
        /// Starts building the queue's first soldier: CreateSoldier after its ready time, then the
        /// next.
        /// </summary>
        private void BuildHead(Battle b)
        {
            b.HeadStart = DateTime.UtcNow;
            int id = b.Queue[0];
            Later(TimeSpan.FromMilliseconds(m_soldiers[id].ReadyTime), () =>
            {
                if (b.Over || b.Queue.Count == 0)
                {
                    return;
                }
                b.Queue.RemoveAt(0);
                SendTo(b, 1, NewSoldier(b, id, SelfTeam));
                if (b.Queue.Count > 0)
                {
                    BuildHead(b);
                }
            });
        }

        /// <summary>
        /// StartUseMagic, the falling balls, then (when they land) the damage to up to
        /// EffectMaxCount enemy soldiers and the deaths it causes.
        /// </summary>
        private void CastSkill(Battle b, int skillId)
        {
            MagicInfo skill;
            if (!m_skills.TryGetValue(skillId, out skill))
            {
                return;
            }
            SendTo(b, 9, new JObject { ["Team"] = SelfTeam, ["SkillID"] = skillId });
            // The balls fall spread over the field, whose places run from 0 to twice the
            // soldiers' start x (ConfigManager.SoldierRightPosX, 8.506).
            double field = 2 * 8.506;
            for (int i = 0; i < skill.SKillMinCount; i++)
            {
                SendTo(b, 6, new JObject { ["Team"] = SelfTeam, ["SkillID"] = skillId, ["ElementID"] = i, ["IsEffect"] = false,
                    ["Place"] = Math.Round(field * (i + 1) / (skill.SKillMinCount + 1), 2), ["LivingIdList"] = new JArray() });
            }
            Later(TimeSpan.FromSeconds(SkillBallScript.BALLDROPPED_TIME), () =>
            {
                JArray hits = new JArray();
                List<JObject> dead = new List<JObject>();
                foreach (JObject s in b.Soldiers.Values.Where(s => (int)s["Team"] == EnemyTeam).Take(skill.EffectMaxCount))
                {
                    int attack = m_random.Next(skill.MinValue, skill.MaxValue + 1);
                    hits.Add(new JObject { ["LivingID"] = s["LivingId"], ["Attack"] = attack });
                    s["CurrentBlood"] = (int)s["CurrentBlood"] - attack;
                    if ((int)s["CurrentBlood"] <= 0)
                    {
                        dead.Add(s);
                    }
                }
                SendTo(b, 6, new JObject { ["Team"] = SelfTeam, ["SkillID"] = skillId, ["ElementID"] = 0, ["IsEffect"] = true,
                    ["Place"] = 0, ["LivingIdList"] = hits });
                foreach (JObject s in dead)
                {
                    SoldierInfo info = m_soldiers[(int)s["Id"]];
                    SendTo(b, 8, new JObject { ["Type"] = s["Type"], ["Id"] = s["Id"], ["Team"] = s["Team"], ["LivingId"] = s["LivingId"],
                        ["Gold"] = info.GoldMax, ["Power"] = info.PowerMax, ["IsMagicKill"] = true, ["Box"] = 0 });
                }
            });
        }

        /// <summary>
        /// CreateSoldier of a new soldier with the table's stats.
        /// </summary>
        private JObject NewSoldier(Battle b, int id, int team)
        {
            SoldierInfo info = m_soldiers[id];
            return new JObject { ["Type"] = info.SoldierType, ["Id"] = id, ["LivingId"] = ++b.LastLivingId, ["Team"] = team,
                ["Attack"] = info.Attack, ["Defence"] = info.Defense, ["Blood"] = info.Blood };
        }

        /// <summary>
        /// CreateGuard of a new guard of the player at place posIndex.
        /// </summary>
        private JObject NewGuard(Battle b, int id, int posIndex)
        {
            JObject guard = NewSoldier(b, id, SelfTeam);
            guard["PosIndex"] = posIndex;
            return guard;
        }

        /// <summary>
        /// Everything of the battle that has been sent and still stands.
        /// </summary>
        private JObject ReconnectInfo(Battle b)
        {
            int elapsed = Math.Max(0, (int)(DateTime.UtcNow - b.Start).TotalSeconds - TimerDelay);
            int fightTime = int.Parse(m_config["Game_FightTime"]);
            JArray wait = new JArray(b.Queue.Skip(1));
            int waitTime = b.Queue.Count == 0 ? 0
                : Math.Max(0, m_soldiers[b.Queue[0]].ReadyTime - (int)(DateTime.UtcNow - b.HeadStart).TotalMilliseconds);
            return new JObject
            {
                ["SoldierList"] = new JArray(b.Soldiers.Values),
                ["WalkSoldierList"] = new JArray(b.Walks.Values.Where(w => b.Soldiers.ContainsKey((int)w["LivingId"]))),
                ["GuardList"] = new JArray(b.Guards.Values),
                ["EffectList"] = new JArray(b.Effects.Values),
                ["WaitInfo"] = new JObject { ["FirstID"] = b.Queue.Count > 0 ? b.Queue[0] : 0, ["WaitTime"] = waitTime, ["WaitList"] = wait },
                ["UseSoldierCountList"] = new JArray(b.Used.Select(p => new JObject { ["ID"] = p.Key, ["Count"] = p.Value })),
                ["Blood"] = b.Blood,
                ["EnemyBlood"] = b.EnemyBlood,
                ["Gold"] = b.Gold + AddGoldNum * Math.Min(elapsed, fightTime),
                ["Power"] = b.Power,
                ["BoxCount"] = b.Box,
                ["GameRemainTime"] = Math.Max(0, fightTime - elapsed),
            };
        }

        /// <summary>
        /// The battle data of the account (team 1) and an opponent (team 2): both sides' soldiers
        /// and castle blood from the config table, all skills of the fight table, and the limits
        /// (per kind for troops, per type for knights and dragons) as many as the soldiers given.
        /// </summary>
        private JObject FightInfo(long account)
        {
            return new JObject
            {
                ["GameType"] = 1,
                ["GameID"] = ++m_gameId,
                ["FightMapId"] = 1,
                ["FightList"] = new JArray(
                    Player(account, SelfTeam, "Player", m_config["NewPlayer_SelfSoldier"], m_config["NewPlayer_SelfBlood"]),
                    Player(account + 1, EnemyTeam, "Opponent", m_config["NewPlayer_EnemySoldier"], m_config["NewPlayer_EnemyBlood"])),
            };
        }

        private JObject Player(long id, int team, string name, string soldiers, string blood)
        {
            JArray list = new JArray();
            Dictionary<int, int> troops = new Dictionary<int, int>(), dragons = new Dictionary<int, int>();
            foreach (string pair in soldiers.Split('|'))
            {
                SoldierInfo info = m_soldiers[int.Parse(pair.Split(',')[0])];
                int count = int.Parse(pair.Split(',')[1]);
                list.Add(new JObject { ["ID"] = info.Id, ["Count"] = count, ["DisplayOrder"] = info.DisplayOrder });
                SoldierType type = (SoldierType)info.SoldierType;
                Dictionary<int, int> limits = type == SoldierType.Troops ? troops : type == SoldierType.Knight || type == SoldierType.Dragon ? dragons : null;
                int key = type == SoldierType.Troops ? (int)info.KindType : info.SoldierType;
                if (limits != null)
                {
                    limits[key] = limits.GetValueOrDefault(key) + count;
                }
            }
            return new JObject
            {
                ["PlayerID"] = id, ["Blood"] = int.Parse(blood), ["Team"] = team, ["HostLevel"] = 1, ["GuardPosCount"] = GuardPosCount,
                ["HeadId"] = team, ["CupCount"] = 0, ["AddGoldNum"] = AddGoldNum, ["PlayerName"] = name,
                ["SkillList"] = new JArray(m_skills.Values.Select(s => new JObject { ["ID"] = s.MagicId, ["CostPower"] = s.CostPower,
                    ["Name"] = s.Name, ["IconName"] = s.IconName, ["AnimationName"] = s.AnimationName, ["HeadSkillEffectName"] = s.HeadSkillEffect })),
                ["FightSoldierList"] = list,
                ["TroopsLimitCountDic"] = new JArray(troops.Select(p => new JObject { ["ID"] = p.Key, ["Count"] = p.Value })),
                ["DragonKnightLimitCountDic"] = new JArray(dragons.Select(p => new JObject { ["ID"] = p.Key, ["Count"] = p.Value })),
            };
        }
        #endregion

        #region 记录
        /// <summary>
        /// Keeps what a fight message sent to the battle changes: soldiers, guards, walks, buffs,
        /// counts, gold, anger, boxes and the end.
        /// </summary>
        private void Remember(Battle b, int code, int sub, JObject msg)
        {
            if (code != 3)
            {
                return;
            }
            int living = (int)(msg["LivingId"] ?? msg["LivingID"] ?? 0);
            int team = (int)(msg["Team"] ?? 0);
            b.LastLivingId = Math.Max(b.LastLivingId, living);
            switch (sub)
            {
                case 1:
                    msg["CurrentBlood"] = msg["Blood"];
                    b.Soldiers[living] = msg;
                    break;
                case 11:
                    b.Guards[living] = msg;
                    if (team == SelfTeam)
                    {
                        b.Gold -= m_upgrades[(int)msg["Id"]].CostGold;
                    }
                    break;
                case 15:
                    if ((bool)msg["IsOK"])
                    {
                        int id = (int)msg["ID"];
                        b.Left[id] = b.Left.GetValueOrDefault(id) - 1;
                        b.Used[id] = b.Used.GetValueOrDefault(id) + 1;
                        b.Gold -= m_soldiers[id].CostGold;
                    }
                    break;
                case 2:
                    b.Walks[living] = msg;
                    break;
                case 4:
                    b.Guards.Remove(living);
                    if ((int)msg["RemoveMode"] == (int)GuardRemoveReason.ChangeGuard)
                    {
                        b.Gold += m_upgrades[(int)msg["GuardId"]].DelGold;
                    }
                    break;
                case 8:
                    b.Soldiers.Remove(living);
                    b.Guards.Remove(living);
                    if (team == SelfTeam)
                    {
                        b.Power += (int)(msg["Power"] ?? 0);
                    }
                    else
                    {
                        b.Box += (int)(msg["Box"] ?? 0);
                        b.Gold += (int)(msg["Gold"] ?? 0);
                    }
                    break;
                case 9:
                    if (team == SelfTeam && m_skills.ContainsKey((int)msg["SkillID"]))
                    {
                        b.Power -= m_skills[(int)msg["SkillID"]].CostPower;
                    }
                    break;
                case 12:
                    string key = team + ":" + msg["EffectType"];
                    if ((bool)msg["IsAdd"])
                    {
                        b.Effects[key] = msg;
                    }
                    else
                    {
                        b.Effects.Remove(key);
                    }
                    break;
                case 10:
                    b.Over = true;
                    b.Queue.Clear();
                    break;
            }
        }

        /// <summary>
        /// Sends a fight message (code 3) to the battle's client and remembers it.
        /// </summary>
        private void SendTo(Battle b, int sub, JObject msg)
        {
            Remember(b, 3, sub, msg);
            Send(b.Conn, b.Account, 3, sub, msg);
        }

        private void Send(BaseClient client, long account, short code, int sub, JObject msg)
        {
            Send(client, account, code, sub, msg.ToString(Formatting.None));
        }

        private void Send(BaseClient client, long account, short code, int sub, string text)
        {
            Packet pkg = new Packet(code);
            pkg.ClientID = account;
            if (code == 3)
            {
                pkg.WriteByte((byte)sub);
            }
            pkg.Write(Encoding.UTF8.GetBytes(text));
            Log("send " + code + " " + sub + " to " + account + ": " + text);
            m_server.SendTCP(client, pkg);
        }

        /// <summary>
        /// Runs action (under the lock) once delay has passed.
        /// </summary>
        private void Later(TimeSpan delay, Action action)
        {
            m_due.Add(new KeyValuePair<DateTime, Action>(DateTime.UtcNow + delay, action));
        }

        private void RunDue()
        {
            while (m_running)
            {
                Thread.Sleep(20);
                lock (m_lock)
                {
                    List<KeyValuePair<DateTime, Action>> due = m_due.Where(d => d.Key <= DateTime.UtcNow).ToList();
                    m_due.RemoveAll(d => due.Contains(d));
                    foreach (KeyValuePair<DateTime, Action> d in due)
                    {
                        try
                        {
                            d.Value();
                        }
                        catch (Exception e)
                        {
                            Log("not sent: " + e.Message);
                        }
                    }
                }
            }
        }

        private static T Load<T>(string path, string name) where T : TableData
        {
            T table = JsonHelper.JsonParseClass<T>(File.ReadAllBytes(Path.Combine(path, name + ".json")));
            table.TransforListData();
            return table;
        }
        #endregion

        /// <summary>
        /// One account's battle as sent so far.
        /// </summary>
        private class Battle
        {
            public long Account;
            public BaseClient Conn;
            /// <summary>The FightInfo sent; null while the match is pending.</summary>
            public JObject Info;
            public DateTime Start, HeadStart;
            public bool Over;
            public int LastLivingId, Blood, EnemyBlood, Gold, Power, Box;
            public Dictionary<int, JObject> Soldiers = new Dictionary<int, JObject>();
            public Dictionary<int, JObject> Guards = new Dictionary<int, JObject>();
            public Dictionary<int, JObject> Walks = new Dictionary<int, JObject>();
            public Dictionary<string, JObject> Effects = new Dictionary<string, JObject>();
            public Dictionary<int, int> Left = new Dictionary<int, int>();
            public Dictionary<int, int> Used = new Dictionary<int, int>();
            public List<int> Queue = new List<int>();
        }
    }
}
