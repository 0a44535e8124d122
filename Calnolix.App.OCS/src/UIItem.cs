/*
 * A WinForms control that shows a hydraulic or control item's image and arranges child UIItems on
 * that image. Children are sized and placed with the container's zoom scale and letterbox offsets,
 * and are recalculated on every container resize. Valve, control, unit and function items each get
 * their own custom painting in OnPaint, chosen by the exact runtime type of ParentItem. Dragging
 * starts after a mouse-down followed by a large enough mouse move, with a Shadow window following
 * the cursor. A connected unit dropped on an unconnected unit of the same model hands over its
 * data and is removed. Connected units can also switch an LED over the CAN interface.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.Remoting.Messaging;

namespace Calnolix.App.OCS
{
    internal class UIItem : UserControl
    {
        #region Privata When Otions

        /// <summary>
        /// Loaded once when the type is first used and shared by every instance. The backslashes in
        /// the path are swapped for the platform's directory separator so the same path works
        /// outside Windows.
        /// </summary>
        private static Bitmap _connected = new Bitmap(
            (CalnolixSettings.ImgSystemPath + @"\known.png").Replace('\\', System.IO.Path.DirectorySeparatorChar));

        private static Bitmap _unconnected = new Bitmap(
            (CalnolixSettings.ImgSystemPath + @"\unknown.png").Replace('\\', System.IO.Path.DirectorySeparatorChar));

        #endregion
        
    	#region Zoom component variables

        /// <summary>
        /// Mouse-down position in this control's client pixels, read by item_MouseMove to measure
        /// how far the pointer has moved.
        /// </summary>
        private Point _startPoint;
        /// <summary>
        /// The model object behind this control; its runtime type decides how the control paints,
        /// which children it accepts and how their size is computed.
        /// </summary>
        private Item _parentItem;
        /// <summary>
        /// Image height divided by image width, used to derive the control height from a computed
        /// width.
        /// </summary>
        private decimal _whRatio;
        /// <summary>
        /// Flipped on each Rotate call that turns the image, and used to choose the vertical anchor
        /// in CalcNewPosition.
        /// </summary>
        private bool _rotated;
        /// <summary>
        /// Anchor point in unscaled image pixels that is placed on a port's coordinate.
        /// </summary>
        private Point _center;
        /// <summary>
        /// Unscaled port coordinate inside the container's image, kept so container_Resize can
        /// place the control again.
        /// </summary>
        private Point _orgPos;
        private bool _selected; 

    	#endregion

        #region Constructor
        
        /// <summary>
        /// Constructor 
        /// </summary>
        public UIItem(Item parent, bool calcCenter)
        {
            // ParentItem must be set first, because the image, ratio and size below all read from
            // it.
            this.ParentItem = parent;
            // With calcCenter the anchor is the middle of the image, using integer halves: a
            // 101×60 image gives Center (50,30).
            if (calcCenter == true)
                Center = new Point(Decimal.ToInt32(parent.Img.Width / 2),Decimal.ToInt32(parent.Img.Height / 2));
            else
                Center = new Point(0);
            this.Margin = new Padding(3);
            this.Padding = new Padding(0);
            this.Cursor = Cursors.Hand;
            this.BackColor = Color.Transparent;
            // Zoom layout keeps the image's aspect ratio, which is why OffsetX, OffsetY and
            // ScaleFactor compute letterbox margins.
            this.BackgroundImageLayout = ImageLayout.Zoom;
            this.BackgroundImage = this.ParentItem.Img;
            this.DoubleBuffered = true;
            // The decimal cast on the height comes before the division, so the ratio is not
            // truncated: a 60×120 image gives 2.
            this.WHRatio = (decimal)this.ParentItem.Img.Size.Height/this.ParentItem.Img.Size.Width;

            // The control starts at the image's own pixel size; CalcNewSize replaces it once the
            // control is added to a container.
            this.Size = new System.Drawing.Size(this.ParentItem.Img.Size.Width, this.ParentItem.Img.Size.Height);
            // MouseDown only records the start point and attaches the MouseMove handler; the drag
            // itself begins in item_MouseMove.
            this.MouseDown += new MouseEventHandler(item_MouseDown);
            this.MouseUp += new MouseEventHandler(item_MouseUp);
            this.MouseClick += new MouseEventHandler(item_Click);

            // These drop handlers only fire once AllowDrop is set, which OnControlAdded does just
            // for unit children.
            this.DragEnter += this.item_DragEnter;
            this.DragOver += this.item_DragOver;
            this.DragDrop += this.item_DragDrop;
        }

        /// <summary>
        /// Same setup as the other constructor, with a given anchor point in place of the computed
        /// or zero one.
        /// </summary>
        public UIItem(Item parent, Point center) : this(parent,false)
        {
            Center = center;
        }
	
    	#endregion 
    	
        #region Functions

        #region Public functions
        
        /// <summary>
        /// Adds item to the valve section
        /// </summary>
        public void Add(UIItem item, Port p)
        {
            // The unscaled port coordinate is stored before anything else because container_Resize
            // reuses it later.
            item.OrgPosition = p.Coord;
            // Adding the control first runs OnControlAdded, which marks it placed and subscribes
            // it to this container's Resize.
            this.Controls.Add(item);
            // The item is turned 180° whenever its rotation does not match the port side, so it
            // ends with Rotated equal to !p.SectionB. A section-A port with an unrotated item, for
            // example, leaves the item rotated.
            if ((!p.SectionB && !item.Rotated) || (p.SectionB && item.Rotated))
                item.Rotate(180);
            
            // Size must be set before the position, because CalcNewPosition reads the item's
            // Scaler, which depends on its width.
            item.CalcNewSize(this);
            item.CalcNewPosition(item.OrgPosition, this);
            item.Invalidate(true);
        }

        /// <summary>
        /// Adds Function item to the valveitem section
        /// </summary>
        public void Add(UIItem item, FuncPort p)
        {
            // Unlike ports, function ports never rotate the item.
            item.OrgPosition = p.Coord;
            this.Controls.Add(item);
            item.CalcNewSize(this);
            item.CalcNewPosition(item.OrgPosition, this);
            // Only a control container registers the new function with the properties window.
            if(ParentItem.GetType().Equals(typeof(CtrlItem)))
                TabPageControl.Instance.propertiesWindow1.Register(item);

            // The functions menu panel is repainted so it reflects the function leaving it.
            TabPageControl.Instance.menuContainerFunctions.flpBody.Invalidate(true);
            item.Invalidate(true);
        }

        public void AddItem(UIItem item, Point pe)
        {
            // pe is a screen point; it is turned into client coordinates and then into an unscaled
            // drop point before the item model decides which port, if any, takes the item.
            if (ParentItem.GetType().Equals(typeof (ValveItem)))
            {
                // Any type containing "DA" counts as a unit for a valve. Both branches need this
                // valve to be placed already.
                if (item.ParentItem.Type.IndexOf("DA") >= 0 && this.Placed == true)
                {
                    Port p = new Port();
                    // DoUnitDrop fills p with the chosen port; the item is attached only when it
                    // returns true.
                    if (((ValveItem)this.ParentItem).DoUnitDrop(item, CalcDropPoint(this.PointToClient(new Point(pe.X, pe.Y)), item), ref p))
                        this.Add(item, p);
                }
                else if ((item.ParentItem.Type.Equals("function")) && (this.Placed == true))
                {
                    FuncPort fp= new FuncPort();
                    if (((ValveItem)this.ParentItem).DoFuncDrop(item, CalcDropPoint(this.PointToClient(new Point(pe.X, pe.Y)), item), ref fp))
                        this.Add(item, fp);
                }
            }
            // A control container does not add the dragged control itself; it adds a new UIItem
            // for the same item with a centred anchor. Both share one Item, so they also share its
            // Placed flag.
            if ((ParentItem.GetType().Equals(typeof (CtrlItem))))
            {
                if (item.ParentItem.Type.Equals("function") && (this.Placed == true))
                {
                    FuncPort fp = new FuncPort();
                    try
                    {
                        // The parent must be a WorkViewCtrl, which DoFuncDrop receives as well.
                        if(((CtrlItem)this.ParentItem).DoFuncDrop(item, CalcDropPoint(this.PointToClient(new Point(pe.X, pe.Y)), item),ref fp,(WorkViewCtrl)this.Parent))
                            this.Add(new UIItem(item.ParentItem,true), fp);
                    }
                    catch(Exception e)
                    {
                        // Any exception from the drop, or from building the new control, is
                        // reported to the user in a message box.
                        MessageBox.Show(e.Message);
                    }
                }
            }
            // Repaints this control and its children so the new item and any port markers appear.
            this.Invalidate(true);
        }

        /// <summary>
        /// Same routing as AddItem, but pe is already an unscaled coordinate taken from saved data,
        /// so it goes straight to the drop methods without any conversion. The valve function
        /// branch here has no Placed check.
        /// </summary>
        public void AddItemFromSave(UIItem item,Point pe)
        {
            if (ParentItem.GetType().Equals(typeof(ValveItem)))
            {
                if (item.ParentItem.Type.IndexOf("DA") >= 0 && this.Placed == true)
                {
                    Port p = new Port();
                    if (((ValveItem)this.ParentItem).DoUnitDrop(item, (pe), ref p))
                        this.Add(item, p);
                }
                else if ((item.ParentItem.Type.Equals("function")))
                {
                    FuncPort fp = new FuncPort();
                    if (((ValveItem)this.ParentItem).DoFuncDrop(item, (pe), ref fp))
                        this.Add(item, fp);
                }
            }
            if ((ParentItem.GetType().Equals(typeof(CtrlItem))))
            {
                if (item.ParentItem.Type.Equals("function") && (this.Placed == true))
                {
                    FuncPort fp = new FuncPort();
                    try
                    {
                        if (((CtrlItem)this.ParentItem).DoFuncDrop(item, (pe), ref fp,(WorkViewCtrl)this.Parent))
                            this.Add(new UIItem(item.ParentItem,true), fp);
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(e.Message);
                    }
                }
            }
            this.Invalidate(true);
        }

        /// <summary>
        /// Rotates the item image in steps of 90 degrees
        /// </summary>
        public void Rotate(int deg)
        {
            // deg / 90 is integer division, so 180 gives 2 turns and 135 gives 1. Math.Ceiling
            // sees a whole number and changes nothing.
            int turns = (int)Math.Ceiling((double)(deg / 90));
            if (turns > 0)
            {
                for (int i = 1; i <= turns; i++)
                    this.BackgroundImage.RotateFlip(RotateFlipType.Rotate90FlipNone);
                // Rotated flips once per call whatever the turn count, so it stays accurate only
                // for a 180° call like the one in Add.
                this.Rotated = !this.Rotated;
            }
        }

        /// <summary>
        /// Calculates the item size from the spacing and scale of the parent
        /// </summary>
        public void CalcNewSize(UIItem parentObj)
        {
            int spacing;
            // The spacing comes from the container's model; containers that are neither valves nor
            // controls give 0 and therefore a zero-size item.
            if (parentObj.ParentItem.GetType().Equals(typeof(ValveItem)))
                spacing = ((ValveItem)parentObj.ParentItem).PortSpacing;
            else if (parentObj.ParentItem.GetType().Equals(typeof(CtrlItem)))
                spacing = ((CtrlItem)parentObj.ParentItem).ControlSpacing;
            else
                spacing = 0;

            // The container's current zoom scale, so the item shrinks and grows with it.
            decimal scale = parentObj.ScaleFactor;
            int width = 0;
            // Types not listed keep width 0. Decimal.ToInt32 truncates: spacing 60, scale 0.5 and
            // SizeUnits 2 give 60, and a function on a valve uses spacing minus 20, giving 40.
            switch (this.ParentItem.Type)
            {
                case "DA13":
                case "DA14":
                    width = Decimal.ToInt32((decimal)spacing * scale * (decimal)this.ParentItem.SizeUnits);
                    break;
                case "function":
                    if (parentObj.ParentItem.GetType().Equals(typeof(CtrlItem)))
                        width = Decimal.ToInt32((decimal)spacing * scale * (decimal)this.ParentItem.SizeUnits);
                    else
                        width = Decimal.ToInt32((decimal)(spacing - 20) * scale * (decimal)this.ParentItem.SizeUnits);
                    break;
            }
            // The height follows the image's aspect ratio: width 60 with WHRatio 0.5 gives 60×30.
            this.Size = new Size(width, (int)((decimal)width * this.WHRatio));
        }

        /// <summary>
        /// Calculates the item location inside the parent
        /// </summary>
        public void CalcNewPosition(Point p, UIItem parentObj)
        {
            decimal scale = parentObj.ScaleFactor;
            int x, y;
            // The port coordinate is scaled into container pixels, then the anchor is subtracted
            // after scaling it by this item's own display scale (Scaler). An unrotated item pulls
            // back by Center.Y.
            if (!this.Rotated)
            {
                x = Decimal.ToInt32((decimal)p.X * scale - (decimal)Center.X * Scaler);
                y = Decimal.ToInt32((decimal)p.Y * scale - (decimal)Center.Y * Scaler);
            }
            else
            {
                x = Decimal.ToInt32((decimal)p.X * scale - (decimal)Center.X * Scaler);
                // A rotated item measures the anchor from the image bottom instead, since a 180°
                // turn moves it to image height minus Center.Y.
                y = Decimal.ToInt32((decimal)p.Y * scale - (decimal)(this.BackgroundImage.Height - Center.Y) * Scaler);
            }
            // The container's letterbox offsets shift the item onto the drawn image and not onto
            // the empty margin.
            this.Location = new Point(x + parentObj.OffsetX, y + parentObj.OffsetY);
        }

        /// <summary>
        /// Converts a client point to an unscaled drop point for the item
        /// </summary>
        public Point CalcDropPoint(Point p, UIItem item)
        {
            Point dropPoint = new Point();
            decimal scale = ScaleFactor;
            // The container offset is removed and the result divided by the container scale, then
            // the item's scaled anchor is added. With offset 100, scale 0.5, client X 150,
            // Center.X 20 and Scaler 0.5, X is 50/0.5 + 10 = 110.
            dropPoint.X = Decimal.ToInt32((decimal)(p.X - OffsetX) / scale + (decimal)item.Center.X * item.Scaler);
            dropPoint.Y = Decimal.ToInt32((decimal)(p.Y - OffsetY) / scale + (decimal)item.Center.Y * item.Scaler);
            return dropPoint;
        }

        #endregion

        #region Protected functions
        
        /// <summary>
        /// Called when the control/component is being painted - custom painting can take place here
        /// </summary>
        /// <param name="e">Paint context</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Mono paints a control while it moves between parents, when it has none; the
            // painting below reads the parent, and nothing shows without one.
            if (this.Parent == null)
                return;

            // Antialiasing is set once here and applies to every painter below.
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            
            // The exact type is compared, so subclasses of these item types match none of the
            // painters.
            if (ParentItem.GetType().Equals(typeof(ValveItem)))
                PaintValve(ref e);

            if (this.ParentItem.GetType().Equals(typeof(CtrlItem)))
                PaintCtrl(ref e);

            if (this.ParentItem.GetType().Equals(typeof(UnitItem)))
                PaintUnit(ref e);

            if (this.ParentItem.GetType().Equals(typeof(FuncItem)))
                PaintFunc(ref e);

            // A 4-pixel red frame marks selection and is drawn last so it sits over all other
            // painting.
            if (this.Selected == true)
            {
                using (Pen greenpen = new Pen(Color.Red, 4))
                {
                    e.Graphics.DrawRectangle(greenpen, 0, 0, this.Width, this.Height);
                }
            }
        }

        private void PaintFunc(ref PaintEventArgs e)
        {
            // A placed function that sits directly in a work view gets a green tint; inside a
            // valve or in the menu it gets only an outline shifted one pixel up and left.
            if ((this.ParentItem.Placed == true) && (this.Parent.GetType().Equals(typeof(UIItem)) == false))
            {
                using (System.Drawing.Pen greenpen = new Pen(Color.FromArgb(127, 50, 50, 50), 1))
                {
                    e.Graphics.DrawRectangle(greenpen, 0, 0, this.Width, this.Height);
                }
                using(Brush brush = new SolidBrush(Color.FromArgb(63,50,150,50)))
                {
                    e.Graphics.FillRectangle(brush, 0, 0, this.Width, this.Height);
                }
            }
            else
            {
                using (System.Drawing.Pen greenpen = new Pen(Color.FromArgb(127, 50, 50, 50), 1))
                {
                    e.Graphics.DrawRectangle(greenpen, -1, -1, this.Width, this.Height);
                }
            }
            #region If flow functions
            // Model must have at least two characters, or Substring throws.
            if (((FuncItem)this._parentItem).Model.Substring(0, 2).Equals("FX") == true)
            {
                // Outside a valve the box width comes from the port spacing minus 18, scaled;
                // otherwise it is the control width.
                var portwidth = this.ParentItem.Placed == true && this.Parent.GetType().Equals(typeof(UIItem)) == false 
                    ? Decimal.ToInt32((((ValveItem)this.ParentItem).PortSpacing - 18) * ScaleFactor) : this.Width;
                // The box is 96% as high as it is wide, and the font is a third of that height: a
                // width of 50 gives a height of 48 and a 16-point label.
                int w = (int)((float)portwidth * 0.96);
                Rectangle rect = new Rectangle(0, 0, portwidth, w);
                StringFormat fmt = new StringFormat();
                fmt.Alignment = StringAlignment.Center;
                fmt.LineAlignment = StringAlignment.Center;
                using (Brush brush = new SolidBrush(Color.FromArgb(255, 255, 0, 0)))
                {
                    e.Graphics.DrawString("x" + 2, new Font("Arial Black", (float)w / 3), brush, rect, fmt);
                }
            }
            #endregion
        }

        private void PaintUnit(ref PaintEventArgs e)
        {
            // The LED square grows with the zoom: a scale of 0.5 gives a 20-pixel square, 5 pixels
            // from the top-left corner.
            var ledSize = Decimal.ToInt32(40m * ScaleFactor);
            Rectangle rect = new Rectangle(5, 5,ledSize, ledSize);
            if (((UnitItem)this.ParentItem).Connected)
            {
                e.Graphics.DrawImage(ConnectedImage, rect);
            }
            else
            {
                e.Graphics.DrawImage(UnconnectedImage, rect);
            }
        }

        private void PaintValve(ref PaintEventArgs e)
        {
            var scaleFactor = ScaleFactor;
            e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
            // Each function port of the valve is drawn as a numbered box centred on its scaled
            // coordinate.
            foreach (FuncPort fp in ((ValveItem)this.ParentItem).FuncPortList)
            {
                Point coord = fp.Coord;
                // Decimal.ToInt32 truncates: PortSpacing 68 at scale 0.5 gives 25, and w is then
                // 24.
                float portwidth = Decimal.ToInt32((((ValveItem)this.ParentItem).PortSpacing - 18) * ScaleFactor);
                int w = (int)((float)portwidth * 0.96);
                // The coordinate is shifted by one before scaling, and half the box size is taken
                // off so the box is centred. Coord (101,51) with the sizes above gives start
                // (37,13) before the offsets.
                float startx = Decimal.ToInt32(((decimal)coord.X - 1) * scaleFactor - (decimal)((float)portwidth / 2));
                float starty = Decimal.ToInt32(((decimal)coord.Y - 1) * scaleFactor - (decimal)((float)w / 2));
                // This rectangle is used only to centre the section number; the shapes below are
                // drawn with float coordinates.
                Rectangle rect=new Rectangle((Int32)(startx + OffsetX), (Int32)(starty + OffsetY), (int)portwidth, w);
                using (Brush brush = new SolidBrush(Color.FromArgb(127, 230, 230, 230)))
                {
                    e.Graphics.FillRectangle(brush, startx + OffsetX, starty + OffsetY, portwidth, w);
                }
                using (Pen greenpen = new Pen(Color.FromArgb(212, 255, 255, 255), 3))
                {
                    e.Graphics.DrawRectangle(greenpen, startx + OffsetX, starty + OffsetY, portwidth, w);
                }
                using (Pen greenpen = new Pen(Color.Black, 1))
                {
                    // Three layers build the box: a translucent grey fill, a thick white border,
                    // and a thin black frame 2 pixels outside it.
                    e.Graphics.DrawRectangle(greenpen, startx + OffsetX - 2, starty + OffsetY - 2, portwidth + 4, w + 4);
                }
                using (Brush brush = new SolidBrush(Color.White))
                {
                    StringFormat fmt = new StringFormat();
                    fmt.Alignment = StringAlignment.Center;
                    fmt.LineAlignment = StringAlignment.Center;
                    // The label is the section number, with a font half the box height.
                    e.Graphics.DrawString(fp.SecNum + "", new Font("Arial Black", (float)w / 2), brush, rect, fmt);
                }
            }
        }

        private void PaintCtrl(ref PaintEventArgs e)
        {
            decimal scaleFactor = ScaleFactor;
            Point point;
            Point point2;
            Point buttonPos;
            Point topPos;
            Display disp = ((CtrlItem)this.ParentItem).Display;
            // The parent must be a WorkViewCtrl. senstot counts the entries in the menu chosen by
            // its MenuNr, while the ports drawn further down come from the menu of the selected
            // tab.
            int senstot = ((System.Collections.ArrayList)((CtrlItem)this.ParentItem).MenuList[((WorkViewCtrl)this.Parent).MenuNr - 1]).Count;
            int portWidth = (int)(disp.DisplayRefSize * scaleFactor);
            int portHeight = portWidth;
            int disptilt = (int)(disp.DisplayTilt * scaleFactor);
            int nxtrow = (int)(disp.DisplayDivider * scaleFactor);
            // senstot / 4 is integer division, so senstot must be at least 4; with fewer, the
            // divisor here and in displen is zero and the division throws. For senstot 8 the
            // factor is 1/2 + 1 + 0.1 = 1.6 times the tilt.
            int nextrowytilt = (int)(disptilt * (1m / (senstot / 4) + 1 + 0.1m)); //OY
            // One row holds senstot/4 + 1 slots and senstot/4 gaps: senstot 8, portWidth 40 and
            // nxtrow 10 give 3·40 + 2·10 = 140.
            int rowlength = (senstot / 4 + 1) * portWidth + (senstot / 4) * nxtrow;
            // Per-slot step of the alternate layout; 140 / 2 gives 70.
            int displen = rowlength / (senstot / 4);
            // Scaled, offset starting points of the upper (left display) and lower (right display)
            // rows.
            point = new Point((int)(scaleFactor * disp.LeftDisplay.X) + OffsetX, (int)(scaleFactor * disp.LeftDisplay.Y) + OffsetY);
            point2 = new Point((int)(scaleFactor * disp.RightDisplay.X) + OffsetX, (int)(scaleFactor * disp.RightDisplay.Y) + OffsetY);
            // Model "D3" gets no main-display image and no owner images.
            if (!this.ParentItem.Model.Equals("D3"))
            {

                byte[] menulay = ((CtrlItem)this.ParentItem).MenuLayout;
                // MenuLayout gives how many tabs are Crane, Extra and OnOff menus. With layout
                // {3,2,2}, tabs 1–3 load Crane1–3, tabs 4–5 load Extra4–5 with the number not
                // rebased, tabs 6–7 load OnOff1–2, and later tabs keep the Kryss image.
                int nr = TabPageControl.Instance.tabControl1.SelectedIndex + 1;

                Bitmap kryss = new Bitmap((CalnolixSettings.ImgPath + @"\Menus\Kryss.bmp").Replace('\\', System.IO.Path.DirectorySeparatorChar));
                Bitmap imgrot = kryss;
                if (nr <= menulay[0])
                    imgrot = new Bitmap((CalnolixSettings.ImgPath + @"\Menus\Crane"+nr+".bmp").Replace('\\', System.IO.Path.DirectorySeparatorChar));
                else if (nr <= (menulay[0] + menulay[1]))
                    imgrot = new Bitmap((CalnolixSettings.ImgPath + @"\Menus\Extra"+nr+".bmp").Replace('\\', System.IO.Path.DirectorySeparatorChar));
                else if (nr <= (menulay[0] + menulay[1] + menulay[2]))
                {
                    // Only OnOff images are numbered from 1 within their own group.
                    nr = nr - (menulay[0] + menulay[1]);
                    imgrot = new Bitmap((CalnolixSettings.ImgPath + @"\Menus\OnOff"+nr+".bmp").Replace('\\', System.IO.Path.DirectorySeparatorChar));
                }
                e.Graphics.DrawImage(imgrot, (float)((decimal)disp.MainDisplay.X * scaleFactor) + OffsetX, (float)((decimal)disp.MainDisplay.Y * scaleFactor) + OffsetY, (float)((decimal)disp.MainDisplaySize.Width * scaleFactor), (float)((decimal)disp.MainDisplaySize.Height * scaleFactor));
                // Both files are read again at the next paint; their bitmaps go now.
                imgrot.Dispose();
                kryss.Dispose();
            }
            // A numbered box is drawn for every port in the selected tab's menu, and owner images
            // only for upper ports.
            foreach (FuncPort fp in (System.Collections.ArrayList)((CtrlItem)this.ParentItem).MenuList[TabPageControl.Instance.tabControl1.SelectedIndex])
            {
                topPos = point;
                buttonPos = point2;
                Point coord = fp.Coord;
                // The box is the control spacing plus 2, scaled, and 96% as high as it is wide.
                // Its label is centred horizontally only.
                int size = Decimal.ToInt32((((CtrlItem)this.ParentItem).ControlSpacing + 2) * ScaleFactor);
                int h = (int)((float)size * 0.96);
                float startx = Decimal.ToInt32(((decimal)coord.X - 1) * scaleFactor - (decimal)((float)size / 2));
                float starty = Decimal.ToInt32(((decimal)coord.Y - 1) * scaleFactor - (decimal)((float)h / 2));
                Rectangle rect = new Rectangle((Int32)(startx + OffsetX), (Int32)(starty + OffsetY), size, h);
                using (Brush brush = new SolidBrush(Color.FromArgb(127, 230, 230, 230)))
                {
                    e.Graphics.FillRectangle(brush, startx + OffsetX, starty + OffsetY, size, h);
                }
                using (Pen greenpen = new Pen(Color.FromArgb(212, 255, 255, 255), 3))
                {
                    e.Graphics.DrawRectangle(greenpen, startx + OffsetX, starty + OffsetY, size, h);
                }
                using (Pen greenpen = new Pen(Color.Black, 1))
                {
                    e.Graphics.DrawRectangle(greenpen, startx + OffsetX - 2, starty + OffsetY - 2, size + 4, h + 4);
                }
                using (Brush brush = new SolidBrush(Color.White))
                {
                    StringFormat fmt = new StringFormat();
                    fmt.Alignment = StringAlignment.Center;
                    e.Graphics.DrawString(fp.SecNum + "", new Font("Arial Black", (float)h / 2), brush, rect, fmt);
                }
                if (!this.ParentItem.Model.Equals("D3") && fp.Upper)
                {
                    // The split-by-sections layout is used unless the model is "RC_6F(old)" and
                    // the menu number falls past the Crane and Extra menus; only that case takes
                    // the senstot-based layout below.
                    if (((WorkViewCtrl)this.Parent).MenuNr <= (((CtrlItem)this.ParentItem).MenuLayout[0] + ((CtrlItem)this.ParentItem).MenuLayout[1]) || !this.ParentItem.Model.Equals("RC_6F(old)"))
                    {
                        if (fp.Owner != null)
                        {
                            Bitmap imgrot = new Bitmap(fp.Owner.Img);
                            // The first half of the sections goes on the upper row, the rest on
                            // the lower row. With 8 sections, section 6 is slot 1 of the lower
                            // row.
                            if (fp.SecNum <= ((CtrlItem)this.ParentItem).Sections / 2)
                            {
                                // Each slot steps right by one slot width plus gap and rises by
                                // the tilt, so the upper row slants upwards.
                                topPos.X += (fp.SecNum - 1) * (portWidth + nxtrow);
                                topPos.Y -= (fp.SecNum - 1) * disptilt;
                                // These three points are the image's upper-left, upper-right and
                                // lower-left corners, so the image is drawn as a skewed
                                // parallelogram that follows the display tilt.
                                e.Graphics.DrawImage(imgrot, new Point[]
                                {
                                    topPos,
                                    new Point(topPos.X+portWidth, topPos.Y-disptilt), 
                                    new Point(topPos.X+disptilt, topPos.Y+portHeight)
                                });
                            }
                            else
                            {
                                // Lower-row slots step right and fall by the tilt, and their
                                // parallelogram leans the other way.
                                buttonPos.X += (fp.SecNum - ((CtrlItem)this.ParentItem).Sections / 2 - 1) * (portWidth + nxtrow);
                                buttonPos.Y += (fp.SecNum - ((CtrlItem)this.ParentItem).Sections / 2 - 1) * (disptilt);
                                e.Graphics.DrawImage(imgrot, new Point[]
                                {
                                    buttonPos,
                                    new Point(buttonPos.X+portWidth, buttonPos.Y+disptilt), 
                                    new Point(buttonPos.X-disptilt, buttonPos.Y+portHeight)
                                });
                            }
                            imgrot.Dispose();
                        }
                        // The row starts are reset because the owner image moved them, and the
                        // divider lines measure from the row start again.
                        topPos = point;
                        buttonPos = point2;
                        using (Pen p = new Pen(Color.Gray, (float)(scaleFactor * 3)))
                        {
                            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                            if (fp.SecNum <= ((CtrlItem)this.ParentItem).Sections / 2)
                            {
                                // A gray divider is drawn half a gap before each slot, except the
                                // first slot of each row.
                                if ((fp.SecNum - 1) > 0)
                                {
                                    topPos.X += (fp.SecNum - 1) * (portWidth + nxtrow) - nxtrow / 2;
                                    topPos.Y -= (fp.SecNum - 1) * (disptilt);
                                    e.Graphics.DrawLine(p, new Point(topPos.X, topPos.Y), new Point(topPos.X + disptilt, topPos.Y + portHeight));
                                }
                            }
                            else
                            {
                                if ((fp.SecNum - ((CtrlItem)this.ParentItem).Sections / 2 - 1) > 0)
                                {
                                    buttonPos.X += (fp.SecNum - ((CtrlItem)this.ParentItem).Sections / 2 - 1) * (portWidth + nxtrow) - nxtrow / 2;
                                    buttonPos.Y += (fp.SecNum - ((CtrlItem)this.ParentItem).Sections / 2 - 1) * (disptilt);
                                    e.Graphics.DrawLine(p, new Point(buttonPos.X, buttonPos.Y), new Point(buttonPos.X - disptilt, buttonPos.Y + portHeight));
                                }
                            }
                        }
                    }
                    else
                    {
                        if (fp.Owner != null)
                        {
                            Bitmap img = new Bitmap(fp.Owner.Img);
                            // This layout puts senstot/4 ports on each row, stepping by displen
                            // plus gap, with a small extra vertical nudge of 0.3 or 0.4 of the
                            // tilt.
                            if (fp.SecNum <= (senstot / 4))
                            {
                                topPos.X += (fp.SecNum - 1) * (displen + nxtrow) + nxtrow;
                                topPos.Y -= (fp.SecNum - 1) * nextrowytilt + (int)(disptilt * 0.3m);
                                e.Graphics.DrawImage(img, new Point[]
                                {
                                    topPos,
                                    new Point(topPos.X+portWidth, topPos.Y-disptilt), 
                                    new Point(topPos.X+disptilt, topPos.Y+portHeight)
                                });
                            }
                            else
                            {
                                buttonPos.X += (fp.SecNum - senstot / 4 - 1) * (displen + nxtrow) + nxtrow;
                                buttonPos.Y += (fp.SecNum - senstot / 4 - 1) * (nextrowytilt) + (int)(disptilt * 0.4m);
                                e.Graphics.DrawImage(img, new Point[]
                                {
                                    buttonPos,
                                    new Point(buttonPos.X+portWidth, buttonPos.Y+disptilt), 
                                    new Point(buttonPos.X-disptilt, buttonPos.Y+portHeight)
                                });
                            }
                            img.Dispose();
                        }
                        topPos = point;
                        buttonPos = point2;
                        using (Pen p = new Pen(Color.Gray, (float)(scaleFactor * 3)))
                        {
                            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                            if (fp.SecNum <= (senstot / 4))
                            {
                                // The dividers here sit on whole displen steps, without the
                                // half-gap shift.
                                if ((fp.SecNum - 1) > 0)
                                {
                                    topPos.X += (fp.SecNum - 1) * (displen);
                                    topPos.Y -= (fp.SecNum - 1) * (nextrowytilt);
                                    e.Graphics.DrawLine(p,new Point(topPos.X,topPos.Y),new Point(topPos.X+disptilt,topPos.Y+portHeight));
                                }
                            }
                            else
                            {
                                if ((fp.SecNum - senstot / 4 - 1) > 0)
                                {
                                    buttonPos.X += (fp.SecNum - senstot / 4 - 1) * (displen);
                                    buttonPos.Y += (fp.SecNum - senstot / 4 - 1) * (nextrowytilt);
                                    e.Graphics.DrawLine(p, new Point(buttonPos.X, buttonPos.Y), new Point(buttonPos.X - disptilt, buttonPos.Y + portHeight));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when a control is added to the parent control
        /// </summary>
        /// <param name="e">Control added event args</param>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            // Only UIItem children get placed status, a drop target for units, and resize
            // tracking.
            if (e.Control.GetType().Equals(typeof(UIItem)))
            {
                var c = (UIItem)e.Control;
                // Placed writes through to the shared Item, so every control that wraps the same
                // item sees it.
                c.Placed = true;
                if (c.ParentItem.GetType().Equals(typeof(UnitItem)))
                    c.AllowDrop = true;
                // This subscription is how a child follows zoom changes; it is removed in
                // OnControlRemoved for valve and control containers.
                this.Resize += c.container_Resize;
            }
        }

        /// <summary>
        /// Called when a control is removed from the parent control
        /// </summary>
        /// <param name="e">Control removed event args</param>
        protected override void OnControlRemoved(ControlEventArgs e)
        {
            if (e.Control.GetType().Equals(typeof(UIItem)))
            {
                var c = (UIItem)e.Control;
                // Cleared before the model updates run below.
                c.Placed = false;
                // The model drops the item, and a function's reverse partner is removed along with
                // it.
                if (ParentItem.GetType().Equals(typeof(ValveItem)))
                {
                    ((ValveItem)ParentItem).RemoveItem(c);
                    if(c.ParentItem.GetType().Equals(typeof(FuncItem)))
                        RemoveReverseFunction(c);
                    this.Resize -= c.container_Resize;
                }
                else if(ParentItem.GetType().Equals(typeof(CtrlItem)))
                {
                    ((CtrlItem)ParentItem).RemoveItem(c,this);
                    if(c.ParentItem.GetType().Equals(typeof(FuncItem)))
                        RemoveReverseFunction(c);
                    this.Resize -= c.container_Resize;
                    // Under a control container the removed control is also disposed, so it cannot
                    // be reused.
                    c.Dispose();
                }
            }
            // The base handler runs after the model updates, and the repaint refreshes the port
            // markers.
            base.OnControlRemoved(e);
            this.Invalidate(true);
        }

        /// <summary>
        /// Removes the function placed as the reverse of the given function
        /// </summary>
        private void RemoveReverseFunction(UIItem item)
        {
            // The search covers the selected tab's work view, and every child at both levels must
            // be a UIItem or the foreach cast throws. Only the first function whose Model equals
            // the ReverseFunction is handled.
            if (ParentItem.GetType().Equals(typeof(ValveItem)))
            {
                foreach (UIItem valve in ((WorkView)TabPageHydraulic.Instance.tabControl1.SelectedTab).Controls)
                {
                    foreach (UIItem func in valve.Controls)
                    {
                        if (func.ParentItem.Model.Equals(((FuncItem)item.ParentItem).ReverseFunction))
                        {
                            // Adding the function to the menu panel moves it out of its valve,
                            // which raises that valve's OnControlRemoved for it as well.
                            TabPageHydraulic.Instance.menuContainerFunctions.flpBody.Controls.Add(func);
                            return;
                        }
                    }
                }
            }
            else if (ParentItem.GetType().Equals(typeof(CtrlItem)))
            {
                foreach (UIItem ctrl in ((WorkViewCtrl)TabPageControl.Instance.tabControl1.SelectedTab).Controls)
                {
                    foreach (UIItem func in ctrl.Controls)
                    {
                        if (func.ParentItem.Model.Equals(((FuncItem)item.ParentItem).ReverseFunction))
                        {
                            // Disposing removes the control from its container, which runs
                            // OnControlRemoved for it.
                            func.Dispose();
                            return;
                        }
                    }
                }
            }
        }

        #endregion

        #region Private Event functions

        #region Zoomzoomzoom

        private void item_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;

            // A function inside a valve that sits in a FlowLayoutPanel hands the drag to that
            // valve. The start point is stored on the valve, and the valve's move handler is
            // attached to the function, so moving the function drags the whole valve.
            if ((this.Parent is UIItem) && ((UIItem)this.Parent).ParentItem is ValveItem && this.Parent.Parent is FlowLayoutPanel)
            {
                ((UIItem)this.Parent).MouseDownStartPoint = new Point(e.X, e.Y);
                this.MouseMove += ((UIItem)this.Parent).item_MouseMove;
            }
            else
            {
                this.MouseDownStartPoint = new Point(e.X, e.Y);
                this.MouseMove += item_MouseMove;
            }
        }

        private void item_MouseMove(object sender, MouseEventArgs e)
        {
            // Control items never drag, and neither do placed functions inside a valve that is not
            // itself placed.
            if (this.ParentItem.GetType().Equals(typeof(CtrlItem)) || 
                (ParentItem.GetType().Equals(typeof(FuncItem)) && this.Parent.GetType().Equals(typeof(UIItem))
                && this.Placed && ((UIItem)this.Parent).ParentItem.GetType().Equals(typeof(ValveItem)) && !((UIItem)this.Parent).Placed))
                return;
            // The drag starts once the pointer passes a quarter of the sender's size: an 80×40
            // sender needs more than 20 pixels across or 10 down. When a valve takes over for its
            // function, this is the valve and sender is the function.
            if (Math.Abs(e.X - this.MouseDownStartPoint.X) > ((UIItem)sender).Width/4 ||
                Math.Abs(e.Y - this.MouseDownStartPoint.Y) > ((UIItem)sender).Height/4)
            {
                // Handlers are detached first, so moves raised during the drag cannot start a
                // second one.
                this.Hide();
                this.MouseMove -= item_MouseMove;
                if (this.ParentItem is ValveItem)
                {
                    foreach (Control c in this.Controls)
                    {
                        c.MouseMove -= item_MouseMove;
                    }
                }
                // MouseDownStartPoint returns _startPoint, so the shadow appears at this control's
                // client point (-1,-1) in screen coordinates.
                Shadow.Show(this.PointToScreen(new System.Drawing.Point(MouseDownStartPoint.X-_startPoint.X-1,MouseDownStartPoint.Y-_startPoint.Y-1)),
                            this.Size,this.BackgroundImage,this.Rotated);
                // DoDragDrop blocks until the drop ends, so the lines after it run only once the
                // drag is finished.
                this.DoDragDrop(this,DragDropEffects.Move);
                Shadow.Hide();
                // The drop may dispose this control (a unit merged into another), so it is shown
                // again only if it still exists.
                if (!this.IsDisposed)
                    this.Show();
            }
        }
        
        private void item_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            // The move handler is removed so a plain click never starts a drag later, also the
            // valve's one that a function in a menu valve took on.
            this.MouseMove -= item_MouseMove;
            if (this.Parent is UIItem)
                this.MouseMove -= ((UIItem)this.Parent).item_MouseMove;
            ((UIItem)sender).Show();
            Shadow.Hide();
        }

        #endregion

        #region Click
        
        private void item_Click(object sender, MouseEventArgs e)
        {
        }

        #endregion

        #region DragnDrop

        private void item_DragOver(object sender, DragEventArgs e)
        {
            // DragEventArgs gives screen coordinates, which the shadow follows.
            Shadow.Move(new Point(e.X, e.Y));
        }

        private void item_DragEnter(object sender, DragEventArgs e)
        {
            // Only a connected unit dragged onto an unconnected, placed unit of the same model is
            // accepted. This control's item is cast to UnitItem, which holds because only unit
            // children set AllowDrop.
            if (e.Data.GetDataPresent(typeof(UIItem)))
            {
                var snd = (UIItem)e.Data.GetData(typeof(UIItem));
                if (snd.ParentItem.GetType().Equals(typeof(UnitItem)))
                {
                    if ((!((UnitItem)this.ParentItem).Connected) && (((UnitItem)snd.ParentItem).Connected)
                        && this.Placed && this.ParentItem.Model.Equals(snd.ParentItem.Model))
                    {
                        e.Effect = DragDropEffects.Move;
                        // The shadow takes the size the dragged unit would have in this unit's
                        // container.
                        Shadow.CalcNewSize(snd, (UIItem)this.Parent);
                    }
                    else
                        e.Effect = DragDropEffects.None;
                }
                else
                    e.Effect = DragDropEffects.None;
            }
            else
                e.Effect = DragDropEffects.None;
        }

        private void item_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(UIItem)))
            {
                var snd = (UIItem)e.Data.GetData(typeof(UIItem));
                if (snd.ParentItem.GetType().Equals(typeof(UnitItem)))
                {
                    if ((!((UnitItem)this.ParentItem).Connected) && (((UnitItem)snd.ParentItem).Connected) && this.ParentItem.Model.Equals(snd.ParentItem.Model))
                    {
                        // The drop is checked again, and also needs a nonzero CanID on the dragged
                        // unit.
                        if(((UnitItem)snd.ParentItem).CanID!=0 && this.Placed)
                        {
                            ((UnitItem)this.ParentItem).Copy((UnitItem)snd.ParentItem);
                            // The dragged unit's data is copied into this unit, then the dragged
                            // unit is taken out of the supervisor and its control disposed, which
                            // item_MouseMove checks for after the drag.
                            ItemSupervisor.Instance.RemoveUnit((UnitItem)snd.ParentItem);
                            snd.Dispose();
                        }
                        else
                            e.Effect = DragDropEffects.None;
                    }
                    else
                        e.Effect = DragDropEffects.None;
                }
                else
                    e.Effect = DragDropEffects.None;
            }
            this.Invalidate(true);
        }

        #endregion

        #region Resize

        public void container_Resize(Object sender, EventArgs e)
        {
            // The parent must be a UIItem; size is computed before position, because the position
            // uses the new width.
            CalcNewSize((UIItem)this.Parent);
            CalcNewPosition(this.OrgPosition, (UIItem)this.Parent);
        }

        #endregion

        #region Leds

        public void LEDOn()
        {
            if (((UnitItem)this.ParentItem).Connected)
            {
                // 3 goes in the top byte and the CanID's low 24 bits fill the rest, so CanID
                // 0x1234 gives 0x03001234. LEDOn sends 254 and LEDOff sends 255, and only to
                // connected units.
                uint id = ((uint)3 << 24) | (((UnitItem)this.ParentItem).CanID & 0x00FFFFFF);
                CANInterface.Instance.Send(id, 254, 1, true);
            }
        }

        public void LEDOff()
        {
            if (((UnitItem)this.ParentItem).Connected)
            {
                uint id = ((uint)3 << 24) | (((UnitItem)this.ParentItem).CanID & 0x00FFFFFF);
                CANInterface.Instance.Send(id, 255, 1, true);
            }
        }

        public void ReceiveCanMsg(IAsyncResult iftAR)
        {
            // Callback for an asynchronous CANInterface.SendOp call; EndInvoke completes that call
            // and rethrows any exception it raised.
            AsyncResult ar = (AsyncResult)iftAR;
            CANInterface.SendOp s = (CANInterface.SendOp)ar.AsyncDelegate;
            Calnolix.Interop.UsbCan.CANMsg ret = s.EndInvoke(iftAR);
        }
        
        #endregion

        #endregion



        #endregion

        #region Functional properties

        public static Image ConnectedImage
        {
            get { return _connected; }
        }

        public static Image UnconnectedImage
        {
            get { return _unconnected; }
        }

        #region Zoomzoomzoom properties

        /// <summary>
        /// Stored on the valve rather than the function when a valve takes over its function's
        /// drag.
        /// </summary>
        public Point MouseDownStartPoint
        {
            get { return _startPoint; }
            set { _startPoint = value; }
        }
        
        public Item ParentItem
        {
            get { return _parentItem; }
            set { _parentItem = value; }
        }

        public decimal WHRatio
        {
            get { return _whRatio; }
            set { _whRatio = value; }
        }

        public bool Rotated
        {
            get { return _rotated; }
            set { _rotated = value; }
        }

        public bool Placed
        {
            // Stored on the Item, not the control, so controls that share an item share this flag.
            get { return ParentItem.Placed; }
            set { ParentItem.Placed = value; }
        }

        public Point Center
        {
            get { return _center; }
            set { _center = value; }
        }

        public decimal Scaler
        {
            // Display size divided by image size: a 50-pixel-wide control over a 100-pixel image
            // gives 0.5.
            get { return (decimal)this.Width / (decimal)this.BackgroundImage.Width; }
        }

        public Point OrgPosition
        {
            get { return _orgPos; }
            set { _orgPos = value; }
        }

        #endregion

        #region Offsets

        public int OffsetX
        {
            get 
            {
                Size imgsize = this.BackgroundImage.Size;
                Size ctrlsize = this.Size;
                // When the width ratio is the smaller one, the image fills the width and there is
                // no horizontal margin.
                if (((decimal)ctrlsize.Width / (decimal)imgsize.Width) < ((decimal)ctrlsize.Height/(decimal)imgsize.Height))
                    return (0);
                // Otherwise the spare width is split evenly: a 400×100 control over a 200×100
                // image has 400 − 100·2 = 200 spare, so the offset is 100.
                return (Decimal.ToInt32(((decimal)ctrlsize.Width-(decimal)ctrlsize.Height*((decimal)imgsize.Width/(decimal)imgsize.Height))/2));
                
            }
        }
        
        public int OffsetY
        {
            get 
            {
                Size imgsize = this.BackgroundImage.Size;
                Size ctrlsize = this.Size;
                // When the image fills the width, the spare height is split evenly: a 100×400
                // control over a 100×200 image gives (400 − 200)/2 = 100.
                if (((decimal)ctrlsize.Width / (decimal)imgsize.Width) < ((decimal)ctrlsize.Height / (decimal)imgsize.Height))
                    return (Decimal.ToInt32(((decimal)ctrlsize.Height-(decimal)ctrlsize.Width/((decimal)imgsize.Width/(decimal)imgsize.Height))/2));
                return(0);
            }
        }

        public decimal ScaleFactor
        {
            get
            {
                Size imgsize = this.BackgroundImage.Size;
                Size ctrlsize = this.Size;
                // The smaller of the two ratios, which Zoom uses for the image: 400×100 over
                // 200×100 gives min(2,1) = 1.
                if (((decimal) ctrlsize.Width/(decimal) imgsize.Width) < ((decimal) ctrlsize.Height/(decimal) imgsize.Height))
                    return ((decimal) ctrlsize.Width/(decimal) imgsize.Width);
                return ((decimal) ctrlsize.Height/(decimal) imgsize.Height);
            }
        }

        #endregion

        public bool Selected
        {
            get { return _selected; }
            set
            {
                // Setting the value, even to the one already held, repaints the control and its
                // children so the selection frame shows or clears.
                _selected = value;
                this.Invalidate(true);
            }
        }

        #endregion

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // UIItem
            // 
            this.Cursor = System.Windows.Forms.Cursors.Hand;
            this.Name = "UIItem";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
