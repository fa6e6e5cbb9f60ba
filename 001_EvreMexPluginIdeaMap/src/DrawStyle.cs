/*
 * Three drawing styles; Solid comes first, so it is the zero default.
 */
namespace EvreMex.Plugin.IdeaMap
{
    public enum DrawStyle
    {
        Solid,
        Gradation,
        Glass
    }

}
