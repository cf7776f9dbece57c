namespace Com.TheFallenGames.OSA.Core
{
    /// <summary>
    /// Used to let the adapter know how the items are changed, upon calling insertion/removal/reset functions
    /// </summary>
    public enum ItemCountChangeMode
    {
        /// <summary>
        /// Values are signed: INSERT is +1, REMOVE is -1, and RESET is zero.
        /// </summary>
        RESET = 0,
        INSERT = 1,
        REMOVE = -1
    }
}
