namespace Bow.Data.Table
{
    /// <summary>
    /// Text language; the config table's "Language" value is one of these numbers and picks the
    /// language table column that is shown.
    /// </summary>
    public enum TranslateType
    {
        Chinese = 1,
        English = 2,
        Portuguese = 3,
        German = 4,
        Russian = 5,
        Arabic = 6,
        French = 7,
        Spanish = 8,
        Vietnamese = 9,
    }
}
