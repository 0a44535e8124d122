using System;
using System.Collections;
using System.Drawing;

namespace Calnolix.App.OCS
{
    /// <summary>
    /// A valve block with a number of sections, each holding one port per row for units and one
    /// function port per row for functions.
    /// </summary>
    class ValveItem : Item
    {
        #region Private Member

        protected ArrayList _portList;
        protected ArrayList _funcPortList;

        protected int _sections;
        protected int _portSpacing;
        protected int _yDistance;

        protected string _description;

        #endregion

        #region Behaviour

        /// <summary>
        /// Constructor
        /// </summary>
        public ValveItem()
        {
            // Both lists stay empty until CalcPortPosition fills them, so the drop and remove
            // methods index nothing before then.
            PortList = new ArrayList();
            FuncPortList = new ArrayList();

        }

        /// <summary>
        /// Calculates the locations of the ports that items can be placed on
        /// </summary>
        /// <param name="PortXY1"></param>
        /// <param name="PortXY2"></param>
        /// <param name="DropXY1"></param>
        /// <param name="DropXY2"></param>
        public void CalcPortPosition(Point PortXY1, Point PortXY2, Point DropXY1, Point DropXY2)
        {
            // Rows are filled in a fixed order, first row first, so for either list the first-row
            // port of section n sits at index n-1 and the second-row port at index n+Sections-1.
            bool AUpper = true;
            bool FuncUpper = true;

            // Decimal division followed by Math.Round; for example PortXY1.X=100, PortXY2.X=400
            // and 4 sections give 300/3 = 100 pixels between sections. A one-section valve divides
            // by one.
            PortSpacing = (int)Math.Round((decimal)(PortXY2.X - PortXY1.X) / (decimal)Math.Max(Sections - 1, 1));
            // Half the vertical distance between the two port rows; for example rows at Y=50 and
            // Y=150 give 50.
            YDistance = (int)(PortXY2.Y - PortXY1.Y) / 2;

            // The first pass (i=0) builds the row at PortXY1.Y and the second builds the row at
            // PortXY2.Y; the index arithmetic elsewhere depends on this order.
            for (int i = 0; i < 2; i++)
            {                
                AUpper = (i>0) ? false:true;
                
                for (int j = 0; j < Sections; j++)
                {
                    //Create a port.......
                    Port port = new Port(j + 1, AUpper, new Point((PortXY1.X + j * PortSpacing), AUpper?PortXY1.Y:PortXY2.Y), true, null);
                    //....and add it to the list PortList
                    PortList.Add(port);
                }
            }
            // Function ports share the X positions of the unit ports but take their Y from the
            // drop points, with the first row again stored first.
            for (int i = 0; i < 2; i++)
            {
                FuncUpper = (i>0) ? false:true;
                for (int j = 0; j < Sections; j++)
                {
                    FuncPort fp = new FuncPort(j + 1, new Point((PortXY1.X + j * PortSpacing), FuncUpper ? DropXY1.Y : DropXY2.Y), FuncUpper, null);
                    FuncPortList.Add(fp);
                }
            }
        }

        /// <summary>
        /// Determines wether it is possible to drop an UIItem on the valve defined by Arguments
        /// </summary>
        /// <param name="uiItem">the UIItem that is about to be dropped</param>
        /// <param name="dp">The location on which the UIItem is about to be dropped</param>
        /// <param name="snapPort">The closest Port to the drop location (dp)</param>
        /// <returns>Possible to drop</returns>
        public bool DoUnitDrop(UIItem uiItem, Point dp, ref Port snapPort)
        {
            bool result = false;

            // A substring test, so any type containing "DA" counts as a unit; it must match the
            // check in RemoveItem.
            if ((uiItem.ParentItem.Type.IndexOf("DA") >= 0))
            {
                result = ValidateDropUnit(uiItem, dp, ref snapPort);
            }
            
            return result;
        }

        /// <summary>
        /// Determines whether it is possible to drop an UIItem on to the Valve
        /// defined by Arguments.
        /// </summary>
        /// <param name="uiItem">The UIItem that about to be dropped</param>
        /// <param name="dp">The point where the item is about to be dropped</param>
        /// <param name="snapPort">The Port closest to the dp point</param>
        /// <returns></returns>
        public bool DoFuncDrop(UIItem uiItem, Point dp, ref FuncPort snapPort)
        {
            bool result = false;
            // Functions need an exact type match, unlike units.
            if (uiItem.ParentItem.Type.Equals("function"))
            {
                result = ValidateDropFunc(uiItem, dp, ref snapPort);
            }

            return result;
        }

