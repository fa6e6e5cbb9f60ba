using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using EvreMex;
using EvreMex.Plugin;
using EvreMex.Plugin.IdeaMap;
using EvreMex.Tool;

namespace EvreMexTests
{
	/// <summary>
	/// The host stand-in's main window on a new database of three cards, and reflection helpers
	/// to reach what a user clicks on an IdeaMap window.
	/// </summary>
	public class Host : IDisposable
	{
		/// <summary>
		/// The GUID-named folder keeps each test's database apart from every other run's.
		/// </summary>
		public readonly string Dir = Path.Combine(Path.GetTempPath(), "evremex-" + Guid.NewGuid().ToString("N"));
		public readonly MainForm Main;

		public Host(bool readmember = false)
		{
			Directory.CreateDirectory(Dir);
			Main = new MainForm(Path.Combine(Dir, "cards.db"), readmember);
			Main.Show();
			MemoryStream png = new MemoryStream();
			// Card 1 gets a real 20 by 10 PNG so the image and SVG tests have a thumbnail of known
			// size.
			using(Bitmap bmp = new Bitmap(20, 10)) bmp.Save(png, System.Drawing.Imaging.ImageFormat.Png);
			Main.Table.AddCard(1, "Apple", png.ToArray());
			Main.Table.AddCard(2, "Banana", null);
			Main.Table.AddCard(3, "Cherry", null);
		}

		public T Plugin<T>()
		{
			foreach(T p in PluginUtility.EnumPlugins<T>()) return p;
			return default(T);
		}

		public IdeaMapForm OpenMap()
		{
			IdeaMapForm form = (IdeaMapForm)Main.OpenForm(Plugin<EvreMex.Plugin.IdeaMap.IdeaMap>());
			// Lets queued window messages run before the test acts, such as the child's
			// activation, which shows its strips.
			Application.DoEvents();
			return form;
		}

		public static T Get<T>(object o, string name)
		{
			// GetField looks only at fields the runtime type can see, so a private field declared
			// on a base type is not found.
			return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
		}

		public static object Call(object o, string name, params object[] args)
		{
			// Walks up through base types because handlers like OnMouseDown are declared on
			// Control; the first method with the right name and argument count wins, with no check
			// of argument types.
			for(Type t = o.GetType(); t != null; t = t.BaseType) {
				foreach(MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly)) {
					if(m.Name == name && m.GetParameters().Length == args.Length) return m.Invoke(o, args);
				}
			}
			throw new MissingMethodException(name);
		}

		public static void Click(object form, string button)
		{
			Get<ToolStripItem>(form, button).PerformClick();
		}

		/// <summary>A press at from, a drag to to and a release there, in client pixels.</summary>
		public static void Drag(Form form, Point from, Point to)
		{
			Call(form, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0));
			Call(form, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, to.X, to.Y, 0));
			Call(form, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, to.X, to.Y, 0));
		}

		public static void Wait(Func<bool> done)
		{
			// Polls for up to 20 seconds while pumping messages, and returns quietly on timeout,
			// leaving the failure to the test's next assert.
			DateTime end = DateTime.Now.AddSeconds(20);
			while(!done() && DateTime.Now < end) {
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
		}

		/// <summary>Answers the next modal dialog titled title, once it shows.</summary>
		public static void OnDialog(string title, Action<Form> answer)
		{
			// A Windows Forms timer ticks through the message loop, which a modal dialog keeps
			// running, so OnDialog must be called before the call that shows the dialog.
			Timer timer = new Timer { Interval = 100 };
			timer.Tick += delegate {
				foreach(Form f in Application.OpenForms) {
					if(f.Text != title) continue;
					timer.Stop();
					answer(f);
					return;
				}
			};
			timer.Start();
		}

		/// <summary>Types path into the next save dialog and saves.</summary>
		public static void SaveAs(string path)
		{
			OnDialog("Save As", f => {
				foreach(Control c in f.Controls) {
					// The file name box is found by its default text.
					if(c is ComboBox && c.Text == "notitle.png") c.Text = path;
				}
				foreach(Control c in f.Controls) {
					if(c is Button && c.Text == "Save") ((Button)c).PerformClick();
				}
			});
		}

		public void Dispose()
		{
			Main.Close();
			Main.Dispose();
			// An IOException is swallowed, so a file still held open leaves the folder behind.
			try { Directory.Delete(Dir, true); } catch(IOException) { }
		}
	}
}
