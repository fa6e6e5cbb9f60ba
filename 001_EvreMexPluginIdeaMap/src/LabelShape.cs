/*
 * Keeps a label's unrotated rectangle plus an angle in degrees, and handles everything rotation
 * touches. This covers drawing through a rotated transform, the rotated corners and their bounding
 * box, and hit tests done by turning the point back into the unrotated frame. Resize and rotate
 * handles come from the base handle rectangles. DrawThumb and GetPointType both rotate them about
 * the label's centre, so what is drawn matches what is hit.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace EvreMex.Plugin.IdeaMap{
	public class LabelShape : Shape{
		/// <summary>
		/// Outward diagonal offset of each rotate handle from its corner resize handle.
		/// </summary>
		private const int rthumbmgn = 8;
		protected int angle;
		protected LabelType type;
		public int Angle{
			get{ return angle; }
			set{ angle = value; }
		}
		public LabelType Type{
			get{ return type; }
			set{ type = value; }
		}
		public LabelShape(){
			angle = 0;
			type = LabelType.Box;
			fontname = SystemFont;
			fgcolor = Color.Black;
			bgcolor = Color.White;
			lncolor = Color.Black;
		}
		/// <summary>
		/// Moves the origin to the centre of rect and rotates there, then draws with bounds centred
		/// on that origin, so the label turns about its own centre. Only the size of bounds is
		/// used. The caller's transform is put back afterwards.
		/// </summary>
		public void Draw(Graphics g, RectangleF bounds, bool drawtransboder){
			float gx = rect.Left+rect.Width/2;
			float gy = rect.Top+rect.Height/2;
			Matrix backup = g.Transform;
			Matrix revised = backup.Clone();
			// Prepend order means points are rotated first and then shifted to the centre.
			revised.Translate(gx, gy, MatrixOrder.Prepend);
			revised.Rotate(angle, MatrixOrder.Prepend);
			bounds.X = -rect.Width/2;
			bounds.Y = -rect.Height/2;
			g.Transform = revised;
			LabelDraw.Draw(g, bounds, type, fontname, text,
				fgcolor, bgcolor, lncolor, drawtransboder);
			g.Transform = backup;
			revised.Dispose();
			backup.Dispose();
		}
		public PointF[] GetRotatedPoints(){
			return GetRotatedPoints(angle, rect);
		}
        /// <summary>
        /// Returns the corners in the order top-left, top-right, bottom-right, bottom-left, turned
        /// by angle degrees about the centre. With y pointing down, a positive angle turns
        /// clockwise, as Graphics.Rotate does. For angle 90, rect (0, 0, 10, 4) and centre (5, 2),
        /// the top-left corner (0, 0) goes to (7, -3).
        /// </summary>
        public static PointF[] GetRotatedPoints(int angle, RectangleF rect, double center_x, double center_y){
            double dang= angle*Math.PI/180;
            PointF[] pts=new PointF[4];
            pts[0]=new PointF(rect.Left, rect.Top);
            pts[1]=new PointF(rect.Right, rect.Top);
            pts[2]=new PointF(rect.Right, rect.Bottom);
            pts[3]=new PointF(rect.Left, rect.Bottom);
            for(int i=0;i<4;i++){
                double tx=pts[i].X-center_x;
                double ty=pts[i].Y-center_y;
                double cx=tx*Math.Cos(dang)-ty*Math.Sin(dang);
                double cy=tx*Math.Sin(dang)+ty*Math.Cos(dang);
                pts[i].X=(float)(cx+center_x);
                pts[i].Y=(float)(cy+center_y);
            }
            return pts;
        }
		public static PointF[] GetRotatedPoints(int angle, RectangleF rect){
			double chw = (double)rect.Width/2;
			double chh = (double)rect.Height/2;
			double gx = rect.Left+chw;
			double gy = rect.Top+chh;
            return GetRotatedPoints(angle,rect,gx,gy);
        }

		/// <summary>
		/// Axis-aligned box around the rotated corners; a 10 x 4 rect at the origin turned 90
		/// degrees gives (3, -3) to (7, 7).
		/// </summary>
		public RectangleF RotateBounds{
			get{
				PointF[] pts = this.GetRotatedPoints();
				float left = float.MaxValue;
				float top = float.MaxValue;
				float right = float.MinValue;
				float bottom = float.MinValue;
				for(int i=0; i<4; i++){
					left = Math.Min(left, pts[i].X);
					top = Math.Min(top, pts[i].Y);
					right = Math.Max(right, pts[i].X);
					bottom = Math.Max(bottom, pts[i].Y);
				}
				return RectangleF.FromLTRB(left, top, right, bottom);
			}
		}
        /// <summary>
        /// Turns the point by -angle about (cx, cy) back into the unrotated frame and tests it
        /// against the plain rectangle.
        /// </summary>
        public static bool Contains(RectangleF rect, int angle, Point pt, double cx, double cy){
            double px = pt.X-cx;
            double py = pt.Y-cy;
            double ang = -angle*Math.PI/180;
            double x = px*Math.Cos(ang) - py*Math.Sin(ang);
            double y = px*Math.Sin(ang) + py*Math.Cos(ang);
            float fx = (float)(x + cx), fy = (float)(y + cy);
            return rect.Contains(fx, fy);
        }
        public static bool Contains(RectangleF rect, int angle, Point pt) {
            double cx = rect.Left + rect.Width / 2;
            double cy = rect.Top + rect.Height / 2;
            return Contains(rect, angle, pt, cx, cy);
        }
		/// <summary>
		/// Handles are turned about the label's centre rather than their own, because they rotate
		/// with the label. The switch assumes the base handle order top-left, top, top-right, left,
		/// right, bottom-left, bottom, bottom-right. Resize handles count only where they overlap
		/// the label. Outside it, only the corner rotate handles are tried.
		/// </summary>
		public ShapePointType GetPointType(Point pt){
			if(this.Contains(pt)){
				RectangleF[] thumbrect = GetThumbRects(rect);
				double cx = rect.Left + (rect.Width/2);
				double cy = rect.Top + (rect.Height/2);
				for(int i=0;i<8;i++){
					if(Contains(thumbrect[i], angle, pt, cx, cy)){
						switch(i){
							case 0:
								return ShapePointType.Size|ShapePointType.Left|ShapePointType.Top;
							case 1:
								return ShapePointType.Size|ShapePointType.Top;
							case 2:
								return ShapePointType.Size|ShapePointType.Top|ShapePointType.Right;
							case 3:
								return ShapePointType.Size|ShapePointType.Left;
							case 4:
								return ShapePointType.Size|ShapePointType.Right;
							case 5:
								return ShapePointType.Size|ShapePointType.Left|ShapePointType.Bottom;
							case 6:
								return ShapePointType.Size|ShapePointType.Bottom;
							case 7:
								return ShapePointType.Size|ShapePointType.Right|ShapePointType.Bottom;
						}
					}
				}
				return ShapePointType.Shape;
			}else{
				RectangleF[] thumbrect = GetRotateThumbRects(GetThumbRects(rect));
				double cx = rect.Left + (rect.Width/2);
				double cy = rect.Top + (rect.Height/2);
				foreach(RectangleF r in thumbrect){
					if(Contains(r, angle, pt, cx, cy)) return ShapePointType.Rotate;
				}
				return ShapePointType.None;
			}
		}
        public bool Contains(Point pt) {
            return Contains(this.rect, this.angle, pt);
        }
		/// <summary>
		/// Takes the corner handles at indices 0, 2, 5 and 7 and shifts each one rthumbmgn outward
		/// on both axes. The result order is top-left, top-right, bottom-left, bottom-right.
		/// </summary>
		RectangleF[] GetRotateThumbRects(RectangleF[] bounds){
			RectangleF[] ret = new RectangleF[4];
			int[] ptypeorder = new int[]{0, 2, 5, 7};
			int index=0;
			foreach(int i in ptypeorder){
				ret[index] = bounds[i];
				int x, y;
				if(i == 0 || i == 2) y = -rthumbmgn; else y = +rthumbmgn;
				if(i == 0 || i == 5) x = -rthumbmgn; else x = +rthumbmgn;
				ret[index].Offset(x, y);
				++index;
			}
			return ret;
		}

		/// <summary>
		/// Draws the dashed rotated outline, the eight filled resize handles and the four rotate
		/// handles, with the first rotate handle (top-left) drawn with a 2-unit pen. Smoothing is
		/// off while drawing and restored afterwards.
		/// </summary>
		public override void DrawThumb(Graphics g, RectangleF bounds){
			SmoothingMode prevsm = g.SmoothingMode;
			g.SmoothingMode = SmoothingMode.None;
			double cx = bounds.Left + (double)bounds.Width/2;
			double cy = bounds.Top + (double)bounds.Height/2;
			Pen pen = new Pen(Color.DarkGray);
			pen.DashStyle = DashStyle.Dash;
			g.DrawPolygon(pen, GetRotatedPoints(angle, bounds, cx, cy));
			pen.Dispose();
			SolidBrush brush = new SolidBrush(Color.Gray);
			RectangleF[] bnds = GetThumbRects(bounds);
			for(int i=0; i<8; i++){
				g.FillPolygon(brush, GetRotatedPoints(angle, bnds[i], cx, cy));
			}
			brush.Dispose();
			pen = new Pen(Color.Gray);
			RectangleF[] rotbnds = GetRotateThumbRects(bnds);
			bool first = true;
			foreach(RectangleF rot in rotbnds){
				if(first){
					pen.Width = 2;
					first = false;
				}else{
					pen.Width = 1;
				}
				g.DrawPolygon(pen, GetRotatedPoints(angle, rot, cx, cy));
			}
			pen.Dispose();
			g.SmoothingMode = prevsm;
		}
		/// <summary>
		/// Keeps the angle within -360 to 360 inclusive; 350 plus 20 gives 10, and -350 minus 20
		/// gives -10.
		/// </summary>
		public void Rotate(int mv){
			angle += mv;
			if(angle > 360){
				while(angle > 360) angle -= 360;
			}else if(angle < -360){
				while(angle < -360) angle += 360;
			}
		}
		/// <summary>
		/// After the base resize, the rect is moved back by half of left+right and half of
		/// top+bottom; a left of 4 and a right of 6 shift X by -5.
		/// </summary>
		public override void Inflate(ref ShapePointType ptype, int left, int top, int right, int bottom){
			base.Inflate(ref ptype, left, top, right, bottom);
			rect.X -= (left+right)/2f;
			rect.Y -= (top+bottom)/2f;
		}
	}
}
