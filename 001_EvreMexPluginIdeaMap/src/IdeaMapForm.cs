/*
 * Runs an editor form for a square canvas. On it, boxes tied to card numbers of a table and free
 * text labels are placed, linked, moved, resized, rotated, aligned and recoloured, and the map can
 * be exported, printed, and saved to or loaded from a side table in the same database.
 * diagram_list and label_list hold every shape in drawing order, inrect_shape_list caches the
 * shapes inside the visible area for hit tests, and shape_sel is the selection that most commands
 * act on. Edits snapshot the selection into hist_before first, then append a before-and-after step
 * to the shared ShapeHistory that the undo and redo buttons call into. Canvas units map to pixels
 * through zoom_rate, the scrollbar values and canvas_rect, which ChangeZoomRate recomputes on
 * show, resize and zoom, while a BackgroundWorker parses a stored map and nowloading keeps
 * painting and mouse input idle.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Windows.Forms;
using EvreMex;
using EvreMex.Tool;

namespace EvreMex.Plugin.IdeaMap
{
	public partial class IdeaMapForm : Form, IVVForm, IReceiveCard, INotifyUpdate
	{
		/// <summary>
		/// Scale from canvas units to screen pixels, taken from the rates table in ChangeZoomRate
		/// by the zoom combo's index; every coordinate mapping divides or multiplies by it.
		/// </summary>
		private float		zoom_rate = 1.0F;	// 表示中の倍率
		/// <summary>
		/// The canvas is this many units on each side; ReceiveCard clamps placement to it,
		/// ChangeZoomRate sizes the scroll range from it and each Adjust call receives it.
		/// </summary>
		private const int	canvas_side = 2000;	// 編集できるキャンバスの大きさ
		/// <summary>
		/// Snap step passed to Adjust, grid spacing at zoom 0.5 or more, and the inset from the
		/// visible corner for shapes added with empty bounds.
		/// </summary>
		private const int	grid_side = 10;		// グリッドのサイズ
		/// <summary>
		/// The button sits off-screen at (-20, -20), and focus is moved to it on form entry and on
		/// every mouse press.
		/// </summary>
		private Button		dummy = new Button();	// ショートカットキー補足用(VisualStyleが有効でもTextBoxやButton以外にNotifyDefalutが効かないのでDefaultなButtonを実体化)

		// フォーム内に存在するShapeデータのリスト
		private List<DiagramShape>		diagram_list = new List<DiagramShape>();
		/// <summary>
		/// Labels are always painted before link lines and boxes, so within the canvas every label
		/// lies beneath every box; order inside each list is the z-order of that kind.
		/// </summary>
		private List<LabelShape>		label_list = new List<LabelShape>();
		// キャンバス内に入っているデータのリスト（Z位置の前後関係を記録）
		private List<Shape>	inrect_shape_list = new List<Shape>();
		/// <summary>
		/// A set, so a shape is selected at most once; SelIsDiagram and GetLastSelectedShape go by
		/// its enumeration order.
		/// </summary>
		private HashSet<Shape>			shape_sel = new HashSet<Shape>();
		// 接続状態の記録
		private Dictionary<DiagramShape, ConnectData>	connect_info = new Dictionary<DiagramShape, ConnectData>();

		/// <summary>
		/// Card table: MinNumber, ExistNumber, GetSkippedNumber and card attributes come from it,
		/// and its IFirebird connection holds the side table where maps are stored.
		/// </summary>
		private IFirebirdTable				table;
		/// <summary>
		/// Only its SelectDiagramType is read, to pick the box type in ReceiveCard.
		/// </summary>
		private ShapesCtrl					spsctrl;
		/// <summary>
		/// Undo stack; it is built over the same list objects the form edits, and history.Append is
		/// called after each finished edit.
		/// </summary>
		private ShapeHistory				history;
		/// <summary>
		/// One selector per colour drop-down; OnColorClosed compares the dropdown's selector with
		/// these three to know which colour to set.
		/// </summary>
		private ColorSelector				cs_fg, cs_bg, cs_line;
		/// <summary>
		/// Re-entry guard for CheckGroup: setting Checked inside it raises CheckedChanged again,
		/// and the nested call must return at once.
		/// </summary>
		private bool						isChecking = false;
		/// <summary>
		/// Client-pixel area where the canvas is drawn; it is centred in the client when the zoomed
		/// canvas is smaller than the view.
		/// </summary>
		private Rectangle					canvas_rect = new Rectangle();
		/// <summary>
		/// Set when the horizontal scroll value changes, so the visible-shape cache is rebuilt once
		/// when the pointer leaves the bar rather than on every tick.
		/// </summary>
		private bool						hsl_changed = false;
		private bool						vsl_changed = false;
		/// <summary>
		/// Part of the shape grabbed at mouse-down; None means the drag pans the view.
		/// Shape.Inflate takes it by ref, so it may change during a drag.
		/// </summary>
		private ShapePointType				edittype;
		/// <summary>
		/// Box a link drag started from; it is non-null only between a mouse-down on a connect
		/// handle and the following mouse-up.
		/// </summary>
		private DiagramShape				connect_start;
		/// <summary>
		/// Shape state before the current edit, keyed by shape; mouse-up, align, size, colour and
		/// font handlers read it to build the before half of the undo step.
		/// </summary>
		private Dictionary<Shape, ShapeData>	hist_before;
		/// <summary>
		/// Last pointer position in client pixels, reset on each drag move so every delta is
		/// measured from the previous move.
		/// </summary>
		private Point						mpos;
		/// <summary>
		/// True from the start of a load until its completion; paint, mouse, drag-in and zoom
		/// handling are suspended while it is set.
		/// </summary>
		private bool						nowloading = false;
		/// <summary>
		/// Kept so that a new load or closing the form can cancel the running one.
		/// </summary>
		private BackgroundWorker			bw;
		/// <summary>
		/// Raised while mouse-down shows the clicked shape's font in the combo, so that display
		/// change is not applied back to the selection as an edit.
		/// </summary>
		private bool						fontchange_lock = false;

		/// <summary>
		/// Stores the tree node in Tag, wires the transfer menu and toolbar images, fills the font
		/// and saved-map combos, and applies read-only limits before the first menu update.
		/// </summary>
		public IdeaMapForm(TreeNode pnode, IFirebirdTable table, ShapesCtrl sc)
		{
			InitializeComponent();

			// 他項目のExtraのショートカットが効かないので、下らないけどExtraのショートカットを活かすためだけにDefaultのButtonを作る
			dummy.Bounds = new Rectangle(-20, -20, 10, 10);
			// The off-screen bounds keep it from being seen while it still takes focus.
			Controls.Add(dummy);

			// Tag is read back as a TreeNode when sending cards, double-clicking, and when a load
			// names the node.
			Tag = pnode;
			Icon = Icon.FromHandle(Properties.Resources.icon.GetHicon());
			spsctrl = sc;
			// The three combos share one 10-pixel font and a height of 20.
			Font font = new Font(tsZoom.Font.Name, 10, GraphicsUnit.Pixel);
			tsFontName.Font = tsZoom.Font = tsCmbDataName.Font = font;
			tsFontName.Height = tsZoom.Height = tsCmbDataName.Height = 20;
			if(pnode != null) {
				pnode.Text = Properties.Resources.strPluginName;
			}
			Text = Properties.Resources.strPluginName;
			this.table = table;

			// The history is handed the form's own list objects, not copies.
			history = new ShapeHistory(table, diagram_list, label_list);

			cmenu.OwnerItem = null;
			ToolStripMenuItem openitem;
			ToolStripItem newitem;
			// Each card-form plugin that can receive cards gets a submenu under Transfer whose
			// first item is New; OnOpeningReciveForm adds open forms after it each time it opens.
			foreach(IVVCardFormPlugin iif in PluginUtility.EnumPlugins<IVVCardFormPlugin>()) {
				if(iif is IVVReceivable) {
					openitem = new ToolStripMenuItem(iif.PluginName);
					openitem.Tag = iif;
					openitem.DropDownOpening += OnOpeningReciveForm;
					newitem = openitem.DropDownItems.Add(EvreMex.Plugin.Properties.Resources.str_New);
					newitem.Click += OnClickSendNewForm;
					cmTransfer.DropDownItems.Add(openitem);
				}
			}
			// This raises OnZoomChanged, but ChangeZoomRate returns until the window handle
			// exists; OnShown applies the zoom.
			tsZoom.SelectedIndex = 0;
			// New boxes start from the table's smallest card number.
			tsTxtIndex.Text = table.MinNumber.ToString();
			// Mono sizes a ToolStripTextBox from its text; the hosted box keeps the designer's width.
			tsTxtIndex.TextBox.MinimumSize = new Size(60, 0);

			cs_fg = new ColorSelector(tsFGColor);
			cs_bg = new ColorSelector(tsBGColor);
			cs_line = new ColorSelector(tsLineColor);
			// The fill and line selectors offer a transparent extra entry; the text selector does
			// not.
			cs_bg.ExtraColorName = cs_line.ExtraColorName = "Transparent";

			tsLoad.Image = EvreMex.Plugin.Properties.Resources.img_Open;
			tsSave.Image = EvreMex.Plugin.Properties.Resources.img_Save;
			tsUndo.Image = EvreMex.Plugin.Properties.Resources.img_Undo;
			tsRedo.Image = EvreMex.Plugin.Properties.Resources.img_Redo;
			tsDelete.Image = EvreMex.Plugin.Properties.Resources.img_Delete;

			// The three generic names come first, so index 0 is Shape.SystemFont, which mouse-down
			// shows for shapes with no font name; installed families without a regular style are
			// left out.
			InstalledFontCollection fonts = new InstalledFontCollection();
			tsFontName.Items.Add(Shape.SystemFont);
			tsFontName.Items.Add(Shape.SansSerif);
			tsFontName.Items.Add(Shape.Serif);
			foreach(FontFamily family in fonts.Families) {
				if(family.IsStyleAvailable(FontStyle.Regular)) {
					tsFontName.Items.Add(family.Name);
				}
			}
			// This raises tsFontName_SelectedIndexChanged, but nothing is selected yet, so no
			// shape takes the font.
			tsFontName.SelectedIndex = 0;

			// A read-only member can neither save nor delete maps; OnCompleteLoadMap applies the
			// same rule to Save again.
			if(table.IFirebird.ReadMember) {
				tsSave.Enabled = tsDelDB.Enabled = false;
			}
			// Saved map names are listed only if the side table exists; the first one is
			// preselected for Load.
			if(table.IFirebird.ExistTable(IdeaMapTableName)) {
				IFbResult data = null;
				try {
					string sql = string.Format("SELECT {0} FROM {1};", MM_NAME, IdeaMapTableName);
					data = table.IFirebird.ExecCommand(sql);
					foreach(Hashtable ht in data) {
						tsCmbDataName.Items.Add(ht[MM_NAME]);
					}
				}
				finally {
					// The result is closed even when reading a row throws.
					if(data != null) {
						data.Close();
					}
				}
				if(tsCmbDataName.Items.Count > 0) {
					tsCmbDataName.SelectedIndex = 0;
				}
			}

			// The Extra names given here are the same ones ProcessDialogKey matches to perform
			// these menu items.
			IdeaMap.util.ModifyShortcutToMenu(cmMoveForward, "Extra3");
			IdeaMap.util.ModifyShortcutToMenu(cmMoveToFront, "Extra4");
			IdeaMap.util.ModifyShortcutToMenu(cmMoveBackward, "Extra5");
			IdeaMap.util.ModifyShortcutToMenu(cmMoveToBack, "Extra6");
			IdeaMap.util.ModifyShortcutToMenu(cmModifyText, "Extra7");

			// Nothing is selected yet, so the colour, delete, align and size buttons start
			// disabled.
			UpdateMenu();
		}

		/// <summary>
		/// Gradation wins over Glass and Solid is the fallback; CheckGroup normally leaves exactly
		/// one style checked.
		/// </summary>
		private DrawStyle DrawStyle
		{
			get {
				if(tsTypeGrad.Checked) {
					return DrawStyle.Gradation;
				}
				if(tsTypeGlass.Checked) {
					return DrawStyle.Glass;
				}
				return DrawStyle.Solid;
			}
		}

		/// <summary>
		/// Exports the map to a file the user picks: ".svg" goes to SVGExport, and every other
		/// extension is drawn to a bitmap in the same order as OnPaint, with labels, then links,
		/// then boxes, but with no zoom, scroll or selection handles.
		/// </summary>
		public void OnClickSave(bool saveas)
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.OverwritePrompt = true;
			dlg.Filter = EvreMex.Plugin.Properties.Resources.str_WebImageFilter + "|"
				+ Properties.Resources.strSVGFormat + "|"
				+ EvreMex.Plugin.Properties.Resources.str_AllFilesFilter;
			dlg.DefaultExt = ".png";
			dlg.FileName = "notitle.png";
			if(dlg.ShowDialog() == DialogResult.Cancel)
				return;

			DrawStyle style = this.DrawStyle;
			try {
				// Lower-casing lets "MAP.SVG" and "map.svg" take the same branch.
				string ext = Path.GetExtension(dlg.FileName).ToLower();
				if(ext == ".svg") {
					SVGExport svg = new SVGExport(label_list, diagram_list);
					svg.Export(dlg.FileName, GetDrawRegion());
				}
				else {
					ImageFormat format;
					// The extension is matched in lower case, as in the SVG check above.
					switch(ext) {
					case ".bmp":
						format = ImageFormat.Bmp;
						break;
					case ".gif":
						format = ImageFormat.Gif;
						break;
					case ".png":
						format = ImageFormat.Png;
						break;
					case ".jpg":
					case ".jpeg":
						format = ImageFormat.Jpeg;
						break;
					// An unknown extension such as ".tif" still gets PNG data under the chosen
					// file name.
					default:
						format = ImageFormat.Png;
						break;
					}
					RectangleF region = GetDrawRegion();
					// The bitmap covers GetDrawRegion, truncated to whole pixels, so a region
					// 230.7 wide gives a 230-pixel bitmap.
					Bitmap bmp = new Bitmap((int)region.Width, (int)region.Height);
					Graphics g = Graphics.FromImage(bmp);
					// Formats without transparency get a white background; PNG keeps its transparent one.
					if(!format.Equals(ImageFormat.Png))
						g.Clear(Color.White);
					Matrix matrix = new Matrix();
					// Shifts the region's corner to the bitmap origin: a single box at (50, 25)
					// gives a region starting at (40, 15) after its 10-unit margin, so the box
					// lands at (10, 10).
					matrix.Translate(-(int)region.Left, -(int)region.Top);
					g.Transform = matrix;
					g.SmoothingMode = SmoothingMode.AntiAlias;
					foreach(LabelShape ls in label_list) {
						ls.Draw(g, ls.Bounds, false);
					}
					DrawConnectLines(g);
					foreach(DiagramShape ds in diagram_list) {
						ds.Draw(g, ds.Bounds, style);
					}
					g.Dispose();

					bmp.Save(dlg.FileName, format);
					bmp.Dispose();
				}
			}
			catch(Exception ex) {
				// Any failure while exporting is shown as an error message and the dialog is not
				// reopened.
				MessageBox.Show(ex.Message, EvreMex.Plugin.Properties.Resources.str_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Focus goes to the hidden default button whenever the form is entered, so its shortcut
		/// handling keeps working.
		/// </summary>
		protected override void OnEnter(EventArgs e)
		{
			dummy.Focus();
			base.OnEnter(e);
		}

		public void OnClickPrint()
		{
			PrintForm form = new PrintForm(this);
			form.ShowDialog(this);
		}

		/// <summary>
		/// Converts hundredths of an inch to device pixels: 100 at 96 dpi gives 96, and 50 at 600
		/// dpi gives 300.
		/// </summary>
		private int InchToPixel(int inch100, float dpi)
		{
			return (int)(dpi * inch100 / 100F);
		}

		/// <summary>
		/// Draws the whole map onto a print page inside the margin rectangle, which is given in
		/// hundredths of an inch and converted with the device dpi.
		/// </summary>
		public void PrintMaindmap(Graphics g, Rectangle margin)
		{
			g.PageUnit = GraphicsUnit.Pixel;
			Rectangle rc = margin;
			rc.X = InchToPixel(rc.X, g.DpiX);
			rc.Y = InchToPixel(rc.Y, g.DpiY);
			rc.Width = InchToPixel(rc.Width, g.DpiX);
			rc.Height = InchToPixel(rc.Height, g.DpiY);
			RectangleF region = GetDrawRegion();
			Rectangle picrc = GraphicUtility.GetPictureRect(rc, region.Size.ToSize());
			// The scale comes from the widths alone: a 500-unit region fitted into a 750-pixel
			// picture width draws at 1.5.
			float scale = picrc.Width / region.Width;
			DrawStyle style = this.DrawStyle;

			Matrix matrix = new Matrix();
			matrix.Scale(scale, scale, MatrixOrder.Append);
			// A canvas point at region.Left maps to region.Left * scale + rc.Left - region.Left *
			// scale, that is rc.Left, so the region's corner lands on the margin rectangle's
			// corner.
			matrix.Translate(rc.Left - region.Left * scale, rc.Top - region.Top * scale, MatrixOrder.Append);
			g.Transform = matrix;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			foreach(LabelShape ls in label_list) {
				ls.Draw(g, ls.Bounds, false);
			}
			DrawConnectLines(g);
			foreach(DiagramShape ds in diagram_list) {
				ds.Draw(g, ds.Bounds, style);
			}
		}

		/// <summary>
		/// Adds one 100x50 box per card number, cascading 5 units right and down from the visible
		/// top-left, and leaves only the new boxes selected.
		/// </summary>
		public void ReceiveCard(int[] index)
		{
			shape_sel.Clear();
			// The client point of canvas_rect's corner maps to the canvas unit at the visible
			// top-left.
			Point pt = PointToCanvas(canvas_rect.Location);
			int x = pt.X;
			int y = pt.Y;
			int cnt = index.Length;
			for(int i=0; i<cnt; i++) {
				AppendDiagram(index[i], spsctrl.SelectDiagramType, new Rectangle(x, y, 100, 50));
				x += 5;
				y += 5;
				// The clamp applies after each step: starting at x = 1890 the boxes go to 1890,
				// 1895 and 1900, and every later one stays at 1900 so it ends on the canvas edge.
				if(x + 100 > canvas_side) {
					x = canvas_side - 100;
				}
				if(y + 50 > canvas_side) {
					y = canvas_side - 50;
				}
			}
		}

		public void NotifyUpdate(UpdateType type, IFirebirdTable ftable, object[] param)
		{
			// Notices for other tables are ignored.
			if(ftable != table)
				return;

			// For Modify each box of the card has its title and thumbnail reloaded. For Delete each
			// box and all links to it are removed and history is cleared, since saved steps may
			// refer to a removed shape.
			if(type == UpdateType.Delete || type == UpdateType.Modify) {
				// The first parameter is the card number that was modified or deleted.
				int index = (int)param[0];
				// A copy is iterated because deletion removes entries from diagram_list inside the
				// loop.
				foreach(DiagramShape ds in diagram_list.ToArray()) {
					if(ds.Index != index)
						continue;

					if(type == UpdateType.Modify) {
						// Re-reads the card's title and thumbnail into the box; more than one box
						// can show the same card, and each is updated.
						UpdateIndex(table, ds, index);
						Invalidate();
						continue;
					}
					// Each linked box drops its entry for the removed one, so no remaining box
					// keeps a link to it.
					foreach(KeyValuePair<DiagramShape, ConnectData> kvp in ds.ConnectData) {
						kvp.Key.ConnectData.Remove(ds);
					}
					ds.ConnectData.Clear();
					diagram_list.Remove(ds);
					inrect_shape_list.Remove(ds);
					shape_sel.Remove(ds);
					history.Clear();
					// Menu, undo buttons and repaint are updated through Invoke on the form's
					// thread.
					Invoke((MethodInvoker)delegate {
						UpdateMenu();
						UpdateUndoRedoButton();
						Invalidate();
					});
				}
			}
		}

		/// <summary>
		/// Returns the union of every box's bounds and every label's rotated bounds, grown by 10
		/// units on each side. Boxes (0,0,100,50) and (200,100,100,50) give (-10,-10,320,170); an
		/// empty map gives (-10,-10,20,20).
		/// </summary>
		public RectangleF GetDrawRegion()
		{
			bool first = true;
			RectangleF region = RectangleF.Empty;
			foreach(DiagramShape ds in diagram_list) {
				if(first) {
					region = ds.Bounds;
					first = false;
				}
				else {
					region = RectangleF.Union(region, ds.Bounds);
				}
			}
			foreach(LabelShape ls in label_list) {
				if(first) {
					region = ls.RotateBounds;
					first = false;
				}
				else {
					region = RectangleF.Union(region, ls.RotateBounds);
				}
			}
			region.Inflate(10, 10);
			return region;
		}

		/// <summary>
		/// Opens a new form of the plugin stored on the submenu and sends it the card numbers of
		/// the selected boxes; labels are skipped.
		/// </summary>
		private void OnClickSendNewForm(object sender, EventArgs e)
		{
			TreeNode parent = ((TreeNode)Tag).Parent;
			ToolStripMenuItem item = (ToolStripMenuItem)sender;
			// The clicked item is the New entry, so its owner is the plugin submenu whose Tag the
			// constructor set.
			IVVCardFormPlugin plugin = item.OwnerItem.Tag as IVVCardFormPlugin;
			if(plugin == null)
				return;

			List<int> index = new List<int>();
			foreach(Shape s in shape_sel) {
				if(s is DiagramShape)
					index.Add(((DiagramShape)s).Index);
			}

			// The new form goes under the same parent node as this form.
			IVVForm form = IdeaMap.util.AppendNewPluginForm(this.table, parent, plugin);
			IReceiveCard recvform = form as IReceiveCard;
			if(recvform != null)
				recvform.ReceiveCard(index.ToArray());
		}

		/// <summary>
		/// Rebuilds the submenu each time it opens: the New item at index 0 stays, and one entry
		/// per other open form of the plugin's form type follows it.
		/// </summary>
		private void OnOpeningReciveForm(object sender, EventArgs e)
		{
			ToolStripMenuItem openitem = (ToolStripMenuItem)sender;
			ToolStripItemCollection items = openitem.DropDownItems;
			while(items.Count > 1) {
				items.RemoveAt(1);
			}
			// The constructor sets Tag only on submenus of IVVReceivable plugins.
			IVVReceivable recv = openitem.Tag as IVVReceivable;
			Type type = recv.FormType;
			// Forms come from FormUtility.EnumTarget for this form's node; this form itself is
			// skipped.
			foreach(IReceiveCard rc in FormUtility.EnumTarget<IReceiveCard>((TreeNode)this.Tag, true)) {
				if(rc == this)
					continue;
				if(rc.GetType().Equals(type)) {
					ToolStripItem item = items.Add(((Control)rc).Text);
					item.Click += OnClickSendExistForm;
					item.Tag = rc;
				}
			}
			// A separator goes between New and the form entries only when at least one form was
			// added.
			if(items.Count > 1) {
				items.Insert(1, new ToolStripSeparator());
			}
		}

		/// <summary>
		/// Sends the selected boxes' card numbers to the existing form stored in the clicked item's
		/// Tag.
		/// </summary>
		private void OnClickSendExistForm(object sender, EventArgs e)
		{
			ToolStripItem item = (ToolStripItem)sender;
			IReceiveCard rcform = item.Tag as IReceiveCard;
			if(rcform == null)
				return;

			List<int> index = new List<int>();
			foreach(Shape s in shape_sel) {
				if(s is DiagramShape) {
					index.Add(((DiagramShape)s).Index);
				}
			}
			rcform.ReceiveCard(index.ToArray());
		}

		#region その他のイベント
		/// <summary>
		/// Makes a group behave like radio buttons: the sender ends checked and the others
		/// unchecked. Because CheckOnClick unchecks a clicked checked button, the following
		/// CheckedChanged calls this with that button as sender and checks it again.
		/// </summary>
		private void CheckGroup(ToolStripButton[] button, object check_ctrl)
		{
			if(isChecking)
				return;

			isChecking = true;
			int	cnt = button.Length;
			for(int i=0; i<cnt; i++) {
				if(button[i] != check_ctrl) {
					button[i].Checked = false;
				}
				else {
					button[i].Checked = true;
				}
			}
			isChecking = false;
		}

		private void OnStyleCheckChanged(object sender, EventArgs e)
		{
			ToolStripButton[] tsbutton = new ToolStripButton[] { tsTypeSolid, tsTypeGrad, tsTypeGlass };
			CheckGroup(tsbutton, sender);
			// Boxes are drawn in the chosen style, so the canvas is repainted.
			Invalidate();
		}

		private void OnConnectCheckChanged(object sender, EventArgs e)
		{
			// Only the check state changes here; the line type and arrow are read from these
			// buttons when a link is made at mouse-up.
			ToolStripButton[] tsbutton = new ToolStripButton[] { tsStraight, tsSnap, tsStraightArrow, tsSnapArrow };
			CheckGroup(tsbutton, sender);
		}

		/// <summary>
		/// Applies the combo's zoom: chooses which scrollbars show, sets their ranges and places
		/// canvas_rect, then rebuilds the visible-shape cache and repaints. It does nothing before
		/// the handle exists or while loading.
		/// </summary>
		private void ChangeZoomRate()
		{
			if(!IsHandleCreated || nowloading)
				return;

			// Index order must match the combo items: index 0 is 100 % and the last is 10 %.
			float[] rates = new float[] { 1.0F, 0.8F, 0.5F, 0.25F, 0.1F };
			zoom_rate = rates[tsZoom.SelectedIndex];
			tsZoomIn.Enabled = (tsZoom.SelectedIndex != 0);
			tsZoomOut.Enabled = (tsZoom.SelectedIndex < tsZoom.Items.Count - 1);

			// At 0.5 the canvas takes 1000 pixels; in a 1200x900 client the width fits and the
			// height does not, and if 1200 minus the vertical bar's width is still 1000 or more,
			// only the vertical bar shows.
			int canvas_zoom = (int)(canvas_side * zoom_rate);
			int width = ClientSize.Width, height = ClientSize.Height;
			if(width >= canvas_zoom && height >= canvas_zoom) {
				hsb.Visible = vsb.Visible = false;
			}
			else if(width < canvas_zoom && height - hsb.Height >= canvas_zoom) {
				hsb.Visible = true;
				vsb.Visible = false;
			}
			else if(height < canvas_zoom && width - vsb.Width >= canvas_zoom) {
				hsb.Visible = false;
				vsb.Visible = true;
			}
			else {
				hsb.Visible = vsb.Visible = true;
			}

			// 表示状態に対して移動範囲を設定し直す
			int hsbheight = 0;
			// A hidden bar is pinned to 0 so scroll offsets in the coordinate mapping vanish.
			if(hsb.Visible == false) {
				hsb.Minimum = hsb.Maximum = 0;
				hsb.Value = 0;
			}
			else {
				hsbheight = hsb.Height;
			}
			int vsbwidth = 0;
			if(vsb.Visible == false) {
				vsb.Minimum = vsb.Maximum = 0;
				vsb.Value = 0;
			}
			else {
				vsbwidth = vsb.Width;
			}

			// スクロールバーを別に表示するようにした時の修正
			hsb.Bounds = new Rectangle(0, height-hsb.Height, width-vsbwidth, hsb.Height);
			vsb.Bounds = new Rectangle(width - vsb.Width, 0, vsb.Width, height-hsbheight);
			if(hsb.Visible) {
				// A scrollbar's value can only reach Maximum - LargeChange + 1, so adding
				// LargeChange lets it reach about the canvas excess; with 2000 pixels of canvas,
				// an 800-pixel view and LargeChange 10, Maximum is 1210.
				hsb.Maximum = canvas_zoom - (width - vsbwidth) + hsb.LargeChange;
			}
			if(vsb.Visible) {
				vsb.Maximum = canvas_zoom - (height - hsbheight) + vsb.LargeChange;
			}

			int x = 0, y = 0;
			if(vsb.Visible)
				width -= vsb.Width;
			if(hsb.Visible)
				height -= hsb.Height;
			// A view wider than the canvas centres it: a 1200-pixel client at zoom 0.5 gives x =
			// 100 and width 1000.
			if(ClientSize.Width-vsbwidth > canvas_zoom) {
				x = (width - canvas_zoom) / 2;
				width = canvas_zoom;
			}
			if(ClientSize.Height-hsbheight > canvas_zoom) {
				y = (ClientSize.Height - canvas_zoom) / 2;
				height = canvas_zoom;
			}
			canvas_rect = new Rectangle(x, y, width, height);
			UpdateShapeCache();
			Invalidate();
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// The first real layout happens here, since the constructor's zoom selection was
			// skipped before the handle existed.
			ChangeZoomRate();
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			// During a load only the wait picture is recentred; layout waits for the completion
			// handler.
			if(nowloading) {
				pctWait.Left = (ClientSize.Width - pctWait.Width) / 2;
				pctWait.Top = (ClientSize.Height - pctWait.Height) / 2;
			}
			else {
				ChangeZoomRate();
			}
		}

		// キャンバス内Shapeリストの更新
		private void UpdateShapeCache()
		{
			RectangleF vrect = GetVisibleRectangle();
			// Labels are added before boxes, as they are painted, so hit tests that walk the list
			// from its end meet the topmost shape first.
			inrect_shape_list.Clear();
			foreach(LabelShape ls in label_list) {
				if(vrect.IntersectsWith(ls.RotateBounds)) {
					inrect_shape_list.Add(ls);
				}
			}
			foreach(DiagramShape ds in diagram_list) {
				if(vrect.IntersectsWith(ds.Bounds)) {
					inrect_shape_list.Add(ds);
				}
			}
		}

		private void OnHSLValueChanged(object sender, EventArgs e)
		{
			// Only a repaint here; the cache is refreshed by OnHSLLeave.
			hsl_changed = true;
			Invalidate();
		}

		private void OnHSLLeave(object sender, EventArgs e)
		{
			// Refreshes the cache once, after the user stops using the bar.
			if(hsl_changed) {
				UpdateShapeCache();
				hsl_changed = false;
			}
		}

		private void OnVSLValueChanged(object sender, EventArgs e)
		{
			vsl_changed = true;
			Invalidate();
		}

		private void OnVSLLeave(object sender, EventArgs e)
		{
			if(vsl_changed) {
				UpdateShapeCache();
				vsl_changed = false;
			}
		}

		private void OnClickZoomOut(object sender, EventArgs e)
		{
			// Zooming out moves toward the end of the combo; setting the index raises
			// OnZoomChanged, and setting the same index raises nothing.
			int index = tsZoom.SelectedIndex + 1;
			if(index >= tsZoom.Items.Count) {
				index = tsZoom.Items.Count - 1;
			}
			tsZoom.SelectedIndex = index;
		}

		private void OnClickZoomIn(object sender, EventArgs e)
		{
			// Index 0 is the largest zoom, so zooming in stops there.
			int index = tsZoom.SelectedIndex - 1;
			if(index < 0) {
				index = 0;
			}
			tsZoom.SelectedIndex = index;
		}

		private void OnZoomChanged(object sender, EventArgs e)
		{
			ChangeZoomRate();
		}

		private void OnShowGridCheckChanged(object sender, EventArgs e)
		{
			Invalidate();
		}

		/// <summary>
		/// Only box and label types dragged from elsewhere are accepted, and none while a load
		/// runs.
		/// </summary>
		protected override void OnDragEnter(DragEventArgs e)
		{
			if(!nowloading) {
				if(e.Data.GetDataPresent(typeof(DiagramType))
				|| e.Data.GetDataPresent(typeof(LabelType))) {
					e.Effect = DragDropEffects.Copy;
				}
			}
		}

		/// <summary>
		/// Maps client pixels to canvas units. With canvas_rect.Left 100, zoom 0.5 and the bar at
		/// 200 (400 units), pixel x 300 gives 400 + 200 / 0.5 = 800.
		/// </summary>
		private Point PointToCanvas(Point pt)
		{
			pt.X -= canvas_rect.Left;
			pt.Y -= canvas_rect.Top;
			int hsbv = (int)(hsb.Value / zoom_rate);
			if(hsbv < 0)
				hsbv = 0;
			int vsbv = (int)(vsb.Value / zoom_rate);
			if(vsbv < 0)
				vsbv = 0;
			pt.X = hsbv + (int)(pt.X / zoom_rate);
			pt.Y = vsbv + (int)(pt.Y / zoom_rate);
			return pt;
		}

		/// <summary>
		/// Maps a canvas-unit rectangle to client pixels, the inverse of PointToCanvas: with the
		/// same figures, x 800 gives (800 - 400) * 0.5 + 100 = 300.
		/// </summary>
		private RectangleF RectToCanvas(RectangleF rc)
		{
			float hsbv = hsb.Value / zoom_rate;
			if(hsbv < 0)
				hsbv = 0;
			float vsbv = vsb.Value / zoom_rate;
			if(vsbv < 0)
				vsbv = 0;
			rc.X = (rc.X - hsbv) * zoom_rate + canvas_rect.Left;
			rc.Y = (rc.Y - vsbv) * zoom_rate + canvas_rect.Top;
			rc.Width *= zoom_rate;
			rc.Height *= zoom_rate;
			return rc;
		}

		/// <summary>
		/// The canvas area in view, in canvas units: an 800-pixel-wide canvas_rect at zoom 0.5
		/// covers 1600 units.
		/// </summary>
		private RectangleF GetVisibleRectangle()
		{
			RectangleF urect = new RectangleF();
			urect.X = hsb.Value / zoom_rate;
			urect.Y = vsb.Value / zoom_rate;
			urect.Width = canvas_rect.Width / zoom_rate;
			urect.Height = canvas_rect.Height / zoom_rate;
			return urect;
		}

		protected override void OnDragDrop(DragEventArgs e)
		{
			// Screen drop point to client pixels, then to canvas units.
			Point pos = PointToCanvas(PointToClient(new Point(e.X, e.Y)));
			if(e.Data.GetDataPresent(typeof(DiagramType))) {
				shape_sel.Clear();
				// A box's top-left corner goes to the drop point, while a label below is centred
				// on it.
				AppendDiagram((DiagramType)e.Data.GetData(typeof(DiagramType)), new Rectangle(pos, new Size(100, 50)));
			}
			else if(e.Data.GetDataPresent(typeof(LabelType))) {
				shape_sel.Clear();
				AppendLabel((LabelType)e.Data.GetData(typeof(LabelType)), new Rectangle(new Point(pos.X-80, pos.Y-40), new Size(160, 80)));
			}
		}

		/// <summary>
		/// Pairs a shape with its list position and a snapshot, so deletions can be sorted and
		/// recorded.
		/// </summary>
		private class ShapeSortData
		{
			public int		pos;
			public Shape	shape;
			public ShapeData	data;
		}

		/// <summary>
		/// Ascending by list position; positions are small non-negative counts, so the subtraction
		/// stays in range.
		/// </summary>
		private static int CompareShapeData(ShapeSortData x, ShapeSortData y)
		{
			return x.pos - y.pos;
		}

		/// <summary>
		/// Deletes the whole selection as one undo step. Positions are taken before any removal,
		/// and each kind is recorded in ascending order with no after-state.
		/// </summary>
		private void tsDelete_Click(object sender, EventArgs e)
		{
			if(shape_sel.Count == 0)
				return;

			List<ShapeSortData> dgmlist = new List<ShapeSortData>();
			List<ShapeSortData> lbllist = new List<ShapeSortData>();
			foreach(Shape s in shape_sel) {
				if(s is DiagramShape) {
					dgmlist.Add(new ShapeSortData() { shape = s, data = new DiagramData((DiagramShape)s), pos = FindIndex(s, true) });
				}
				else {
					lbllist.Add(new ShapeSortData() { shape = s, data = new LabelData((LabelShape)s), pos = FindIndex(s, false) });
				}
			}
			dgmlist.Sort(CompareShapeData);
			lbllist.Sort(CompareShapeData);

			Dictionary<Shape, ShapeDataBF>	dlist = new Dictionary<Shape, ShapeDataBF>();
			foreach(ShapeSortData ssd in dgmlist) {
				dlist.Add(ssd.shape, new ShapeDataBF(ssd.pos, ssd.data, null));
				DiagramShape ds = (DiagramShape)ssd.shape;
				// Links are cut from both ends before the box leaves the list.
				foreach(KeyValuePair<DiagramShape, ConnectData> kvp in ds.ConnectData) {
					kvp.Key.ConnectData.Remove(ds);
				}
				ds.ConnectData.Clear();
				diagram_list.Remove(ds);
			}
			foreach(ShapeSortData ssd in lbllist) {
				dlist.Add(ssd.shape, new ShapeDataBF(ssd.pos, ssd.data, null));
				label_list.Remove((LabelShape)ssd.shape);
			}
			history.Append(dlist);

			shape_sel.Clear();

			UpdateMenu();
			UpdateUndoRedoButton();
			// Removed shapes may still be in the visible-shape cache, so it is rebuilt.
			UpdateShapeCache();
			Invalidate();
		}

		/// <summary>
		/// Adds a 160x80 label, by default one grid step inside the visible top-left, snaps it with
		/// Adjust, selects it and records an undo step with no before-state.
		/// </summary>
		public void AppendLabel(LabelType type, Rectangle bound)
		{
			if(bound.IsEmpty) {
				Point pt = PointToCanvas(canvas_rect.Location);
				bound = new Rectangle(pt.X + grid_side, pt.Y + grid_side, 160, 80);
			}
			LabelShape ls = new LabelShape();
			ls.Type = type;
			ls.Bounds = bound;
			ls.FontName = tsFontName.Text;
			label_list.Add(ls);
			ls.Adjust(canvas_side, tsAdjustGrid.Checked, grid_side);
			shape_sel.Add(ls);
			if(GetVisibleRectangle().IntersectsWith(bound)) {
				// The new label goes after the other labels, before the first box.
				int	pos = 0;
				foreach(Shape s in inrect_shape_list) {
					if(s is DiagramShape)
						break;
					pos ++;
				}
				inrect_shape_list.Insert(pos, ls);
				Invalidate();
			}
			Dictionary<Shape, ShapeDataBF>	dlist = new Dictionary<Shape, ShapeDataBF>();
			// The recorded position is the label's index at the end of label_list.
			dlist.Add(ls, new ShapeDataBF(label_list.Count - 1, null, new LabelData(ls)));
			history.Append(dlist);

			UpdateUndoRedoButton();
			UpdateMenu();
		}

		/// <summary>
		/// Resolves the card number from the toolbar box: text that is not a number falls back to
		/// MinNumber, and a number not in the table is replaced by table.GetSkippedNumber(index,
		/// 1).
		/// </summary>
		public void AppendDiagram(DiagramType type, Rectangle bound)
		{
			if(bound.IsEmpty) {
				Point pt = PointToCanvas(canvas_rect.Location);
				bound = new Rectangle(pt.X + grid_side, pt.Y + grid_side, 100, 50);
			}
			int index;
			if(!int.TryParse(tsTxtIndex.Text, out index)) {
				index = this.table.MinNumber;
			}
			else if(table.ExistNumber(index) == false) {
				index = table.GetSkippedNumber(index, 1);
			}
			AppendDiagram(index, type, bound);
		}

		/// <summary>
		/// Creates a box for a card number, shows it selected and records an undo step with no
		/// before-state; a number of 0 is refused with a message and nothing is added.
		/// </summary>
		public void AppendDiagram(int index, DiagramType type, Rectangle bound)
		{
			if(index == 0) {
				MessageBox.Show(this, Properties.Resources.strNoAddCard, EvreMex.Plugin.Properties.Resources.str_Information, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}

			DiagramShape s = new DiagramShape(type, bound, tsFontName.Text);
			// Title and thumbnail are loaded before the box joins the list.
			UpdateIndex(this.table, s, index);
			diagram_list.Add(s);
			s.Adjust(canvas_side, tsAdjustGrid.Checked, grid_side);
			shape_sel.Add(s);
			if(GetVisibleRectangle().IntersectsWith(bound)) {
				inrect_shape_list.Add(s);
				Invalidate();
			}
			// The next drop starts from the number GetSkippedNumber gives after this one.
			tsTxtIndex.Text = table.GetSkippedNumber(index, 1).ToString();
			Dictionary<Shape, ShapeDataBF>	dlist = new Dictionary<Shape, ShapeDataBF>();
			dlist.Add(s, new ShapeDataBF(diagram_list.Count-1, null, new DiagramData(s)));
			history.Append(dlist);

			UpdateUndoRedoButton();
			UpdateMenu();
		}

		/// <summary>
		/// Sets the box's card number and takes the card's title as its text, or the number itself
		/// when there is no title, so card 42 with no title reads "42"; a missing thumbnail leaves
		/// the current image.
		/// </summary>
		public static void UpdateIndex(IFirebirdTable table, DiagramShape ds, int index)
		{
			ds.Index = index;
			DBAttributedData ad = table.GetAttributedValue(DBAttrType.Title | DBAttrType.Thumbnail, index);
			if(ad.title != null) {
				ds.Text = ad.title;
			}
			else {
				ds.Text = index.ToString();
			}
			if(ad.thumbnail != null) {
				ds.Image = ad.thumbnail;
			}
		}

		/// <summary>
		/// The live selection set, not a copy.
		/// </summary>
		public HashSet<Shape> SelectedShapes { get { return shape_sel; } }


		/// <summary>
		/// Paints in layers: a dark background, the white canvas, a size grip between two visible
		/// bars, then, clipped to the canvas and under the zoom and scroll matrix, the grid,
		/// labels, link lines, boxes, and the rubber line of a link being dragged.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			Graphics	g = e.Graphics;
			if(nowloading) {
				// The wait picture shows on a blank form while loading.
				g.Clear(Color.White);
				return;
			}

			g.SmoothingMode = SmoothingMode.None;

			g.Clear(SystemColors.ControlDark);
			g.FillRectangle(Brushes.White, canvas_rect);
			if(hsb.Visible && vsb.Visible && WindowState != FormWindowState.Maximized) {
				Rectangle rc = new Rectangle(hsb.Right, vsb.Bottom, vsb.Width, hsb.Height);
				g.FillRectangle(SystemBrushes.Control, rc);
				ControlPaint.DrawSizeGrip(g, SystemColors.Control, rc);
			}
			g.SetClip(canvas_rect);

			g.SmoothingMode = SmoothingMode.AntiAlias;

			RectangleF	urect = GetVisibleRectangle();

			// グラフィック系の座標変換マトリクスセット
			Matrix matrix = new Matrix();
			// The matrix gives the same mapping as RectToCanvas: scale by zoom, then shift by the
			// scroll value and the canvas origin.
			matrix.Scale(zoom_rate, zoom_rate, MatrixOrder.Append);
			matrix.Translate(-hsb.Value + canvas_rect.Left, -vsb.Value + canvas_rect.Top, MatrixOrder.Append);
			g.Transform = matrix;

			if(tsShowGrid.Checked) {
				int	grid;
				// Grid spacing widens as zoom falls so the lines do not crowd: the snap grid's 10 units
				// at 50 % or more, 50 at 10 %, 20 otherwise.
				if(zoom_rate >= 0.5F) {
					grid = grid_side;
				}
				else if(zoom_rate == 0.1F) {
					grid = 50;
				}
				else {
					grid = 20;
				}
				RectangleF	rc = GetVisibleRectangle();
				// The grid is drawn over the visible canvas area in canvas units under the matrix.
				ControlPaint.DrawGrid(g, Rectangle.Round(rc), new Size(grid,grid), Color.White);
			}

			foreach(LabelShape ls in label_list) {
				if(!urect.IntersectsWith(ls.RotateBounds))
					continue;

				// Shapes outside the view are skipped; a selected shape's handles are drawn with
				// the transform reset, in pixels, so they keep their screen size at any zoom.
				ls.Draw(g, ls.Bounds, true);
				if(shape_sel.Contains(ls)) {
					g.ResetTransform();
					ls.DrawThumb(g, RectToCanvas(ls.Bounds));
					g.Transform = matrix;
				}
			}

			// Links are drawn between the two shape layers, above labels and beneath boxes.
			DrawConnectLines(g);

			DrawStyle	style;
			if(tsTypeGrad.Checked) {
				style = DrawStyle.Gradation;
			}
			else if(tsTypeGlass.Checked) {
				style = DrawStyle.Glass;
			}
			else {
				style = DrawStyle.Solid;
			}
			foreach(DiagramShape ds in diagram_list) {
				if(!urect.IntersectsWith(ds.Bounds))
					continue;

				ds.Draw(g, ds.Bounds, style);
				if(shape_sel.Contains(ds)) {
					g.ResetTransform();
					ds.DrawThumb(g, RectToCanvas(ds.Bounds));
					g.Transform = matrix;
				}
			}

			// While a link is dragged, the first unselected box under the pointer, or whose
			// connect pads hold it, is highlighted. Its body is tested in canvas units and its
			// pads in pixels.
			if(connect_start != null && Capture) {
				Point pt_mp = PointToClient(System.Windows.Forms.Control.MousePosition);
				Point pt_mc = PointToCanvas(pt_mp);
				foreach(Shape s in inrect_shape_list) {
					if(shape_sel.Contains(s))
						continue;
					if(s is LabelShape)
						continue;
					bool	r = false;
					if(s.Bounds.Contains(pt_mc)) {
						r = true;
					}
					else {
						RectangleF[] rcs = DiagramShape.GetConnectRects(RectToCanvas(s.Bounds));
						foreach(RectangleF rc in rcs) {
							if(rc.Contains(pt_mp)) {
								r = true;
								break;
							}
						}
					}
					if(r) {
						g.ResetTransform();
						((DiagramShape)s).DrawConnectThumb(g, RectToCanvas(s.Bounds));
						g.Transform = matrix;
						break;
					}
				}

				// The rubber line starts at the centre of the start box's grabbed connect handle.
				RectangleF	rc2 = DiagramShape.GetConnectRect(connect_start.Bounds, edittype);
				PointF		p1 = new PointF(rc2.Left + rc2.Width / 2, rc2.Top + rc2.Height / 2);

				if(tsStraight.Checked || tsStraightArrow.Checked) {
					g.DrawLine(Pens.Gray, p1, pt_mc);
					// 直線接続
				}
				else {
					PointF[] pts = new PointF[4];
					pts[0] = p1;
					pts[3] = pt_mc;
					// Atan2 gives (-π, π]; adding 2π to negatives makes it [0, 2π), so the bucket
					// below is 0 to 7.
					double	ang = Math.Atan2(p1.Y-pt_mc.Y, p1.X-pt_mc.X);
					if(ang < 0)
						ang += 2 * Math.PI;
					// Buckets the angle into eighths of a turn. Buckets 0, 3, 4 and 7 route
					// the elbow with a vertical middle segment; the others use a horizontal one.
					int		i = (int)(4 * ang/Math.PI);
					// Start (0,0) and pointer (100,20) give an angle of about 3.34, bucket 4, so
					// the points are (0,0), (50,0), (50,20), (100,20).
					if(i == 0 || i == 7 || i == 3 || i == 4) {
						float	sx = (p1.X + pt_mc.X) / 2;
						pts[1] = new PointF(sx, pts[0].Y);
						pts[2] = new PointF(sx, pts[3].Y);
					}
					else {
						float	sy = (p1.Y + pt_mc.Y) / 2;
						pts[1] = new PointF(pts[0].X, sy);
						pts[2] = new PointF(pts[3].X, sy);
					}
					g.DrawLines(Pens.Gray, pts);
					// コネクタ接続
				}

			}

			g.ResetTransform();
			matrix.Dispose();
		}

		/// <summary>
		/// Fills the triangle from GetConnectArrow in black.
		/// </summary>
		private void DrawConnectArrow(Graphics g, Point p1, Point p2)
		{
			g.FillPolygon(Brushes.Black, GetConnectArrow(p1, p2));
		}

		/// <summary>
		/// Builds an arrowhead with its tip at p2 and an 8-unit-long, 6-unit-wide base turned
		/// toward p1. For p1 (0,0) and p2 (10,0) the angle is π, giving (10,0), (2,-3) and (2,3).
		/// </summary>
		internal static PointF[] GetConnectArrow(Point p1, Point p2)
		{
			PointF	[]parray =
				{
					new PointF(0,0),
					new PointF(8,3),
					new PointF(8,-3)
				};
			double	angle = Math.Atan2(p1.Y - p2.Y, p1.X - p2.X);
			for(int i=0; i<3; i++) {
				float	x = (float)(Math.Cos(angle) * parray[i].X - Math.Sin(angle) * parray[i].Y);
				float	y = (float)(Math.Cos(angle) * parray[i].Y + Math.Sin(angle) * parray[i].X);
				parray[i] = new PointF(x + p2.X, y + p2.Y);
			}
			return parray;
		}

		// 接続線の描画
		private void DrawConnectLines(Graphics g)
		{
			// A link entry in both boxes is drawn once, from whichever box comes first in
			// diagram_list; the other end's entry only contributes its arrow.
			HashSet<DiagramShape>	drawn = new HashSet<DiagramShape>();
			foreach(DiagramShape dsrc in diagram_list) {
				if(drawn.Contains(dsrc))
					continue;

				foreach(KeyValuePair<DiagramShape, ConnectData> kvp in dsrc.ConnectData) {
					if(drawn.Contains(kvp.Key))
						continue;

					// 直線で繋がった時は、先端に矢印を付け足すだけ
					g.DrawLines(Pens.Black, kvp.Value.linecashe);
					// This side's arrow goes on the last segment's end point, and the reverse
					// entry's arrow below on the first point.
					if(kvp.Value.arrow) {
						int	cnt = kvp.Value.linecashe.Length;
						DrawConnectArrow(g, kvp.Value.linecashe[cnt-2], kvp.Value.linecashe[cnt-1]);
					}
					if(kvp.Key.ConnectData.ContainsKey(dsrc) && kvp.Key.ConnectData[dsrc].arrow) {
						DrawConnectArrow(g, kvp.Value.linecashe[1], kvp.Value.linecashe[0]);
					}
				}
				drawn.Add(dsrc);
			}
		}
		#endregion

		#region MouseEvents

		/// <summary>
		/// Boxes are tested in client pixels, grown by 5 so handles just outside the edge still
		/// hit, and the part is then decided on the true rectangle; labels are tested by
		/// LabelShape.GetPointType in canvas units.
		/// </summary>
		private ShapePointType GetShapePointType(Shape s, Point pt_mouse)
		{
			ShapePointType	type = ShapePointType.None;
			if(s is DiagramShape) {
				RectangleF rc = RectToCanvas(s.Bounds);
				rc.Inflate(5, 5);
				if(rc.Contains(pt_mouse)) {
					rc.Inflate(-5, -5);
					if(s is DiagramShape) {
						type = DiagramShape.GetDgmShapePointType(rc, pt_mouse);
					}
					else {
						type = Shape.GetShapePointType(rc, pt_mouse);
					}
				}
			}
			else {
				LabelShape ls = (LabelShape)s;
				type = ls.GetPointType(PointToCanvas(pt_mouse));
			}

			return type;
		}

		/// <summary>
		/// While captured, the drag pans, rotates, resizes or moves shapes by the delta since the
		/// last move; otherwise the cursor shows what part of the topmost shape is under the
		/// pointer. The status bar shows canvas coordinates either way.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if(nowloading)
				return;

			Point pt = e.Location;
			if(Capture) {
				// The mouse delta is turned into canvas units for the shapes. For example, a
				// 10-pixel move at 0.5 zoom becomes 20 units. Panning takes it in pixels, as the
				// scroll values are.
				int	xx = pt.X - mpos.X;
				int yy = pt.Y - mpos.Y;
				xx = (int)(xx / zoom_rate);
				yy = (int)(yy / zoom_rate);
				if(edittype == ShapePointType.None) {
					// Panning uses the raw pixel delta against the bar, clamped to its range:
					// dragging 30 pixels right with the bar at 100 sets 70.
					int	h = hsb.Value - (pt.X - mpos.X);
					if(h < hsb.Minimum) {
						h = hsb.Minimum;
					}
					else if(h > hsb.Maximum) {
						h = hsb.Maximum;
					}
					hsb.Value = h;

					int	v = vsb.Value - (pt.Y - mpos.Y);
					if(v < vsb.Minimum) {
						v = vsb.Minimum;
					}
					else if(v > vsb.Maximum) {
						v = vsb.Maximum;
					}
					vsb.Value = v;

					// The ValueChanged handlers just set these flags; the cache is rebuilt at
					// mouse-up instead.
					hsl_changed = vsl_changed = false;
				}
				else if((edittype & ShapePointType.Connect) != ShapePointType.None) {
					// A link drag only needs the rubber line repainted.
					Invalidate();
				}
				else if(edittype == ShapePointType.Rotate) {
					foreach(Shape s in shape_sel) {
						if(!(s is DiagramShape)) {
							// The pointer is turned into canvas units to compare it with the
							// centre.
							Point	pc = PointToCanvas(pt);
							float	mx = s.Bounds.Left + s.Bounds.Width / 2;
							float	my = s.Bounds.Top + s.Bounds.Height / 2;
							float	dx = pc.X - mx;
							float	dy = pc.Y - my;
							int	len = 0;
							// The rotation amount is the move's length in canvas units, and its
							// sign comes from the pointer's quadrant around the centre and the
							// move's direction. Above-left of centre, a move of 3 right and 4 up
							// gives +5; moves matching no case give 0.
							int	angle = (int)Math.Sqrt((double)yy * yy + xx * xx);
							if(dx <= 0 && dy <= 0) {
								if(yy > 0 && xx < 0) {
									len = -angle;
								}
								else if(xx >= 0 && yy <= 0) {
									len = angle;
								}
							}
							else if(dx >= 0 && dy <= 0) {
								if(yy <= 0 && xx <= 0) {
									len = -angle;
								}
								else if(xx >= 0 && yy >= 0) {
									len = angle;
								}
							}
							else if(dx <= 0 && dy >= 0) {
								if(yy <= 0 && xx <= 0) {
									len = angle;
								}
								else if(xx >= 0 && yy >= 0) {
									len = -angle;
								}
							}
							else if(dx >= 0 && dy >= 0) {
								if(yy <= 0 && xx >= 0) {
									len = -angle;
								}
								else if(xx <= 0 && yy >= 0) {
									len = angle;
								}
							}
							((LabelShape)s).Rotate(len);
						}
					}
					Invalidate();
				}
				else {
					RectangleF total = new RectangleF();
					bool first = true;
					foreach(Shape s in shape_sel) {
						if(first) {
							total = s.Bounds;
							first = false;
						}
						else {
							total = RectangleF.Union(total, s.Bounds);
						}
					}
					// Shift on a corner handle makes both deltas equal in size: on RightBottom a
					// 12-unit drop sets xx to 12, and on RightTop dragging 12 up widens by 12.
					if(edittype != ShapePointType.Shape && (ModifierKeys & Keys.Shift) != 0) {
						switch(edittype & ~ShapePointType.Size) {
						case ShapePointType.RightBottom:
							xx = yy;
							break;
						case ShapePointType.RightTop:
							xx = -yy;
							break;
						case ShapePointType.LeftTop:
							yy = xx;
							break;
						case ShapePointType.LeftBottom:
							yy = -xx;
							break;
						}
					}

					foreach(Shape s in shape_sel) {
						// Inflate takes left, top, right and bottom deltas in that order; Shape
						// moves the whole selection.
						switch(edittype & ~ShapePointType.Size) {
						case ShapePointType.Shape:
							s.Offset(xx, yy);
							break;
						case ShapePointType.Bottom:
							s.Inflate(ref edittype, 0, 0, 0, yy);
							break;
						case ShapePointType.Left:
							s.Inflate(ref edittype, xx, 0, 0, 0);
							break;
						case ShapePointType.LeftBottom:
							s.Inflate(ref edittype, xx, 0, 0, yy);
							break;
						case ShapePointType.LeftTop:
							s.Inflate(ref edittype, xx, yy, 0, 0);
							break;
						case ShapePointType.Right:
							s.Inflate(ref edittype, 0, 0, xx, 0);
							break;
						case ShapePointType.RightBottom:
							s.Inflate(ref edittype, 0, 0, xx, yy);
							break;
						case ShapePointType.RightTop:
							s.Inflate(ref edittype, 0, yy, xx, 0);
							break;
						case ShapePointType.Top:
							s.Inflate(ref edittype, 0, yy, 0, 0);
							break;
						}
						// Links attached to a moved or resized box are recalculated on every move.
						if(s is DiagramShape)
							((DiagramShape)s).UpdateShapeConnectLine();
					}
					Invalidate();
				}
				// Canvas deltas are truncated: at 0.8 zoom a 1-pixel move gives 1 unit, and at
				// 0.25 it gives 4.
				mpos = pt;
			}
			else {
				bool changed = false;
				int count = inrect_shape_list.Count;
				// From the end of the cache, so the topmost shape under the pointer decides the
				// cursor.
				for(int i=count-1; i>=0; i--) {
					Shape s = inrect_shape_list[i];
					ShapePointType	type = GetShapePointType(s, pt);

					if(type != ShapePointType.None) {
						if(type == ShapePointType.Shape) {
							Cursor = System.Windows.Forms.Cursors.SizeAll;
						}
						else if(type == ShapePointType.Rotate) {
							Cursor = System.Windows.Forms.Cursors.Hand;
						}
						else if((type & ShapePointType.Size) != ShapePointType.None) {
							switch(type & ~ShapePointType.Size) {
							case ShapePointType.Shape:
								Cursor = System.Windows.Forms.Cursors.SizeAll;
								break;
							case ShapePointType.Bottom:
							case ShapePointType.Top:
								Cursor = System.Windows.Forms.Cursors.SizeNS;
								break;
							case ShapePointType.Left:
							case ShapePointType.Right:
								Cursor = System.Windows.Forms.Cursors.SizeWE;
								break;
							case ShapePointType.LeftTop:
							case ShapePointType.RightBottom:
								Cursor = System.Windows.Forms.Cursors.SizeNWSE;
								break;
							case ShapePointType.RightTop:
							case ShapePointType.LeftBottom:
								Cursor = System.Windows.Forms.Cursors.SizeNESW;
								break;
							}
						}
						else if((type & ShapePointType.Connect) != ShapePointType.None) {
							Cursor = System.Windows.Forms.Cursors.Cross;
						}
						changed = true;
						break;
					}
				}
				if(!changed) {
					Cursor = System.Windows.Forms.Cursors.Default;
				}
			}

			// Coordinates are shown only while the pointer is over the canvas.
			pt = PointToCanvas(e.Location);
			if(canvas_rect.Contains(e.Location))
				tsStatusLabel.Text = "(X, Y) = (" + pt.X + ", " + pt.Y + ")";
			else
				tsStatusLabel.Text = string.Empty;
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			tsStatusLabel.Text = string.Empty;
		}

		/// <summary>
		/// Starts a drag on a left press inside the canvas. The topmost shape under the pointer
		/// decides the selection and the edit mode, and an empty spot clears the selection and
		/// pans. Any other press drops link state and capture and leaves the selection, so the
		/// context menu acts on it.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if(nowloading)
				return;

			dummy.Focus();
			if(canvas_rect.Contains(e.Location) && e.Button == MouseButtons.Left) {
				Capture = true;
				edittype = ShapePointType.None;
				Shape ts = null;
				Point pt = e.Location;					// ↓のルーチンで1つ重なるまでしか見ないので逆順で探す
				int count = inrect_shape_list.Count;
				for(int i=count-1; i>=0; i--) {
					ts = inrect_shape_list[i];
					ShapePointType type = GetShapePointType(ts, pt);
					if(type != ShapePointType.None) {
						if(shape_sel.Contains(ts)) {
							// Ctrlキーが押されていたら、その図形を選択から外す
							if((ModifierKeys & Keys.Control) != 0) {
								shape_sel.Remove(ts);
							}
						}
						else {
							// Ctrlキーが押されていなかったら選択を１つにする
							if((ModifierKeys & Keys.Control) == 0)
								shape_sel.Clear();
							shape_sel.Add(ts);
						}
						edittype = type;
						break;
					}
				}
				// The snapshot is cleared before each drag; only move, size and rotate drags take
				// a new one.
				hist_before = null;
				if(edittype == ShapePointType.None) {
					shape_sel.Clear();
					Cursor = System.Windows.Forms.Cursors.SizeAll;
				}
				else if((edittype & ShapePointType.Connect) != ShapePointType.None) {
					// A label's connect part leaves this null, and no link is drawn from it.
					connect_start = ts as DiagramShape;
				}
				else {
					// Mouse-up compares the shapes against this snapshot to decide whether to
					// record a step.
					SnapshotSelection();
				}
				// With one shape selected, the combo shows its font; an empty font name shows the
				// system entry.
				if(shape_sel.Count == 1) {
					fontchange_lock = true;
					foreach(Shape s in shape_sel) {
						if(string.IsNullOrEmpty(s.FontName)) {
							tsFontName.SelectedItem = Shape.SystemFont;
						}
						else {
							tsFontName.SelectedItem = s.FontName;
						}
					}
					fontchange_lock = false;
				}
				Invalidate();
				UpdateMenu();
				mpos = e.Location;
			}
			else {
				connect_start = null;
				Capture = false;
			}
		}

		/// <summary>
		/// Double-clicking a box's body sends its card number to a form of the plugin named by
		/// str_DBForm. An open one found from this node is used, or a new one when Ctrl is held or
		/// none is open.
		/// </summary>
		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);

			Shape ts = null;
			Point pt = PointToClient(System.Windows.Forms.Control.MousePosition);	// ↓のルーチンで1つ重なるまでしか見ないので逆順で探す
			int count = inrect_shape_list.Count;
			for(int i=count-1; i>=0; i--) {
				ts = inrect_shape_list[i];
				ShapePointType type = GetShapePointType(ts, pt);
				if(type == ShapePointType.Shape && ts is DiagramShape) {
					Type rctype = null;
					IVVCardFormPlugin plugin = null;
					foreach(IVVCardFormPlugin iif in PluginUtility.EnumPlugins<IVVReceivable>()) {
						if(iif.PluginName == EvreMex.Plugin.Properties.Resources.str_DBForm) {
							rctype = ((IVVReceivable)iif).FormType;
							plugin = iif;
							break;
						}
					}
					IReceiveCard recvform = null;
					foreach(IReceiveCard rc in FormUtility.EnumTarget<IReceiveCard>((TreeNode)this.Tag, true)) {
						if(rc.GetType() == rctype) {
							recvform = rc;
							break;
						}
					}
					// Ctrl forces a new form even when one is already open.
					if((ModifierKeys & Keys.Control) != Keys.None || recvform == null) {
						TreeNode parent = ((TreeNode)this.Tag).Parent;
						recvform = IdeaMap.util.AppendNewPluginForm(this.table, parent, plugin) as IReceiveCard;
					}
					if(recvform != null) {
						recvform.ReceiveCard(new int[] { ((DiagramShape)ts).Index });
					}
				}
			}
		}

		/// <summary>
		/// Ends a left drag. Move, size and rotate drags are snapped and recorded only when a bound
		/// or a label angle differs from the snapshot, so a plain click adds no step; a link drag
		/// joins the start box to the connect pad under the pointer.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if(nowloading) {
				return;
			}
			if(Capture && e.Button == MouseButtons.Left) {
				if(	(edittype & ShapePointType.Size) != ShapePointType.None
				 || edittype == ShapePointType.Shape 
				 || edittype == ShapePointType.Rotate
				) {
					foreach(Shape s in shape_sel) {
						// Adjust snaps to the grid when that button is checked and keeps the shape
						// within the canvas; links are then recalculated from the final bounds.
						s.Adjust(canvas_side, tsAdjustGrid.Checked, grid_side);
						if(s is DiagramShape)
							((DiagramShape)s).UpdateShapeConnectLine();
					}
					bool changed = false;
					foreach(Shape s in shape_sel) {
						if(s.Bounds != hist_before[s].rect) {
							changed = true;
							break;
						}
						else if(s is LabelShape) {
							LabelData	ld = hist_before[s] as LabelData;
							if(ld != null) {
								LabelShape	ls = (LabelShape)s;
								if(ls.Angle != ld.angle) {
									changed = true;
									break;
								}
							}
						}
					}
					if(changed) {
						Dictionary<Shape, ShapeDataBF>	slist = new Dictionary<Shape, ShapeDataBF>();
						foreach(Shape s in shape_sel) {
							if(s is DiagramShape) {
								DiagramShape ds = (DiagramShape)s;
								// The step holds the snapshot as before and the current state as
								// after, with 0 as the position.
								slist.Add(ds, new ShapeDataBF(0, hist_before[ds], new DiagramData(ds)));
							}
							else {
								LabelShape ls = (LabelShape)s;
								slist.Add(ls, new ShapeDataBF(0, hist_before[ls], new LabelData(ls)));
							}
						}
						history.Append(slist);
						hist_before.Clear();
					}
				}
				else if((edittype & ShapePointType.Connect) != ShapePointType.None) {
					DiagramData ds1_1 = null;
					DiagramData ds2_1 = null;
					DiagramData ds1_2 = null;
					DiagramData ds2_2 = null;
					DiagramShape ds2 = null;
					bool	proced = false;
					Point	mpt = PointToCanvas(e.Location);
					foreach(Shape s in inrect_shape_list) {
						if(s is LabelShape)
							continue;
						if(connect_start == s)
							continue;
						DiagramShape dest = (DiagramShape)s;
						RectangleF rc = RectToCanvas(s.Bounds);
						// The target's hit area is grown by a connect pad's size in pixels and each
						// connector rect by 1/zoom_rate canvas units, so small anchors stay
						// clickable when zoomed out.
						rc.Inflate(DiagramShape.csz, DiagramShape.csz);
						if(rc.Contains(e.Location)) {
							int i=0;
							// The pad's index is cast to ConnectorOrientation, so GetConnectRects
							// must return pads in the enum's order.
							foreach(RectangleF r in DiagramShape.GetConnectRects(s.Bounds)) {
								r.Inflate(1/zoom_rate, 1/zoom_rate);
								if(r.Contains(mpt)) {
									ds1_1 = new DiagramData(connect_start);
									ds2_1 = new DiagramData(dest);
									// The line type and arrow come from whichever connect button
									// is checked.
									connect_start.Connect(dest, edittype, (ConnectorOrientation)i, 
										(tsSnap.Checked || tsSnapArrow.Checked ? ConnectLineType.Snap : ConnectLineType.Straight), 
										tsStraightArrow.Checked || tsSnapArrow.Checked);
									dest.UpdateShapeConnectLine();
									ds1_2 = new DiagramData(connect_start);
									ds2_2 = new DiagramData(dest);
									ds2 = dest;
									proced = true;
									break;
								}
								i ++;
							}
							if(proced)
								break;
						}
					}
					if(proced) {
						Dictionary<Shape, ShapeDataBF>	cnct = new Dictionary<Shape,ShapeDataBF>();
						// Both boxes change, so both are recorded in one step.
						cnct.Add(connect_start, new ShapeDataBF(0, ds1_1, ds1_2));
						cnct.Add(ds2, new ShapeDataBF(0, ds2_1, ds2_2));
						history.Append(cnct);
					}
				}

				connect_start = null;
				// Shared cleanup: the cache is rebuilt after moves or panning and the cursor is
				// reset.
				UpdateShapeCache();
				UpdateUndoRedoButton();
				Invalidate();
				Cursor = System.Windows.Forms.Cursors.Default;
			}
			// Capture is released for any button, not just the left one.
			Capture = false;
		}

		/// <summary>
		/// Linear search for the shape's position in its own list; -1 when absent.
		/// </summary>
		private int FindIndex(Shape s, bool isdgm)
		{
			int	pos = 0;
			if(isdgm) {
				foreach(DiagramShape ds in diagram_list) {
					if(s == ds)
						return pos;
					pos ++;
				}
			}
			else {
				foreach(LabelShape ls in label_list) {
					if(s == ls)
						return pos;
					pos ++;
				}

			}
			return -1;
		}

		/// <summary>
		/// Each selected shape moves to the end of its list, the top of its layer; labels still
		/// stay beneath boxes because the layers are painted separately.
		/// </summary>
		private void cmMoveToFront_Click(object sender, EventArgs e)
		{
			foreach(Shape s in shape_sel) {
				if(s is DiagramShape) {
					DiagramShape d = (DiagramShape)s;
					diagram_list.Remove(d);
					diagram_list.Add(d);
				}
				else {
					LabelShape l = (LabelShape)s;
					label_list.Remove(l);
					label_list.Add(l);
				}
			}
			UpdateShapeCache();
			Invalidate();
		}

		/// <summary>
		/// Each selected shape is inserted at index 0, so a shape handled later ends up beneath one
		/// handled earlier.
		/// </summary>
		private void cmMoveToBack_Click(object sender, EventArgs e)
		{
			foreach(Shape s in shape_sel) {
				if(s is DiagramShape) {
					DiagramShape d = (DiagramShape)s;
					diagram_list.Remove(d);
					diagram_list.Insert(0, d);
				}
				else {
					LabelShape l = (LabelShape)s;
					label_list.Remove(l);
					label_list.Insert(0, l);
				}
			}
			UpdateShapeCache();
			Invalidate();
		}

		/// <summary>
		/// True when the first shape in the selection is a diagram.
		/// </summary>
		private bool SelIsDiagram
		{
			get {
				IEnumerator<Shape> it = shape_sel.GetEnumerator();
				if(!it.MoveNext()) {
					return false;
				}
				return it.Current is DiagramShape;
			}
		}

		/// <summary>
		/// Moves each selected shape just above the nearest unselected shape in front of it that it
		/// overlaps, and leaves it alone when none does. With [A,B,C,D], A selected and only C
		/// overlapping it, the list becomes [B,C,A,D].
		/// </summary>
		private void cmMoveForward_Click(object sender, EventArgs e)
		{
			foreach(Shape s in shape_sel) {
				int count = s is DiagramShape ? diagram_list.Count : label_list.Count;
				int	pos = FindIndex(s, s is DiagramShape);
				if(pos != count-1) {
					int	src = pos;
					pos ++;
					for(; pos < count; pos++) {
						if(s is DiagramShape) {
							DiagramShape d = diagram_list[pos];
							if(shape_sel.Contains(d))
								continue;
							if(!d.Bounds.IntersectsWith(s.Bounds))
								continue;
							diagram_list.RemoveAt(src);
							diagram_list.Insert(pos, (DiagramShape)s);
							break;
						}
						else {
							LabelShape l = label_list[pos];
							if(!shape_sel.Contains(l) && l.RotateBounds.IntersectsWith(((LabelShape)s).RotateBounds)) {
								label_list.RemoveAt(src);
								label_list.Insert(pos, (LabelShape)s);
								break;
							}
						}
					}
				}
			}
			UpdateShapeCache();
			Invalidate();
		}

		/// <summary>
		/// The mirror of moving forward: with [A,B,C,D], D selected and only B overlapping it, the
		/// list becomes [A,D,B,C].
		/// </summary>
		private void cmMoveBackward_Click(object sender, EventArgs e)
		{
			foreach(Shape s in shape_sel) {
				int	pos = FindIndex(s, s is DiagramShape);
				if(pos != 0) {
					int	src = pos;
					pos --;
					for(; pos >=0; pos--) {
						if(s is DiagramShape) {
							DiagramShape d = diagram_list[pos];
							if(shape_sel.Contains(d))
								continue;
							if(!d.Bounds.IntersectsWith(s.Bounds))
								continue;
							diagram_list.RemoveAt(src);
							diagram_list.Insert(pos, (DiagramShape)s);
							break;
						}
						else {
							LabelShape l = label_list[pos];
							if(!shape_sel.Contains(l) && l.RotateBounds.IntersectsWith(((LabelShape)s).RotateBounds)) {
								label_list.RemoveAt(src);
								label_list.Insert(pos, (LabelShape)s);
								break;
							}
						}
					}
				}
			}
			UpdateShapeCache();
			Invalidate();
		}

		private void UpdateMenu()
		{
			// Colours and delete need one selected shape; alignment and sizing need at least two.
			bool	used = shape_sel.Count > 0;
			tsBGColor.Enabled = tsFGColor.Enabled = tsLineColor.Enabled = used;
			tsDelete.Enabled = used;
			used = shape_sel.Count > 1;
			tsAlignBottom.Enabled = used;
			tsAlignCenter.Enabled = used;
			tsAlignLeft.Enabled = used;
			tsAlignRight.Enabled = used;
			tsAlignTop.Enabled = used;
			tsAlignVCenter.Enabled = used;
			tsSizeBoth.Enabled = tsSizeHeight.Enabled = tsSizeWidth.Enabled = used;
		}

		/// <summary>
		/// Every selected shape takes the smallest left edge in the selection; unchanged shapes are
		/// left out of the undo step.
		/// </summary>
		private void tsAlignLeft_Click(object sender, EventArgs e)
		{
			SnapshotSelection();
			float	minx = float.MaxValue;
			foreach(Shape s in shape_sel) {
				minx = Math.Min(minx, s.Bounds.Left);
			}
			foreach(Shape s in shape_sel) {
				s.SetLeft(minx);
			}
			AppendSelectionStep();
			Invalidate();
		}

		private void tsAlignCenter_Click(object sender, EventArgs e)
		{
			SnapshotSelection();
			float	minx = float.MaxValue;
			float	maxx = float.MinValue;
			foreach(Shape s in shape_sel) {
				minx = Math.Min(minx, s.Bounds.Left);
				maxx = Math.Max(maxx, s.Bounds.Right);
			}
			// The centre of the selection's horizontal span: lefts 10 and 100 with rights 60 and
			// 200 give 105, so a 50-wide shape moves to left 80.
			float	center = (minx + maxx) / 2;
			foreach(Shape s in shape_sel) {
				s.SetLeft(center - s.Bounds.Width / 2);
			}
			AppendSelectionStep();
			Invalidate();
		}

		/// <summary>
		/// Every selected shape takes the largest right edge in the selection.
		/// </summary>
		private void tsAlignRight_Click(object sender, EventArgs e)
		{
			SnapshotSelection();
			float	maxx = float.MinValue;
			foreach(Shape s in shape_sel) {
				maxx = Math.Max(maxx, s.Bounds.Right);
			}
			foreach(Shape s in shape_sel) {
				s.SetRight(maxx);
			}
			AppendSelectionStep();
			Invalidate();
		}

		/// <summary>
		/// Every selected shape takes the smallest top edge in the selection.
		/// </summary>
		private void tsAlignTop_Click(object sender, EventArgs e)
		{
			SnapshotSelection();
			float	miny = float.MaxValue;
			foreach(Shape s in shape_sel) {
				miny = Math.Min(miny, s.Bounds.Top);
			}
			foreach(Shape s in shape_sel) {
				s.SetTop(miny);
			}
			AppendSelectionStep();
			Invalidate();
		}

		private void tsAlignVCenter_Click(object sender, EventArgs e)
		{
			SnapshotSelection();
			float	miny = float.MaxValue;
			float	maxy = float.MinValue;
			foreach(Shape s in shape_sel) {
				miny = Math.Min(miny, s.Bounds.Top);
				maxy = Math.Max(maxy, s.Bounds.Bottom);
			}
			// The centre of the selection's vertical span; each shape is centred on it by its own
			// height.
			float	center = (miny + maxy) / 2;
			foreach(Shape s in shape_sel) {
				s.SetTop(center - s.Bounds.Height / 2);
			}
			AppendSelectionStep();
			Invalidate();
		}

		/// <summary>
		/// Every selected shape takes the largest bottom edge in the selection.
		/// </summary>
		private void tsAlignBottom_Click(object sender, EventArgs e)
		{
			SnapshotSelection();
			float	maxy = float.MinValue;
			foreach(Shape s in shape_sel) {
				maxy = Math.Max(maxy, s.Bounds.Bottom);
			}
			foreach(Shape s in shape_sel) {
				s.SetBottom(maxy);
			}
			AppendSelectionStep();
			Invalidate();
		}

		/// <summary>
		/// Snapshots the selection before an edit, so that its undo step holds the states before.
		/// </summary>
		private void SnapshotSelection()
		{
			// Replaces any earlier snapshot; shapes are keyed by reference.
			hist_before = new Dictionary<Shape, ShapeData>();
			foreach(Shape s in shape_sel) {
				if(s is DiagramShape)
					hist_before.Add(s, new DiagramData((DiagramShape)s));
				else
					hist_before.Add(s, new LabelData((LabelShape)s));
			}
		}

		/// <summary>
		/// Records the undo step of an align or size, holding the shapes whose bounds it changed.
		/// </summary>
		private void AppendSelectionStep()
		{
			Dictionary<Shape, ShapeDataBF> shlist = new Dictionary<Shape, ShapeDataBF>();
			foreach(Shape s in shape_sel) {
				// Shapes whose bounds did not change are left out, so aligning left skips a shape
				// already at the minimum.
				if(s.Bounds == hist_before[s].rect)
					continue;
				if(s is DiagramShape)
					shlist.Add(s, new ShapeDataBF(0, hist_before[s], new DiagramData((DiagramShape)s)));
				else
					shlist.Add(s, new ShapeDataBF(0, hist_before[s], new LabelData((LabelShape)s)));
			}
			history.Append(shlist);
			hist_before.Clear();
			UpdateUndoRedoButton();
		}

		/// <summary>
		/// Walks the whole set and returns the last shape in enumeration order, or null when
		/// nothing is selected.
		/// </summary>
		private Shape GetLastSelectedShape()
		{
			Shape	s = null;
			IEnumerator<Shape> it = shape_sel.GetEnumerator();
			while(it.MoveNext()) {
				s = it.Current;
			}
			return s;
		}

		/// <summary>
		/// Every selected shape takes that shape's width and height, then is snapped with Adjust.
		/// </summary>
		private void tsSizeBoth_Click(object sender, EventArgs e)
		{
			SnapshotSelection();
			float	width, height;
			width = GetLastSelectedShape().Bounds.Width;
			height = GetLastSelectedShape().Bounds.Height;
			foreach(Shape s in shape_sel) {
				s.SetWidth(width);
				s.SetHeight(height);
				s.Adjust(canvas_side, tsAdjustGrid.Checked, grid_side);
			}
			AppendSelectionStep();
			Invalidate();
		}

		/// <summary>
		/// Every selected shape takes that shape's width, then is snapped.
		/// </summary>
		private void tsSizeWidth_Click(object sender, EventArgs e)
		{
			SnapshotSelection();
			float	width;
			width = GetLastSelectedShape().Bounds.Width;
			foreach(Shape s in shape_sel) {
				s.SetWidth(width);
				s.Adjust(canvas_side, tsAdjustGrid.Checked, grid_side);
			}
			AppendSelectionStep();
			Invalidate();
		}

		/// <summary>
		/// Every selected shape takes that shape's height, then is snapped.
		/// </summary>
		private void tsSizeHeight_Click(object sender, EventArgs e)
		{
			SnapshotSelection();
			float	height;
			height = GetLastSelectedShape().Bounds.Height;
			foreach(Shape s in shape_sel) {
				s.SetHeight(height);
				s.Adjust(canvas_side, tsAdjustGrid.Checked, grid_side);
			}
			AppendSelectionStep();
			Invalidate();
		}

		/// <summary>
		/// Undo may add, remove or move shapes, so the selection is cleared and the cache rebuilt.
		/// </summary>
		private void tsUndo_Click(object sender, EventArgs e)
		{
			history.Undo();
			shape_sel.Clear();
			UpdateShapeCache();
			UpdateMenu();
			Invalidate();
			UpdateUndoRedoButton();
		}

		/// <summary>
		/// Redo does the same as undo afterwards: it clears the selection and rebuilds the cache.
		/// </summary>
		private void tsRedo_Click(object sender, EventArgs e)
		{
			history.Redo();
			shape_sel.Clear();
			UpdateShapeCache();
			UpdateMenu();
			Invalidate();
			UpdateUndoRedoButton();
		}

		/// <summary>
		/// Enables the buttons from the history's CanUndo and CanRedo.
		/// </summary>
		private void UpdateUndoRedoButton()
		{
			tsUndo.Enabled = history.CanUndo;
			tsRedo.Enabled = history.CanRedo;
		}

		/// <summary>
		/// Marks the selector with half-transparent black before it opens, then snapshots the
		/// selection as the step's before-state.
		/// </summary>
		private void OnColorOpning(object sender, EventArgs e)
		{
			ToolStripDropDownButton	ddb = (ToolStripDropDownButton)sender;
			ColorSelector	selector = ddb.DropDown as ColorSelector;

			hist_before = new Dictionary<Shape, ShapeData>();
			foreach(Shape s in shape_sel) {
				selector.SelectColor = Color.FromArgb(128, Color.Black);
				if(s is DiagramShape) {
					hist_before.Add(s, new DiagramData((DiagramShape)s));
				}
				else {
					hist_before.Add(s, new LabelData((LabelShape)s));
				}
			}
		}

		private void OnColorClosed(object sender, EventArgs e)
		{
			ToolStripDropDownButton	ddb = (ToolStripDropDownButton)sender;
			ColorSelector	selector = ddb.DropDown as ColorSelector;

			Dictionary<Shape, ShapeDataBF> shlist = new Dictionary<Shape,ShapeDataBF>();

			// The marker's alpha of 128 means no colour was picked, and any picked colour with
			// alpha 128 is treated the same way.
			if(selector.SelectColor.A == 128)
				return;

			bool	changed = false;
			foreach(Shape s in shape_sel) {
				if(selector == cs_fg && s.FGColor != selector.SelectColor) {
					// Picking WindowText sets black text, while for fill and line it sets
					// transparent below.
					if(selector.SelectColor == SystemColors.WindowText) {
						changed = (s.FGColor != Color.Black);
						if(changed)
							s.FGColor = Color.Black;
					}
					else if(s.FGColor != selector.SelectColor) {
						s.FGColor = selector.SelectColor;
						changed = true;
					}
				}
				else if(selector == cs_bg && s.BGColor != selector.SelectColor) {
					if(selector.SelectColor == SystemColors.WindowText) {
						changed = (s.BGColor != Color.Transparent);
						if(changed)
							s.BGColor = Color.Transparent;
					}
					else if(s.BGColor != selector.SelectColor) {
						s.BGColor = selector.SelectColor;
						changed = true;
					}
				}
				else if(selector == cs_line && s.LineColor != selector.SelectColor) {
					if(selector.SelectColor == SystemColors.WindowText) {
						changed = (s.LineColor != Color.Transparent);
						if(changed)
							s.LineColor = Color.Transparent;
					}
					else if(s.LineColor != selector.SelectColor) {
						s.LineColor = selector.SelectColor;
						changed = true;
					}
				}
				// The shape goes into the step with the snapshot from OnColorOpning as its
				// before-state.
				if(changed) {
					if(s is DiagramShape) {
						DiagramShape d = s as DiagramShape;
						shlist.Add(s, new ShapeDataBF(0, hist_before[s], new DiagramData(d)));
					}
					else {
						LabelShape l = s as LabelShape;
						shlist.Add(s, new ShapeDataBF(0, hist_before[s], new LabelData(l)));
					}
				}
			}
			history.Append(shlist);
			Invalidate();
		}

		#endregion

		/// <summary>
		/// Cancels the menu while loading or with nothing selected. An all-label selection shows
		/// Modify Text and hides Transfer, and any box in it shows Transfer instead.
		/// ProcessDialogKey calls this too before a shortcut runs a menu item.
		/// </summary>
		private void OnCMenuOpening(object sender, CancelEventArgs e)
		{
			if(nowloading || shape_sel.Count == 0) {
				e.Cancel = true;
				return;
			}

			bool	alllabel = true;
			foreach(Shape s in shape_sel) {
				if(!(s is LabelShape)) {
					alllabel = false;
					break;
				}
			}
			cmSepTrans.Visible = !alllabel;
			cmTransfer.Visible = !alllabel;
			cmSepModify.Visible = alllabel;
			cmModifyText.Visible = alllabel;
		}

		/// <summary>
		/// Asks for one text for every selected label, prefilled when a single label is selected.
		/// Cancel changes nothing, and only labels whose text differs are recorded.
		/// </summary>
		private void cmModifyText_Click(object sender, EventArgs e)
		{
			hist_before = new Dictionary<Shape, ShapeData>();
			Dictionary<Shape, ShapeDataBF> shlist = new Dictionary<Shape, ShapeDataBF>();

			string	str = string.Empty;
			if(shape_sel.Count == 1) {
				// The selection is all labels here, since the item is only visible then.
				foreach(LabelShape s in shape_sel) {
					str = s.Text;
				}
			}
			if(IdeaMap.util.ShowInputDialog(this, Properties.Resources.strModifyText, Properties.Resources.strInputLabelText, ref str) == DialogResult.Cancel)
				return;

			foreach(LabelShape s in shape_sel) {
				if(s.Text != str) {
					LabelData old = new LabelData(s);
					s.Text = str;
					shlist.Add(s, new ShapeDataBF(0, old, new LabelData(s)));
				}
			}
			history.Append(shlist);
			Invalidate();
		}

		/// <summary>
		/// The side table is named after the card table: "CARDS" gives "CARDS$IdeaMap".
		/// </summary>
		private string IdeaMapTableName { get { return table.TableName + "$IdeaMap"; } }

		/// <summary>
		/// Column names of the side table: the map name and its binary body.
		/// </summary>
		private const string MM_NAME = "NAME";
		private const string MM_DATA = "DATA";

		// SQLの文字列リテラル用にシングルクォートをエスケープする
		private static string EscapeSqlString(string value)
		{
			// Doubles single quotes so a name can sit in a quoted SQL literal: it's becomes it''s.
			if(value == null)
				return null;
			return value.Replace("'", "''");
		}

		/// <summary>
		/// Writes the map as one binary record under the combo's name, creating the side table
		/// first if needed. Names longer than 20 characters are cut to fit the column, and an empty
		/// name is refused.
		/// </summary>
		private void tsSave_Click(object sender, EventArgs e)
		{
			string	name = tsCmbDataName.Text;
			if(name.Length > 20) {
				name = name.Substring(0, 20);
			}
			else if(string.IsNullOrEmpty(name)) {
				MessageBox.Show(Properties.Resources.strNoStrageName, EvreMex.Plugin.Properties.Resources.str_Information, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			string sql;
			string tabname = IdeaMapTableName;
			if(!table.IFirebird.ExistTable(tabname)) {
				sql = string.Format("CREATE TABLE {0} ({1} VARCHAR(20) UNIQUE, {2} BLOB);", 
					tabname, MM_NAME, MM_DATA);
				table.IFirebird.ExecNonQuery(sql);
			}
			IFirebirdTable	tab = table.IFirebird.CreateIFirebirdTable(tabname);

			MemoryStream		st = new MemoryStream();
			BinaryWriter		bw = new BinaryWriter(st);
			// OnWorkLoadMap reads the fields back in exactly this order, so both must change
			// together.
			bw.Write((ushort)1000);					// マジックナンバー
			bw.Write((ushort)diagram_list.Count);	// Diagramの数を保存
			foreach(DiagramShape ds in diagram_list) {
				bw.Write(ds.Index);					// インデックス
				bw.Write((byte)ds.DiagramType);		// アイコン図形のタイプ
				bw.Write(ds.FontName);				// フォント名
				bw.Write(ds.BGColor.ToArgb());		// 背景色
				bw.Write(ds.FGColor.ToArgb());		// 文字色
				bw.Write(ds.LineColor.ToArgb());	// 枠線色
				// Bounds are rounded and written as 16-bit values, which holds the 2000-unit
				// canvas.
				Rectangle urc = Rectangle.Round(ds.Bounds);
				bw.Write((short)urc.X);				// 座標X
				bw.Write((short)urc.Y);				// 座標Y
				bw.Write((short)urc.Width);			// 幅
				bw.Write((short)urc.Height);		// 高さ
				bw.Write((ushort)ds.ConnectData.Count);	// 接続データの数

				foreach(KeyValuePair<DiagramShape, ConnectData> kvp in ds.ConnectData) {
					ConnectData cd = kvp.Value;
					// A link's target is stored as its position in diagram_list, which the loader
					// uses to index its table of boxes.
					bw.Write((ushort)FindIndex(kvp.Key, true));	// 接続先の図形の位置
					bw.Write((byte)cd.linetype);			// 線のタイプ
					bw.Write((byte)cd.ori_src);				// 接続元の線の出る方向
					bw.Write((byte)cd.ori_dest);			// 接続先の線の出る方向
					bw.Write(cd.arrow);						// 矢印の有無
				}
			}
			bw.Write((ushort)label_list.Count);		// ラベルの数を保存
			foreach(LabelShape ls in label_list) {
				bw.Write((byte)ls.Type);			// ラベルのタイプ
				bw.Write(ls.FontName);				// フォント名
				bw.Write(ls.BGColor.ToArgb());		// 背景色
				bw.Write(ls.FGColor.ToArgb());		// 文字色
				bw.Write(ls.LineColor.ToArgb());	// 枠線色
				bw.Write((short)ls.Angle);			// 傾き
				Rectangle urc = Rectangle.Round(ls.Bounds);
				bw.Write((short)urc.X);				// 座標X
				bw.Write((short)urc.Y);				// 座標Y
				bw.Write((short)urc.Width);			// 幅
				bw.Write((short)urc.Height);		// 高さ
				string	txt = ls.Text;
				// A null label text is saved as empty, since the writer needs a string.
				if(txt == null)
					txt = string.Empty;
				bw.Write(txt);						// テキスト
			}
			st.Close();
			DictionaryEntry[]	de = { new DictionaryEntry(MM_NAME, name), 
				new DictionaryEntry(MM_DATA, st.ToArray()) };
			// The row is merged on the NAME column.
			tab.IFirebird.MergeData(tab.TableName, new List<DictionaryEntry>(de), MM_NAME);

			// The name is added to the combo list unless it is already there.
			if(!tsCmbDataName.Items.Contains(name))
				tsCmbDataName.Items.Add(name);
			// The window title shows the map name just saved.
			Text = Properties.Resources.strPluginName + " - " + name;
		}

		/// <summary>
		/// Starts loading the selected map on a new BackgroundWorker. It hides the scrollbars,
		/// disables editing and Save, shows the wait picture and cancels any load still running.
		/// </summary>
		private void tsLoad_Click(object sender, EventArgs e)
		{
			// ストレージ読み込み中
			nowloading = true;

			hsb.Visible = vsb.Visible = false;

			tool_top.Enabled = false;
			tsSave.Enabled = false;

			if(bw != null && bw.IsBusy) {
				bw.CancelAsync();
			}
			bw = new BackgroundWorker();
			bw.WorkerSupportsCancellation = true;
			bw.DoWork += OnWorkLoadMap;
			bw.RunWorkerCompleted += OnCompleteLoadMap;
			bw.RunWorkerAsync(tsCmbDataName.Text);

			pctWait.Image = Properties.Resources.wait;
			pctWait.ClientSize = pctWait.Image.Size;
			pctWait.Visible = true;
			// Called directly to centre the wait picture, since nowloading is already set.
			OnSizeChanged(e);

			Invalidate();
		}

		/// <summary>
		/// Runs when the worker ends and restores editing and layout. A failed load shows its
		/// error, and a load that found no row shows the no-data message.
		/// </summary>
		private void OnCompleteLoadMap(object sender, RunWorkerCompletedEventArgs e)
		{
			// A cancelled load leaves the form to the close or the load that cancelled it.
			if(e.Cancelled)
				return;
			// A successful load returns the map name as the result, which becomes the tree node
			// text and window title; a failed one has no result.
			if(e.Error == null && e.Result is string && Tag is TreeNode) {
				((TreeNode)Tag).Text = (string)e.Result;
				Text = Properties.Resources.strPluginName + " - " + (string)e.Result;
			}

			nowloading = false;
			tool_top.Enabled = true;
			// Save comes back only for members who are not read-only.
			tsSave.Enabled = !table.IFirebird.ReadMember;
			pctWait.Visible = false;
			pctWait.Image = null;

			// Lays out the loaded shapes and rebuilds the visible-shape cache.
			ChangeZoomRate();
			UpdateUndoRedoButton();
			Invalidate();
			if(e.Error != null) {
				MessageBox.Show(this, e.Error.Message, EvreMex.Plugin.Properties.Resources.str_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			else if(e.Result == null) {
				MessageBox.Show(this, Properties.Resources.strNoData, EvreMex.Plugin.Properties.Resources.str_Information, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		/// <summary>
		/// Clears both shape lists, the selection and the history; the visible-shape cache is
		/// rebuilt by ChangeZoomRate afterwards.
		/// </summary>
		private void Reset()
		{
			diagram_list.Clear();
			label_list.Clear();
			shape_sel.Clear();
			history.Clear();
		}

		/// <summary>
		/// Runs on the worker thread. It reads the named row and, when one is found, replaces the
		/// current map with the parsed record; with no row the result is null and the map stays as
		/// it was.
		/// </summary>
		private void OnWorkLoadMap(object sender, DoWorkEventArgs e)
		{
			string tname = IdeaMapTableName;
			string	name = null;
			byte[]	body = null;
			if(table.IFirebird.ExistTable(tname)) {
				string	sql = string.Format("SELECT * FROM {0} WHERE {1}='{2}';", 
					tname, MM_NAME, EscapeSqlString((string)e.Argument));
				IFbResult data = null;
				try {
					data = table.IFirebird.ExecCommand(sql);
					// With more than one row, the last one read is kept.
					foreach(Hashtable ht in data) {
						name = ht[MM_NAME] as string;
						body = ht[MM_DATA] as byte[];
					}
				}
				// A failed query reaches OnCompleteLoadMap as the load's error.
				finally {
					if(data != null) {
						data.Close();
					}
				}
			}
			if(name == null || body == null) {
				e.Result = null;
				return;
			}

			Reset();

			MemoryStream		st = new MemoryStream(body);
			BinaryReader		br = new BinaryReader(st);
			// The leading format marker is read and skipped.
			br.ReadUInt16();
			ushort	dgnum = br.ReadUInt16();
			DiagramShape[]		dline = new DiagramShape[dgnum];
			TempConnectData[][]	cline = new TempConnectData[dgnum][];
			for(ushort i=0; i<dgnum; i++) {
				// A cancel is checked between shapes, not mid-record; it leaves empty lists
				// rather than a half-loaded map.
				if(((BackgroundWorker)sender).CancellationPending) {
					e.Cancel = true;
					Reset();
					return;
				}
				int				idx = br.ReadInt32();
				DiagramType		type = (DiagramType)br.ReadByte();
				string			fnt = br.ReadString();
				Color			bgclr = Color.FromArgb(br.ReadInt32());
				Color			fgclr = Color.FromArgb(br.ReadInt32());
				Color			lnclr = Color.FromArgb(br.ReadInt32());
				Rectangle		rc = new Rectangle(br.ReadInt16(), br.ReadInt16(), br.ReadInt16(), br.ReadInt16());
				DiagramShape	db = new DiagramShape(type, rc, fnt);
				db.BGColor = bgclr;
				db.FGColor = fgclr;
				db.LineColor = lnclr;
				db.Index = idx;
				// A box whose card no longer exists is read in full but not kept, so the stream
				// stays in step.
				bool	succ = table.ExistNumber(idx);
				if(succ) {
					UpdateIndex(table, db, idx);
				}

				ushort	cnum = br.ReadUInt16();
				// A dropped box's links are still read, to keep the stream position.
				cline[i] = new TempConnectData[cnum];
				for(ushort j=0; j<cnum; j++) {
					TempConnectData	tcd = new TempConnectData();
					tcd.index = br.ReadUInt16();
					tcd.linetype = (ConnectLineType)br.ReadByte();
					tcd.src = (ConnectorOrientation)br.ReadByte();
					tcd.dest = (ConnectorOrientation)br.ReadByte();
					tcd.arrow = br.ReadBoolean();
					cline[i][j] = tcd;
				}

				if(succ) {
					dline[i] = db;
					diagram_list.Add(db);
				}
				else {
					dline[i] = null;
				}
			}
			// Links are resolved in a second pass because a link may point to a box saved later;
			// links from or to a dropped box are skipped.
			for(ushort i=0; i<dgnum; i++) {
				DiagramShape	dgsrc = dline[i];
				int	j = cline[i].Length;
				for(ushort k=0; k<j; k++) {
					TempConnectData tcd = cline[i][k];
					ConnectData	cd = new ConnectData();
					cd.arrow = tcd.arrow;
					cd.linetype = tcd.linetype;
					cd.ori_dest = tcd.dest;
					cd.ori_src = tcd.src;
					if(dgsrc != null && dline[tcd.index] != null) {
						dgsrc.ConnectData.Add(dline[tcd.index], cd);
					}
				}
			}

			// Link lines are computed only once every link exists.
			for(ushort i=0; i<dgnum; i++) {
				if(dline[i] != null)
					dline[i].UpdateShapeConnectLine();
			}
			ushort	lbnum = br.ReadUInt16();
			for(ushort i=0; i<lbnum; i++) {
				if(((BackgroundWorker)sender).CancellationPending) {
					e.Cancel = true;
					Reset();
					return;
				}
				LabelShape lb = new LabelShape();
				lb.Type = (LabelType)br.ReadByte();
				lb.FontName = br.ReadString();
				lb.BGColor = Color.FromArgb(br.ReadInt32());
				lb.FGColor = Color.FromArgb(br.ReadInt32());
				lb.LineColor = Color.FromArgb(br.ReadInt32());
				lb.Angle = br.ReadInt16();
				Rectangle rc = new Rectangle(br.ReadInt16(), br.ReadInt16(), br.ReadInt16(), br.ReadInt16());
				lb.Bounds = rc;
				lb.Text = br.ReadString();
				label_list.Add(lb);
			}
			br.Close();
			// The map name is returned as the result, which the completion handler shows.
			e.Result = e.Argument;
		}

		/// <summary>
		/// Holds a saved link until every box exists; index is the target's saved position.
		/// </summary>
		private class TempConnectData
		{
			public int				index;
			public ConnectLineType	linetype;
			public ConnectorOrientation		src;
			public ConnectorOrientation		dest;
			public bool				arrow;
		}

		/// <summary>
		/// After confirmation, deletes the stored map named in the combo, removes the name from the
		/// list and selects the first remaining one.
		/// </summary>
		private void tsDelDB_Click(object sender, EventArgs e)
		{
			if(MessageBox.Show(this, Properties.Resources.strDelDBMsg, 
					EvreMex.Plugin.Properties.Resources.str_Confirm, 
					MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
				return;

			string sql = string.Format("DELETE FROM {0} WHERE {1}='{2}';", 
				IdeaMapTableName, MM_NAME, EscapeSqlString(tsCmbDataName.Text));
			table.IFirebird.ExecNonQuery(sql);
			tsCmbDataName.Items.Remove(tsCmbDataName.Text);
			if(tsCmbDataName.Items.Count > 0) {
				tsCmbDataName.SelectedIndex = 0;
			}

		}

		/// <summary>
		/// Cancels a running load; the completion handler then returns early.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			if(nowloading) {
				bw.CancelAsync();
			}
			base.OnClosing(e);
		}

		/// <summary>
		/// Turns the key and modifiers into a Shortcut and looks up its name with the util helper.
		/// A known name performs the matching toolbar or menu item and consumes the key, while
		/// other keys go to the base handler.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			string	name = IdeaMap.util.GetShortcutTypeName((Shortcut)(keyData | ModifierKeys));
			ToolStripItem	item;
			switch(name) {
			case "Delete":
				item = tsDelete;
				break;
			case "Open":
				item = tsLoad;
				break;
			case "Save":
				item = tsSave;
				break;
			case "JustifyBottom":
				item = tsAlignBottom;
				break;
			case "JustifyCenter":
				item = tsAlignCenter;
				break;
			case "JustifyHeight":
				item = tsSizeHeight;
				break;
			case "JustifyLeft":
				item = tsAlignLeft;
				break;
			case "JustifyMiddle":
				item = tsAlignVCenter;
				break;
			case "JustifyRight":
				item = tsAlignRight;
				break;
			case "JustifySize":
				item = tsSizeBoth;
				break;
			case "JustifyTop":
				item = tsAlignTop;
				break;
			case "JustifyWidth":
				item = tsSizeWidth;
				break;
			case "Undo":
				item = tsUndo;
				break;
			case "Redo":
				item = tsRedo;
				break;
			case "ShorGrid":
				item = tsShowGrid;
				break;
			case "AdjustGrid":
				item = tsAdjustGrid;
				break;
			case "Extra1":
				item = tsZoomOut;
				break;
			case "Extra2":
				item = tsZoomIn;
				break;
			case "Extra3":
				item = cmMoveForward;
				break;
			case "Extra4":
				item = cmMoveToFront;
				break;
			case "Extra5":
				item = cmMoveBackward;
				break;
			case "Extra6":
				item = cmMoveToBack;
				break;
			case "Extra7":
				item = cmModifyText;
				break;
			default:
				return base.ProcessDialogKey(keyData);
			}
			// Context menu items follow the menu's own rule, as when it opens.
			CancelEventArgs	ce = new CancelEventArgs();
			if(item.Owner == cmenu)
				OnCMenuOpening(cmenu, ce);
			// A disabled or hidden item's shortcut does nothing, as on .NET; Mono's PerformClick would run it.
			if(!ce.Cancel && item.Enabled && item.Available)
				item.PerformClick();
			return true;
		}

		/// <summary>
		/// Applies the combo's font to every selected shape as one undo step, unless mouse-down is
		/// just showing a shape's font.
		/// </summary>
		private void tsFontName_SelectedIndexChanged(object sender, EventArgs e)
		{
			if(fontchange_lock)
				return;

			SnapshotSelection();

			Dictionary<Shape, ShapeDataBF> shlist = new Dictionary<Shape,ShapeDataBF>();
			foreach(Shape s in shape_sel) {
				s.FontName = tsFontName.Text;
				if(s is DiagramShape) {
					DiagramShape ds = s as DiagramShape;
					shlist.Add(s, new ShapeDataBF(0, hist_before[s], new DiagramData(ds)));
				}
				else {
					LabelShape ls = s as LabelShape;
					shlist.Add(s, new ShapeDataBF(0, hist_before[s], new LabelData(ls)));
				}
			}
			history.Append(shlist);
			hist_before.Clear();
			Invalidate();
			UpdateUndoRedoButton();
		}
	}
}
