using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using EvreMex;
using EvreMex.Plugin.IdeaMap;
using EvreMex.Plugin.IdeaMap.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EvreMexTests
{
	/// <summary>The map window as the host stand-in opens it: storage, export, print, transfer, updates, shortcuts.</summary>
	public class MapWindowTests
	{
		/// <summary>Two boxes, A (card 1) and B (card 2), linked with arrows at both ends, and a turned red label.</summary>
		static IdeaMapForm Map(Host host)
		{
			IdeaMapForm form = host.OpenMap();
			// A at (100,100) takes card 1 and B at (400,100) takes card 2; the two drags link A to
			// B and B back to A with the straight-arrow tool, giving arrows at both ends.
			EditTests.Box(form, 100, 100);
			EditTests.Box(form, 400, 100);
			form.SelectedShapes.Clear();
			Host.Click(form, "tsStraightArrow");
			EditTests.Link(form);
			Host.Drag(form, new Point(398, 125), new Point(204, 125));
			form.AppendLabel(LabelType.RightArrow, new Rectangle(100, 300, 160, 80));
			LabelShape label = EditTests.Labels(form)[0];
			label.Angle = 30;
			label.BGColor = Color.Red;
			label.Text = "note";
			return form;
		}

		[Fact]
		public void OpensMapWindowThroughThePlugin()
		{
			using(Host host = new Host()) {
				Map(host);
				// A map named plan, with empty data, is written straight into the table before the
				// second window opens, so that window must read its name list from the database.
				host.Main.Table.IFirebird.ExecNonQuery("CREATE TABLE CARD$IdeaMap (NAME VARCHAR(20) UNIQUE, DATA BLOB);");
				host.Main.Table.IFirebird.MergeData("CARD$IdeaMap", new[] { new DictionaryEntry("NAME", "plan"), new DictionaryEntry("DATA", new byte[0]) }.ToList(), "NAME");
				IdeaMapForm form = host.OpenMap();
				ToolStripComboBox zoom = Host.Get<ToolStripComboBox>(form, "tsZoom");
				Assert.Equal(new[] { "100%", "80%", "50%", "25%", "10%" }, zoom.Items.Cast<string>());
				Assert.Equal(0, zoom.SelectedIndex);
				Assert.Equal(Shape.SystemFont, Host.Get<ToolStripComboBox>(form, "tsFontName").Items[0]);
				Assert.Equal("plan", Host.Get<ToolStripComboBox>(form, "tsCmbDataName").Text);
				// The palette the plug-in docked on the main window holds pages of list views,
				// which together list 13 items.
				Assert.Equal(13, host.Main.Controls.OfType<ShapesCtrl>().Single().Controls[0].Controls.Cast<Control>().Sum(p => ((ListView)p.Controls[0]).Items.Count));
				// Both strips end up in the main window's top panel that ShowStrips fills.
				Assert.Same(form.MainToolStrip.Parent, form.SubToolStrip.Parent);
			}
		}

		[Fact]
		public void SavesAndLoadsMapsDroppingDeletedCards()
		{
			using(Host host = new Host()) {
				IdeaMapForm form = Map(host);
				ToolStripComboBox names = Host.Get<ToolStripComboBox>(form, "tsCmbDataName");
				// Saving twice under one name keeps a single entry in the name list.
				names.Text = "plan";
				Host.Click(form, "tsSave");
				Host.Click(form, "tsSave");
				Assert.Single(names.Items);

				IdeaMapForm copy = host.OpenMap();
				Host.Click(copy, "tsLoad");
				// The load runs while nowloading is true, so the test pumps messages until it
				// clears.
				Host.Wait(() => !Host.Get<bool>(copy, "nowloading"));
				Assert.Equal("IdeaMap - plan", copy.Text);
				DiagramShape[] boxes = EditTests.Diagrams(copy).ToArray();
				Assert.Equal(new[] { "Apple", "Banana" }, boxes.Select(d => d.Text));
				Assert.True(boxes[0].ConnectData[boxes[1]].arrow && boxes[1].ConnectData[boxes[0]].arrow);
				LabelShape label = EditTests.Labels(copy).Single();
				// Colours are compared by ARGB because Color equality also compares how a colour
				// was named, not only its value.
				Assert.Equal(new object[] { LabelType.RightArrow, 30, Color.Red.ToArgb(), "note" }, new object[] { label.Type, label.Angle, label.BGColor.ToArgb(), label.Text });

				// With card 2 deleted, reloading drops Banana's box, and Apple's link to it goes
				// too.
				host.Main.Table.DeleteCard(2);
				Host.Click(copy, "tsLoad");
				Host.Wait(() => !Host.Get<bool>(copy, "nowloading"));
				Assert.Empty(EditTests.Diagrams(copy).Single().ConnectData);

				// A stored map that can't be read is reported, and the window is usable again.
				host.Main.Table.IFirebird.MergeData("CARD$IdeaMap", new[] { new DictionaryEntry("NAME", "plan"), new DictionaryEntry("DATA", new byte[] { 1, 0, 1 }) }.ToList(), "NAME");
				// The error box is modal, so the OnDialog timer closes it; nowloading must be
				// false again after the failure.
				string error = null;
				Host.OnDialog(EvreMex.Plugin.Properties.Resources.str_Error, f => { error = f.Text; f.Close(); });
				Host.Click(copy, "tsLoad");
				Host.Wait(() => error != null);
				Assert.False(Host.Get<bool>(copy, "nowloading"));

				// Answering Yes deletes the stored map: the name list empties and the table has no
				// rows left.
				Host.OnDialog(EvreMex.Plugin.Properties.Resources.str_Confirm, f => f.Controls.OfType<Button>().Single(b => b.Text == "Yes").PerformClick());
				Host.Click(copy, "tsDelDB");
				Assert.Empty(Host.Get<ToolStripComboBox>(copy, "tsCmbDataName").Items);
				Assert.False(host.Main.Table.IFirebird.ExecCommand("SELECT NAME FROM CARD$IdeaMap").GetEnumerator().MoveNext());

				// Saving with an empty name shows an Information box instead of storing anything.
				names.Text = "";
				string asked = null;
				Host.OnDialog(EvreMex.Plugin.Properties.Resources.str_Information, f => { asked = f.Text; f.Close(); });
				Host.Click(form, "tsSave");
				Assert.NotNull(asked);
			}
		}

		[Fact]
		public void ReadOnlyMemberCannotSaveEvenAfterALoad()
		{
			using(Host host = new Host(true)) {
				IdeaMapForm form = host.OpenMap();
				// With readmember set, Save starts disabled.
				Assert.False(Host.Get<ToolStripButton>(form, "tsSave").Enabled);
				// Loading a name that is not stored shows an Information box; the test then checks
				// that the load leaves Save disabled.
				Host.Get<ToolStripComboBox>(form, "tsCmbDataName").Text = "none";
				Host.OnDialog(EvreMex.Plugin.Properties.Resources.str_Information, f => f.Close());
				Host.Click(form, "tsLoad");
				Host.Wait(() => !Host.Get<bool>(form, "nowloading"));
				Assert.False(Host.Get<ToolStripButton>(form, "tsSave").Enabled);
				// Nor with the shortcut of the disabled Save.
				Host.Call(form, "ProcessDialogKey", Keys.Control | Keys.S);
				// The table of stored maps was never made in this test, so its absence shows that
				// the shortcut stored nothing.
				Assert.False(host.Main.Table.IFirebird.ExistTable("CARD$IdeaMap"));
			}
		}

		[Fact]
		public void ExportsImagesAndSvg()
		{
			using(Host host = new Host()) {
				IdeaMapForm form = Map(host);
				EditTests.Diagrams(form)[0].BGColor = Color.Blue;
				// The upper-case .JPG extension still yields a JPEG; SaveAs answers the dialog
				// that OnClickSave opens.
				string jpg = Path.Combine(host.Dir, "map.JPG");
				Host.SaveAs(jpg);
				form.OnClickSave(false);
				using(Bitmap bmp = new Bitmap(jpg)) {
					Assert.Equal(ImageFormat.Jpeg.Guid, bmp.RawFormat.Guid);
					RectangleF region = form.GetDrawRegion();
					// The image covers exactly the draw region, so a map point becomes a pixel by
					// subtracting the region's left and top.
					Assert.Equal(Size.Truncate(region.Size), bmp.Size);
					// (110,140) lies inside box A, which was filled blue above.
					Color c = bmp.GetPixel((int)(110 - region.Left), (int)(140 - region.Top));
					Assert.True(c.B > 200 && c.R < 60, c.ToString());
					// A white background, and the black link on it.
					Assert.True(bmp.GetPixel(1, 1).GetBrightness() > 0.95f, bmp.GetPixel(1, 1).ToString());
					// (300,125) lies midway on the link between A's right edge at 200 and B's left
					// edge at 400.
					Assert.True(bmp.GetPixel((int)(300 - region.Left), (int)(125 - region.Top)).GetBrightness() < 0.5f);
				}

				string svg = Path.Combine(host.Dir, "map.svg");
				Host.SaveAs(svg);
				form.OnClickSave(false);
				XNamespace ns = "http://www.w3.org/2000/svg";
				XElement root = XDocument.Load(svg).Root;
				// Only the two boxes are expected as rect elements.
				Assert.Equal(2, root.Elements(ns + "rect").Count());
				// The label's text comes first in document order, then the boxes' titles.
				Assert.Equal(new[] { "note", "Apple", "Banana" }, root.Descendants(ns + "text").Select(t => t.Value));
				// Apple's thumbnail in the strip at the box's left, its title in the rest.
				XElement image = root.Element(ns + "image");
				// Apple's 20 by 10 PNG keeps its size, 3 pixels in from the box's left edge at 100
				// and centred on its middle height: 125 - 10/2 = 120.
				Assert.Equal(new[] { "103", "120", "20", "10" }, new[] { "x", "y", "width", "height" }.Select(a => image.Attribute(a).Value));
				Assert.StartsWith("data:image/png;base64,", image.Attribute("href").Value);
				Assert.Equal("160.5", root.Descendants(ns + "text").ElementAt(1).Attribute("x").Value);
				Assert.Single(root.Elements(ns + "polyline"));
				Assert.Equal(2, root.Elements(ns + "polygon").Count());
				// The label turns 30 degrees about its centre: 100 + 160/2 = 180 and 300 + 80/2 =
				// 340.
				Assert.Equal("rotate(30 180 340)", root.Element(ns + "g").Attribute("transform").Value);
			}
		}

		[Fact]
		public void PrintsTheMapFittedInsideTheMargins()
		{
			using(Host host = new Host())
			using(Bitmap page = new Bitmap(850, 1100)) {
				IdeaMapForm form = Map(host);
				// At 100 dpi the 850 by 1100 page is 8.5 by 11 inches, and the 650 by 900
				// rectangle leaves 100-pixel margins on every side.
				page.SetResolution(100, 100);
				using(Graphics g = Graphics.FromImage(page)) {
					g.Clear(Color.White);
					form.PrintMaindmap(g, new Rectangle(100, 100, 650, 900));
				}
				Rectangle drawn = Rectangle.Empty;
				// Every second pixel is scanned, and the union of the non-white ones gives the
				// drawn area.
				for(int y = 0; y < page.Height; y += 2) {
					for(int x = 0; x < page.Width; x += 2) {
						if(page.GetPixel(x, y).ToArgb() != Color.White.ToArgb()) drawn = drawn.IsEmpty ? new Rectangle(x, y, 1, 1) : Rectangle.Union(drawn, new Rectangle(x, y, 1, 1));
					}
				}
				Assert.True(new Rectangle(100, 100, 650, 900).Contains(drawn), drawn.ToString());
				// The map spans about 400 pixels, so a width over 600 of the 650 available shows
				// it was scaled up to fit rather than drawn at its own size.
				Assert.True(drawn.Width > 600, drawn.ToString());
			}
		}

		[Fact]
		public void SendsSelectedCardsToReceivingForms()
		{
			using(Host host = new Host()) {
				IdeaMapForm form = Map(host);
				form.SelectedShapes.Clear();
				// The first entry under the IdeaMap submenu opens a new map window, which becomes
				// the active child and receives both selected cards.
				foreach(DiagramShape d in EditTests.Diagrams(form)) form.SelectedShapes.Add(d);
				ToolStripMenuItem transfer = Host.Get<ToolStripMenuItem>(form, "cmTransfer");
				ToolStripMenuItem toMap = transfer.DropDownItems.Cast<ToolStripMenuItem>().Single(i => i.Text == "IdeaMap");
				toMap.DropDownItems[0].PerformClick();
				IdeaMapForm other = (IdeaMapForm)host.Main.ActiveMdiChild;
				Assert.Equal(new[] { "Apple", "Banana" }, EditTests.Diagrams(other).Select(d => d.Text));

				// OnOpeningReciveForm rebuilds the submenu so that it now lists the open map
				// window; its third entry sends the two cards to that window again.
				Host.Call(form, "OnOpeningReciveForm", toMap, EventArgs.Empty);
				toMap.DropDownItems[2].PerformClick();
				Assert.Equal(4, EditTests.Diagrams(other).Count);

				// A double-click on a box shows its card in the card form.
				form.Activate();
				// OnDoubleClick gets no coordinates, so the real cursor is first put over box A at
				// (150,125) and messages are pumped.
				Cursor.Position = form.PointToScreen(new Point(150, 125));
				Application.DoEvents();
				Host.Call(form, "OnDoubleClick", EventArgs.Empty);
				// The double-click opens the host's card form, whose first row shows Apple's title
				// in its second column.
				CardForm cards = host.Main.MdiChildren.OfType<CardForm>().Single();
				Assert.Equal("Apple", cards.List.Items[0].SubItems[1].Text);
			}
		}

		[Fact]
		public void RenamedOrDeletedCardsUpdateTheirBoxes()
		{
			using(Host host = new Host()) {
				IdeaMapForm form = Map(host);
				DiagramShape a = EditTests.Diagrams(form)[0], b = EditTests.Diagrams(form)[1];
				// The host's NotifyAll reaches the map window through INotifyUpdate: Modify
				// retitles the box, and Delete removes it along with B's link to it.
				host.Main.Table.RenameCard(1, "Apricot");
				host.Main.NotifyAll(UpdateType.Modify, 1);
				Assert.Equal("Apricot", a.Text);
				host.Main.Table.DeleteCard(1);
				host.Main.NotifyAll(UpdateType.Delete, 1);
				Assert.Equal(new[] { b }, EditTests.Diagrams(form));
				Assert.Empty(b.ConnectData);
			}
		}

		[Fact]
		public void ShortcutTableKeysDoTheirItems()
		{
			using(Host host = new Host()) {
				IdeaMapForm form = Map(host);
				form.SelectedShapes.Clear();
				foreach(DiagramShape d in EditTests.Diagrams(form)) form.SelectedShapes.Add(d);
				// B is pushed 40 down, and Ctrl+Shift+T, the JustifyTop key, aligns it back to A's
				// top at 100.
				EditTests.Diagrams(form)[1].Offset(0, 40);
				Host.Call(form, "ProcessDialogKey", Keys.Control | Keys.Shift | Keys.T);
				Assert.Equal(100, EditTests.Diagrams(form)[1].Bounds.Top);
				// Ctrl+G is the grid key in the table.
				Host.Call(form, "ProcessDialogKey", Keys.Control | Keys.G);
				Assert.True(Host.Get<ToolStripButton>(form, "tsShowGrid").Checked);
				// Delete, Ctrl+Z and Ctrl+Y do the same steps as the tool strip's Delete, Undo and
				// Redo.
				Host.Call(form, "ProcessDialogKey", Keys.Delete);
				Assert.Empty(EditTests.Diagrams(form));
				Host.Call(form, "ProcessDialogKey", Keys.Control | Keys.Z);
				Assert.Equal(2, EditTests.Diagrams(form).Count);
				Host.Call(form, "ProcessDialogKey", Keys.Control | Keys.Y);
				Assert.Empty(EditTests.Diagrams(form));
				// Same Size is off with nothing selected, and so is its shortcut.
				Host.Call(form, "ProcessDialogKey", Keys.Control | Keys.Shift | Keys.S);

				// F2 does nothing with a box selected: the context menu hides Edit Text then.
				Host.Call(form, "ProcessDialogKey", Keys.Control | Keys.Z);
				form.SelectedShapes.Clear();
				form.SelectedShapes.Add(EditTests.Diagrams(form)[0]);
				Host.Call(form, "ProcessDialogKey", Keys.F2);
				form.SelectedShapes.Clear();

				// F2 edits the selected label's text through the host's input dialog.
				form.SelectedShapes.Add(EditTests.Labels(form)[0]);
				// The dialog is the host's VVUtility.ShowInputDialog, titled with the plug-in's
				// own strModifyText, so its one TextBox and its OK button are found by type and
				// text.
				Host.OnDialog(Resources.strModifyText, f => {
					f.Controls.OfType<TextBox>().Single().Text = "edited";
					f.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
				});
				Host.Call(form, "ProcessDialogKey", Keys.F2);
				Assert.Equal("edited", EditTests.Labels(form)[0].Text);
			}
		}
	}
}
