using System.Drawing;
using System.Windows.Forms;

namespace ARMFormsCtlLibrary.UserControls
{
    /// <summary>
    /// Base of the library's panels; their group boxes paint through DrawGroupBox.
    /// </summary>
    public class CustomARMUserCtl : UserControl
    {
        /// <summary>
        /// Paints a group box flat in its own colours: the back colour fills it, the title is
        /// drawn in the fore colour at the top left and a frame in the fore colour runs around
        /// the rest, broken where the title stands.
        /// </summary>
        protected void DrawGroupBox(GroupBox box, Graphics g)
        {
            g.Clear(box.BackColor);
            SizeF strSize = g.MeasureString(box.Text, box.Font);
            int top = (int)(strSize.Height / 2);
            int left = 0;
            int right = box.ClientRectangle.Width - 1;
            int bottom = box.ClientRectangle.Height - 1;
            int textStart = box.Padding.Left + 4;

            using (Brush textBrush = new SolidBrush(box.ForeColor))
            using (Pen borderPen = new Pen(box.ForeColor))
            {
                g.DrawString(box.Text, box.Font, textBrush, textStart, 0);
                g.DrawLine(borderPen, left, top, textStart, top);
                g.DrawLine(borderPen, textStart + strSize.Width, top, right, top);
                g.DrawLine(borderPen, left, top, left, bottom);
                g.DrawLine(borderPen, right, top, right, bottom);
                g.DrawLine(borderPen, left, bottom, right, bottom);
            }
        }
    }
}