        /// <summary>
        /// Detemines wether it is possible to drop an UIItem in a specific 
        /// Project Unit onto a specific Valveitem on a specific port.
        /// </summary>
        /// <param name="uiItem"></param>
        /// <param name="dp"></param>
        /// <param name="snapPort"></param>
        /// <returns></returns>
        public bool ValidateDropUnit(UIItem uiItem, Point dp, ref Port snapPort)
        {
            Item item = uiItem.ParentItem;
            // The nearest port in either row is taken, and the row comes from that port's
            // SectionB.
            Port p = SnapUnitToPort(dp);

            // The item must fit inside one row; for example SecNum 3 with SizeUnits 2 on 4
            // sections needs 3+1 <= 4. The range check may only run once this holds, or
            // PortRangeEmpty would read past the row.
            if ((p.SecNum + (item.SizeUnits - 1) <= Sections) && PortRangeEmpty(p, item, item.SizeUnits))
            {
                // The port is claimed here, so a true result means the valve state has already
                // changed.
                AddUnit(p, uiItem);
                snapPort = p;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Determines whether it is possible to drop an UIItem in a specific
        /// Functionunit onto a specific Valve on a specific FunctionPort
        /// </summary>
        /// <param name="uiItem"></param>
        /// <param name="dp"></param>
        /// <param name="snapPort"></param>
        /// <returns></returns>
        public bool ValidateDropFunc(UIItem uiItem, Point dp, ref FuncPort snapPort)
        {
            Item item = uiItem.ParentItem;
            FuncPort fp = SnapFunctionToPort(dp);

            // The same fit rule as for units; on success the function and its reverse partner are
            // written into FuncPortList at once.
            if ((fp.SecNum + (item.SizeUnits - 1) <= Sections) && FuncRangeEmpty(fp, item, item.SizeUnits))
            {
                AddFunction(fp, uiItem);
                snapPort = fp;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Tells if all Ports of a range is empty
        /// </summary>
        /// <param name="p"></param>
        /// <param name="item"></param>
        /// <param name="nPorts"></param>
        /// <returns></returns>
        public bool PortRangeEmpty(Port p, Item item, int nPorts)
        {
            // A port counts as usable when it is empty or already owned by this item, so an item
            // may be dropped onto a range that overlaps its own current place.
            int counter = 0;
            if (p.SectionB == true)
            {
                // For a SectionB port the range starts at index SecNum-1 in the first half of
                // PortList.
                for (int i = p.SecNum; i < (p.SecNum + nPorts); i++)
                {
                    counter += (!((Port)PortList[i - 1]).Empty)
                        && (!((Port)PortList[i - 1]).Owner.Equals(item)) ? 0 : 1;    
                }
            }
            else
            {
                // For the other row the same range is shifted by Sections into the second half.
                for (int i = p.SecNum + Sections; i < (p.SecNum + nPorts + Sections); i++)
                {
                    counter += (!((Port)PortList[i - 1]).Empty)
                        && (!((Port)PortList[i - 1]).Owner.Equals(item)) ? 0 : 1;
                }
            }

            // Every port in the range has to be usable, so one foreign owner rejects the drop.
            if (counter != nPorts)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Determines worther all FunctionPorts of a sertian range is empty
        /// </summary>
        /// <param name="fp"></param>
        /// <param name="item"></param>
        /// <param name="nPorts"></param>
        /// <returns></returns>
        public bool FuncRangeEmpty(FuncPort fp, Item item, int nPorts)
        {
            int counter = 0;
            // Function ports have no Empty flag, so a null Owner is what marks a free port. Only
            // the first-row indices are read here, whatever the row of fp.
            for (int i = fp.SecNum; i < (fp.SecNum + nPorts); i++)
            {
                counter += ((((FuncPort)FuncPortList[i - 1]).Owner != null) && (!((FuncPort)FuncPortList[i - 1]).Owner.Equals(item)))
                    ? 0 : 1;
            }

            if (counter != nPorts)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Finds the closest Port to the Drop coordinates
        /// </summary>
        /// <param name="dropPoint"></param>
        /// <returns></returns>
        private Port SnapUnitToPort(Point dropPoint)
        {
            // The strict < keeps the first port found when distances tie, so on ties the first-row
            // port wins. With an empty list the default Port (SecNum 0) is returned.
            double diff = Double.MaxValue;

            double differenceX;
            double differenceY;
            double distance;
            Port snapPort = new Port();
            foreach (Port p in PortList)
            {
                differenceX = Math.Abs((dropPoint.X) - (p.Coord.X));
                differenceY = Math.Abs((dropPoint.Y) - (p.Coord.Y));
                distance = Math.Sqrt(Math.Pow(differenceX, 2) + Math.Pow(differenceY, 2));

                if (distance < diff)
                {
                    diff = distance;
                    snapPort = p;
                }                
            }

            return snapPort;
        }

        /// <summary>
        /// Finds the closest FunctionPort to the drop coordinates
        /// </summary>
        /// <param name="dropPoint"></param>
        /// <returns></returns>
        private FuncPort SnapFunctionToPort(Point dropPoint)
        {
            // Same nearest-point search as SnapUnitToPort; with an empty list the default FuncPort
            // (SecNum 0, Owner null) is returned.
            double diff = Double.MaxValue;

            double differenceX;
            double differenceY;
            double distance;
            FuncPort snapPort = new FuncPort();
            foreach (FuncPort fp in FuncPortList)
            {
                differenceX = Math.Abs((dropPoint.X) - (fp.Coord.X));
                differenceY = Math.Abs((dropPoint.Y) - (fp.Coord.Y));
                distance = Math.Sqrt(Math.Pow(differenceX, 2) + Math.Pow(differenceY, 2));

                if (distance < diff)
                {
                    diff = distance;
                    snapPort = fp;
                }
            }

            return snapPort;

        }

        /// <summary>
        /// Removes an UIItem from Portlist or FuncPortlist
        /// </summary>
        /// <param name="item">UIItem to remove</param>
        public void RemoveItem(UIItem item)
        {
            // Dispatch uses the same type tests as DoUnitDrop and DoFuncDrop, so other types are
            // ignored.
            if (item.ParentItem.Type.IndexOf("DA") >= 0)
            {
                RemoveUnit(item);
            }
            else if (item.ParentItem.Type.Equals("function"))
            {
                RemoveFunction(item);
            }
        }        

        /// <summary>
        /// Removes an UIItem from the Portlist
        /// </summary>
        /// <param name="item">The UIItem to remove</param>
        private void RemoveUnit(UIItem item)
        {
            // Port is a struct and the ArrayList holds boxed copies, so changing a cast value does
            // nothing to the list. Each port is copied, changed and written back at the same
            // index.
            for (int i = 0; i < PortList.Count; i++)
            {
                if (((Port)PortList[i]).Owner != null)
                {
                    if (((Port)PortList[i]).Owner.Equals(item.ParentItem))
                    {
                        Port p;
                        // Only ports whose owner matches by both Equals and ID are freed.
                        if (((Port)PortList[i]).Owner.ID.Equals(item.ParentItem.ID))
                        {
                            p = (Port)PortList[i];

                            PortList.RemoveAt(i);
                            p.Empty = true;
                            p.Owner = null;

                            PortList.Insert(i, p);

                        }    
                    
                    
                    }
                }
            }       
        }

        /// <summary>
        /// Removes an UIItem from the FunctionPortlist
        /// </summary>
        /// <param name="item">The UIItem to remove</param>
        private void RemoveFunction(UIItem item)
        {
            for (int i = 0; i < FuncPortList.Count; i++)
            {
                if (((FuncPort)FuncPortList[i]).Owner != null)
                {
                    Item it = ((FuncPort)FuncPortList[i]).Owner;
                    // The reverse partner, matched by Model, is freed together with the function.
                    // This clears any port owned by an item of that model, not only the one paired
                    // with this function.
                    if (it.Equals(item.ParentItem) || 
                        (it.Model.Equals(((FuncItem)item.ParentItem).ReverseFunction)))
                    {
                        {
                            FuncPort fp = (FuncPort)FuncPortList[i];

                            FuncPortList.RemoveAt(i);
                            fp.Owner = null;

                            FuncPortList.Insert(i, fp);
                        }
                    }
                }
            }
        }
    

        /// <summary>
        /// Places an UIItem on the Valve
        /// </summary>
        /// <param name="p"></param>
        public void AddUnit(Port p, UIItem uiItem)
        {
            // Any previous placement of this unit is released first, so moving a unit never leaves
            // stale ports behind. PortRangeEmpty has already accepted ports this item owns.
            RemoveUnit(uiItem);
            Item item = uiItem.ParentItem;
            if (p.SectionB == true)
            {
                for (int i = p.SecNum; i < p.SecNum + item.SizeUnits; i++)
                {
                    Port tp = (Port)PortList[i - 1];
                    PortList.RemoveAt(i - 1);

                    tp.Empty = false;
                    tp.Owner = item;

                    PortList.Insert(i - 1, tp);
                }
            }
            else
            {
                for (int i = p.SecNum + Sections; i < p.SecNum + item.SizeUnits + Sections; i++)
                {
                    Port tp = (Port)PortList[i - 1];
                    PortList.RemoveAt(i - 1);

                    tp.Empty = false;
                    tp.Owner = item;

                    PortList.Insert(i - 1, tp);
                }
            }
        }

        /// <summary>
        /// Places a FunctionUnit on the valve
        /// </summary>
        /// <param name="fp"></param>
        public void AddFunction(FuncPort fp, UIItem uiItem)
        {

			// Freeing the old place first also clears the previous reverse partner before the new
			// pair is written.
			RemoveFunction(uiItem);
			Item item = uiItem.ParentItem;
																	//If Function is in upper row, placed to upper row
            int nr = fp.Upper ? (fp.SecNum - 1) : (fp.SecNum + Sections - 1);	//setting nr to the right value, -1 for calc compensation 1-31 -> 0-30

                // The same copy, change and reinsert step as in AddUnit, needed because FuncPort
                // is a struct.
                FuncPort tfp = (FuncPort)FuncPortList[nr];						//Updates the FPL with the correct item
                FuncPortList.RemoveAt(nr);
                tfp.Owner = item;
                FuncPortList.Insert(nr, tfp);

			//Place reverse function
			foreach (UIItem ui in TabPageHydraulic.Instance.menuContainerFunctions.flpBody.Controls)
			{
                if (ui.ParentItem.Model.Equals(((FuncItem)uiItem.ParentItem).ReverseFunction))
					{
                        // The partner goes on the opposite row in the same section: upper fp gives
                        // index SecNum+Sections-1, lower gives SecNum-1.
                        nr = fp.Upper ? (fp.SecNum + Sections - 1) : (fp.SecNum - 1);	
                        tfp = (FuncPort)FuncPortList[nr];

                        FuncPortList.RemoveAt(nr);
                        tfp.Owner = ui.ParentItem;
                        FuncPortList.Insert(nr, tfp);


						// UIitem has to be added to its parent to be reflected throughout the code
						for (int k = 0; k < TabPageHydraulic.Instance.menuContainerValves.flpBody.Controls.Count; k++)	
						{
							UIItem valveui = (UIItem)TabPageHydraulic.Instance.menuContainerValves.flpBody.Controls[k];
							if (valveui.ParentItem.Equals(this))
							{
								valveui.Add(ui, tfp);
								return;
							}
						}
						// Reached when this valve has no control in the valve menu, and then only
						// the work views are searched.
						for (int k = 0; k < TabPageHydraulic.Instance.tabControl1.Controls.Count; k++)
						{
							WorkView wv = (WorkView)TabPageHydraulic.Instance.tabControl1.Controls[k];
							if (wv.ValveObj.ParentItem.Equals(this))
							{
								// Used when loading a saved tree
								wv.ValveObj.Add(ui, tfp);
								return;
							}
						}
					}
			}
			// We need to check the function in the designer view as well,
			// otherwise it is removed from the device tree and the tree won't build properly
			foreach (UIItem ui in TabPageHydraulic.Instance.tabControl1.SelectedTab.Controls)
			{
				foreach (UIItem uit in ui.Controls)
				{
					if (uit.ParentItem.Model.Equals(((FuncItem)uiItem.ParentItem).ReverseFunction))
					{
                        // The same opposite-row index as for a partner found in the menu.
                        nr = fp.Upper ? (fp.SecNum + Sections - 1) : (fp.SecNum - 1);
                        tfp = (FuncPort)FuncPortList[nr];						//Updates the FPL with the correct item

                        FuncPortList.RemoveAt(nr);
                        tfp.Owner = uit.ParentItem;
                        FuncPortList.Insert(nr, tfp);

						for (int k = 0; k < TabPageHydraulic.Instance.tabControl1.Controls.Count; k++)
						{
							WorkView wv = (WorkView)TabPageHydraulic.Instance.tabControl1.Controls[k];
							if (wv.ValveObj.ParentItem.Equals(this))
							{
								wv.ValveObj.Add(uit, tfp);
								return;
							}
						}
					}
				}
			}
        }

        /// <summary>
        /// Locates a FunctionPort by searching for the Funcitem
        /// </summary>
        /// <param name="item">The Funcitem on the FunctionPort</param>
        /// <returns></returns>
        public FuncPort WhereIsFunction(Item item)
        {
            // An exact type match, so subclasses of FuncItem are not searched.
            if (item.GetType().Equals(typeof(FuncItem)))
            {
                foreach (FuncPort fp in FuncPortList)
                {
                    if ((fp.Owner != null) && fp.Owner.Equals(item))
                        return fp;
                }
            }

            // A default FuncPort (Owner null, SecNum 0) means the item was not found; callers have
            // to test Owner, because the return value is never null.
            return new FuncPort();
        }        

        #endregion

        #region Access Methods

        [System.ComponentModel.Browsable(false), System.ComponentModel.ReadOnly(true)]
        public int Sections
        {
            get { return _sections; }
            // The section count also becomes the item's SizeUnits, so a valve is as wide as its
            // number of sections.
            set 
            {
                _sections = value;
                SizeUnits = value;
            }
        }
        
        [System.ComponentModel.ReadOnly(true), System.ComponentModel.Browsable(false)]
        public int PortSpacing
        {
            get { return _portSpacing; }
            set { _portSpacing = value; }
        }

        [System.ComponentModel.ReadOnly(true), System.ComponentModel.Browsable(false)]
        public int YDistance
        {
            get { return _yDistance; }
            set { _yDistance = value; }
        }

        [System.ComponentModel.Browsable(false), System.ComponentModel.ReadOnly(true)]
        public ArrayList PortList
        {
            get { return _portList; }
            set { _portList = value; }
        }

        [System.ComponentModel.Browsable(false), System.ComponentModel.ReadOnly(true)]
        public ArrayList FuncPortList
        {
            get { return _funcPortList; }
            set { _funcPortList = value; }
        }

        [System.ComponentModel.Browsable(true), System.ComponentModel.ReadOnly(true)]
        public string Description
        {
            get { return _description;}
            set { _description = value;}
        }
        #endregion
    
    }


    #region

    /// <summary>
    /// Structure to describe, a "Port" on the valve
    /// </summary>
    public struct Port
    {
        public int SecNum;
        public bool SectionB;
        public Point Coord;
        public bool Empty;
        public Item Owner;

        public Port(int _SecNum, bool _SectionA, Point _Coord, bool _Empty, Item _Owner)
        {
            SecNum = _SecNum;
            SectionB = _SectionA;
            Coord = _Coord;
            Empty = _Empty;
            Owner = _Owner;
        }        
    }

    /// <summary>
    /// Structure to describe a "FunctionPort" on the valve
    /// </summary>
    public struct FuncPort
    {
        public int SecNum;
        public Point Coord;
        public bool Upper;
        public Item Owner;

        public FuncPort(int _SecNum, Point _Coord, bool _Upper, Item _Owner)
        {
            SecNum = _SecNum;
            Coord = _Coord;
            Upper = _Upper;
            Owner = _Owner;
        }  
    }

    /// <summary>
    /// Structure to describe a "section" on a valve
    /// </summary>
    public struct Section
    {
        public int SecNum;
        public Port PA;
        public Port PB;
        public FuncItem Func;

        public Section(int _secNum, Port _PA, Port _PB, FuncItem _Func)
        {
            SecNum = _secNum;
            PA = _PA;
            PB = _PB;
            Func = _Func;
        }
    }
    #endregion

}
