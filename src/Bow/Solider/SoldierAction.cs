namespace Bow.Solider
{
    /// <summary>
    /// What a soldier is doing now.
    /// </summary>
    public enum SoldierAction
    {
        Idle = 0,
        Walk = 1,
        Attack = 2,
        Die = 3,
        Cheer = 4,
    }
}
