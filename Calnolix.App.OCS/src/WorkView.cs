using System;
using System.Drawing;
using System.Windows.Forms;

namespace Calnolix.App.OCS
{
    /// <summary>
    /// A page of the hydraulic tab holding at most one valve. A valve dropped on an empty page
    /// becomes its ValveObj and a new empty page follows it; units and functions dropped on the
    /// page go to the valve. Only the last page is ever empty, which the walks over the pages in
    /// ValveItem and UIItem rely on.
    /// </summary>
    class WorkView : TabPage
    {
        private UIItem _valveObj;

        public WorkView()
        {
            this.AllowDrop = true;
            this.BackColor = Color.White;
            this.Text = SingletonTranslator.Instance.translate("WorkView.Text");
            this.DragEnter += new DragEventHandler(this.workView_DragEnter);
            this.DragOver += new DragEventHandler(this.workView_DragOver);
            this.DragDrop += new DragEventHandler(this.workView_DragDrop);
        }

        private void workView_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;
            if (e.Data.GetDataPresent(typeof(UIItem)))
            {
                UIItem item = (UIItem)e.Data.GetData(typeof(UIItem));
                if (ValveObj == null && item.ParentItem is ValveItem)
                {
                    e.Effect = DragDropEffects.Move;
                    Shadow.Resize(this.Size);
                }
                else if (ValveObj != null && (item.ParentItem.Type.IndexOf("DA") >= 0 || item.ParentItem.Type.Equals("function")))
                {
                    e.Effect = DragDropEffects.Move;
                    Shadow.CalcNewSize(item, ValveObj);
                }
            }
        }

        private void workView_DragOver(object sender, DragEventArgs e)
        {
            Shadow.Move(new Point(e.X, e.Y));
        }

        private void workView_DragDrop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(typeof(UIItem)))
                return;
            UIItem item = (UIItem)e.Data.GetData(typeof(UIItem));
            if (ValveObj == null && item.ParentItem is ValveItem)
                PlaceValve(item);
            else if (ValveObj != null && item != ValveObj)
                ValveObj.AddItem(item, new Point(e.X, e.Y));
        }

        /// <summary>
        /// Makes the valve this page's ValveObj, filling the page.
        /// </summary>
        public void PlaceValve(UIItem valve)
        {
            ValveObj = valve;
            this.Controls.Add(valve);
            valve.Dock = DockStyle.Fill;
            valve.Placed = true;
            this.Text = valve.ParentItem.Name;
            if (this.Parent != null && this.Parent.Controls.IndexOf(this) == this.Parent.Controls.Count - 1)
                this.Parent.Controls.Add(new WorkView());
        }

        /// <summary>
        /// A valve taken off the page leaves it; the emptied page goes unless it is the last.
        /// </summary>
        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);
            if (e.Control == ValveObj)
            {
                ValveObj.Placed = false;
                ValveObj = null;
                this.Text = SingletonTranslator.Instance.translate("WorkView.Text");
                if (this.Parent != null && this.Parent.Controls.IndexOf(this) < this.Parent.Controls.Count - 1)
                    this.Parent.Controls.Remove(this);
            }
        }

        public UIItem ValveObj
        {
            get { return _valveObj; }
            set { _valveObj = value; }
        }
    }
}
