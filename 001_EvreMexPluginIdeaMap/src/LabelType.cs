/*
 * Line has value zero, so an unset LabelType reads as Line.
 */
namespace EvreMex.Plugin.IdeaMap
{
    /// <summary>
    /// 接続線以外の描画物
    /// </summary>
    public enum LabelType
    {
        Line,

        Box,

        RoundBox,

        Ellipse,

        RightArrow,

        LeftArrow,

        DoubleArrow,
       
    }
}
