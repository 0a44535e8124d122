using System;
using System.Drawing;

namespace Calnolix.App.OCS
{
    /// <summary>
    /// Base of everything that can be placed in a project: valves, units, functions and the
    /// control. The properties window shows an item in a property grid, so only what a user may
    /// see is browsable.
    /// </summary>
    public class Item
    {
        #region Private Member

        private string _name;
        private string _type;
        private string _model;
        private Image _img;
        private int _sizeUnits;
        private bool _placed;
        private Guid _id = Guid.NewGuid();

        #endregion

        #region Access Methods

        [System.ComponentModel.Browsable(true), System.ComponentModel.ReadOnly(false)]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [System.ComponentModel.Browsable(true), System.ComponentModel.ReadOnly(true)]
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        [System.ComponentModel.Browsable(true), System.ComponentModel.ReadOnly(true)]
        public string Model
        {
            get { return _model; }
            set { _model = value; }
        }

        [System.ComponentModel.Browsable(false), System.ComponentModel.ReadOnly(true)]
        public Image Img
        {
            get { return _img; }
            set { _img = value; }
        }

        /// <summary>
        /// How many ports the item takes up on a valve or a control menu.
        /// </summary>
        [System.ComponentModel.Browsable(false), System.ComponentModel.ReadOnly(true)]
        public int SizeUnits
        {
            get { return _sizeUnits; }
            set { _sizeUnits = value; }
        }

        [System.ComponentModel.Browsable(false), System.ComponentModel.ReadOnly(true)]
        public bool Placed
        {
            get { return _placed; }
            set { _placed = value; }
        }

        /// <summary>
        /// Identity of this item, unique for every item made.
        /// </summary>
        [System.ComponentModel.Browsable(false), System.ComponentModel.ReadOnly(true)]
        public Guid ID
        {
            get { return _id; }
        }

        #endregion
    }
}
