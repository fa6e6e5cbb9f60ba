// Stand-in for the EvreMex host application's helpers that the IdeaMap plug-in calls, with only
// the members that it calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using EvreMex.Plugin;
using EvreMex.Tool;

namespace EvreMex.Tool
{
	/// <summary>
	/// FormUtility climbs from a node to its tree's root and yields each node Tag of the asked
	/// type, below the root only or at every depth. PluginUtility keeps the built-in CardFormPlugin
	/// first, then one instance of each concrete exported IVVCardFormPlugin type found in
	/// EvreMexPlugin*.dll files. GetPictureRect fits an image to bounds, so a 20x10 image in a
	/// 100x100 box gets scale min(5, 10) = 5 and becomes 100x50 at y+25. ColorSelector hangs itself
	/// on a button as sixteen swatches plus one renamable extra entry. VVUtility makes each plug-in
	/// form an MDI child of FormUtility.MainForm, which must be set first, and names shortcuts from
	/// a fixed table. Resources returns fixed strings, and a new blank 16x16 bitmap on each read.
	/// </summary>
	public static class FormUtility
	{
		public static Form MainForm;

		/// <summary>The open forms of type T in the project that node belongs to.</summary>
		public static IEnumerable<T> EnumTarget<T>(TreeNode node, bool recursive)
		{
			while(node.Parent != null) node = node.Parent;
			return EnumNodes<T>(node.Nodes, recursive);
		}

		private static IEnumerable<T> EnumNodes<T>(TreeNodeCollection nodes, bool recursive)
		{
			foreach(TreeNode n in nodes) {
				if(n.Tag is T) yield return (T)n.Tag;
				if(recursive) {
					foreach(T t in EnumNodes<T>(n.Nodes, true)) yield return t;
				}
			}
		}
	}

	public static class PluginUtility
	{
		private static List<object> plugins = new List<object>();

		public static IEnumerable<T> EnumPlugins<T>()
		{
			foreach(object p in plugins) {
				if(p is T) yield return (T)p;
			}
		}

		/// <summary>The host's own card form, then every plug-in class of the EvreMexPlugin*.dll in dir.</summary>
		public static void LoadPlugins(string dir)
		{
			plugins.Clear();
			plugins.Add(new CardFormPlugin());
			foreach(string file in Directory.GetFiles(dir, "EvreMexPlugin*.dll")) {
				Assembly asm = Assembly.Load(AssemblyName.GetAssemblyName(file));
				foreach(Type t in asm.GetExportedTypes()) {
					if(typeof(IVVCardFormPlugin).IsAssignableFrom(t) && !t.IsAbstract) {
						plugins.Add(Activator.CreateInstance(t));
					}
				}
			}
		}
	}

	public static class GraphicUtility
	{
		/// <summary>The largest rectangle of the image's aspect ratio, centred in bounds.</summary>
		public static Rectangle GetPictureRect(Rectangle bounds, Size size)
		{
			if(size.Width <= 0 || size.Height <= 0) return bounds;
			double scale = Math.Min((double)bounds.Width / size.Width, (double)bounds.Height / size.Height);
			int w = (int)(size.Width * scale), h = (int)(size.Height * scale);
			return new Rectangle(bounds.X + (bounds.Width - w) / 2, bounds.Y + (bounds.Height - h) / 2, w, h);
		}

		public static Rectangle GetThumbnailRect(Rectangle bounds, Size size)
		{
			return GetPictureRect(bounds, size);
		}
	}

	/// <summary>A colour drop-down for a tool strip button; the extra entry yields SystemColors.WindowText.</summary>
	public class ColorSelector : ToolStripDropDown
	{
		private static readonly Color[] colors = {
			Color.Black, Color.Gray, Color.Silver, Color.White, Color.Red, Color.Orange, Color.Yellow, Color.Lime,
			Color.Green, Color.Cyan, Color.Blue, Color.Navy, Color.Purple, Color.Magenta, Color.Pink, Color.Brown };
		private ToolStripMenuItem extra;

		public Color SelectColor { get; set; }

		public string ExtraColorName
		{
			get { return extra.Text; }
			set { extra.Text = value; }
		}

		public ColorSelector(ToolStripDropDownButton button)
		{
			foreach(Color c in colors) {
				Bitmap swatch = new Bitmap(16, 16);
				using(Graphics g = Graphics.FromImage(swatch)) {
					g.Clear(c);
					g.DrawRectangle(Pens.Gray, 0, 0, 15, 15);
				}
				AddColor(c.Name, swatch, c);
			}
			extra = AddColor("Default", null, SystemColors.WindowText);
			button.DropDown = this;
		}

		/// <summary>The choice is set here, before the drop-down closes: Mono runs the item's own Click after the button's DropDownClosed.</summary>
		protected override void OnItemClicked(ToolStripItemClickedEventArgs e)
		{
			SelectColor = (Color)e.ClickedItem.Tag;
			base.OnItemClicked(e);
		}

		private ToolStripMenuItem AddColor(string text, Image swatch, Color color)
		{
			ToolStripMenuItem item = new ToolStripMenuItem(text, swatch) { Tag = color };
			Items.Add(item);
			return item;
		}
	}
}

