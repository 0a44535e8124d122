using System.Drawing;

namespace Calnolix.App.OCS
{
	/// <summary>
	/// Summary description for Ctrl.
	/// </summary>
	public struct Ctrl
	{
		/// <summary>
		/// Holds a control's number, position and whether it is empty.
		/// </summary>
		public Ctrl(int _nr, Point _coord, bool _empty)
		{
			ctrlNr = _nr;
			coord = _coord;
			empty = _empty;
		} 
		public int ctrlNr;
		public Point coord;
		public bool empty;
	}
}
