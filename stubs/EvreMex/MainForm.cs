// Stand-in for the EvreMex host application's main window, which cannot be had: an MDI parent with
// the project tree, the plug-in's palette, the active form's tool strips and the host's menu items.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EvreMex.Plugin;
using EvreMex.Tool;

namespace EvreMex
{
	/// <summary>
	/// Opens the card table of the database file named on the command line and puts it under the
	/// database's node in a project tree. It then loads the plug-ins: each IVVCardFormPlugin may
	/// dock a palette at the right, and each gets a New item that opens its form under that node.
	/// FormUtility.MainForm is set before any of this, because VVUtility casts it back to reach
	/// ShowStrips, which swaps in the active child's strips. NotifyAll passes card renames and
	/// deletions to each child that implements INotifyUpdate, and CardForm lists each card it
	/// receives.
	/// </summary>
	public class MainForm : Form
	{
		public const string CardTableName = "CARD";
		private TreeView tree = new TreeView();
		private Panel strips = new Panel();
		private Panel statusbar = new Panel();
		private CardTable table;
		private TreeNode tablenode;
		private VVUtility util = new VVUtility();

		public MainForm(string dbfile, bool readmember)
		{
			Text = "EvreMex (host stand-in) - " + Path.GetFileName(dbfile);
			IsMdiContainer = true;
			Size = new Size(1200, 800);
			FormUtility.MainForm = this;
			table = CardTable.Open(new SqliteFirebird(dbfile, readmember), CardTableName);

			tree.Dock = DockStyle.Left;
			tree.Width = 160;
			tablenode = new TreeNode(CardTableName) { Tag = table };
			tree.Nodes.Add(new TreeNode(Path.GetFileName(dbfile), new TreeNode[] { tablenode }));
			tree.ExpandAll();
			Controls.Add(tree);

			MenuStrip menu = new MenuStrip();
			ToolStripMenuItem file = new ToolStripMenuItem("File");
			ToolStripMenuItem card = new ToolStripMenuItem("Card");
			menu.Items.AddRange(new ToolStripItem[] { file, card });
			PluginUtility.LoadPlugins(AppDomain.CurrentDomain.BaseDirectory);
			foreach(IVVCardFormPlugin plugin in PluginUtility.EnumPlugins<IVVCardFormPlugin>()) {
				Control palette = plugin.Initialize(util);
				if(palette != null) {
					palette.Dock = DockStyle.Right;
					palette.Width = 180;
					Controls.Add(palette);
				}
				IVVCardFormPlugin p = plugin;
				file.DropDownItems.Add("New " + plugin.PluginName, null, delegate { OpenForm(p); });
			}
			file.DropDownItems.Add("Save Image...", null, delegate { WithActiveForm(f => f.OnClickSave(false)); });
			file.DropDownItems.Add("Print...", null, delegate { WithActiveForm(f => f.OnClickPrint()); });
			file.DropDownItems.Add("Exit", null, delegate { Close(); });
			card.DropDownItems.Add("Rename Card...", null, delegate { RenameCard(); });
			card.DropDownItems.Add("Delete Card...", null, delegate { DeleteCard(); });

			strips.Dock = DockStyle.Top;
			strips.Height = 0;
			statusbar.Dock = DockStyle.Bottom;
			statusbar.Height = 0;
			Controls.Add(strips);
			Controls.Add(statusbar);
			Controls.Add(menu);
			MainMenuStrip = menu;
		}

		public CardTable Table { get { return table; } }

		public IVVForm OpenForm(IVVCardFormPlugin plugin)
		{
			return util.AppendNewPluginForm(table, tablenode, plugin);
		}

