/*
 * Shows one control on a page of the control tab and takes function items dragged onto it. AddCtrl
 * must run first: while ControlObject is null, DragEnter leaves the effect None and DragDrop does
 * nothing. On entry the Shadow is sized for the item against the control, DragOver moves it with
 * the pointer, and the drop hands the item to the control's AddItem at the drop point.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Calnolix.App.OCS
{
    /// <summary>
    /// A page of the control tab showing the control with the ports of one menu. Functions
    /// dropped on the page go to the control.
    /// </summary>
    class WorkViewCtrl : TabPage
    {
        private int _menuNr;
        private UIItem _controlObject;

        /// <summary>
        /// menuNr is 1-based, the index of the menu in the control's MenuList plus one.
        /// </summary>
        public WorkViewCtrl(int menuNr, string text)
        {
            this.MenuNr = menuNr;
            this.Text = text;
            this.AllowDrop = true;
            this.BackColor = Color.White;
            this.DragEnter += new DragEventHandler(this.workView_DragEnter);
            this.DragOver += new DragEventHandler(this.workView_DragOver);
            this.DragDrop += new DragEventHandler(this.workView_DragDrop);
        }

        /// <summary>
        /// Filling the page and setting Placed match what WorkView.PlaceValve does for a valve.
        /// </summary>
        public void AddCtrl(UIItem ctrl)
        {
            ControlObject = ctrl;
            this.Controls.Add(ctrl);
            ctrl.Dock = DockStyle.Fill;
            ctrl.Placed = true;
        }

        private void workView_DragEnter(object sender, DragEventArgs e)
        {
            // Starting from None refuses every drag that the checks below do not accept.
            e.Effect = DragDropEffects.None;
            if (ControlObject != null && e.Data.GetDataPresent(typeof(UIItem)))
            {
                UIItem item = (UIItem)e.Data.GetData(typeof(UIItem));
                if (item.ParentItem.Type.Equals("function"))
                {
                    e.Effect = DragDropEffects.Move;
                    Shadow.CalcNewSize(item, ControlObject);
                }
            }
        }

        private void workView_DragOver(object sender, DragEventArgs e)
        {
            Shadow.Move(new Point(e.X, e.Y));
        }

        private void workView_DragDrop(object sender, DragEventArgs e)
        {
            // The item's type is not checked again here, because Windows Forms raises DragDrop
            // only when DragEnter left an effect other than None; e.X and e.Y are passed on in
            // screen coordinates.
            if (ControlObject != null && e.Data.GetDataPresent(typeof(UIItem)))
                ControlObject.AddItem((UIItem)e.Data.GetData(typeof(UIItem)), new Point(e.X, e.Y));
        }

        public int MenuNr
        {
            get { return _menuNr; }
            set { _menuNr = value; }
        }

        public UIItem ControlObject
        {
            get { return _controlObject; }
            set { _controlObject = value; }
        }
    }
}
