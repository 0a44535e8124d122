using System.Windows.Forms;

namespace Calnolix.App.OCS
{
    /// <summary>
    /// The single page of the main window holding the ErrorLog.
    /// </summary>
    class TabPageErrorLog : TabPage
    {
        private ErrorLog errorLog1;

        private TabPageErrorLog()
        {
            this.errorLog1 = new ErrorLog();
            this.errorLog1.Dock = DockStyle.Fill;
            this.Controls.Add(this.errorLog1);
            this.Text = SingletonTranslator.Instance.translate("TabPageErrorLog.Text");
        }

        /// <summary>
        /// Nested class to create the TabPageErrorLog instance
        /// </summary>
        private sealed class SingletonCreator
        {
            private static readonly TabPageErrorLog _instance = new TabPageErrorLog();
            public static TabPageErrorLog CreatorInstance
            {
                get { return _instance; }
            }
        }

        public static TabPageErrorLog Instance
        {
            get { return TabPageErrorLog.SingletonCreator.CreatorInstance; }
        }
    }
}