		/// <summary>The active form's tool strips are shown at the top of this window, its status strip at the bottom.</summary>
		internal void ShowStrips(IVVForm form)
		{
			strips.Controls.Clear();
			statusbar.Controls.Clear();
			strips.Height = statusbar.Height = 0;
			if(form == null) return;
			foreach(ToolStrip ts in new ToolStrip[] { form.MainToolStrip, form.SubToolStrip }) {
				if(ts == null) continue;
				ts.Dock = DockStyle.Top;
				strips.Controls.Add(ts);
				strips.Height += ts.Height;
			}
			if(form.StatusStrip != null) {
				form.StatusStrip.Dock = DockStyle.Top;
				statusbar.Controls.Add(form.StatusStrip);
				statusbar.Height = form.StatusStrip.Height;
			}
		}

		private void WithActiveForm(Action<IVVForm> action)
		{
			IVVForm form = ActiveMdiChild as IVVForm;
			if(form != null) action(form);
		}

		private int AskCardNumber(string title)
		{
			string text = string.Empty;
			int number;
			if(util.ShowInputDialog(this, title, "Card number:", ref text) != DialogResult.OK || !int.TryParse(text, out number)
				|| !table.ExistNumber(number)) return 0;
			return number;
		}

		private void RenameCard()
		{
			int number = AskCardNumber("Rename Card");
			string title = table.GetAttributedValue(DBAttrType.Title, number).title;
			if(number == 0 || util.ShowInputDialog(this, "Rename Card", "Title:", ref title) != DialogResult.OK) return;
			table.RenameCard(number, title);
			NotifyAll(UpdateType.Modify, number);
		}

		private void DeleteCard()
		{
			int number = AskCardNumber("Delete Card");
			if(number == 0) return;
			table.DeleteCard(number);
			NotifyAll(UpdateType.Delete, number);
		}

		public void NotifyAll(UpdateType type, int number)
		{
			foreach(Form f in MdiChildren) {
				if(f is INotifyUpdate) ((INotifyUpdate)f).NotifyUpdate(type, table, new object[] { number });
			}
		}

		[STAThread]
		static void Main(string[] args)
		{
			if(args.Length < 1) {
				Console.Error.WriteLine("usage: EvreMex.exe <database file> [/readonly]");
				return;
			}
			Application.EnableVisualStyles();
			Application.Run(new MainForm(args[0], args.Length > 1 && args[1] == "/readonly"));
		}
	}

	/// <summary>The host's own card form, a receivable plug-in that lists the cards it receives.</summary>
	public class CardFormPlugin : IVVCardFormPlugin, IVVReceivable
	{
		public string PluginName { get { return EvreMex.Plugin.Properties.Resources.str_DBForm; } }
		public Type FormType { get { return typeof(CardForm); } }
		public Control Initialize(VVUtility util) { return null; }
		public IVVForm CreateForm(TreeNode node, IFirebirdTable table) { return new CardForm(node, table); }
	}

	public class CardForm : Form, IVVForm, IReceiveCard
	{
		private IFirebirdTable table;
		public ListView List = new ListView();

		public CardForm(TreeNode node, IFirebirdTable table)
		{
			this.table = table;
			Tag = node;
			Text = EvreMex.Plugin.Properties.Resources.str_DBForm;
			List.View = View.Details;
			List.Dock = DockStyle.Fill;
			List.Columns.Add("Number", 80);
			List.Columns.Add("Title", 300);
			Controls.Add(List);
		}

		public void ReceiveCard(int[] index)
		{
			foreach(int n in index) {
				List.Items.Add(new ListViewItem(new string[] { n.ToString(), table.GetAttributedValue(DBAttrType.Title, n).title }));
			}
		}

		public ToolStrip MainToolStrip { get { return null; } }
		public ToolStrip SubToolStrip { get { return null; } }
		public StatusStrip StatusStrip { get { return null; } }
		public TreeNode ProjectNode { get { return Tag as TreeNode; } }
		public EnableType EnableMenus { get { return EnableType.TransComp; } }
		public void OnClickSave(bool saveas) { }
		public void OnClickPrint() { }
	}
}
