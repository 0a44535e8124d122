/*
 * Models a control unit as a set of menus, each an ArrayList of FuncPort slots, and decides where
 * dragged function items may go. CalcCtrlPosition must run before any drop or lookup, since the
 * other methods index MenuList by a 1-based menu number. A drop goes from DoFuncDrop to
 * ValidateDropFunc, which checks the menu group in VerifyFuntion, snaps to the nearest port and
 * checks for free room. AddFunction then gives that port and its opposite port to the function and
 * its reverse. MenuLayout holds the menu counts of three consecutive groups.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace Calnolix.App.OCS
{
	internal class CtrlItem : Item
	{
		protected ArrayList _menuList;
		protected int _sections;
		protected int _controlSpacing;
		protected byte[] _menuLayout;
		protected int _numberOfMenus;
		protected Display _display;
		protected int _numberOfSymbols = 999;
		
		public CtrlItem()
		{
			MenuList = new ArrayList();
			byte[] tempBytes = new byte[3];
			MenuLayout = tempBytes;
		}
		/// <summary>
		/// Appends one port list per menu to whatever MenuList holds, so list n matches menu n only
		/// when MenuList starts empty. For the first two groups, the first Sections coordinates are
		/// numbered from 1 and the rest are numbered again from 1. For example, Sections 3 and six
		/// coordinates give 1,2,3,1,2,3, with the third argument true only for the first three.
		/// </summary>
		public void CalcCtrlPosition(Point[] Coords, int RefSize)
		{
			ControlSpacing = RefSize;

			//special code for RC_6F(old) layout.
			//common code for other layouts.
			for (int menu = 0; menu < NumberOfMenus; menu++)
			{
				ArrayList temp = new ArrayList();
				// menu is zero-based here, so with layout {2,2,1} menus 0 to 3 take this branch
				// and menu 4 takes the other.
				if ( menu < MenuLayout[0] + MenuLayout[1] )
				{
					for (int ctrl = 0; ctrl < Coords.Length; ctrl++)
					{
						int ctrlNr = ctrl < Sections ? ctrl + 1 : ctrl - Sections + 1;
						FuncPort newFP = new FuncPort(ctrlNr, Coords[ctrl], ctrl < Sections ? true : false, null );
						temp.Add( newFP );
					}
				}
				else
				{
					if (Model.Equals("RC_6F(old)"))
					{
						int ctrlNr = 1;
						// Skips the first and last coordinates and the two middle ones, and
						// numbering restarts after the middle. With eight coordinates, indices 1,2
						// get numbers 1,2 and indices 5,6 get 1,2 again, so this list has four
						// ports.
						for (int ctrl = 1; ctrl < Coords.Length-1; ctrl++)
						{
							if ((ctrl < Coords.Length / 2 - 1) || (ctrl >= Coords.Length / 2 + 1))
							{
								int tempCounter = ctrlNr++;
								FuncPort newFP = new FuncPort(tempCounter, Coords[ctrl], ctrl < Sections ? true : false, null );
								temp.Add( newFP );
							}
							else 
							{
								ctrlNr = 1;
							}
						}
					}
					else
					{
						for (int ctrl = 0; ctrl < Coords.Length; ctrl++)
						{
							int ctrlNr = ctrl < Sections ? ctrl + 1 : ctrl - Sections + 1;
							FuncPort newFP = new FuncPort(ctrlNr, Coords[ctrl], ctrl < Sections ? true : false, null );
							temp.Add( newFP );
						}
					}
				}
				MenuList.Add( temp );
			}
		}
		public bool DoFuncDrop(UIItem uiItem, Point dp, ref FuncPort snapPort, WorkViewCtrl menu)
		{
			if (uiItem.ParentItem.Type.Equals("function") && ValidateDropFunc( uiItem, dp, ref snapPort, menu ))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// snapPort changes only on success. The range check needs SecNum + SizeUnits - 1 &lt;=
		/// Sections, so with Sections 6 a two-unit function fits at SecNum 5 (6 &lt;= 6) but not at
		/// 6 (7 &gt; 6).
		/// </summary>
		public bool ValidateDropFunc( UIItem uiItem, Point dp, ref FuncPort snapPort, WorkViewCtrl menu )
		{
			Item item = uiItem.ParentItem;
			//Check if the function is allowed to be dropped to this menu
			if (VerifyFuntion( uiItem, menu.MenuNr ))
			{
				//Snap the function to the closest port
				FuncPort closestPort = SnapFunctionToPort( dp, menu.MenuNr );

				//Check if the port can fit this function and if all needed ports are free
				if (closestPort.SecNum + (item.SizeUnits - 1) <= Sections && FuncRangeEmpty( closestPort, item.SizeUnits, menu.MenuNr ))
				{
					//Check if there are other functions of the same key
					FuncPort existingFunction = ExistsFunction((FuncItem)item);
					// ExistsFunction searches every menu, so a function already placed is accepted
					// only at the same half and section number. A SecNum of 0 means it was found
					// nowhere, since real ports are numbered from 1.
					if ((existingFunction.Upper == closestPort.Upper && existingFunction.SecNum == closestPort.SecNum) || existingFunction.SecNum == 0)
					{
						AddFunction( menu.MenuNr, closestPort, uiItem, menu );
						snapPort = closestPort;
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Checks indices SecNum-1 through SecNum+nPorts-2, the slots built from the first Sections
		/// coordinates. For example, SecNum 2 and nPorts 3 check indices 1, 2 and 3. With nPorts 0
		/// the result is true.
		/// </summary>
		public bool FuncRangeEmpty(FuncPort fp, int nPorts, int menu)
		{
			int	nFreePorts = 0;
			for (int i = fp.SecNum; i < fp.SecNum + nPorts; i++)
			{
				nFreePorts += ((FuncPort)((ArrayList)MenuList[menu - 1])[i - 1]).Owner == null ? 1 : 0;
			}
			return nFreePorts == nPorts ? true : false;
		}
		/// <summary>
		/// Nearest port by straight-line distance. On a tie the earlier port wins because the test
		/// is strict, and an empty menu yields new FuncPort().
		/// </summary>
		private FuncPort SnapFunctionToPort(Point dropPoint,int menu)
		{
			double min = double.MaxValue;
			FuncPort closestPort = new FuncPort();
    		foreach (FuncPort fp in (ArrayList)MenuList[menu-1])
			{
				double dX = Math.Abs(dropPoint.X - fp.Coord.X);
				double dY = Math.Abs(dropPoint.Y - fp.Coord.Y);
                double distance = Math.Sqrt(Math.Pow( dX, 2) + Math.Pow( dY, 2));
                if (distance < min)
                {
                    min = distance;
                    closestPort = fp;
                }
	        }
			return closestPort;
		}
		public void RemoveItem( UIItem item, UIItem container )
		{
			if (item.ParentItem.Type.Equals("function"))
			{
				RemoveFunction( item, container );
			}
		}
		/// <summary>
		/// Tests the function Model for "FT" before "F" and "T", because a model with "FT" contains
		/// both letters and must be caught first. No match, or an unlisted control Model, returns
		/// false. menu is 1-based: with MenuLayout {2,2,1}, menus 1-2 form group one, 3-4 group
		/// two, 5 group three, and 6 or more are refused.
		/// </summary>
		private bool VerifyFuntion( UIItem ui, int menu )
		{
			FuncItem fi = (FuncItem)ui.ParentItem;
			if (Model.Equals("RC_6F(old)"))
			{
				// For this model the first two groups take models with "F" but no "FT", and the
				// third takes models with "T" and no "F".
				if (menu <= MenuLayout[0])
				{
					if (fi.Model.IndexOf("FT") >= 0) return false;
					if (fi.Model.IndexOf("F") >= 0) return true;
					if (fi.Model.IndexOf("T") >= 0) return false;
				}
				else if (menu <= MenuLayout[0] + MenuLayout[1])
				{
					if (fi.Model.IndexOf("FT") >= 0) return false;
					if (fi.Model.IndexOf("F") >= 0) return true;
					if (fi.Model.IndexOf("T") >= 0) return false;
				}
				else if (menu <= MenuLayout[0] + MenuLayout[1] + MenuLayout[2])
				{
					if (fi.Model.IndexOf("FT") >= 0) return false;
					if (fi.Model.IndexOf("F") >= 0) return false;
					if (fi.Model.IndexOf("T") >= 0) return true;
				}
				else 
				{
					return false;
				}
			}
			else if (Model.Equals("RC_6F"))
			{
				if (menu <= MenuLayout[0])
				{
					if (fi.Model.IndexOf("FT") >= 0) return true;
					if (fi.Model.IndexOf("F") >= 0) return true;
					if (fi.Model.IndexOf("T") >= 0) return true;
				}
				else if (menu <= MenuLayout[0] + MenuLayout[1])
				{
					if (fi.Model.IndexOf("FT") >= 0) return true;
					if (fi.Model.IndexOf("F") >= 0) return true;
					if (fi.Model.IndexOf("T") >= 0) return true;
				}
				else if (menu <= MenuLayout[0] + MenuLayout[1] + MenuLayout[2])
				{
					// In the third group a model containing "F" is refused unless it also contains
					// "FT".
					if (fi.Model.IndexOf("FT") >= 0) return true;
					if (fi.Model.IndexOf("F") >= 0) return false;
					if (fi.Model.IndexOf("T") >= 0) return true;
				}
				else 
				{
					return false;
				}
			}
			else if (Model.Equals("RC_8F"))
			{
				if (menu <= MenuLayout[0])
				{
					if (fi.Model.IndexOf("FT") >= 0) return true;
					if (fi.Model.IndexOf("F") >= 0) return true;
					if (fi.Model.IndexOf("T") >= 0) return true;
				}
				else if (menu <= MenuLayout[0] + MenuLayout[1])
				{
					if (fi.Model.IndexOf("FT") >= 0) return true;
					if (fi.Model.IndexOf("F") >= 0) return true;
					if (fi.Model.IndexOf("T") >= 0) return true;
				}
				else if (menu <= MenuLayout[0] + MenuLayout[1] + MenuLayout[2])
				{
					if (fi.Model.IndexOf("FT") >= 0) return true;
					if (fi.Model.IndexOf("F") >= 0) return false;
					if (fi.Model.IndexOf("T") >= 0) return true;
				}
				else 
				{
					return false;
				}
			}
			else if (Model.Equals("D3_Lever"))
			{
				if (menu <= MenuLayout[0])
				{
					if (fi.Model.IndexOf("FT") >= 0) return true;
					if (fi.Model.IndexOf("F") >= 0) return true;
					if (fi.Model.IndexOf("T") >= 0) return true;
				}
				else if (menu <= MenuLayout[0] + MenuLayout[1])
				{
					if (fi.Model.IndexOf("FT") >= 0) return true;
					if (fi.Model.IndexOf("F") >= 0) return true;
					if (fi.Model.IndexOf("T") >= 0) return true;
				}
				else 
				{
					// This model has only two groups, so later menus are refused.
					return false;
				}
			}
			return false;
		}
		/// <summary>
		/// Frees each port in the container's menu that is owned by the item or by a function whose
		/// Model is its ReverseFunction, so a pair is released together. Each port is taken out,
		/// changed and put back at the same index, so order and length are kept.
		/// </summary>
		private void RemoveFunction( UIItem item, UIItem container )
		{
			ArrayList temp = (ArrayList)MenuList[((WorkViewCtrl)container.Parent).MenuNr - 1];
			for (int i = 0; i < temp.Count; i++)
			{
				if (((FuncPort)temp[i]).Owner != null)
				{
					Item item2 = ((FuncPort)temp[i]).Owner;
					if ( item2.Equals(item.ParentItem) || item2.Model.Equals(((FuncItem)item.ParentItem).ReverseFunction))
					{
						FuncPort fp2 = (FuncPort)temp[i];
						temp.RemoveAt(i);
						fp2.Owner = null;
						temp.Insert( i, fp2 );
					}

				}
			}
		}
		/// <summary>
		/// Any earlier placement of the pair is freed first, so re-dropping moves it rather than
		/// duplicating it.
		/// </summary>
		public void AddFunction( int menu, FuncPort fp, UIItem uiItem, WorkViewCtrl wvc )
		{
			RemoveFunction(uiItem, wvc.ControlObject);
			TabControl container = (TabControl)wvc.Parent;
			int indexInMenuList;
			FuncPort tempFuncPort;
			FuncItem tempFuncItem = (FuncItem)uiItem.ParentItem;

			// Treats the list as upper ports followed by an equal count of lower ports. With eight
			// ports (Count/2 = 4), an upper port at SecNum 2 is index 1 with its opposite at index
			// 5, and a lower port at SecNum 2 is index 5 with its opposite at index 1.
			indexInMenuList = ( fp.Upper ? fp.SecNum - 1 : fp.SecNum + ((ArrayList)MenuList[menu - 1]).Count / 2 - 1 );
			tempFuncPort = (FuncPort)((ArrayList)MenuList[menu - 1])[indexInMenuList] ;
			((ArrayList)MenuList[menu - 1]).RemoveAt( indexInMenuList );
			tempFuncPort.Owner = tempFuncItem;

			((ArrayList)MenuList[menu - 1]).Insert( indexInMenuList, tempFuncPort );

			indexInMenuList = ( fp.Upper ? fp.SecNum + ((ArrayList)MenuList[menu - 1]).Count / 2 - 1 : fp.SecNum - 1 );
			tempFuncPort = (FuncPort)((ArrayList)MenuList[menu - 1])[indexInMenuList] ;
			((ArrayList)MenuList[menu - 1]).RemoveAt( indexInMenuList );
			// If no function matches ReverseFunction, tempFuncItem stays the dropped function, so
			// it owns both ports and is also the item added at the opposite port.
			foreach ( FuncItem func in ItemSupervisor.Instance.FunctionList )
			{
				if (func.Model.Equals( tempFuncItem.ReverseFunction))
				{
					tempFuncItem = func;
					break;
				}
			}
			tempFuncPort.Owner = tempFuncItem;
			((ArrayList)MenuList[menu - 1]).Insert( indexInMenuList, tempFuncPort );
			// Only the opposite port gets a new UIItem here; this method does not add the dropped
			// uiItem itself.
			wvc.ControlObject.Add( new UIItem( tempFuncItem, true ), tempFuncPort );
		}
		private FuncPort ExistsFunction(FuncItem item)
		{
			foreach ( ArrayList funcList in MenuList )
			{
				foreach ( FuncPort fp in funcList )
				{
					if (fp.Owner != null && fp.Owner.Model.Equals(item.Model))
					{
						return fp;
					}
				}
			}
			return new FuncPort();
		}
		public FuncPort WhereIsFunction(Item item, int menunr)
		{
			// GetType().Equals matches FuncItem exactly, so a subclass gets an empty FuncPort().
			// The owner test compares the item itself, not its Model.
			if (item.GetType().Equals(typeof (FuncItem)))
			{
				ArrayList menuPortList = (ArrayList)MenuList[menunr - 1];
				foreach (FuncPort fp in menuPortList)
				{
					if (fp.Owner != null && fp.Owner.Equals(item))
					{
						return fp;
					}
				}
			}
			return new FuncPort();
		}
		/// <summary>
		/// Gives the zero-based start and exclusive end of the group holding a 1-based menu, so
		/// layout {2,2,1} with menu 3 gives 2 and 4. The third group ends at NumberOfMenus, and a
		/// menu past all groups gives 0, 0 and false.
		/// </summary>
		private bool MenuBounds( int menu, out int start, out int end )
		{
			if (menu <= MenuLayout[0])
			{
				start = 0;
				end = MenuLayout[0];
				return true;
			}
			else if (menu <= MenuLayout[0] + MenuLayout[1])
			{
				start = MenuLayout[0];
				end = MenuLayout[0] + MenuLayout[1];
				return true;
			}
			else if (menu <= MenuLayout[0] + MenuLayout[1] + MenuLayout[2])
			{
				start = MenuLayout[0] + MenuLayout[1];
				end = NumberOfMenus;
				return true;
			}
			start = 0;
			end = 0;
			return false;
		}
		[ReadOnly(true),Browsable(false)]
		public int Sections
		{
			get {return _sections;}
			set 
			{ 
				// Also sets the inherited SizeUnits, keeping the two equal.
				_sections = value;
				SizeUnits = value;
			}
		}
		[Browsable(false),ReadOnly(true)]
		public int ControlSpacing
		{
			get {return _controlSpacing;}
			set {_controlSpacing = value;}
		}
		[Browsable(false),ReadOnly(true)]
		public ArrayList MenuList
		{
			get {return _menuList;}
			set {_menuList = value;}
		}
		[ReadOnly(true),Browsable(false)]
		public byte[] MenuLayout
		{
			get {return _menuLayout;}
			set {_menuLayout = value;}
		}
		[Browsable(false),ReadOnly(true)]
		public int NumberOfMenus
		{
			get {return _numberOfMenus;}
			set {_numberOfMenus = value;}
		}
		[ReadOnly(true),Browsable(false)]
		public int NumberOfSymbols
		{
			get {return _numberOfSymbols;}
			set {_numberOfSymbols = value;}
		}
		[Browsable(false),ReadOnly(true)]
		public Display Display
		{
			get {return _display;}
			set {_display = value;}
		}
	}
}
