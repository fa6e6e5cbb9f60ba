/*
 * Provides a shape palette and shape drawing for a plug-in that the host loads. IdeaMap makes one
 * ShapesCtrl palette on the first Initialize call and passes it into every IdeaMapForm it creates.
 * DiagramDraw builds a GraphicsPath for each diagram kind and paints it in one of three ways:
 * solid, as a vertical gradient, or as a gradient with a glass highlight, always with the outline
 * stroked last. ShapesCtrl draws a thumbnail for every DiagramType and LabelType and lists them.
 * Dragging an item carries its enum value. Double-clicking an item either retypes the selected
 * shapes of the active IdeaMapForm or appends a new shape to it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using EvreMex.Tool;
using EvreMex.Plugin.IdeaMap.Properties;

namespace EvreMex.Plugin.IdeaMap
{
    /// <summary>
    /// The plug-in class that the host calls: it makes the palette once, and an IdeaMapForm for each
    /// form that the host asks for. util is the host's helper, handed in by the host.
    /// </summary>
    public class IdeaMap : IVVCardFormPlugin, IVVReceivable
    {
        /// <summary>
        /// Static and replaced on every Initialize call, so all instances share the helper from the
        /// most recent call.
        /// </summary>
        public static VVUtility util;
        ShapesCtrl palette;

        public string PluginName
        {
            get { return Resources.strPluginName; }
        }

        public Type FormType
        {
            get { return typeof(IdeaMapForm); }
        }

        public Control Initialize(VVUtility util)
        {
            IdeaMap.util = util;
            // Repeated Initialize calls return the same palette control instead of building a new
            // one.
            if (palette == null)
                palette = new ShapesCtrl();
            return palette;
        }

        public IVVForm CreateForm(TreeNode node, IFirebirdTable table)
        {
            // Every form gets this same palette instance, which is still null if Initialize has
            // not run yet.
            return new IdeaMapForm(node, table, palette);
        }
    }

    public class DiagramDraw
    {
        static double max_color(double r, double g, double b)
        {
            if (r > g)
            {
                if (r > b)
                    return r;
                else
                    return b;
            }
            else
            {
                if (g > b)
                    return g;
                else
                    return b;
            }
        }
        static double min_color(double r, double g, double b)
        {
            if (r < g)
            {
                if (r < b)
                    return r;
                else
                    return b;
            }
            else
            {
                if (g < b)
                    return g;
                else
                    return b;
            }
        }
        /// <summary>
        /// Works on 0–255 channel values, so V comes out on a 0–255 scale, S in 0–1 and H in
        /// degrees. For example, orange (255,165,0) gives V=255, min=0 and S=1. Then cr=0,
        /// cg=90/255≈0.353 and cb=1, and because V equals R, H=60*(1-0.353)≈38.8.
        /// </summary>
        static void RGB2HSV(out double H, out double S, out double V, Color color)
        {
            V = max_color(color.R,color.G,color.B);
            double min = min_color(color.R,color.G,color.B);

            // For black, V is 0, so S is set to 0 rather than dividing by zero.
            if (V != 0)
            {
                S = (V - min) / V;
            }
            else
            {
                S = 0;
            }

            double cr,cg,cb;
            // For a grey (max equals min), all three ratios are 0, and the red branch then yields
            // a hue of 0.
            if (V - min != 0)
            {
                cr = (V - color.R) / (V - min);
                cg = (V - color.G) / (V - min);
                cb = (V - color.B) / (V - min);
            }
            else
            {
                cr = cg = cb = 0;
            }

            // Red is tested first, so when R ties G or B for the maximum, the red formula decides
            // the hue.
            if (V == color.R)
            {
                H = 60 * (cb - cg);
            }
            else if (V == color.G)
            {
                H = 60 * (2 + cr - cb);
            }
            else
            {
                H = 60 * (4 + cg - cr);
            }

            // The red branch can go negative. For example, magenta (255,0,255) gives cg=1 and
            // cb=0, so H=-60, which wraps to 300.
            if (H < 0)
            {
                H = H + 360;
            }
        }
        /// <summary>
        /// Expects V on the same 0–255 scale that RGB2HSV produces. Hi picks one of six 60° sectors
        /// and f is the position inside it. In even sectors f is flipped to 1-f, so the single q
        /// value serves as both the rising and the falling component. For example, H=38.8, S=1,
        /// V=235 gives Hi=0 and f≈0.353, so the result is (235,152,0).
        /// </summary>
        static Color HSV2RGB(double H, double S, double V)
        {
            int Hi = (int)Math.Floor(H / 60);
            double f = H/60 - Hi;
            if ((Hi & 1) == 0)
                f = 1 - f;

            double p = V * (1 - S);
            double q = V * (1 - S * f);

            // A sector outside 0–5 (H below 0 or at least 360) returns Transparent. The byte casts
            // truncate fractions.
            switch (Hi)
            {
                case 0:
                    return Color.FromArgb((byte)V, (byte)q, (byte)p);
                case 1:
                    return Color.FromArgb((byte)q, (byte)V, (byte)p);
                case 2:
                    return Color.FromArgb((byte)p, (byte)V, (byte)q);
                case 3:
                    return Color.FromArgb((byte)p, (byte)q, (byte)V);
                case 4:
                    return Color.FromArgb((byte)q, (byte)p, (byte)V);
                case 5:
                    return Color.FromArgb((byte)V, (byte)p, (byte)q);
                default:
                    return Color.Transparent;
            }
        }

        /// <summary>
        /// Fills the path, lays the optional glass highlight over it, then strokes the outline last
        /// so the line stays on top of both fills. The path is disposed here.
        /// </summary>
        static void FillPath(Graphics g, GraphicsPath path, RectangleF rect, DrawStyle drawstyle, Color color, Color lncolor)
        {
            Brush brush;

            //background
            if (drawstyle == DrawStyle.Gradation ||  drawstyle == DrawStyle.Glass)
            {
                double h, s, v;
                RGB2HSV(out h, out s, out v, color);
                // The far end of the gradient lowers V by 20 on the 0–255 scale, clamped at 0. The
                // fill therefore darkens slightly from top to bottom across rect, not across the
                // path's own bounds.
                brush = new LinearGradientBrush(rect, color, HSV2RGB(h,s,Math.Max(v-20, 0)), LinearGradientMode.Vertical);
            }
            else
            {
                brush = new SolidBrush(color);
            }

            g.FillPath(brush, path);
            // The background brush is released before the glass pass, which uses a separate brush.
            brush.Dispose();

            //glass
            if (drawstyle == DrawStyle.Glass)
            {
                ColorBlend blend = new ColorBlend();
                // The top 35% fades from about 75% to 50% white, and the highlight is fully
                // transparent from 40% down. This leaves a sheen only on the upper part of the
                // shape.
                blend.Positions = new float[] {0.0f, 0.35f, 0.4f, 1.0f};
                blend.Colors = new Color[] {
                    Color.FromArgb(192, 255, 255, 255),
                    Color.FromArgb(128, 255, 255, 255),
                    Color.Transparent,
                    Color.Transparent
                };
                // The two colours passed here are overridden by the InterpolationColors set on the
                // next line.
                LinearGradientBrush glass = new LinearGradientBrush(rect, Color.White, Color.Transparent, LinearGradientMode.Vertical);
                glass.InterpolationColors = blend;

                g.FillPath(glass, path);

                glass.Dispose();
            }

            //line
            Pen pen = new Pen(lncolor);

            g.DrawPath(pen, path);
            pen.Dispose();
            // Each caller hands over a path of its own.
            path.Dispose();
        }
        /// <summary>
        /// Any DiagramType not listed, Box included, is drawn as a plain rectangle.
        /// </summary>
        public static void Draw(Graphics g, RectangleF rect, DiagramType type, DrawStyle drawstyle, Color color, Color lncolor)
        {
            switch (type)
            {
                case DiagramType.RoundBox:
                    DrawRoundBox(g, rect, drawstyle, color, lncolor);
                    break;
                case DiagramType.Capsule:
                    DrawCapsule(g, rect, drawstyle, color, lncolor);
                    break;
                case DiagramType.Diamond:
                    DrawDiamond(g, rect, drawstyle, color, lncolor);
                    break;
                case DiagramType.Ellipse:
                    DrawEllipse(g, rect, drawstyle, color, lncolor);
                    break;
                case DiagramType.Card:
                    DrawCard(g, rect, drawstyle, color, lncolor);
                    break;
                default:
                    DrawBox(g, rect, drawstyle, color, lncolor);
                    break;
            }
        }
        static void DrawBox(Graphics g, RectangleF rect, DrawStyle drawstyle, Color color, Color lncolor)
        {
            GraphicsPath path = new GraphicsPath();
            path.AddRectangle(rect);

            FillPath(g, path, rect, drawstyle, color, lncolor);
        }
        static void DrawRoundBox(Graphics g, RectangleF rect, DrawStyle drawstyle, Color color, Color lncolor)
        {
            GraphicsPath path = new GraphicsPath();
            // The corner radius is fixed at 3 pixels (6-pixel arc squares) whatever the rect size.
            // Each straight edge stops where the next clockwise arc begins, so the segments join
            // into one outline.
            path.AddLine(rect.Left + 3, rect.Top, rect.Right - 3, rect.Top);
            path.AddArc(rect.Right - 6, rect.Top, 6, 6, -90, 90);
            path.AddLine(rect.Right, rect.Top + 3, rect.Right, rect.Bottom - 3);
            path.AddArc(rect.Right - 6, rect.Bottom - 6, 6, 6, 0, 90);
            path.AddLine(rect.Right - 3, rect.Bottom, rect.Left + 3, rect.Bottom);
            path.AddArc(rect.Left, rect.Bottom - 6, 6, 6, 90, 90);
            path.AddLine(rect.Left, rect.Bottom - 3, rect.Left, rect.Top + 3);
            path.AddArc(rect.Left, rect.Top, 6, 6, 180, 90);

            FillPath(g, path, rect, drawstyle, color, lncolor);
        }
        static void DrawDiamond(Graphics g, RectangleF rect, DrawStyle drawstyle, Color color, Color lncolor)
        {
            GraphicsPath path = new GraphicsPath();
            // The four vertices sit at the midpoints of rect's edges.
            float centerX = rect.Left + rect.Width / 2;
            float centerY = rect.Top + rect.Height / 2;

            path.AddLine(centerX, rect.Top, rect.Right, centerY);
            path.AddLine(rect.Right, centerY, centerX, rect.Bottom);
            path.AddLine(centerX, rect.Bottom, rect.Left, centerY);
            path.AddLine(rect.Left, centerY, centerX, rect.Top);

            FillPath(g, path, rect, drawstyle, color, lncolor);
        }
        static void DrawCapsule(Graphics g, RectangleF rect, DrawStyle drawstyle, Color color, Color lncolor)
        {
            // A capsule needs width at least equal to height. A taller rect, for example 20 wide
            // and 40 high, is drawn as a round box instead.
            if (rect.Width < rect.Height)
            {
                DrawRoundBox(g, rect, drawstyle, color, lncolor);
                return;
            }

            GraphicsPath path = new GraphicsPath();
            // r is half the height. The left arc starts at 90° and sweeps 180° (bottom, through
            // left, to top), and the right arc starts at -90° for the mirror half. Together they
            // give semicircular ends.
            float r = rect.Height / 2;

            path.AddArc(rect.Left, rect.Top, rect.Height, rect.Height, 90, 180);
            path.AddLine(rect.Left + r, rect.Top, rect.Right - r, rect.Top);
            path.AddArc(rect.Right - rect.Height, rect.Top, rect.Height, rect.Height, -90, 180);
            path.AddLine(rect.Right - r, rect.Bottom, rect.Left + r, rect.Bottom);

            FillPath(g, path, rect, drawstyle, color, lncolor);
        }
        static void DrawEllipse(Graphics g, RectangleF rect, DrawStyle drawstyle, Color color, Color lncolor)
        {
            GraphicsPath path = new GraphicsPath();
            path.AddEllipse(rect);

            FillPath(g, path, rect, drawstyle, color, lncolor);
        }
        static void DrawCard(Graphics g, RectangleF rect, DrawStyle drawstyle, Color color, Color lncolor)
        {
            GraphicsPath path = new GraphicsPath();
            // The top-right corner is cut off by a sixth of the shorter side. For the 47x32
            // thumbnail, that is 32/6≈5.3 pixels.
            float r = Math.Min(rect.Width, rect.Height) / 6;

            path.AddLine(rect.Left, rect.Top, rect.Right - r, rect.Top);
            path.AddLine(rect.Right - r, rect.Top, rect.Right, rect.Top + r);
            path.AddLine(rect.Right, rect.Top + r, rect.Right, rect.Bottom);
            path.AddLine(rect.Right, rect.Bottom, rect.Left, rect.Bottom);
            path.AddLine(rect.Left, rect.Bottom, rect.Left, rect.Top);

            FillPath(g, path, rect, drawstyle, color, lncolor);
        }
    }

    public class ShapesCtrl : UserControl
    {
        /// <summary>
        /// Owns the two ImageLists created with it, so Dispose releases them through this
        /// container.
        /// </summary>
        IContainer components;
        SplitContainer splitPanel;
        ListView lstDiagram;
        Label label1;
        ListView lstLabel;
        Label label2;
        ImageList ilstDiagram;
        ImageList ilstLabel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sizes and positions come from the resource file through ApplyResources. Both lists share
        /// one double-click handler but have separate drag handlers.
        /// </summary>
        void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShapesCtrl));
            this.splitPanel = new System.Windows.Forms.SplitContainer();
            this.lstDiagram = new System.Windows.Forms.ListView();
            this.ilstDiagram = new System.Windows.Forms.ImageList(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.lstLabel = new System.Windows.Forms.ListView();
            this.ilstLabel = new System.Windows.Forms.ImageList(this.components);
            this.label2 = new System.Windows.Forms.Label();
            this.splitPanel.Panel1.SuspendLayout();
            this.splitPanel.Panel2.SuspendLayout();
            this.splitPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitPanel
            // 
            resources.ApplyResources(this.splitPanel, "splitPanel");
            this.splitPanel.Name = "splitPanel";
            // 
            // splitPanel.Panel1
            // 
            resources.ApplyResources(this.splitPanel.Panel1, "splitPanel.Panel1");
            this.splitPanel.Panel1.Controls.Add(this.lstDiagram);
            this.splitPanel.Panel1.Controls.Add(this.label1);
            // 
            // splitPanel.Panel2
            // 
            resources.ApplyResources(this.splitPanel.Panel2, "splitPanel.Panel2");
            this.splitPanel.Panel2.Controls.Add(this.lstLabel);
            this.splitPanel.Panel2.Controls.Add(this.label2);
            // 
            // lstDiagram
            // 
            resources.ApplyResources(this.lstDiagram, "lstDiagram");
            this.lstDiagram.HideSelection = false;
            this.lstDiagram.LargeImageList = this.ilstDiagram;
            this.lstDiagram.MultiSelect = false;
            this.lstDiagram.Name = "lstDiagram";
            this.lstDiagram.UseCompatibleStateImageBehavior = false;
            this.lstDiagram.DoubleClick += new System.EventHandler(this.OnListDblClick);
            this.lstDiagram.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.OnDiagramItemDrag);
            // 
            // ilstDiagram
            // 
            this.ilstDiagram.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            resources.ApplyResources(this.ilstDiagram, "ilstDiagram");
            this.ilstDiagram.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // label1
            // 
            this.label1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lstLabel
            // 
            resources.ApplyResources(this.lstLabel, "lstLabel");
            this.lstLabel.HideSelection = false;
            this.lstLabel.LargeImageList = this.ilstLabel;
            this.lstLabel.MultiSelect = false;
            this.lstLabel.Name = "lstLabel";
            this.lstLabel.UseCompatibleStateImageBehavior = false;
            this.lstLabel.DoubleClick += new System.EventHandler(this.OnListDblClick);
            this.lstLabel.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.OnLabelItemDrag);
            // 
            // ilstLabel
            // 
            this.ilstLabel.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            resources.ApplyResources(this.ilstLabel, "ilstLabel");
            this.ilstLabel.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // label2
            // 
            this.label2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // ShapesCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitPanel);
            this.Name = "ShapesCtrl";
            this.splitPanel.Panel1.ResumeLayout(false);
            this.splitPanel.Panel2.ResumeLayout(false);
            this.splitPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Adds items in Enum.GetValues order, so each item's Index equals its image index. The
        /// drag and double-click handlers cast that Index straight back to the enum. This is
        /// correct only while the enum values run 0,1,2… with no gaps.
        /// </summary>
        public ShapesCtrl()
        {
            InitializeComponent();

            //Build Diagram Shape List
            Rectangle size = new Rectangle(0, 6, 47, 32);
            // The shapes are drawn into a 47x32 area placed 6 pixels down inside each 48x48
            // bitmap, which roughly centres them vertically.
            int i = 0;
            foreach (DiagramType dt in Enum.GetValues(typeof(DiagramType)))
            {
                Bitmap img = new Bitmap(48, 48);
                Graphics g = Graphics.FromImage(img);
                g.SmoothingMode = SmoothingMode.AntiAlias;

                // Every diagram thumbnail uses the same orange gradient with a black outline; only
                // the shape differs.
                DiagramDraw.Draw(g, size, dt, DrawStyle.Gradation, Color.Orange, Color.Black);
                g.Dispose();

                string strType;
                switch (dt)
                {
                    default:
                        strType = dt.ToString();
                        break;
                    case DiagramType.Box:
                        strType = Resources.strBox;
                        break;
                    case DiagramType.Capsule:
                        strType = Resources.strCapsule;
                        break;
                    case DiagramType.Card:
                        strType = Resources.strCard;
                        break;
                    case DiagramType.Diamond:
                        strType = Resources.strDiamond;
                        break;
                    case DiagramType.Ellipse:
                        strType = Resources.strEllipse;
                        break;
                    case DiagramType.RoundBox:
                        strType = Resources.strRoundBox;
                        break;
                }
                // The display string doubles as the image key. Box, Ellipse and RoundBox reuse the
                // same strings in the label list, but that list has its own ImageList.
                ilstDiagram.Images.Add(strType, img);

                lstDiagram.Items.Add(strType, i++);
            }
            // Preselects the first shape. This throws if the enum has no values.
            lstDiagram.Items[0].Selected = true;

            //Build Label List
            i = 0;
            foreach (LabelType lt in Enum.GetValues(typeof(LabelType)))
            {
                Bitmap img = new Bitmap(48, 48);
                Graphics g = Graphics.FromImage(img);
                g.SmoothingMode = SmoothingMode.AntiAlias;
                LabelDraw.Draw(g, size, lt, null, null, Color.Black, Color.White, Color.Black, true);
                g.Dispose();

                string strType;
                switch (lt)
                {
                    default:
                        strType = lt.ToString();
                        break;
                    case LabelType.RightArrow:
                        strType = Resources.strRightArrow;
                        break;
                    case LabelType.LeftArrow:
                        strType = Resources.strLeftArrow;
                        break;
                    case LabelType.Box:
                        strType = Resources.strBox;
                        break;
                    case LabelType.DoubleArrow:
                        strType = Resources.strDblArror;
                        break;
                    case LabelType.Ellipse:
                        strType = Resources.strEllipse;
                        break;
                    case LabelType.Line:
                        strType = Resources.strLine;
                        break;
                    case LabelType.RoundBox:
                        strType = Resources.strRoundBox;
                        break;
                }
                ilstLabel.Images.Add(strType, img);
                lstLabel.Items.Add(strType, i++);
            }
            lstLabel.Items[0].Selected = true;
        }
        void OnDiagramItemDrag(object sender, ItemDragEventArgs e)
        {
            // The drag data is the boxed enum value rather than the list item, so the dragged
            // value's type tells a diagram from a label.
            lstDiagram.DoDragDrop((DiagramType)((ListViewItem)e.Item).Index, DragDropEffects.Copy);
        }
        void OnLabelItemDrag(object sender, ItemDragEventArgs e)
        {
            lstLabel.DoDragDrop((LabelType)((ListViewItem)e.Item).Index, DragDropEffects.Copy);
        }
        /// <summary>
        /// DoubleClick carries no coordinates, so the item is found by hit-testing the current
        /// mouse position. Double-clicking empty space does nothing.
        /// </summary>
        void OnListDblClick(object sender, EventArgs e)
        {
            ListView lst = (ListView)sender;
            Point pt = lst.PointToClient(Control.MousePosition);
            ListViewItem item;
            if (sender == lstDiagram)
            {
                item = lstDiagram.GetItemAt(pt.X, pt.Y);
            }
            else
            {
                item = lstLabel.GetItemAt(pt.X, pt.Y);
            }
            if (item == null) return;

            // Acts only when the host main form exists and its active MDI child is an IdeaMapForm.
            if (FormUtility.MainForm == null
                || !(FormUtility.MainForm.ActiveMdiChild is IdeaMapForm))
                return;
            IdeaMapForm form = (IdeaMapForm)FormUtility.MainForm.ActiveMdiChild;

            if (sender == lstDiagram)
            {
                DiagramType dt = (DiagramType)item.Index;
                // With a selection, only the selected DiagramShapes are retyped and other shapes
                // are skipped. The form is then repainted. With no selection, a new diagram is
                // appended with an empty rectangle.
                if (form.SelectedShapes.Count > 0)
                {
                    foreach (Shape sp in form.SelectedShapes)
                    {
                        if (sp is DiagramShape)
                        {
                            ((DiagramShape)sp).DiagramType = dt;
                        }
                    }
                    form.Invalidate();
                }
                else
                {
                    form.AppendDiagram(dt, Rectangle.Empty);
                }
            }
            else
            {
                LabelType lt = (LabelType)item.Index;
                // Mirrors the diagram branch: the selected LabelShapes are retyped, or a new label
                // is appended when nothing is selected.
                if (form.SelectedShapes.Count > 0)
                {
                    foreach (Shape sp in form.SelectedShapes)
                    {
                        if (sp is LabelShape)
                        {
                            ((LabelShape)sp).Type = lt;
                        }
                    }
                    form.Invalidate();
                }
                else
                {
                    form.AppendLabel(lt, Rectangle.Empty);
                }
            }
        }

        public DiagramType SelectDiagramType
        {
            get 
            {
                // MultiSelect is off, so at most one index is selected. Box is the fallback when
                // nothing is.
                if (lstDiagram.SelectedIndices.Count == 0)
                    return DiagramType.Box;

                return (DiagramType)lstDiagram.SelectedIndices[0];
            }
        }
    }
}
