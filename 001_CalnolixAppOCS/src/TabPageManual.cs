using System.Windows.Forms;

namespace Calnolix.App.OCS
{
    /// <summary>
    /// Shows the user manual kept in DocPath.
    /// </summary>
    class TabPageManual : TabPage
    {
        private RichTextBox rtbManual;

        public TabPageManual()
        {
            this.rtbManual = new RichTextBox();
            this.rtbManual.Dock = DockStyle.Fill;
            this.rtbManual.ReadOnly = true;
            this.Controls.Add(this.rtbManual);
            this.Text = SingletonTranslator.Instance.translate("TabPageManual.Text");
            this.rtbManual.LoadFile(CalnolixSettings.DocPath + "\\manual.rtf");
        }
    }
}
