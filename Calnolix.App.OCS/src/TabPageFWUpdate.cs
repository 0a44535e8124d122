using System.Windows.Forms;

namespace Calnolix.App.OCS
{
    /// <summary>
    /// The single page of the main window holding the FirmwareUpdate.
    /// </summary>
    class TabPageFWUpdate : TabPage
    {
        private FirmwareUpdate firmwareUpdate1;

        private TabPageFWUpdate()
        {
            this.firmwareUpdate1 = new FirmwareUpdate();
            this.firmwareUpdate1.Dock = DockStyle.Fill;
            this.Controls.Add(this.firmwareUpdate1);
            this.Text = SingletonTranslator.Instance.translate("TabPageFWUpdate.Text");
        }

        /// <summary>
        /// Nested class to create the TabPageFWUpdate instance
        /// </summary>
        private sealed class SingletonCreator
        {
            private static readonly TabPageFWUpdate _instance = new TabPageFWUpdate();
            public static TabPageFWUpdate CreatorInstance
            {
                get { return _instance; }
            }
        }

        public static TabPageFWUpdate Instance
        {
            get { return TabPageFWUpdate.SingletonCreator.CreatorInstance; }
        }
    }
}
