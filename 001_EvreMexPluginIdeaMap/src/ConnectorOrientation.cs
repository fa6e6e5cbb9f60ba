/*
 * Lists the four directions a connector line can face.
 */
namespace EvreMex.Plugin.IdeaMap
{
    /// <summary>
    /// 接続線の向き
    /// </summary>
    public enum ConnectorOrientation
    {
        Top,

        Left,

        Right,

        Bottom

    }
}
