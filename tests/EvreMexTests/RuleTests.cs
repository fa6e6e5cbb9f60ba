/*
 * Checks the map-editing rules of the IdeaMap plugin and the RegIcon tool by driving their static
 * helpers and shape methods with fixed rectangles and comparing exact results. Each fact builds
 * its own shapes, so the facts share no state. The last fact runs RegIcon.exe under mono against a
 * throwaway file registry and reads the stored values back.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using EvreMex.Plugin.IdeaMap;
using Xunit;

namespace EvreMexTests
{
	/// <summary>The rules that editing a map rests on: handles, resize, grid, routing, links; and RegIcon.</summary>
	public class RuleTests
	{
		[Fact]
		public void HandlesComeInTheOrderLabelsReadAndAreHit()
		{
			RectangleF rc = new RectangleF(0, 0, 100, 50);
			RectangleF[] thumbs = Shape.GetThumbRects(rc);
			PointF[] centres = thumbs.Select(t => new PointF(t.Left + t.Width / 2, t.Top + t.Height / 2)).ToArray();
			// Handle centres sit 3 units in from each edge, ordered left to right within each row:
			// top row, middle row, bottom row.
			Assert.Equal(new[] { 3f, 50, 97, 3, 97, 3, 50, 97 }, centres.Select(c => c.X));
			Assert.Equal(new[] { 3f, 3, 3, 25, 25, 47, 47, 47 }, centres.Select(c => c.Y));
			Assert.Equal(ShapePointType.Size | ShapePointType.RightTop, Shape.GetShapePointType(rc, new Point(97, 3)));
			Assert.Equal(ShapePointType.Shape, Shape.GetShapePointType(rc, new Point(40, 20)));
			Assert.Equal(ShapePointType.None, Shape.GetShapePointType(rc, new Point(40, 60)));
			// A point 3 units below the bottom edge, outside the box, still counts as the bottom
			// connect point.
			Assert.Equal(ShapePointType.Connect | ShapePointType.Bottom, DiagramShape.GetDgmShapePointType(rc, new Point(50, 53)));
			// Connect rectangles must not overlap any resize handle, so a hit is never ambiguous.
			Assert.DoesNotContain(DiagramShape.GetConnectRects(rc), c => thumbs.Any(t => t.IntersectsWith(c)));
		}

		[Fact]
		public void ResizeFlipsTheHandleDraggedPastTheOtherSide()
		{
			DiagramShape s = new DiagramShape(DiagramType.Box, new Rectangle(100, 100, 100, 50), null);
			ShapePointType handle = ShapePointType.Size | ShapePointType.LeftTop;
			// Dragging left-top by (150, 70) moves it to (250, 170), past the right edge 200 and
			// the bottom edge 150. The box becomes 200..250 by 150..170, and the handle turns into
			// right-bottom.
			s.Inflate(ref handle, 150, 70, 0, 0);
			Assert.Equal(new RectangleF(200, 150, 50, 20), s.Bounds);
			Assert.Equal(ShapePointType.Size | ShapePointType.RightBottom, handle);

			LabelShape l = new LabelShape { Bounds = new RectangleF(0, 0, 100, 40) };
			handle = ShapePointType.Size | ShapePointType.Right;
			// A label widened by 20 at its right handle grows by 10 on each side, so its centre
			// stays put.
			l.Inflate(ref handle, 0, 0, 20, 0);
			Assert.Equal(new RectangleF(-10, 0, 120, 40), l.Bounds);
		}

		[Fact]
		public void AdjustSnapsToTheGridAndKeepsInsideTheCanvas()
		{
			LabelShape s = new LabelShape { Bounds = new RectangleF(-13, 1996, 104, 33) };
			// Without the grid, x -13 is clamped to 0, and the bottom 1996+33=2029 is pulled back
			// to 2000, giving y 1967. The size is unchanged.
			s.Adjust(2000, false, 10);
			Assert.Equal(new RectangleF(0, 1967, 104, 33), s.Bounds);
			s.Bounds = new RectangleF(13, 1996, 104, 3);
			// With a grid of 10, the left edge 13 goes to 10 and the top 1996 to 1990. The width
			// 104 becomes 110 and the height 3 becomes 10, so the bottom lands exactly on 2000.
			s.Adjust(2000, true, 10);
			Assert.Equal(new RectangleF(10, 1990, 110, 10), s.Bounds);
		}

		[Fact]
		public void RoutedPathIsOrthogonalAndGoesRoundTheBoxes()
		{
			Rectangle a = new Rectangle(100, 100, 100, 50), b = new Rectangle(300, 300, 100, 50);
			// Every pair of orientations is tried, so each routing case is checked.
			foreach(ConnectorOrientation from in Enum.GetValues(typeof(ConnectorOrientation))) {
				foreach(ConnectorOrientation to in Enum.GetValues(typeof(ConnectorOrientation))) {
					Point[] path = new ConnectionPath(new ConnectorInfo(a, from), new ConnectorInfo(b, to)).CreateConnectionPath();
					Assert.Equal(ConnectorInfo.GetConnectPosition(a, from), path[0]);
					Assert.Equal(ConnectorInfo.GetConnectPosition(b, to), path.Last());
					for(int i = 1; i < path.Length; i++) {
						Assert.True(path[i].X == path[i - 1].X || path[i].Y == path[i - 1].Y, from + " " + to);
						// One unit is added to each far edge so that a segment of zero width or
						// height still has area to test.
						Rectangle seg = Rectangle.FromLTRB(Math.Min(path[i].X, path[i - 1].X), Math.Min(path[i].Y, path[i - 1].Y),
							Math.Max(path[i].X, path[i - 1].X) + 1, Math.Max(path[i].Y, path[i - 1].Y) + 1);
						Rectangle ia = a, ib = b;
						// Shrinking the boxes by one lets a path touch a box border where it
						// starts or ends without counting as a crossing.
						ia.Inflate(-1, -1);
						ib.Inflate(-1, -1);
						Assert.False(seg.IntersectsWith(ia) || seg.IntersectsWith(ib), from + " " + to);
					}
					// It leaves and enters at right angles to the sides.
					bool vertical = from == ConnectorOrientation.Top || from == ConnectorOrientation.Bottom;
					// A top or bottom connector must leave vertically, and left or right must
					// leave horizontally.
					Assert.Equal(vertical, path[1].X == path[0].X);
				}
			}
		}

		[Fact]
		public void RepeatingALinkTogglesArrowsThenRemovesIt()
		{
			DiagramShape a = new DiagramShape(DiagramType.Box, new Rectangle(0, 0, 10, 10), null);
			DiagramShape b = new DiagramShape(DiagramType.Box, new Rectangle(50, 0, 10, 10), null);
			a.Connect(b, ConnectorOrientation.Right, ConnectorOrientation.Left, ConnectLineType.Straight, false);
			// Linking back from b with an arrow keeps a single link; the next call leaves both
			// ends marked as arrows.
			b.Connect(a, ConnectorOrientation.Left, ConnectorOrientation.Right, ConnectLineType.Straight, true);
			a.Connect(b, ConnectorOrientation.Right, ConnectorOrientation.Left, ConnectLineType.Straight, true);
			Assert.True(a.ConnectData[b].arrow && b.ConnectData[a].arrow);
			// Repeating the same arrowed link clears a's arrow.
			a.Connect(b, ConnectorOrientation.Right, ConnectorOrientation.Left, ConnectLineType.Straight, true);
			Assert.False(a.ConnectData[b].arrow);
			// A further repeat from b removes the link from both shapes.
			b.Connect(a, ConnectorOrientation.Left, ConnectorOrientation.Right, ConnectLineType.Straight, true);
			Assert.Empty(a.ConnectData);
			Assert.Empty(b.ConnectData);
		}

		[Fact]
		public void RegIconRegistersAndRemovesTheSixTypes()
		{
			// A unique temp folder acts as the registry, so the run never touches the real one.
			string registry = Path.Combine(Path.GetTempPath(), "regicon-" + Guid.NewGuid().ToString("N"));
			string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RegIcon.exe");
			// Mono's file registry stores each key as a lower-case folder, with its default value
			// in values.xml.
			Func<string, string> value = key => XDocument.Load(Path.Combine(registry, "ClassesRoot", key.ToLower(), "values.xml")).Root.Element("value").Value;
			Action<string> run = args => {
				ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + args) { UseShellExecute = false };
				// MONO_REGISTRY_PATH points the child process at the temp registry.
				psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
				using(Process p = Process.Start(psi)) {
					p.WaitForExit();
					Assert.Equal(0, p.ExitCode);
				}
			};
			string[] exts = { ".vv", ".vvcrd", ".vvfrm", ".vvscm", ".vvtmp", ".vvskn" };
			string[] types = { "EvreMexFile", "EvreMexCard", "EvreMexForm", "EvreMexScheme", "EvreMexFormTemp", "EvreMexSkin" };
			try {
				// Without an executable path, nothing is written for the file types.
				run("/regicon");
				Assert.False(Directory.Exists(Path.Combine(registry, "ClassesRoot", ".vv")));
				// The path contains a space, to check that the open command quotes it.
				run("/regicon \"/opt/x y/EvreMex.exe\"");
				for(int i = 0; i < 6; i++) {
					Assert.Equal(types[i], value(exts[i]));
					Assert.Equal("\"/opt/x y/EvreMex.exe\" \"%1\"", value(types[i] + "/shell/open/command"));
					// Each type takes its icon from RegIcon.exe, at the index matching its
					// position in the lists.
					Assert.Equal(exe + "," + i, value(types[i] + "/DefaultIcon"));
				}
				Assert.Equal("EvreMex Skin", value("EvreMexSkin"));
				run("/unregicon");
				// Unregistering must leave no keys under ClassesRoot.
				Assert.Empty(Directory.GetDirectories(Path.Combine(registry, "ClassesRoot")));
			}
			finally {
				// Cleanup runs even when an assertion fails.
				if(Directory.Exists(registry)) Directory.Delete(registry, true);
			}
		}
	}
}
