using System;
using System.Drawing;

namespace EvreMex.Plugin.IdeaMap
{
	/// <summary>
	/// The base of the boxes and labels: bounds, text, font and colours, the eight resize handles
	/// and the edits that move or resize the bounds.
	/// </summary>
	public class Shape{
		// The font list's first three entries, turned into real fonts when drawn.
		public const string SystemFont = "(System)";
		public const string SansSerif = "(Sans Serif)";
		public const string Serif = "(Serif)";
		// Resize handles sit inside the rectangle, so the connect pads outside it never overlap them.
		private const float thumbsz = 6;
		protected RectangleF rect;
		protected string text;
		protected string fontname;
		protected Color bgcolor;
		protected Color fgcolor;
		protected Color lncolor;

		public RectangleF Bounds{
			get{ return rect; }
			set{ rect = value; }
		}
		public string Text{
			get{ return text; }
			set{ text = value; }
		}
		public string FontName{
			get{ return fontname; }
			set{ fontname = value; }
		}
		public Color BGColor{
			get{ return bgcolor; }
			set{ bgcolor = value; }
		}
		public Color FGColor{
			get{ return fgcolor; }
			set{ fgcolor = value; }
		}
		public Color LineColor{
			get{ return lncolor; }
			set{ lncolor = value; }
		}
		/// <summary>
		/// The eight resize handles: top-left, top, top-right, left, right, bottom-left, bottom,
		/// bottom-right.
		/// </summary>
		public static RectangleF[] GetThumbRects(RectangleF rc){
			float l = rc.Left, c = rc.Left+(rc.Width-thumbsz)/2, r = rc.Right-thumbsz;
			float t = rc.Top, m = rc.Top+(rc.Height-thumbsz)/2, b = rc.Bottom-thumbsz;
			return new RectangleF[]{
				new RectangleF(l, t, thumbsz, thumbsz), new RectangleF(c, t, thumbsz, thumbsz), new RectangleF(r, t, thumbsz, thumbsz),
				new RectangleF(l, m, thumbsz, thumbsz), new RectangleF(r, m, thumbsz, thumbsz),
				new RectangleF(l, b, thumbsz, thumbsz), new RectangleF(c, b, thumbsz, thumbsz), new RectangleF(r, b, thumbsz, thumbsz)
			};
		}
		private static readonly ShapePointType[] thumbtypes = {
			ShapePointType.LeftTop, ShapePointType.Top, ShapePointType.RightTop,
			ShapePointType.Left, ShapePointType.Right,
			ShapePointType.LeftBottom, ShapePointType.Bottom, ShapePointType.RightBottom
		};
		/// <summary>
		/// On a handle, Size with its sides; elsewhere inside the rectangle, Shape; else None.
		/// </summary>
		public static ShapePointType GetShapePointType(RectangleF rc, Point pt){
			RectangleF[] thumbs = GetThumbRects(rc);
			for(int i=0; i<8; i++){
				if(thumbs[i].Contains(pt)) return ShapePointType.Size|thumbtypes[i];
			}
			return rc.Contains(pt) ? ShapePointType.Shape : ShapePointType.None;
		}
		public virtual void DrawThumb(Graphics g, RectangleF bounds){
			SolidBrush brush = new SolidBrush(Color.Gray);
			g.FillRectangles(brush, GetThumbRects(bounds));
			brush.Dispose();
		}
		/// <summary>
		/// Moves each edge by its amount. An edge dragged past the opposite one keeps the rectangle
		/// normal, and the handle being dragged flips to the other side through ptype.
		/// </summary>
		public virtual void Inflate(ref ShapePointType ptype, int left, int top, int right, int bottom){
			float l = rect.Left+left, t = rect.Top+top, r = rect.Right+right, b = rect.Bottom+bottom;
			if(l > r){
				float w = l; l = r; r = w;
				ptype ^= ShapePointType.Left|ShapePointType.Right;
			}
			if(t > b){
				float w = t; t = b; b = w;
				ptype ^= ShapePointType.Top|ShapePointType.Bottom;
			}
			rect = RectangleF.FromLTRB(l, t, r, b);
		}
		public void Offset(float dx, float dy){
			rect.Offset(dx, dy);
		}
		/// <summary>
		/// Keeps the shape inside the canvas and, with snap on, puts its edges on the grid.
		/// </summary>
		public void Adjust(int side, bool snap, int grid){
			if(snap){
				float l = (float)Math.Round(rect.Left/grid)*grid, t = (float)Math.Round(rect.Top/grid)*grid;
				float r = (float)Math.Round(rect.Right/grid)*grid, b = (float)Math.Round(rect.Bottom/grid)*grid;
				rect = RectangleF.FromLTRB(l, t, Math.Max(r, l+grid), Math.Max(b, t+grid));
			}
			rect.Width = Math.Min(rect.Width, side);
			rect.Height = Math.Min(rect.Height, side);
			rect.X = Math.Max(0, Math.Min(rect.X, side-rect.Width));
			rect.Y = Math.Max(0, Math.Min(rect.Y, side-rect.Height));
			OnBoundsChanged();
		}
		/// <summary>
		/// Called when Adjust, an align or a same-size edit has changed the bounds.
		/// </summary>
		protected virtual void OnBoundsChanged(){
		}
		public void SetLeft(float x){
			rect.X = x;
			OnBoundsChanged();
		}
		public void SetRight(float x){
			rect.X = x-rect.Width;
			OnBoundsChanged();
		}
		public void SetTop(float y){
			rect.Y = y;
			OnBoundsChanged();
		}
		public void SetBottom(float y){
			rect.Y = y-rect.Height;
			OnBoundsChanged();
		}
		public void SetWidth(float w){
			rect.Width = w;
			OnBoundsChanged();
		}
		public void SetHeight(float h){
			rect.Height = h;
			OnBoundsChanged();
		}
	}
}
