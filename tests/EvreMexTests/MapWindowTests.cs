using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvreMex.Plugin.IdeaMap;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EvreMexTests
{
	public class MapWindowTests
	{
		[Fact]
		public void OpensMapWindowThroughThePlugin()
		{
			using(Host host = new Host()) {
				IdeaMapForm form = host.OpenMap();
				ToolStripComboBox zoom = Host.Get<ToolStripComboBox>(form, "tsZoom");
				Assert.Equal(new[] { "100%", "80%", "50%", "25%", "10%" }, zoom.Items.Cast<string>());
				Assert.Equal(0, zoom.SelectedIndex);
				Assert.Equal(Shape.SystemFont, Host.Get<ToolStripComboBox>(form, "tsFontName").Items[0]);
				Assert.Single(host.Main.Controls.OfType<ShapesCtrl>());
				Assert.Equal("1", Host.Get<ToolStripTextBox>(form, "tsTxtIndex").Text);
			}
		}
	}
}
