using System.Drawing;

namespace Calnolix.App.OCS
{
    /// <summary>
    /// Where a control's displays sit on its picture, as read from the device file.
    /// </summary>
    public struct Display
    {
        public Point LeftDisplay;
        public Point RightDisplay;
        public decimal DisplayTilt;
        public decimal DisplayDivider;
        public decimal DisplayRefSize;
        public Point MainDisplay;
        public Size MainDisplaySize;
    }
}
