/*
 * A double-buffered panel that paints itself as a flat FootColor strip with grey rules and
 * defaults to 200 by 35 pixels.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing;
using System.Windows.Forms;

namespace Calnolix.App.OCS
{
    class PanelFooter : System.Windows.Forms.Panel
    {
        private System.Drawing.Color _footColor;
        private System.Drawing.Size _defaultSize = new Size(200, 35);

        public PanelFooter()
        {
            this.FootColor = System.Drawing.SystemColors.Control;
            this.DoubleBuffered = true;          
        }
        
        /// <summary>
        /// Render background manually always. It is not default.
        /// </summary>
        /// <param name="e">PaintEventArgs</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            //remember to render base as it has all child controls!
            base.OnPaint(e);

            int x = 0;
            int y = 0;
            int width = this.Width;
            int height = this.Height;
            // Filling after base.OnPaint covers the whole client area with FootColor; child
            // controls are separate windows and draw over it.
            using (Brush sb = new SolidBrush(FootColor))
            {
                e.Graphics.FillRectangle(sb, x, y, width, height);
            }

            using (Pen pn = new Pen(Color.FromArgb(157, 157, 161), 1))
            {
                // Two grey rules at y = 0 and y = 3 form the top edge; the third marks the bottom
                // row at Height - 1.
                e.Graphics.DrawLine(pn, new Point(0, 0), new Point(this.Width, 0));
                e.Graphics.DrawLine(pn, new Point(0, 3), new Point(this.Width, 3));
                e.Graphics.DrawLine(pn, new Point(0, this.Height - 1), new Point(this.Width, this.Height - 1));
            }
        }

        /// <summary>
        /// Shown in the designer's property grid; a new color appears at the next repaint.
        /// </summary>
        [Browsable(true), Bindable(true)]
        public Color FootColor
        {
            get
            {
                return this._footColor;
            }
            set
            {
                this._footColor = value;
                
            }
        }

        /// <summary>
        /// Size given to a new footer, 200 by 35, unless another size is set.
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
