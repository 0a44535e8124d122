/*
 * Drag preview window: one shared, borderless, topmost, partly transparent form that shows a clone
 * of the dragged image and trails the cursor. Show creates the form on first use and sets its
 * image, place, size and turn. Resize, Move, Rotate and Hide act on it afterwards and do nothing
 * until Show has run once. CalcNewSize sizes it from the spacing of the item a drag is over.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Calnolix.App.OCS
{
    class Shadow : Form
    {
        /// <summary>
        /// Lazily created single instance used by all the static methods.
        /// </summary>
        static private Shadow shadow = null;
        /// <summary>
        /// Whether the shown image is turned; toggled by each Rotate call that actually turns the
        /// image.
        /// </summary>
        private static bool _rotated;

        public Shadow()
            : base()
        {
            this.SuspendLayout();
            this.BackgroundImageLayout = ImageLayout.Zoom;
            this.BackColor = Color.White;
            // Starts with no client area, so the form stays invisible until it is sized.
            this.ClientSize = new Size(0, 0);
            this.StartPosition = FormStartPosition.Manual;
            this.Opacity = 0.6;
            this.AllowDrop = true;
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.ControlBox = false;
            this.TopMost = true;
            this.DoubleBuffered = true;

            // OnDragOver event handlers
            this.DragOver += new DragEventHandler(this.shadow_DragOver);

            this.ResumeLayout(false);
            Shadow.Rotated = false;
        }

        #region Event handlers
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
        }

        private void shadow_DragOver(object sender, DragEventArgs e)
        {
            Shadow.Move(new Point(e.X, e.Y));

        }

        #endregion

        /// <summary>
        /// Width is the parent spacing times its scale times the item's size units. Function items
        /// use spacing minus 20, and other types that are not DA get width 0; height is width times
        /// WHRatio. Spacing comes from a ValveItem's port spacing or a CtrlItem's control spacing
        /// and is 0 for any other parent. Example: spacing 40, scale 1.5 and 2 units give 120 for a
        /// DA item and 60 for a function item.
        /// </summary>
        static public void CalcNewSize(UIItem item, UIItem parentObj)
        {
            int spacing;
            if (parentObj.ParentItem.GetType().Equals(typeof(ValveItem)))
            {
                spacing = ((ValveItem)parentObj.ParentItem).PortSpacing;
            }
            else if (parentObj.ParentItem.GetType().Equals(typeof(CtrlItem)))
            {
                spacing = ((CtrlItem)parentObj.ParentItem).ControlSpacing;
            }
            else
            {
                spacing = 0;
            }
            decimal scale = parentObj.ScaleFactor;
            int newWidth = 0;

            if (item.ParentItem.Type.IndexOf("DA") >= 0)
            {
                newWidth = Decimal.ToInt32((decimal)spacing * scale * (decimal)(item.ParentItem.SizeUnits));
            }
            else if (item.ParentItem.Type.Equals("function"))
            {
                newWidth = Decimal.ToInt32((decimal)(spacing - 20) * scale * (decimal)(item.ParentItem.SizeUnits));
            }
            Shadow.Resize(new Size(newWidth, (int)((decimal)newWidth * item.WHRatio)));
        }

        static public void Show(Point location, Size size, Image img, bool isRotated)
        {
            if (shadow == null)
            {
                shadow = new Shadow();
            }

            // Cleared before the image is set so the flag reflects only the turn applied for this
            // drag.
            Shadow.Rotated = false;
            Image i = (Image)img.Clone();
            // The clone of the previous drag goes with it.
            if (shadow.BackgroundImage != null)
                shadow.BackgroundImage.Dispose();
            shadow.BackgroundImage = i;
            shadow.Location = location;
            shadow.Size = size;
            if (isRotated)
            {
                Shadow.Rotate(180);
            }

            shadow.Show();
        }

        static public void Hide()
        {
            if (shadow != null) ((Form)shadow).Hide();
        }

        static public void Resize(Size size)
        {
            if (shadow != null) ((Form)shadow).Size = size;
        }

        static public void Move(Point p)
        {
            // An offset of 5 pixels places the preview just below and to the right of the cursor.
            if (shadow != null) ((Form)shadow).Location = new Point(p.X + 5, p.Y + 5);
        }

        static public void Rotate(int deg)
        {
            if (shadow != null)
            {
                // Number of quarter turns: 180 gives 2 and 90 gives 1, while values under 90 give
                // 0 and leave the image as it is.
                int rotates = (int)Math.Ceiling((double)(deg / 90));

                // rotate deg/90 times
                if (rotates > 0)
                {
                    for (int i = 1; i <= rotates; i++)
                    {
                        shadow.BackgroundImage.RotateFlip(RotateFlipType.Rotate90FlipNone);
                    }
                    // Toggled once per call, whatever the number of quarter turns.
                    Shadow.Rotated = !Shadow.Rotated;
                    shadow.Invalidate();
                }
            }
        }

        static public bool Rotated
        {
            get
            {
                return _rotated;
            }
            set
            {
                _rotated = value;
            }
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Shadow));
            this.SuspendLayout();
            // 
            // Shadow
            // 
            this.AllowDrop = true;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.DoubleBuffered = true;
            this.Name = "Shadow";
            this.DragOver += new System.Windows.Forms.DragEventHandler(this.shadow_DragOver);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
