/*
 * Paints a panel header entirely in OnPaint: a vertical gradient between the two CalnolixSettings
 * gradient colors fills the client area, a one-pixel dark line runs along the bottom edge, and
 * Text is drawn left-aligned, vertically centered and cut with an ellipsis when too long. Resizes
 * and text changes both lead to a full repaint.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Calnolix.App.OCS
{
    /// <summary>
    /// Header of the menu, navigation and properties panels: its Text on a gradient.
    /// </summary>
    class PanelHeader : System.Windows.Forms.Panel
    {
        private System.Drawing.Size _defaultSize = new Size(200, 25);

        public PanelHeader()
        {
            this.DoubleBuffered = true;
            // Repaints the whole client area on resize, so the gradient is stretched to the new
            // height instead of only newly exposed strips being painted.
            this.ResizeRedraw = true;
            this.Font = new Font("Arial", 8.25f, FontStyle.Bold);
        }

        /// <summary>
        /// Render background manually always, as PanelFooter does.
        /// </summary>
        /// <param name="e">PaintEventArgs</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // LinearGradientBrush cannot be built from an empty rectangle, so painting stops while
            // the panel has no area.
            if (this.Width <= 0 || this.Height <= 0)
                return;

            using (Brush lb = new LinearGradientBrush(this.ClientRectangle,
                CalnolixSettings.ColorGradient1Start, CalnolixSettings.ColorGradient1End, LinearGradientMode.Vertical))
            {
                e.Graphics.FillRectangle(lb, this.ClientRectangle);
            }

            using (Pen pn = new Pen(CalnolixSettings.ColorBorderDark, 1))
            {
                // Height - 1 is the last visible pixel row; a line at Height would fall outside
                // the panel.
                e.Graphics.DrawLine(pn, new Point(0, this.Height - 1), new Point(this.Width, this.Height - 1));
            }

            TextRenderer.DrawText(e.Graphics, this.Text, this.Font, new Rectangle(5, 0, this.Width - 5, this.Height),
                this.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            this.Invalidate();
        }

        /// <summary>
        /// Sets 200 x 25 as the size new headers start with.
        /// </summary>
        protected override Size DefaultSize
        {
            get
            {
                return this._defaultSize;
            }
        }
    }
}
