namespace Plugin.App.Enums
{
    /// <summary>
    /// Numpad button type
    /// </summary>
    public enum ButtonType
    {
        Num,
        Separation,
        Clear
    }
}
