/*
 * UIValve binds a ValveItem to a UIItem placed at (0,0) and keeps the typed item in ParentItem.
 */
using System.Drawing;

namespace Calnolix.App.OCS
{
	internal class UIValve : UIItem
	{
		private ValveItem myItem;
		
		public UIValve (ValveItem parent) : base((Item)parent, new Point(0,0))
		{
			ParentItem = parent;
		}
		public ValveItem ParentItem {
			get { return myItem; }
			set { myItem = value; }
		}
	}
}
