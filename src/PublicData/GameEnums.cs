namespace PublicData
{
    /// <summary>
    /// Which part of the game is showing; GameInfo keeps the current one. The default (0) is
    /// Login, the state before any level has been switched to.
    /// </summary>
    public enum SceneType
    {
        /// <summary>Start-up and login, before the main scene.</summary>
        Login = 0,
        /// <summary>The main (home) scene.</summary>
        Main = 1,
        /// <summary>A battle map.</summary>
        Fight = 2,
    }

    /// <summary>
    /// Kind of battle; FightBothSidesData.GameType carries its value.
    /// </summary>
    public enum GameType
    {
        /// <summary>An ordinary player-against-player battle (also the local new-player battle).</summary>
        NormalFight = 1,
    }
}
