namespace EvreMex.Plugin.IdeaMap
{
    /// <summary>
    /// 図形の種類
    /// </summary>
    public enum DiagramType
    {
        /// <summary>
        /// 四角
        /// </summary>
        Box,

        /// <summary>
        /// 角が丸い四角
        /// </summary>
        RoundBox,

        /// <summary>
        /// カプセル
        /// </summary>
        Capsule,

        /// <summary>
        /// ダイヤ（ひし形）
        /// </summary>
        Diamond,

        /// <summary>
        /// 楕円
        /// </summary>
        Ellipse,

        /// <summary>
        /// カード
        /// </summary>
        Card,

    }
}
