/// <summary>
/// Collects resource path strings for prefabs and effects as static fields, so callers read them
/// without creating an instance; the constructor does nothing.
/// </summary>
public class PrefabsName
{
    public PrefabsName()
    {
    }

    /// <summary>
    /// The fields are static but neither readonly nor const, so any code can reassign a path at
    /// runtime.
    /// </summary>
    public static string GameMask = "GameMask";
    /// <summary>
    /// Ends with a slash, so it serves as a folder prefix rather than a full prefab path.
    /// </summary>
    public static string Soldier = "Battle/Soldier/";
    public static string SoldierBlood = "Battle/SoldierBlood";
    public static string BattleView = "Battle/BattleView";
    public static string SoldierCreateBtn = "Battle/SoldierCreateBtn";
    public static string SoldierCreateIcon = "Battle/SoldierCreateIcon";
    public static string ResultView = "Battle/ResultView";
    public static string BloodTextName = "Battle/BloodObject";
    public static string Pickup = "Battle/PickupView";
    public static string SkillBtn = "Battle/SkillBtn";
    public static string BuffGrid = "Battle/BuffGrid";
    /// <summary>
    /// The loading view path points into the Load folder and names a hot update view.
    /// </summary>
    public static string LoadingView = "Load/HotUpdateView";
    public static string AlertView = "AlertView";
    public static string InfoTipsView = "InfoTipsView";
    //探索特效
    public static string SwitchCloud = "Effect/SwitchCloud";
    //怒气特效
    public static string AngerCollect = "Effect/AngerCollect";
    public static string AngerAddLight = "Effect/AngerAddLight";
    public static string AngerOver = "Effect/AngerOver";
    public static string AngerStarLight = "Effect/AngerStarLight";
    //胜利特效
    public static string VictoryEffect = "Effect/victory/VictoryEffect";
    public static string StarParticle = "Effect/victory/StarParticle";

    public static string GuardUp = "Effect/GuardUp";//哨塔升级

    public static string ShowGoods = "Battle/ShowGoods";//战斗中金币

    //战斗中的阴影
    public static string SoldierGhost = "Battle/SoldierGhost";

    public static string CollectGoods = "Battle/CollectGoods";//搜索获得金币
    //城堡警报
    public static string CastleAlert = "CastleAlert";
    /// <summary>
    /// The two wall hit effects share a folder and differ only in their trailing number.
    /// </summary>
    public static string CastleBeAttackName1 = "Effect/BeAttackEffect/BeAttack_Wall1";
    public static string CastleBeAttackName2 = "Effect/BeAttackEffect/BeAttack_Wall2";

    //城堡升级的特效
    public static string GuardUpEffect = "Effect/PlayerUpGrade/Sentry_up";
}
