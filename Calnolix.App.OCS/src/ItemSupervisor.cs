namespace Calnolix.App.OCS
{
    /// <summary>
    /// The project: the control and every valve, unit and function made for it.
    /// </summary>
    internal class ItemSupervisor
    {
        private CtrlItem _controlItem;
        private System.Collections.ArrayList _valveList = new System.Collections.ArrayList();
        private System.Collections.ArrayList _unitList = new System.Collections.ArrayList();
        private System.Collections.ArrayList _functionList = new System.Collections.ArrayList();

        private ItemSupervisor()
        {
        }

        private sealed class SingletonCreator
        {
            private static readonly ItemSupervisor _instance = new ItemSupervisor();
            public static ItemSupervisor CreatorInstance
            {
                get { return _instance; }
            }
        }

        public static ItemSupervisor Instance
        {
            get { return SingletonCreator.CreatorInstance; }
        }

        public void RemoveUnit(UnitItem unit)
        {
            UnitList.Remove(unit);
        }

        public CtrlItem ControlItem
        {
            get { return _controlItem; }
            set { _controlItem = value; }
        }

        public System.Collections.ArrayList ValveList
        {
            get { return _valveList; }
        }

        public System.Collections.ArrayList UnitList
        {
            get { return _unitList; }
        }

        public System.Collections.ArrayList FunctionList
        {
            get { return _functionList; }
        }
    }
}
