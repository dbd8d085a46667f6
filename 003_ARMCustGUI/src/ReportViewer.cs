using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Docnet.Core;
using Docnet.Core.Converters;
using Docnet.Core.Models;

namespace ARMCustGUI {
	/// <summary>
	/// Shows the pages of a PDF report one under the other, rendered by pdfium (Docnet.Core) at
	/// the current zoom, and prints them.
	/// </summary>
	public class ReportViewer : Panel {
		/// <summary>
		/// Zoom 1 draws a page at 96 dots per inch; each zoom step multiplies or divides by this.
		/// </summary>
		const double ZoomStep = 1.25;
		const int PageGap = 10;

		byte[] reportBytes;
		double zoom = 1.0;

		public ReportViewer() {
			AutoScroll = true;
			BackColor = Color.FromArgb(83, 83, 83);
		}

		/// <summary>
		/// The report shown, null before the first.
		/// </summary>
		public string ReportFile { get; private set; }

		public double Zoom => zoom;

		public int PageCount => Controls.Count;

		public void ShowReport(string filename) {
			reportBytes = File.ReadAllBytes(filename);
			ReportFile = filename;
			ShowPages();
		}

		public void ZoomIn() {
			zoom *= ZoomStep;
			ShowPages();
		}

		public void ZoomOut() {
			zoom /= ZoomStep;
			ShowPages();
		}

		/// <summary>
		/// Prints every page, each fitted into the printer page's margins, on the printer chosen
		/// in the print dialog.
		/// </summary>
		public void Print() {
			if (reportBytes == null)
				return;

			List<Bitmap> pages = RenderPages(300.0 / 72);
			int next = 0;
			var doc = new PrintDocument { DocumentName = Path.GetFileName(ReportFile) };
			// The report's pages are landscape; the paper is turned to match.
			bool landscape = pages.Count > 0 && pages[0].Width > pages[0].Height;
			doc.PrintPage += (s, e) => {
				Bitmap page = pages[next++];
				Rectangle m = e.MarginBounds;
				float scale = Math.Min((float)m.Width / page.Width, (float)m.Height / page.Height);
				e.Graphics.DrawImage(page, m.X, m.Y, page.Width * scale, page.Height * scale);
				e.HasMorePages = next < pages.Count;
			};
			try {
				using (var dlg = new PrintDialog { Document = doc, UseEXDialog = true }) {
					if (dlg.ShowDialog(this) != DialogResult.OK)
						return;
					PageSettings paper = doc.DefaultPageSettings;
					// Mono lays a landscape page out turned and also hands CUPS "landscape", which
					// turns every page after the first a second time: there the paper size is turned.
					if (Environment.OSVersion.Platform == PlatformID.Win32NT)
						paper.Landscape = landscape;
					else if (landscape)
						paper.PaperSize = new PaperSize(paper.PaperSize.PaperName, paper.PaperSize.Height, paper.PaperSize.Width);
					doc.Print();
				}
			}
			catch (Exception ex) {
				MessageBox.Show("Printing failed:  " + ex.Message);
			}
			finally {
				foreach (Bitmap page in pages)
					page.Dispose();
			}
		}

		void ShowPages() {
			if (reportBytes == null)
				return;

			SuspendLayout();
			var old = new List<Control>();
			foreach (Control c in Controls)
				old.Add(c);
			Controls.Clear();
			foreach (Control c in old) {
				((PictureBox)c).Image.Dispose();
				c.Dispose();
			}

			int y = PageGap;
			foreach (Bitmap page in RenderPages(zoom * 96 / 72)) {
				var box = new PictureBox {
					Image = page,
					SizeMode = PictureBoxSizeMode.AutoSize,
					Location = new Point(PageGap + AutoScrollPosition.X, y + AutoScrollPosition.Y)
				};
				Controls.Add(box);
				y += page.Height + PageGap;
			}
			ResumeLayout();
		}

		/// <summary>
		/// Renders each page on white; scale is pixels per PDF point.
		/// </summary>
		List<Bitmap> RenderPages(double scale) {
			var pages = new List<Bitmap>();
			using (var reader = DocLib.Instance.GetDocReader(reportBytes, new PageDimensions(scale))) {
				for (int i = 0; i < reader.GetPageCount(); i++) {
					using (var pageReader = reader.GetPageReader(i)) {
						int width = pageReader.GetPageWidth();
						int height = pageReader.GetPageHeight();
						byte[] bgra = pageReader.GetImage(new NaiveTransparencyRemover(255, 255, 255));
						var bmp = new Bitmap(width, height, PixelFormat.Format32bppArgb);
						BitmapData data = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, bmp.PixelFormat);
						for (int row = 0; row < height; row++)
							Marshal.Copy(bgra, row * width * 4, data.Scan0 + row * data.Stride, width * 4);
						bmp.UnlockBits(data);
						pages.Add(bmp);
					}
				}
			}
			return pages;
		}
	}
}
