/*
 * Builds one SVG document in a string buffer and saves it as UTF-8. Export writes the header, then
 * the labels, the links and the boxes in that order, so that boxes paint over the lines and labels
 * drawn before them. Every number is formatted with the invariant culture, so decimals always use
 * a point whatever the user's locale. Text and font names are escaped before they go into the
 * markup.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Security;
using System.Text;

namespace EvreMex.Plugin.IdeaMap
{
	/// <summary>
	/// Writes the map as SVG: the same picture as the image export, over the same region, labels
	/// first, then links, then boxes.
	/// </summary>
	public class SVGExport{
		private List<LabelShape> label_list;
		private List<DiagramShape> diagram_list;
		private StringBuilder svg = new StringBuilder();
		public SVGExport(List<LabelShape> label_list, List<DiagramShape> diagram_list){
			this.label_list = label_list;
			this.diagram_list = diagram_list;
		}
		/// <summary>
		/// Writes the map over region, the area that IdeaMapForm.GetDrawRegion gives.
		/// </summary>
		public void Export(string file, RectangleF region){
			// Clearing the buffer lets one exporter be used for several exports without a document
			// being appended to an earlier one.
			svg.Length = 0;
			// Width and height equal the viewBox size, so one SVG unit is one map unit, and the
			// viewBox origin moves the region's corner to the picture's corner; a region of (40,
			// 30, 500, 400) gives viewBox="40 30 500 400".
			Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{0}\" height=\"{1}\" viewBox=\"{2} {3} {0} {1}\">\n",
				region.Width, region.Height, region.Left, region.Top);
			foreach(LabelShape ls in label_list){
				WriteLabel(ls);
			}
			// Each link sits in the ConnectData of both its boxes. Boxes whose links were already
			// written go here, so only the entry on the box that comes first in diagram_list draws
			// the line. An entry with no routed points is skipped.
			HashSet<DiagramShape> drawn = new HashSet<DiagramShape>();
			foreach(DiagramShape dsrc in diagram_list){
				foreach(KeyValuePair<DiagramShape, ConnectData> kvp in dsrc.ConnectData){
					if(drawn.Contains(kvp.Key) || kvp.Value.linecashe == null) continue;
					Point[] pts = kvp.Value.linecashe;
					StringBuilder sb = new StringBuilder();
					foreach(Point p in pts){
						sb.AppendFormat(CultureInfo.InvariantCulture, "{0},{1} ", p.X, p.Y);
					}
					Append("<polyline points=\"{0}\" fill=\"none\" stroke=\"#000000\"/>\n", sb.ToString().Trim());
					// This end's arrow puts a head on the last point, pointing along the last
					// segment.
					if(kvp.Value.arrow){
						WriteArrow(pts[pts.Length-2], pts[pts.Length-1]);
					}
					ConnectData back;
					// The far box's entry back to dsrc holds the arrow for the other end, drawn on
					// the first point.
					if(kvp.Key.ConnectData.TryGetValue(dsrc, out back) && back.arrow){
						WriteArrow(pts[1], pts[0]);
					}
				}
				drawn.Add(dsrc);
			}
			foreach(DiagramShape ds in diagram_list){
				WriteDiagram(ds);
			}
			svg.Append("</svg>\n");
			// UTF8Encoding(false) writes no byte order mark.
			File.WriteAllText(file, svg.ToString(), new UTF8Encoding(false));
		}
		private void Append(string format, params object[] args){
			svg.AppendFormat(CultureInfo.InvariantCulture, format, args);
		}
		/// <summary>
		/// A fully transparent colour gives "none", so nothing is painted. Otherwise the result is
		/// six hex digits, for example (255, 0, 128) gives "#ff0080"; alpha goes to the opacity
		/// attributes.
		/// </summary>
		private static string Paint(Color c){
			if(c.A == 0) return "none";
			return string.Format("#{0:x2}{1:x2}{2:x2}", c.R, c.G, c.B);
		}
		/// <summary>
		/// Opacity is alpha over 255 with up to three decimals; alpha 128 gives 0.502.
		/// </summary>
		private string Style(Color fill, Color line){
			return string.Format(CultureInfo.InvariantCulture, "fill=\"{0}\" fill-opacity=\"{1:0.###}\" stroke=\"{2}\" stroke-opacity=\"{3:0.###}\"",
				Paint(fill), fill.A/255f, Paint(line), line.A/255f);
		}
		/// <summary>
		/// The three placeholder entries of the font list become SVG generic families.
		/// </summary>
		private static string FontFamilyName(string fontname){
			if(string.IsNullOrEmpty(fontname) || fontname == Shape.SystemFont || fontname == Shape.SansSerif) return "sans-serif";
			if(fontname == Shape.Serif) return "serif";
			return SecurityElement.Escape(fontname);
		}
		/// <summary>
		/// Text is skipped when it is empty, invisible or in a box under one unit tall, which
		/// includes RectangleF.Empty. It is one centred line with no wrapping.
		/// </summary>
		private void WriteText(string text, RectangleF bounds, float size, string fontname, Color color){
			if(string.IsNullOrEmpty(text) || bounds.Height < 1f || color.A == 0) return;
			Append("<text x=\"{0}\" y=\"{1}\" font-size=\"{2}\" font-family=\"{3}\" fill=\"{4}\" text-anchor=\"middle\" dominant-baseline=\"central\">{5}</text>\n",
				bounds.Left+bounds.Width/2, bounds.Top+bounds.Height/2, size, FontFamilyName(fontname), Paint(color), SecurityElement.Escape(text));
		}
		private void WritePolygon(string style, params PointF[] pts){
			StringBuilder sb = new StringBuilder();
			foreach(PointF p in pts){
				sb.AppendFormat(CultureInfo.InvariantCulture, "{0},{1} ", p.X, p.Y);
			}
			Append("<polygon points=\"{0}\" {1}/>\n", sb.ToString().Trim(), style);
		}
		/// <summary>
		/// The arrow head that IdeaMapForm draws, its tip on p2.
		/// </summary>
		private void WriteArrow(Point p1, Point p2){
			WritePolygon("fill=\"#000000\"", IdeaMapForm.GetConnectArrow(p1, p2));
		}
		/// <summary>
		/// A label in LabelDraw's outlines, turned by its angle round its centre.
		/// </summary>
		private void WriteLabel(LabelShape ls){
			// tb starts as the whole bounds; each outline narrows it to where text fits, or
			// empties it when no text is drawn.
			RectangleF r = ls.Bounds, tb = r;
			// rad, a quarter of the height, is both the corner radius and how far an arrow's shaft
			// is inset from the top and bottom.
			float rad = r.Height/4, cy = r.Top+r.Height/2;
			string style = Style(ls.BGColor, ls.LineColor);
			// The group turns by Angle degrees round the label's centre.
			Append("<g transform=\"rotate({0} {1} {2})\">\n", ls.Angle, r.Left+r.Width/2, cy);
			switch(ls.Type){
				case LabelType.Line:
					Append("<line x1=\"{0}\" y1=\"{1}\" x2=\"{2}\" y2=\"{1}\" {3}/>\n", r.Left, cy, r.Right, style);
					break;
				case LabelType.RoundBox:
					// For a 100x40 label, rad is 10 and Width/4 is 25, so rx is 10.
					Append("<rect x=\"{0}\" y=\"{1}\" width=\"{2}\" height=\"{3}\" rx=\"{4}\" {5}/>\n", r.Left, r.Top, r.Width, r.Height, Math.Min(rad, r.Width/4), style);
					break;
				case LabelType.Ellipse:
					Append("<ellipse cx=\"{0}\" cy=\"{1}\" rx=\"{2}\" ry=\"{3}\" {4}/>\n", r.Left+r.Width/2, cy, r.Width/2, r.Height/2, style);
					// The text box is the largest 2:1 rectangle inside the ellipse: its corner
					// (2e, e) lies on the ellipse, so 4e²/w² + e²/h² = 1. With w=60 and h=20, e is
					// about 16.6, giving a box about 66.6 by 33.3.
					double h = r.Height/2, w = r.Width/2, e = 1/Math.Sqrt(4/(w*w)+1/(h*h));
					tb = new RectangleF(r.Left+(float)(w-2*e), r.Top+(float)(h-e), (float)(4*e), (float)(2*e));
					break;
				case LabelType.RightArrow:
				case LabelType.LeftArrow:
					// A label narrower than half its height becomes a plain triangle with no text;
					// back is the edge opposite the tip.
					if(r.Width < rad*2 || r.Height < rad*2){
						float tip = ls.Type == LabelType.RightArrow ? r.Right : r.Left, back = r.Left+r.Right-tip;
						WritePolygon(style, new PointF(back, r.Top), new PointF(tip, cy), new PointF(back, r.Bottom));
						tb = RectangleF.Empty;
					}else if(ls.Type == LabelType.RightArrow){
						// The head is rad*2 wide and the shaft covers the middle half of the
						// height. For 120x40, the head starts 20 from the right, and the text box
						// is 100 by 20.
						float x2 = r.Right-rad*2;
						WritePolygon(style, new PointF(r.Left, r.Top+rad), new PointF(x2, r.Top+rad), new PointF(x2, r.Top), new PointF(r.Right, cy),
							new PointF(x2, r.Bottom), new PointF(x2, r.Bottom-rad), new PointF(r.Left, r.Bottom-rad));
						tb = new RectangleF(r.Left, r.Top+rad, r.Width-rad*2, r.Height-rad*2);
					}else{
						float x2 = r.Left+rad*2;
						WritePolygon(style, new PointF(r.Left, cy), new PointF(x2, r.Top), new PointF(x2, r.Top+rad), new PointF(r.Right, r.Top+rad),
							new PointF(r.Right, r.Bottom-rad), new PointF(x2, r.Bottom-rad), new PointF(x2, r.Bottom));
						tb = new RectangleF(x2, r.Top+rad, r.Right-x2, r.Height-rad*2);
					}
					break;
				case LabelType.DoubleArrow:
					// A label narrower than it is tall becomes a diamond with no text.
					if(r.Width < r.Height){
						float cx = r.Left+r.Width/2;
						WritePolygon(style, new PointF(r.Left, cy), new PointF(cx, r.Top), new PointF(r.Right, cy), new PointF(cx, r.Bottom));
						tb = RectangleF.Empty;
					}else{
						// The heads at both ends are each rad*2 wide; the text goes between them.
						float x2 = r.Left+rad*2, x3 = r.Right-rad*2;
						WritePolygon(style, new PointF(r.Left, cy), new PointF(x2, r.Top), new PointF(x2, r.Top+rad), new PointF(x3, r.Top+rad),
							new PointF(x3, r.Top), new PointF(r.Right, cy), new PointF(x3, r.Bottom), new PointF(x3, r.Bottom-rad),
							new PointF(x2, r.Bottom-rad), new PointF(x2, r.Bottom));
						tb = new RectangleF(x2, r.Top+rad, x3-x2, r.Height-rad*2);
					}
					break;
				default:
					Append("<rect x=\"{0}\" y=\"{1}\" width=\"{2}\" height=\"{3}\" {4}/>\n", r.Left, r.Top, r.Width, r.Height, style);
					break;
			}
			// The font size is three quarters of the text box height, for example 15 for a box 20
			// tall.
			WriteText(ls.Text, tb, tb.Height*0.75f, ls.FontName, ls.FGColor);
			svg.Append("</g>\n");
		}
		/// <summary>
		/// A box in DiagramDraw's outlines, with its card's picture and title where DiagramShape.Draw
		/// puts them; the picture goes in as PNG data.
		/// </summary>
		private void WriteDiagram(DiagramShape ds){
			RectangleF r = ds.Bounds;
			float cx = r.Left+r.Width/2, cy = r.Top+r.Height/2;
			string style = Style(ds.BGColor, ds.LineColor);
			switch(ds.DiagramType){
				case DiagramType.RoundBox:
				case DiagramType.Capsule:
					// A capsule at least as wide as it is tall gets half-height corners, so its
					// ends are semicircles; a round box or a tall capsule gets radius 3.
					float rx = ds.DiagramType == DiagramType.Capsule && r.Width >= r.Height ? r.Height/2 : 3;
					Append("<rect x=\"{0}\" y=\"{1}\" width=\"{2}\" height=\"{3}\" rx=\"{4}\" {5}/>\n", r.Left, r.Top, r.Width, r.Height, rx, style);
					break;
				case DiagramType.Diamond:
					WritePolygon(style, new PointF(cx, r.Top), new PointF(r.Right, cy), new PointF(cx, r.Bottom), new PointF(r.Left, cy));
					break;
				case DiagramType.Ellipse:
					Append("<ellipse cx=\"{0}\" cy=\"{1}\" rx=\"{2}\" ry=\"{3}\" {4}/>\n", cx, cy, r.Width/2, r.Height/2, style);
					break;
				case DiagramType.Card:
					// The cut corner is a sixth of the shorter side, for example 10 on a 120x60
					// card.
					float c = Math.Min(r.Width, r.Height)/6;
					WritePolygon(style, new PointF(r.Left, r.Top), new PointF(r.Right-c, r.Top), new PointF(r.Right, r.Top+c),
						new PointF(r.Right, r.Bottom), new PointF(r.Left, r.Bottom));
					break;
				default:
					Append("<rect x=\"{0}\" y=\"{1}\" width=\"{2}\" height=\"{3}\" {4}/>\n", r.Left, r.Top, r.Width, r.Height, style);
					break;
			}
			RectangleF tb = ds.GetInnerBounds(r);
			if(ds.Image != null && tb.Width > 0 && tb.Height > 0){
				RectangleF thumb;
				// tb becomes the text's part, and thumb the picture's part.
				tb = ds.SplitPicture(tb, out thumb);
				// The picture is encoded to PNG in memory and embedded as a base64 data URI;
				// preserveAspectRatio none stretches it to fill thumb exactly.
				MemoryStream png = new MemoryStream();
				ds.Image.Save(png, ImageFormat.Png);
				Append("<image x=\"{0}\" y=\"{1}\" width=\"{2}\" height=\"{3}\" preserveAspectRatio=\"none\" href=\"data:image/png;base64,{4}\"/>\n",
					thumb.Left, thumb.Top, thumb.Width, thumb.Height, Convert.ToBase64String(png.ToArray()));
			}
			// A box whose picture leaves no width for text gets no title.
			if(tb.Width > 0)
				WriteText(ds.Text, tb, tb.Height*0.8f, ds.FontName, ds.FGColor);
		}
	}
}
