/*
 * Models a diagram box that can be linked to other boxes, drawn with an optional picture and
 * centred text, and hit-tested for four connector handles beside its sides. Links live in a
 * per-shape dictionary keyed by the partner shape. Connect always writes a mirrored entry on the
 * partner, and UpdateShapeConnectLine, run whenever the bounds change, rebuilds the cached
 * polyline on both entries. Drawing runs the outline, then GetInnerBounds, then SplitPicture when
 * an image is set, then the text in whatever area is left.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace EvreMex.Plugin.IdeaMap
{
	public class DiagramShape : Shape{
		/// <summary>
		/// Snapshot pair returned by CloneConnectData: the partner shape and a detached copy of its
		/// link data.
		/// </summary>
		public struct ConnectShape{
			public DiagramShape shape;
			public ConnectData data;
		}
		protected DiagramType type;
		protected int index;
		protected Image image;
		/// <summary>
		/// Side length of each square connector handle, which GetConnectRect places just outside
		/// the box edges.
		/// </summary>
		public const float csz = 7;
		/// <summary>
		/// Links keyed by partner shape. ConnectData is a reference type, since its values are
		/// edited in place after lookup, so changes to a fetched entry go straight into the
		/// dictionary.
		/// </summary>
		protected Dictionary<DiagramShape, ConnectData> connectdata;
		public Dictionary<DiagramShape, ConnectData> ConnectData{
			get{ return this.connectdata; }
			set{ this.connectdata = value; }
		}
		/// <summary>
		/// Copies each link into a fresh ConnectData with the cached line set to null, so the copy
		/// shares no path arrays and needs UpdateShapeConnectLine before drawing. The partner shape
		/// reference itself is shared, not copied. An empty dictionary gives an empty array.
		/// </summary>
		public ConnectShape[] CloneConnectData(){
            ConnectShape[] a = new ConnectShape[connectdata.Count];
            int n = 0;
            foreach (KeyValuePair<DiagramShape, ConnectData> s in connectdata)
            {
                ConnectShape b = new ConnectShape();
                b.shape = s.Key;
                ConnectData cd = new ConnectData();
                ConnectData c = s.Value;
                cd.arrow = c.arrow;
                cd.linecashe = null;
                cd.linetype = c.linetype;
                cd.ori_dest = c.ori_dest;
                cd.ori_src = c.ori_src;
                b.data = cd;
                a[n] = b;
                n++;
            }
            return a;
		}
		public int Index{
			get{ return index; }
			set{ index = value; }
		}
		public DiagramType DiagramType{
			get{ return type; }
			set{ type = value; }
		}
		/// <summary>
		/// Starts with white fill, black text and line colours, no image, no text and no links.
		/// </summary>
		public DiagramShape(DiagramType type, Rectangle rect, string fontname){
			this.type = type;
            this.rect = rect;
			this.bgcolor = Color.White;
			this.fgcolor = Color.Black;
			this.lncolor = Color.Black;
			this.fontname = fontname;
			this.index = 0;
			this.image = null;
			this.text = null;
			connectdata = new Dictionary<DiagramShape, ConnectData>();
		}
		/// <summary>
		/// Creates or updates the link to s and keeps the mirror entry on s in step, with source
		/// and destination sides swapped. Calling again with the same line type and sides toggles
		/// arrows. If both ends have arrows, this end loses its own. If this end has one, the other
		/// does not, and an arrow is asked for, the link is removed from both shapes. Otherwise the
		/// requested arrow is set.
		/// </summary>
		public void Connect(DiagramShape s, ConnectorOrientation from, ConnectorOrientation to, ConnectLineType linetype, bool arrow){
            ConnectData cd;
            if (!connectdata.ContainsKey(s))
            {
                cd = new ConnectData();
                cd.arrow = arrow;
                connectdata.Add(s, cd);
            }
            else
            {
                cd = connectdata[s];
                if (cd.linetype == linetype && s.ConnectData.ContainsKey(this) && cd.ori_src == from && cd.ori_dest == to)
                {
                    ConnectData cd2 = s.ConnectData[this];
                    bool arr = cd.arrow;
                    bool arr2 = cd2.arrow;
                    if (arr && arr2)
                    {
                        cd.arrow = false;
                    }
                    else if (arrow && arr && !arr2)
                    {
                        s.ConnectData.Remove(this);
                        connectdata.Remove(s);
                        return;
                    }
                    else
                    {
                        cd.arrow = arrow;
                    }
                }
                else
                {
                    cd.arrow = arrow;
                }
            }
            // Every path that does not return reaches here, so the sides and line type are always
            // rewritten and the cached path is dropped until the next UpdateShapeConnectLine.
            cd.ori_src = from;
            cd.ori_dest = to;
            cd.linetype = linetype;
            cd.linecashe = null;
            ConnectData cd0;
            // The mirror entry keeps its own arrow flag; only the line type and the swapped sides
            // are copied to it.
            if (s.ConnectData.ContainsKey(this))
            {
                cd0 = s.ConnectData[this];
            }
            else
            {
                cd0 = new ConnectData();
                s.ConnectData.Add(this, cd0);
            }
            cd0.linetype = cd.linetype;
            cd0.ori_src = cd.ori_dest;
            cd0.ori_dest = cd.ori_src;
            cd0.linecashe = null;
		}
		/// <summary>
		/// Accepts a hit-test result such as Connect|Left from GetDgmShapePointType. The Connect
		/// flag is masked off, and anything other than a single side throws.
		/// </summary>
		public void Connect(DiagramShape s, ShapePointType from, ConnectorOrientation to, ConnectLineType linetype, bool arrow){
			ConnectorOrientation from2;
			switch(from&~ShapePointType.Connect){
				case ShapePointType.Top:
					from2 = ConnectorOrientation.Top;
					break;
				case ShapePointType.Left:
					from2 = ConnectorOrientation.Left;
					break;
				case ShapePointType.Right:
					from2 = ConnectorOrientation.Right;
					break;
				case ShapePointType.Bottom:
					from2 = ConnectorOrientation.Bottom;
					break;
				default:
					throw new Exception();
			}
			Connect(s, from2, to, linetype, arrow);
		}
		public Image Image{
			get{ return image; }
			set{ image = value; }
		}
		/// <summary>
		/// The area inside the outline of a box drawn in bounds, where the picture and the text go.
		/// </summary>
		public RectangleF GetInnerBounds(RectangleF bounds){
			// Capsule: every side is inset by 0.293 of half the height, truncated to whole units;
			// a height of 40 gives rx 20 and adj 5.
			if(type == DiagramType.Capsule){
				double rx = bounds.Height/2;
				int adj = (int)(rx*0.293);
				bounds.X += adj;
				bounds.Width -= adj*2;
				bounds.Y += adj;
				bounds.Height -= adj*2;
			}else if(type == DiagramType.Diamond){
				double hh = bounds.Height/2, hw = bounds.Width/2;
				double xx = hh*hw/(hw+hh*2), yy = xx*2;
				bounds.Y += (int)(hh-xx);
				bounds.Height = (int)(xx*2);
				bounds.X += (int)(hw-yy);
				bounds.Width = (int)(yy*2);
			}else if(type == DiagramType.Ellipse){
				double hh = bounds.Height/2, hw = bounds.Width/2;
				double xx = 1/Math.Sqrt(4/(hw*hw)+1/(hh*hh)), yy = xx*2;
				bounds.Y += (int)(hh-xx);
				bounds.Height = (int)(xx*2);
				bounds.X += (int)(hw-yy);
				bounds.Width = (int)(yy*2);
			}else{
				// Any other outline gets a fixed 3-unit margin.
				bounds.Inflate(-3, -3);	
			}
			return bounds;
		}
		/// <summary>
		/// Splits the inner bounds between the picture strip on the left, where thumb is the image's
		/// place, and the text area on the right, which is returned. The strip is at most as wide as
		/// the box is tall and never wider than the image itself.
		/// </summary>
		public RectangleF SplitPicture(RectangleF bounds, out RectangleF thumb){
			// Dereferences image, so callers must check Image for null first.
			float zoom = Math.Min(bounds.Height, image.Size.Width);
			RectangleF rect = new RectangleF(bounds.Left, bounds.Top, zoom, bounds.Height);
			thumb = Tool.GraphicUtility.GetThumbnailRect(Rectangle.Round(rect), image.Size);
			return new RectangleF(rect.Right + 1, bounds.Top, bounds.Width - rect.Width - 1, bounds.Height);
		}
		/// <summary>
		/// Each size check stops early once an earlier step has left no room, so a box too small
		/// for its outline, its picture strip or its text skips the later steps.
		/// </summary>
		public void Draw(Graphics g, RectangleF bounds, DrawStyle drawstyle){
			DiagramDraw.Draw(g, bounds, type, drawstyle, this.bgcolor, this.lncolor);
			if(bounds.Width <= 0 || bounds.Height <= 0) return;
			bounds = GetInnerBounds(bounds);
			if(bounds.Width <= 0 || bounds.Height <= 0) return;
			if(image != null){
				RectangleF thumb;
				bounds = SplitPicture(bounds, out thumb);
				g.DrawImage(image, thumb, new RectangleF(0, 0, image.Width, image.Height), 
					GraphicsUnit.Pixel);
			}
			if(bounds.Width <= 0 || bounds.Height <= 0) return;
			// Text is centred both ways, trimmed with an ellipsis, and sized at 0.8 of the area's
			// height in pixels, so a single line fills most of the space. The system, sans-serif
			// and serif placeholders are first resolved to real family names.
			if(!string.IsNullOrEmpty(this.text) && bounds.Height >= 1) {
				SolidBrush foreBrush = new SolidBrush(this.fgcolor);
				StringFormat strformat = StringFormat.GenericDefault;
				strformat.LineAlignment = strformat.Alignment = StringAlignment.Center;
				strformat.Trimming = StringTrimming.EllipsisCharacter;
				string fontname2 = null;
				if(this.fontname == Shape.SystemFont){
					fontname2 = System.Windows.Forms.Control.DefaultFont.Name;
				}else if(this.fontname == Shape.SansSerif){
					fontname2 = FontFamily.GenericSansSerif.Name;
				}else if(this.fontname == Shape.Serif){
					fontname2 = FontFamily.GenericSerif.Name;
				}else{
					fontname2 = this.fontname;
				}
				using (Font font = new Font(fontname2, bounds.Height*0.8f, GraphicsUnit.Pixel)){
					g.DrawString(this.text, font, foreBrush, bounds, strformat);
				}
				strformat.Dispose();
				foreBrush.Dispose();
			}
		}
		/// <summary>
		/// Draws the four connector handles as anti-aliased white circles with a grey rim, then
		/// restores the caller's smoothing mode.
		/// </summary>
		public void DrawConnectThumb(Graphics g, RectangleF bounds){
			SmoothingMode prevsm = g.SmoothingMode;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			SolidBrush brush = new SolidBrush(Color.White);
			Pen pen = new Pen(Color.Gray);
			RectangleF[] cr = GetConnectRects(bounds);
			for(int i=0; i<4; i++){
				g.FillEllipse(brush, cr[i]);
				g.DrawEllipse(pen, cr[i]);
			}
			brush.Dispose();
			pen.Dispose();
			g.SmoothingMode = prevsm;
		}
		/// <summary>
		/// Adds the connector handles on top of the base selection handles.
		/// </summary>
		public override void DrawThumb(Graphics g, RectangleF bounds){
			base.DrawThumb(g, bounds);
			DrawConnectThumb(g, bounds);
		}
		/// <summary>
		/// Returns a csz square centred on the given side and lying just outside it. For rc (0, 0,
		/// 100, 40), the top handle is (46.5, -7, 7, 7) and the right one is (100, 16.5, 7, 7). The
		/// Connect flag is ignored, and a value that is not a single side throws.
		/// </summary>
		public static RectangleF GetConnectRect(RectangleF rc, ShapePointType type){
			float xo = (rc.Width-csz)/2, yo = (rc.Height-csz)/2;
			switch(type&~ShapePointType.Connect){
				case ShapePointType.Top:
					return new RectangleF(rc.Left+xo, rc.Top-csz, csz, csz);
				case ShapePointType.Left:
					return new RectangleF(rc.Left-csz, rc.Top+yo, csz, csz);
				case ShapePointType.Right:
					return new RectangleF(rc.Right, rc.Top+yo, csz, csz);
				case ShapePointType.Bottom:
					return new RectangleF(rc.Left+xo, rc.Bottom, csz, csz);
				default:
					throw new Exception();
			}
		}
		/// <summary>
		/// The order is Top, Left, Right, Bottom; GetDgmShapePointType maps the indices back to
		/// sides in this order.
		/// </summary>
		public static RectangleF[] GetConnectRects(RectangleF rc){
			RectangleF[] ret = new RectangleF[4];
			ret[ 0] = GetConnectRect(rc, ShapePointType.Top);
			ret[ 1] = GetConnectRect(rc, ShapePointType.Left);
			ret[ 2] = GetConnectRect(rc, ShapePointType.Right);
			ret[ 3] = GetConnectRect(rc, ShapePointType.Bottom);
			return ret;
		}
		/// <summary>
		/// The base hit test wins. Only when it reports None are the connector handles tested,
		/// returning Connect plus the side that was hit, or else None.
		/// </summary>
		public static ShapePointType GetDgmShapePointType(RectangleF rc, Point pt){
			ShapePointType fst = GetShapePointType(rc, pt);
			if(fst == ShapePointType.None){
				RectangleF[] cr = GetConnectRects(rc);
				for(int i=0; i<4; i++){
					if(cr[i].Contains(pt)){
						switch(i){
							case 0:
								return ShapePointType.Connect|ShapePointType.Top;
							case 1:
								return ShapePointType.Connect|ShapePointType.Left;
							case 2:
								return ShapePointType.Connect|ShapePointType.Right;
							case 3:
								return ShapePointType.Connect|ShapePointType.Bottom;
						}
					}
				}
			}
			return fst;
		}
		// The links follow the box when it is aligned, sized or adjusted.
		protected override void OnBoundsChanged(){
			UpdateShapeConnectLine();
		}
		/// <summary>
		/// Snap links get a routed path from ConnectionPath, and other line types get a straight
		/// two-point line between the side positions. A reversed copy goes to the partner's entry
		/// for this shape, so both ends hold the same polyline starting from their own side.
		/// Copying keeps this end's array from being reversed too. The partner must hold an entry
		/// for this shape, which Connect guarantees; a missing key makes the indexer throw.
		/// </summary>
		public void UpdateShapeConnectLine(){
			foreach(KeyValuePair<DiagramShape, ConnectData> iter in this.ConnectData){
				DiagramShape s = iter.Key;
				ConnectData cd = iter.Value;
				if(cd.linetype == ConnectLineType.Snap){
					ConnectorInfo ci1 = new ConnectorInfo(Rectangle.Round(this.Bounds), cd.ori_src);
					ConnectorInfo ci2 = new ConnectorInfo(Rectangle.Round(s.Bounds), cd.ori_dest);
					ConnectionPath cp = new ConnectionPath(ci1, ci2);
					cd.linecashe = cp.CreateConnectionPath();
				}else{
					cd.linecashe = new Point[]{
						ConnectorInfo.GetConnectPosition(Rectangle.Round(this.Bounds), cd.ori_src),
						ConnectorInfo.GetConnectPosition(Rectangle.Round(s.Bounds), cd.ori_dest)
					};
				}
				Point[] act = new Point[cd.linecashe.Length];
				Array.Copy(cd.linecashe, act, cd.linecashe.Length);
				Array.Reverse(act);
				iter.Key.ConnectData[this].linecashe = act;
			}
		}
	}
}
