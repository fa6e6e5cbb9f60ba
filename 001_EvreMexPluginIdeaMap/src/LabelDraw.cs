/*
 * Renders a label in one of several outlines. One switch builds a GraphicsPath for the outline and
 * picks the text area inside it. The path is then filled, the text is drawn over the fill, and the
 * outline is stroked last. Arrow heads, rounded corners and shaft insets are all sized from a
 * quarter of the rectangle's height.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace EvreMex.Plugin.IdeaMap
{
    public class LabelDraw{
        public static void Draw(Graphics g, RectangleF rect, LabelType type, string fontname, string text,
				Color fgcolor, Color bgcolor, Color lncolor, bool drawtransborder){
			// Stays empty for outlines that set no text area, such as the fallback triangle and
			// diamond arrows, and the empty height then suppresses the text.
			RectangleF textbounds = RectangleF.Empty;
			GraphicsPath gp = new GraphicsPath();
			// A quarter of the height. It sets the corner radius, the shaft inset and the
			// arrow-head depth, which is twice this value.
			float roundrad = rect.Height/4;
			switch(type){
				case LabelType.Line:
					gp.AddLine(rect.Left, rect.Top+rect.Height/2, rect.Right, rect.Top+rect.Height/2);
					textbounds = rect;
					break;
				case LabelType.RoundBox:
					// Because the radius is also capped at a quarter of the width, the size test
					// below fails only for a negative width or height, which then drops to the Box
					// case. A zero radius leaves both the path and the text area empty.
					roundrad = Math.Min(roundrad, rect.Width/4);
					if(!(rect.Width < roundrad*2 || rect.Height < roundrad*2)){
						if(roundrad > 0){
							gp.AddLine(rect.X+roundrad, rect.Top, rect.Right-roundrad, rect.Top);
							gp.AddArc(rect.Right-(roundrad*2), rect.Top, roundrad*2, roundrad*2, -90, 90);
							gp.AddLine(rect.Right, rect.Top+roundrad, rect.Right, rect.Bottom-roundrad);
							gp.AddArc(rect.Right-(roundrad*2), rect.Bottom-(roundrad*2), (roundrad*2), (roundrad*2), 0f, 90f);
							gp.AddLine(rect.Right-roundrad, rect.Bottom, rect.Left+roundrad, rect.Bottom);
							gp.AddArc(rect.Left, rect.Bottom-(roundrad*2), (roundrad*2), (roundrad*2), 90, 90);
							gp.AddLine(rect.Left, rect.Bottom-roundrad, rect.Left, rect.Top+roundrad);
							gp.AddArc(rect.Left, rect.Top, (roundrad*2), (roundrad*2), 180, 90);
							textbounds = rect;
						}
						break;
					}
					goto case LabelType.Box;
				// Text goes in the 2:1 rectangle whose corners lie on the ellipse, kept as floats
				// here without truncation.
				case LabelType.Ellipse:
					gp.AddEllipse(rect);
					double h = rect.Height/2, w = rect.Width/2;
					double r = 1f/Math.Sqrt(4/(w*w)+1/(h*h)), r2 = r*2;
					textbounds.Y = rect.Y + (float)(h-r);
					textbounds.Height = (float)(r*2);
					textbounds.X = rect.X + (float)(w-r2);
					textbounds.Width = (float)(r2*2);
					break;
				// For a 100 x 40 rect, roundrad is 10: the shaft spans y 10 to 30 up to x 80, the
				// head runs to the tip at (100, 20), and the text area is (0, 10, 80, 20). A label
				// narrower than half its height draws a plain triangle with no text.
				case LabelType.RightArrow:
					if(rect.Width < roundrad*2 || rect.Height < roundrad*2){
						gp.AddLine(rect.Left, rect.Top, rect.Right, rect.Top+rect.Height/2);
						gp.AddLine(rect.Right, rect.Top+rect.Height/2, rect.Left, rect.Bottom);
						gp.AddLine(rect.Left, rect.Bottom, rect.Left, rect.Top);
						break;
					}else if(roundrad > 0){
						gp.AddLine(rect.Left, rect.Top+roundrad, rect.Right-roundrad*2, rect.Top+roundrad);
						gp.AddLine(rect.Right-roundrad*2, rect.Top+roundrad, rect.Right-roundrad*2, rect.Top);
						gp.AddLine(rect.Right-roundrad*2, rect.Top, rect.Right, rect.Top+rect.Height/2);
						gp.AddLine(rect.Right, rect.Top+rect.Height/2, rect.Right-roundrad*2, rect.Bottom);
						gp.AddLine(rect.Right-roundrad*2, rect.Bottom, rect.Right-roundrad*2, rect.Bottom-roundrad);
						gp.AddLine(rect.Right-roundrad*2, rect.Bottom-roundrad, rect.Left, rect.Bottom-roundrad);
						gp.AddLine(rect.Left, rect.Bottom-roundrad, rect.Left, rect.Top+roundrad);
						textbounds = new RectangleF(
							rect.Left, rect.Top+roundrad, rect.Width-roundrad*2, rect.Height-roundrad*2);
						break;
					}
					break;
				// Mirror of RightArrow with the head on the left, so the text runs from the head's
				// base to the right edge.
				case LabelType.LeftArrow:
					if(rect.Width < roundrad*2 || rect.Height < roundrad*2){
						gp.AddLine(rect.Right, rect.Top, rect.Left, rect.Top+rect.Height/2);
						gp.AddLine(rect.Left, rect.Top+rect.Height/2, rect.Right, rect.Bottom);
						gp.AddLine(rect.Right, rect.Bottom, rect.Right, rect.Top);
						break;
					}else if(roundrad > 0){
						float x2 = rect.Left+roundrad*2;
						float y = rect.Top+rect.Height/2;
						float t1 = rect.Top+roundrad;
						float t2 = rect.Bottom-roundrad;
						gp.AddLine(rect.Left, y, x2, rect.Top);
						gp.AddLine(x2, rect.Top, x2, t1);
						gp.AddLine(x2, t1, rect.Right, t1);
						gp.AddLine(rect.Right, t1, rect.Right, t2);
						gp.AddLine(rect.Right, t2, x2, t2);
						gp.AddLine(x2, t2, x2, rect.Bottom);
						gp.AddLine(x2, rect.Bottom, rect.Left, y);
						textbounds = new RectangleF(x2, t1, rect.Right-x2, rect.Height-roundrad*2);
						break;
					}
					break;
				// A label narrower than it is tall becomes a diamond without text. Otherwise heads
				// of depth 2 x roundrad sit at both ends, so a 100 x 40 rect gives a text area of
				// (20, 10, 60, 20).
				case LabelType.DoubleArrow:
					if(rect.Width < rect.Height){
						gp.AddLine(rect.Left, rect.Top+rect.Height/2, rect.Left+rect.Width/2, rect.Top);
						gp.AddLine(rect.Left+rect.Width/2, rect.Top, rect.Right, rect.Top+rect.Height/2);
						gp.AddLine(rect.Right, rect.Top+rect.Height/2, rect.Left+rect.Width/2, rect.Bottom);
						gp.AddLine(rect.Left+rect.Width/2, rect.Bottom, rect.Left, rect.Top+rect.Height/2);
						break;
					}else{
						float x2 = rect.Left+roundrad*2;
						float x3 = rect.Right-roundrad*2;
						float t1 = rect.Top+roundrad;
						float t2 = rect.Bottom-roundrad;
						float y = rect.Top+rect.Height/2;
						gp.AddLine(rect.Left, y, x2, rect.Top);
						gp.AddLine(x2, rect.Top, x2, t1);
						gp.AddLine(x2, t1, x3, t1);
						gp.AddLine(x3, t1, x3, rect.Top);
						gp.AddLine(x3, rect.Top, rect.Right, y);
						gp.AddLine(rect.Right, y, x3, rect.Bottom);
						gp.AddLine(x3, rect.Bottom, x3, t2);
						gp.AddLine(x3, t2, x2, t2);
						gp.AddLine(x2, t2, x2, rect.Bottom);
						gp.AddLine(x2, rect.Bottom, rect.Left, y);
						textbounds = new RectangleF(x2, t1, x3-x2, t2-t1);
						break;
					}
				case LabelType.Box :
				default:
					gp.AddRectangle(rect);
					textbounds = rect;
					break;
			}
			// A transparent background skips the fill, so only the text and the outline show.
			if(bgcolor != Color.Transparent){
				Brush bgbr = new SolidBrush(bgcolor);
				g.FillPath(bgbr, gp);
				bgbr.Dispose();
			}
			// Font height is 0.75 of the text area's height in pixels, after the font placeholders
			// are mapped to real family names.
			if(!string.IsNullOrEmpty(text) && textbounds.Height >= 1f){
				if(fontname == Shape.SystemFont){
					fontname = System.Windows.Forms.Control.DefaultFont.Name;
				}else if(fontname == Shape.SansSerif){
					fontname = FontFamily.GenericSansSerif.Name;
				}else if(fontname == Shape.Serif){
					fontname = FontFamily.GenericSerif.Name;
				}
				Font font = new Font(fontname, textbounds.Height*0.75f, GraphicsUnit.Pixel);
				Brush fgbr = new SolidBrush(fgcolor);
				StringFormat strformat = StringFormat.GenericDefault;
				strformat.LineAlignment = strformat.Alignment = StringAlignment.Center;
				g.DrawString(text, font, fgbr, textbounds, strformat);
				strformat.Dispose();
				fgbr.Dispose();
				font.Dispose();
			}
			Pen bdrpen;
			// When the caller asks for it, a label with neither a visible line nor a visible fill
			// gets a grey dashed outline so it can still be seen. Otherwise the line colour is
			// used, even when it is transparent.
			if(drawtransborder && lncolor == Color.Transparent && bgcolor == Color.Transparent){
				bdrpen = new Pen(Color.Gray);
				bdrpen.DashPattern = new float[]{5, 5};
				bdrpen.DashStyle = DashStyle.Custom;
			}else{
				bdrpen = new Pen(lncolor);
			}
			g.DrawPath(bdrpen, gp);
			bdrpen.Dispose();
			gp.Dispose();
        }
	}
}
