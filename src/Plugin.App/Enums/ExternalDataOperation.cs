namespace Plugin.App.Enums
{
    /// <summary>
    /// Operation on order external data
    /// </summary>
    public enum ExternalDataOperation
    {
        Add,
        Remove
    }
}
