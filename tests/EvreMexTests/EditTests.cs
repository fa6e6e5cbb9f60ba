using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using EvreMex.Plugin.IdeaMap;
using Xunit;

namespace EvreMexTests
{
	/// <summary>Editing a map through IdeaMapForm as the host stand-in makes it (jobs 2 to 11).</summary>
	public class EditTests
	{
		static List<DiagramShape> Diagrams(IdeaMapForm form) { return Host.Get<List<DiagramShape>>(form, "diagram_list"); }
		static List<LabelShape> Labels(IdeaMapForm form) { return Host.Get<List<LabelShape>>(form, "label_list"); }

		static DiagramShape Box(IdeaMapForm form, int x, int y)
		{
			form.AppendDiagram(DiagramType.Box, new Rectangle(x, y, 100, 50));
			return Diagrams(form)[Diagrams(form).Count - 1];
		}

		[Fact]
		public void MovesAndResizesTheSelectionThroughTheHandles()
		{
			using(Host host = new Host()) {
				IdeaMapForm form = host.OpenMap();
				DiagramShape a = Box(form, 100, 100);
				Host.Drag(form, new Point(150, 125), new Point(170, 135));
				Assert.Equal(new RectangleF(120, 110, 100, 50), a.Bounds);
				Host.Drag(form, new Point(217, 157), new Point(237, 167));
				Assert.Equal(new RectangleF(120, 110, 120, 60), a.Bounds);
			}
		}
	}
}
