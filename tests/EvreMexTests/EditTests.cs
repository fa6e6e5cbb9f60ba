/*
 * Drives an IdeaMap window the way a user would, calling its protected mouse, drag-drop and key
 * handlers and clicking its tool strip items through Host's reflection helpers, then reading its
 * private shape lists back the same way. Each test opens a fresh host, whose cards 1 to 3 are
 * Apple, Banana and Cherry, so the card titles in the asserts come from there. A box made by Box
 * is 100 by 50, so one at (100,100) has its right edge at x 200 and its middle at y 125. The drags
 * aim a few pixels past such edges to land on pads and handles.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvreMex.Plugin.IdeaMap;
using Xunit;

namespace EvreMexTests
{
	/// <summary>Editing a map through IdeaMapForm as the host stand-in makes it.</summary>
	public class EditTests
	{
		/// <summary>
		/// The lists come back by reference, so an assert made after a later edit sees that edit.
		/// </summary>
		internal static List<DiagramShape> Diagrams(IdeaMapForm form) { return Host.Get<List<DiagramShape>>(form, "diagram_list"); }
		internal static List<LabelShape> Labels(IdeaMapForm form) { return Host.Get<List<LabelShape>>(form, "label_list"); }

		internal static DiagramShape Box(IdeaMapForm form, int x, int y)
		{
			// Each append takes the next card, so in a fresh host the first box shows Apple and
			// the second Banana; the new box is taken to be the last in the list.
			form.AppendDiagram(DiagramType.Box, new Rectangle(x, y, 100, 50));
			return Diagrams(form).Last();
		}

		/// <summary>A drag from the right connect pad of a box at (100,100) to the left pad of one at (400,100).</summary>
		internal static void Link(IdeaMapForm form)
		{
			// Both points sit at the boxes' middle height 125, 2 and 4 pixels outside their facing
			// edges at 200 and 400; the tests expect the line to end exactly on those edges.
			Host.Drag(form, new Point(202, 125), new Point(396, 125));
		}

		/// <summary>Opens the colour button's drop-down and clicks the entry named color with the mouse.</summary>
		static void PickColor(IdeaMapForm form, string button, string color)
		{
			ToolStripDropDownButton picker = Host.Get<ToolStripDropDownButton>(form, button);
			picker.ShowDropDown();
			// Item bounds are in the drop-down's own coordinates, which is where its mouse
			// handlers below expect them.
			Rectangle item = picker.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == color).Bounds;
			int x = item.X + item.Width / 2, y = item.Y + item.Height / 2;
			// The move comes first so the entry is under the pointer when pressed, as with a real
			// mouse; the press and release at its centre then count as its click.
			Host.Call(picker.DropDown, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, x, y, 0));
			Host.Call(picker.DropDown, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
			Host.Call(picker.DropDown, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
		}

		static void Drop(IdeaMapForm form, object kind, Point client)
		{
			// DragEventArgs carries screen coordinates, so the client point is converted first;
			// the data object holds only the bare enum value.
			Point screen = form.PointToScreen(client);
			Host.Call(form, "OnDragDrop", new DragEventArgs(new DataObject(kind), 0, screen.X, screen.Y, DragDropEffects.Copy, DragDropEffects.Copy));
		}

		[Fact]
		public void AddsCardBoxesAndLabels()
		{
			using(Host host = new Host()) {
				IdeaMapForm form = host.OpenMap();
				// An empty rectangle still yields a box, titled from card 1 and carrying card 1's
				// PNG as its image; the index box then offers card 2.
				form.AppendDiagram(DiagramType.Box, Rectangle.Empty);
				DiagramShape first = Diagrams(form)[0];
				Assert.Equal("Apple", first.Text);
				Assert.NotNull(first.Image);
				Assert.Equal("2", Host.Get<ToolStripTextBox>(form, "tsTxtIndex").Text);

				// Dropped at (300,200), the card box puts its top-left corner there at the 100 by
				// 50 size and takes the next card, Banana.
				Drop(form, DiagramType.Card, new Point(300, 200));
				Assert.Equal(new RectangleF(300, 200, 100, 50), Diagrams(form)[1].Bounds);
				Assert.Equal("Banana", Diagrams(form)[1].Text);
				Assert.Equal(DiagramType.Card, Diagrams(form)[1].DiagramType);

				// Received cards are appended in the order given, 3 then 1, the second 5 pixels to
				// the right of the first.
				form.ReceiveCard(new[] { 3, 1 });
				Assert.Equal(new[] { "Cherry", "Apple" }, Diagrams(form).Skip(2).Select(d => d.Text));
				Assert.Equal(5, Diagrams(form)[3].Bounds.X - Diagrams(form)[2].Bounds.X);

				// A label is centred on its drop point, 500 - 160/2 = 420 and 300 - 80/2 = 260,
				// and it alone becomes selected.
				Drop(form, LabelType.Ellipse, new Point(500, 300));
				Assert.Equal(new RectangleF(420, 260, 160, 80), Labels(form)[0].Bounds);
				Assert.Equal(LabelType.Ellipse, Labels(form)[0].Type);
				Assert.Same(Labels(form)[0], form.SelectedShapes.Single());
			}
		}

		[Fact]
		public void NewestLabelIsPickedWhereLabelsOverlap()
		{
			using(Host host = new Host()) {
				IdeaMapForm form = host.OpenMap();
				form.AppendLabel(LabelType.Box, new Rectangle(100, 100, 160, 80));
				form.AppendLabel(LabelType.Box, new Rectangle(150, 120, 160, 80));
				form.SelectedShapes.Clear();
				// A drag of zero length acts as a click at (200,150), which lies inside both
				// labels (100-260 by 100-180 and 150-310 by 120-200).
				Host.Drag(form, new Point(200, 150), new Point(200, 150));
				Assert.Same(Labels(form)[1], form.SelectedShapes.Single());
			}
		}

		[Fact]
		public void MovesResizesAndRotatesTheSelection()
		{
			using(Host host = new Host()) {
				IdeaMapForm form = host.OpenMap();
				DiagramShape a = Box(form, 100, 100);
				// Pressing inside the box and moving by (20,10) carries it from (100,100) to
				// (120,110).
				Host.Drag(form, new Point(150, 125), new Point(170, 135));
				Assert.Equal(new RectangleF(120, 110, 100, 50), a.Bounds);
				// The bottom-right handle resizes with its cursor.
				Host.Call(form, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 217, 157, 0));
				Assert.Equal(Cursors.SizeNWSE, form.Cursor);
				// (217,157) is 3 pixels inside the corner at (220,160); moving it by (20,10) grows
				// 100 by 50 to 120 by 60 with the top-left fixed.
				Host.Drag(form, new Point(217, 157), new Point(237, 167));
				Assert.Equal(new RectangleF(120, 110, 120, 60), a.Bounds);
				// The right handle dragged past the left side flips.
				Host.Drag(form, new Point(237, 137), new Point(80, 137));
				// The right edge at 240 moves by -157 to x 83, left of the left edge 120, so the
				// box spans 83 to 120 and is 37 wide.
				Assert.Equal(new RectangleF(83, 110, 37, 60), a.Bounds);

				form.AppendLabel(LabelType.Box, new Rectangle(300, 300, 160, 80));
				LabelShape label = Labels(form)[0];
				// The press is 3 pixels outside the label's top-left corner at (300,300); this
				// drag is expected to leave Angle at 12.
				Host.Drag(form, new Point(297, 297), new Point(307, 290));
				Assert.Equal(12, label.Angle);

				// With snap on, the edges end on the grid; nothing leaves the canvas.
				Host.Click(form, "tsAdjustGrid");
				// The press lands inside the box at (83,110,37,60), and a 2000-pixel move would
				// carry it far off; the expected bounds end both its right and bottom edges at
				// 2000, with the width going from 37 to 40.
				Host.Drag(form, new Point(100, 140), new Point(2100, 2140));
				Assert.Equal(new RectangleF(1960, 1940, 40, 60), a.Bounds);
			}
		}

		[Fact]
		public void LinksBoxesStraightOrRoutedAndTogglesArrows()
		{
			using(Host host = new Host()) {
				IdeaMapForm form = host.OpenMap();
				DiagramShape a = Box(form, 100, 100), b = Box(form, 400, 100);
				form.SelectedShapes.Clear();
				Link(form);
				// The default tool links with a plain line from a's right edge to b's left edge,
				// both at y 125; each box keeps the link under the other, and b's record puts the
				// far end on a's right side.
				Assert.False(a.ConnectData[b].arrow);
				Assert.Equal(new[] { new Point(200, 125), new Point(400, 125) }, a.ConnectData[b].linecashe);
				Assert.Equal(ConnectorOrientation.Right, b.ConnectData[a].ori_dest);

				// Linking the same pair again with the snap-and-arrow tool is expected to change
				// the existing link, as both lookups now show the arrow and the Snap type.
				Host.Click(form, "tsSnapArrow");
				Link(form);
				Assert.True(a.ConnectData[b].arrow);
				Assert.Equal(ConnectLineType.Snap, b.ConnectData[a].linetype);
				// The routed line follows the box when it moves.
				Host.Drag(form, new Point(130, 125), new Point(130, 325));
				// After a moves 200 down, the routed line starts at a's right pad (200,325) and
				// still ends at b's (400,125), while b keeps the same points in reverse order.
				Point[] line = a.ConnectData[b].linecashe;
				Assert.Equal(new Point(200, 325), line[0]);
				Assert.Equal(new Point(400, 125), line.Last());
				Assert.Equal(line.Reverse(), b.ConnectData[a].linecashe);

				// A third drag between the same two pads, with the same tool still chosen, takes
				// the link away from both boxes.
				Host.Drag(form, new Point(202, 325), new Point(396, 125));
				Assert.Empty(a.ConnectData);
				Assert.Empty(b.ConnectData);
			}
		}

		[Fact]
		public void RestylesAlignsAndOrdersTheSelection()
		{
			using(Host host = new Host()) {
				IdeaMapForm form = host.OpenMap();
				DiagramShape a = Box(form, 100, 100), b = Box(form, 150, 300);
				form.AppendLabel(LabelType.Box, new Rectangle(500, 500, 160, 80));
				form.SelectedShapes.Clear();
				// The drag runs from a's right pad to b's left edge (150) at its middle height
				// 325, linking them so the align steps can be checked against the line's end.
				Host.Drag(form, new Point(202, 125), new Point(146, 325));
				form.SelectedShapes.Add(a);
				form.SelectedShapes.Add(b);
				// Setting SelectedIndex runs the combo's change handler as a user pick would;
				// index 2 is expected to be the serif entry.
				Host.Get<ToolStripComboBox>(form, "tsFontName").SelectedIndex = 2;
				Assert.Equal(Shape.Serif, b.FontName);

				PickColor(form, "tsBGColor", "Red");
				Assert.Equal(Color.Red, a.BGColor);
				// The reset entry makes the fill transparent; undo brings the colour back.
				PickColor(form, "tsBGColor", "Transparent");
				Assert.Equal(Color.Transparent, b.BGColor);
				Host.Click(form, "tsUndo");
				Assert.Equal(Color.Red, b.BGColor);

				// The selection is built again here, so the test does not rely on what undo left
				// selected.
				form.SelectedShapes.Add(a);
				form.SelectedShapes.Add(b);
				// b moves from its left edge at 150 to a's at 100, and the link's end moves with
				// it.
				Host.Click(form, "tsAlignLeft");
				Assert.Equal(100, b.Bounds.Left);
				// The link's end follows the moved box.
				Assert.Equal(new Point(100, 325), a.ConnectData[b].linecashe.Last());
				// SetWidth changes b outside the undo history, as the first undo below shows; Same
				// Width then gives b a's width of 100.
				b.SetWidth(60);
				Host.Click(form, "tsSizeWidth");
				Assert.Equal(a.Bounds.Width, b.Bounds.Width);
				// Undo takes back the size, then the align, and the link follows.
				Host.Click(form, "tsUndo");
				Assert.Equal(60, b.Bounds.Width);
				Host.Click(form, "tsUndo");
				Assert.Equal(150, b.Bounds.Left);
				Assert.Equal(new Point(150, 325), a.ConnectData[b].linecashe.Last());

				// Bring forward on a mixed selection: each shape within its own list.
				Box(form, 120, 110);
				form.SelectedShapes.Clear();
				form.SelectedShapes.Add(a);
				form.SelectedShapes.Add(Labels(form)[0]);
				// a moves one place forward, past the new box, while the label moves only within
				// the label list, so a ends up last among diagrams.
				Host.Click(form, "cmMoveForward");
				Assert.Same(a, Diagrams(form).Last());
			}
		}

		[Fact]
		public void ResetEntryOnAnUnchangedShapeRecordsNoStep()
		{
			using(Host host = new Host()) {
				IdeaMapForm form = host.OpenMap();
				DiagramShape a = Box(form, 100, 100);
				a.FGColor = Color.Black;
				// The history is emptied after the box is added and coloured, so CanUndo can only
				// turn true through the pick of the Default entry.
				ShapeHistory history = Host.Get<ShapeHistory>(form, "history");
				history.Clear();
				PickColor(form, "tsFGColor", "Default");
				Assert.False(history.CanUndo);
			}
		}

		[Fact]
		public void DeletesWithLinksAndUndoesAndRedoes()
		{
			using(Host host = new Host()) {
				IdeaMapForm form = host.OpenMap();
				DiagramShape a = Box(form, 100, 100), b = Box(form, 400, 100);
				Host.Click(form, "tsStraightArrow");
				Link(form);
				// The second drag runs from b's left pad back to a's right pad with the arrow
				// tool, so the pair has arrows at both ends.
				Host.Drag(form, new Point(398, 125), new Point(204, 125));
				form.SelectedShapes.Clear();
				form.SelectedShapes.Add(a);
				// Deleting a also removes the link from b's side.
				Host.Click(form, "tsDelete");
				Assert.Equal(new[] { b }, Diagrams(form));
				Assert.Empty(b.ConnectData);

				// Undo puts a back ahead of b, with both arrows and the line end at b's left edge.
				Host.Click(form, "tsUndo");
				Assert.Equal(new[] { a, b }, Diagrams(form));
				Assert.True(a.ConnectData[b].arrow);
				Assert.True(b.ConnectData[a].arrow);
				Assert.Equal(new Point(400, 125), a.ConnectData[b].linecashe.Last());
				Host.Click(form, "tsRedo");
				Assert.Equal(new[] { b }, Diagrams(form));

				// After the redo, the first undo restores a and the second takes back the reverse
				// link; a new edit then disables Redo, and b no longer has an arrow toward a.
				Host.Click(form, "tsUndo");
				Host.Click(form, "tsUndo");
				Assert.True(Host.Get<ToolStripButton>(form, "tsRedo").Enabled);
				Host.Drag(form, new Point(150, 125), new Point(160, 125));
				Assert.False(Host.Get<ToolStripButton>(form, "tsRedo").Enabled);
				Assert.False(b.ConnectData[a].arrow);

				// Undoing the adds removes both boxes.
				for(int i = 0; i < 4; i++) Host.Call(form, "ProcessDialogKey", Keys.Control | Keys.Z);
				Assert.Empty(Diagrams(form));
			}
		}

		[Fact]
		public void ZoomFitsTheScrollBars()
		{
			using(Host host = new Host()) {
				IdeaMapForm form = host.OpenMap();
				// F7 is in the shortcut table, and each press steps zoom down one entry of the
				// list: 100% to 80% to 50%.
				Host.Call(form, "ProcessDialogKey", Keys.F7);
				Host.Call(form, "ProcessDialogKey", Keys.F7);
				Assert.Equal(0.5f, Host.Get<float>(form, "zoom_rate"));
				Assert.True(Host.Get<HScrollBar>(form, "hsb").Visible);
				// Index 4 is 10%, where the canvas is 200 by 200, fits the window without a scroll
				// bar and is centred in the client area.
				Host.Get<ToolStripComboBox>(form, "tsZoom").SelectedIndex = 4;
				Assert.False(Host.Get<HScrollBar>(form, "hsb").Visible);
				Assert.Equal(new Rectangle((form.ClientSize.Width - 200) / 2, (form.ClientSize.Height - 200) / 2, 200, 200), Host.Get<Rectangle>(form, "canvas_rect"));
			}
		}
	}
}
