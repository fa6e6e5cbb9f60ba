using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace EvreMex.Plugin.IdeaMap
{
	/// <summary>
	/// The print dialog: a preview of the page and a Print button. The page is the whole map,
	/// fitted inside the margins by IdeaMapForm.PrintMaindmap.
	/// </summary>
	public class PrintForm : Form{
		private IdeaMapForm form;
		private PrintDocument document = new PrintDocument();
		private PrintPreviewControl preview = new PrintPreviewControl();
		private Button print = new Button();
		public PrintForm(IdeaMapForm form){
			this.form = form;
			Text = form.Text;
			ClientSize = new Size(600, 700);
			document.DocumentName = form.Text;
			document.PrintPage += OnPrintPage;
			preview.Document = document;
			preview.Dock = DockStyle.Fill;
			print.Text = "Print";
			print.Dock = DockStyle.Bottom;
			print.Click += OnClickPrint;
			Controls.Add(preview);
			Controls.Add(print);
		}
		private void OnPrintPage(object sender, PrintPageEventArgs e){
			form.PrintMaindmap(e.Graphics, e.MarginBounds);
		}
		private void OnClickPrint(object sender, EventArgs e){
			try{
				// The preview leaves its own print controller on the document.
				document.PrintController = new StandardPrintController();
				document.Print();
				Close();
			}catch(Exception ex){
				MessageBox.Show(this, ex.Message, EvreMex.Plugin.Properties.Resources.str_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}
}
