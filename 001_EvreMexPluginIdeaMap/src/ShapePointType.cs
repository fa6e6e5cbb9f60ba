using System;
using System.Windows.Forms;

namespace EvreMex.Plugin.IdeaMap
{
    /// <summary>
    /// 位置型
    /// </summary>
    [Flags]
    public enum ShapePointType
    {
        /// <summary>
        /// No flag set means the pointer is over no part of the shape.
        /// </summary>
        None = 0,

        /// <summary>
        /// 図形移動
        /// </summary>
        Shape   = 1 << 0,

        /// <summary>
        /// 矩形のリサイズ
        /// </summary>
        Size    = 1 << 1,

        /// <summary>
        /// 図形接続用
        /// </summary>
        Connect = 1 << 2,

        /// <summary>
        /// 回転
        /// </summary>
        Rotate  = 1 << 3,

        //リサイズ

        /// <summary>
        /// 左
        /// </summary>
        Left    = 1 << 8, 

        /// <summary>
        /// 上
        /// </summary>
        Top     = 1 << 9,
       
        /// <summary>
        /// 右
        /// </summary>
        Right   = 1 << 10,
       
        /// <summary>
        /// 下
        /// </summary>
        Bottom  = 1 << 11,
      
        /// <summary>
        /// 左上
        /// </summary>
        LeftTop = Left | Top,
        
        /// <summary>
        /// 右上
        /// </summary>
        RightTop = Right | Top,

        /// <summary>
        /// 左下
        /// </summary>
        LeftBottom = Left | Bottom,
       
        /// <summary>
        /// 右下
        /// </summary>
        RightBottom = Right | Bottom

    }

}
