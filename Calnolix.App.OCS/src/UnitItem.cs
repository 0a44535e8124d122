/*
 * Holds one DA unit's layout data (port count and center point), its bus identity (CAN id, serial
 * number, type and connection flag) and a frequency byte. The component-model attributes on each
 * property decide whether a property grid lists it and whether the user may edit it.
 */
using System.Drawing;

namespace Calnolix.App.OCS
{
    /// <summary>
    /// A DA unit. A unit found on the bus is Connected and has its CanID and SerialNumber.
    /// </summary>
    internal class UnitItem : Item
    {
        private int _numberOfPorts;
        private Point _center;
        private uint _canID;
        private long _serialNumber;
        private string _daType;
        private bool _connected;
        private byte _frequency;

        /// <summary>
        /// Takes over the bus identity of a connected unit.
        /// </summary>
        public void Copy(UnitItem unit)
        {
            // Only the four bus fields are taken. Port count, center and frequency keep the values
            // this item already had, so a placed unit keeps its width and its setting.
            CanID = unit.CanID;
            SerialNumber = unit.SerialNumber;
            DAType = unit.DAType;
            Connected = unit.Connected;
        }

        /// <summary>
        /// Browsable(false) keeps the port count and the center out of the property grid. The bus
        /// fields are listed but cannot be edited.
        /// </summary>
        [System.ComponentModel.Browsable(false), System.ComponentModel.ReadOnly(true)]
        public int NumberOfPorts
        {
            get { return _numberOfPorts; }
            // The port count is also the unit's width on a valve.
            set
            {
                _numberOfPorts = value;
                SizeUnits = value;
            }
        }

        [System.ComponentModel.Browsable(false), System.ComponentModel.ReadOnly(true)]
        public Point Center
        {
            get { return _center; }
            set { _center = value; }
        }

        [System.ComponentModel.Browsable(true), System.ComponentModel.ReadOnly(true)]
        public uint CanID
        {
            get { return _canID; }
            set { _canID = value; }
        }

        [System.ComponentModel.Browsable(true), System.ComponentModel.ReadOnly(true)]
        public long SerialNumber
        {
            get { return _serialNumber; }
            set { _serialNumber = value; }
        }

        [System.ComponentModel.Browsable(true), System.ComponentModel.ReadOnly(true)]
        public string DAType
        {
            get { return _daType; }
            set { _daType = value; }
        }

        [System.ComponentModel.Browsable(true), System.ComponentModel.ReadOnly(true)]
        public bool Connected
        {
            get { return _connected; }
            set { _connected = value; }
        }

        /// <summary>
        /// Frequency is the only property the grid lets the user edit. XMLLoader saves it as text
        /// and parses it back with byte.Parse, so it stays in 0 to 255.
        /// </summary>
        [System.ComponentModel.Browsable(true), System.ComponentModel.ReadOnly(false)]
        public byte Frequency
        {
            get { return _frequency; }
            set { _frequency = value; }
        }
    }
}