namespace EvreMex.Plugin
{
	/// <summary>The host's helper that plug-ins are handed: forms, shortcuts and an input dialog.</summary>
	public class VVUtility
	{
		private static readonly Dictionary<string, Shortcut> shortcuts = new Dictionary<string, Shortcut> {
			{ "Delete", Shortcut.Del }, { "Open", Shortcut.CtrlO }, { "Save", Shortcut.CtrlS },
			{ "Undo", Shortcut.CtrlZ }, { "Redo", Shortcut.CtrlY },
			{ "JustifyLeft", Shortcut.CtrlShiftL }, { "JustifyCenter", Shortcut.CtrlShiftC },
			{ "JustifyRight", Shortcut.CtrlShiftR }, { "JustifyTop", Shortcut.CtrlShiftT },
			{ "JustifyMiddle", Shortcut.CtrlShiftM }, { "JustifyBottom", Shortcut.CtrlShiftB },
			{ "JustifySize", Shortcut.CtrlShiftS }, { "JustifyWidth", Shortcut.CtrlShiftW },
			{ "JustifyHeight", Shortcut.CtrlShiftH }, { "ShorGrid", Shortcut.CtrlG }, { "AdjustGrid", Shortcut.CtrlShiftG },
			{ "Extra1", Shortcut.F7 }, { "Extra2", Shortcut.F8 }, { "Extra3", Shortcut.CtrlShiftF },
			{ "Extra4", Shortcut.CtrlF }, { "Extra5", Shortcut.CtrlShiftK }, { "Extra6", Shortcut.CtrlK },
			{ "Extra7", Shortcut.F2 } };

		/// <summary>Makes the plug-in's form, adds its node under parent and shows it in the main window.</summary>
		public IVVForm AppendNewPluginForm(IFirebirdTable table, TreeNode parent, IVVCardFormPlugin plugin)
		{
			if(plugin == null) return null;
			TreeNode node = new TreeNode(plugin.PluginName);
			parent.Nodes.Add(node);
			parent.Expand();
			IVVForm form = plugin.CreateForm(node, table);
			node.Tag = form;
			Form f = (Form)form;
			// Mono raises no MdiChildActivate when a title bar is clicked or the active child closes.
			MainForm main = (MainForm)FormUtility.MainForm;
			f.Activated += delegate { main.ShowStrips(form); };
			f.FormClosed += delegate {
				node.Remove();
				main.ShowStrips(main.ActiveMdiChild != f ? main.ActiveMdiChild as IVVForm : null);
			};
			f.MdiParent = FormUtility.MainForm;
			f.Show();
			return form;
		}

		public string GetShortcutTypeName(Shortcut key)
		{
			foreach(KeyValuePair<string, Shortcut> kv in shortcuts) {
				if(kv.Value == key) return kv.Key;
			}
			return null;
		}

		public void ModifyShortcutToMenu(ToolStripMenuItem item, string name)
		{
			item.ShortcutKeyDisplayString = new KeysConverter().ConvertToString((Keys)shortcuts[name]);
		}

		public DialogResult ShowInputDialog(IWin32Window owner, string title, string prompt, ref string text)
		{
			using(Form dlg = new Form()) {
				dlg.Text = title;
				dlg.FormBorderStyle = FormBorderStyle.FixedDialog;
				dlg.ClientSize = new Size(320, 90);
				dlg.StartPosition = FormStartPosition.CenterParent;
				Label label = new Label { Text = prompt, Bounds = new Rectangle(10, 8, 300, 18) };
				TextBox box = new TextBox { Text = text, Bounds = new Rectangle(10, 28, 300, 20) };
				Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(150, 58, 75, 24) };
				Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(235, 58, 75, 24) };
				dlg.Controls.AddRange(new Control[] { label, box, ok, cancel });
				dlg.AcceptButton = ok;
				dlg.CancelButton = cancel;
				DialogResult result = dlg.ShowDialog(owner);
				if(result == DialogResult.OK) text = box.Text;
				return result;
			}
		}
	}
}

namespace EvreMex.Plugin.Properties
{
	/// <summary>The host's strings and images that plug-ins read; the images are blank placeholders.</summary>
	public static class Resources
	{
		public static string str_New { get { return "New"; } }
		public static string str_WebImageFilter { get { return "PNG (*.png)|*.png|JPEG (*.jpg;*.jpeg)|*.jpg;*.jpeg|GIF (*.gif)|*.gif|Bitmap (*.bmp)|*.bmp"; } }
		public static string str_AllFilesFilter { get { return "All files (*.*)|*.*"; } }
		public static string str_Error { get { return "Error"; } }
		public static string str_Information { get { return "Information"; } }
		public static string str_Confirm { get { return "Confirm"; } }
		public static string str_DBForm { get { return "Card Form"; } }
		public static Bitmap img_Open { get { return new Bitmap(16, 16); } }
		public static Bitmap img_Save { get { return new Bitmap(16, 16); } }
		public static Bitmap img_Undo { get { return new Bitmap(16, 16); } }
		public static Bitmap img_Redo { get { return new Bitmap(16, 16); } }
		public static Bitmap img_Delete { get { return new Bitmap(16, 16); } }
	}
}
