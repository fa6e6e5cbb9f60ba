namespace EvreMex.Plugin.IdeaMap
{
    /// <summary>
    /// コネクタラインの種類
    /// </summary>
    public enum ConnectLineType
    {
        /// <summary>
        /// まっすぐ線
        /// </summary>
        Straight,

        /// <summary>
        /// Connector kind other than Straight; values are 0 and 1 by order.
        /// </summary>
        Snap,

    }
}
