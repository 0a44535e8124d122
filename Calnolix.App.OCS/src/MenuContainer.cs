/*
 * Panel that groups a header, a scrolling flow body and a footer, and accepts UIItem controls
 * dropped into the body when their type contains the AcceptedItem text. While a drag is over the
 * body, the shared Shadow window is sized from RefSize and follows the cursor. Every control that
 * ends up in the body is resized to RefSize, turned back upright and undocked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Calnolix.App.OCS
{
    class MenuContainer : Panel
    {
        #region Members

        private decimal _refScale;
        private String _acceptedItem;
        #endregion

        #region Public Constructors

        public MenuContainer()
            : base()
        {
            InitializeComponent();

            // The fill body is added before the top and bottom docked panels so that docking gives
            // it only the space they leave.
            this.Controls.Add(flpBody);
            this.Controls.Add(pHead);
            this.Controls.Add(pFoot);
        }

        #endregion

        #region Event Handlers

        private void flpBody_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(UIItem)))
            {
                UIItem item = (UIItem)e.Data.GetData(typeof(UIItem));
                // Repeats the type test from DragEnter so a drop is accepted only for item types
                // containing AcceptedItem.
                if (item.ParentItem.Type.IndexOf(AcceptedItem) >= 0)
                {
                    flpBody.Controls.Add(item);
                }
            }
        }

        private void flpBody_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(UIItem)))
            {
                UIItem item = (UIItem)e.Data.GetData(typeof(UIItem));
                if (item.ParentItem.Type.IndexOf(AcceptedItem) >= 0)  // index must be > -1
                {
                    e.Effect = DragDropEffects.Move;
                    // Shadow width is RefSize divided by the item's WHRatio, and its height is
                    // RefSize; for example, RefSize 60 and WHRatio 0.5 give 120 by 60.
                    Shadow.Resize(new Size((int)(RefSize / item.WHRatio), (int)(RefSize)));
                }
                else
                    e.Effect = DragDropEffects.None;
            }
            else
                e.Effect = DragDropEffects.None;
        }

        private void flpBody_DragOver(object sender, DragEventArgs e)
        {
            Shadow.Move(new Point(e.X, e.Y));
        }

        /// <summary>
        /// Runs for every control added to the body, whether by drop or by code, and expects each
        /// one to be a UIItem.
        /// </summary>
        private void flpBody_ControlAdded(object sender, ControlEventArgs e)
        {
            e.Control.Width = (int)(RefSize / ((UIItem)e.Control).WHRatio);
            e.Control.Height = (int)(RefSize);
            ((UIItem)e.Control).AllowDrop = false;

            // Items that arrive rotated are turned 180 degrees, so the body always shows them
            // upright.
            if (((UIItem)e.Control).Rotated)
            {
                ((UIItem)e.Control).Rotate(180);
            }

            ((UIItem)e.Control).Dock = DockStyle.None;

            // Repaints the body and its children so the new size shows.
            flpBody.Invalidate(true);
        }

        #endregion

        #region Custom Properties

        [Browsable(true)]
        public String Text
        {
            get
            {
                return pHead.Text;
            }
            set
            {
                pHead.Text = value;
            }
        }

        /// <summary>
        /// Reference edge length in pixels for items in the body; a value of zero gives zero-sized
        /// items.
        /// </summary>
        public decimal RefSize
        {
            get
            {
                return _refScale;
            }
            set
            {
                _refScale = value;
            }
        }

        [Browsable(true)]
        public String AcceptedItem
        {
            get
            {
                return _acceptedItem;
            }
            set
            {
                _acceptedItem = value;
            }
        }

        [Browsable(true)]
        public PanelFooter Foot
        {
            get
            {
                return pFoot;
            }
            set
            {
                pFoot = value;
            }
        }

        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        public System.Windows.Forms.FlowLayoutPanel flpBody;
        private PanelHeader pHead;
        private PanelFooter pFoot;

        private void InitializeComponent()
        {
            this.flpBody = new System.Windows.Forms.FlowLayoutPanel();
            this.pHead = new PanelHeader();
            this.pFoot = new PanelFooter();
            this.SuspendLayout();
            // 
            // flpBody
            // 
            this.flpBody.AllowDrop = true;
            this.flpBody.AutoScroll = true;
            this.flpBody.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.flpBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flpBody.Location = new System.Drawing.Point(0, 0);
            this.flpBody.Margin = new System.Windows.Forms.Padding(0);
            this.flpBody.Name = "flpBody";
            this.flpBody.Padding = new System.Windows.Forms.Padding(3);
            this.flpBody.Size = new System.Drawing.Size(200, 100);
            this.flpBody.TabIndex = 0;
            this.flpBody.DragOver += new System.Windows.Forms.DragEventHandler(this.flpBody_DragOver);
            this.flpBody.DragDrop += new System.Windows.Forms.DragEventHandler(this.flpBody_DragDrop);
            this.flpBody.DragEnter += new System.Windows.Forms.DragEventHandler(this.flpBody_DragEnter);
            this.flpBody.ControlAdded += new System.Windows.Forms.ControlEventHandler(this.flpBody_ControlAdded);
            // 
            // pHead
            // 
            this.pHead.Dock = System.Windows.Forms.DockStyle.Top;
            this.pHead.Location = new System.Drawing.Point(0, 0);
            this.pHead.Name = "pHead";
            this.pHead.Size = new System.Drawing.Size(200, 25);
            this.pHead.TabIndex = 0;
            // 
            // pFoot
            // 
            this.pFoot.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pFoot.Location = new System.Drawing.Point(0, 0);
            this.pFoot.Name = "panelFooter1";
            this.pFoot.Size = new System.Drawing.Size(200, 35);
            this.pFoot.TabIndex = 0;
            // 
            // MenuContainer
            // 
            this.Cursor = System.Windows.Forms.Cursors.Default;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
