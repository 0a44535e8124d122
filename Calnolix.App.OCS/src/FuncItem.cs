namespace Calnolix.App.OCS
{
    /// <summary>
    /// A function symbol; ReverseFunction names the model of its partner on the opposite port.
    /// </summary>
    public class FuncItem : Item
    {
        private string _reverseFunction;
        private int _sections;

        [System.ComponentModel.Browsable(true), System.ComponentModel.ReadOnly(true)]
        public string ReverseFunction
        {
            get { return _reverseFunction; }
            set { _reverseFunction = value; }
        }

        [System.ComponentModel.Browsable(false), System.ComponentModel.ReadOnly(true)]
        public int Sections
        {
            get { return _sections; }
            set { _sections = value; }
        }
    }
}
