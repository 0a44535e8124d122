/*
 * Builds a tab whose whole area is a read-only, vertically scrolling text box, filled with
 * manual.txt when the tab is created.
 */
using System.IO;
using System.Windows.Forms;

namespace Calnolix.App.OCS
{
    /// <summary>
    /// Shows the user manual kept in DocPath.
    /// </summary>
    class TabPageManual : TabPage
    {
        private TextBox tBoxManual;

        public TabPageManual()
        {
            this.tBoxManual = new TextBox();
            this.tBoxManual.Dock = DockStyle.Fill;
            this.tBoxManual.Multiline = true;
            this.tBoxManual.ReadOnly = true;
            this.tBoxManual.ScrollBars = ScrollBars.Vertical;
            this.Controls.Add(this.tBoxManual);
            this.Text = SingletonTranslator.Instance.translate("TabPageManual.Text");
            // The file is read once, in the constructor, so a missing file makes construction
            // throw. Bare LF becomes CR LF because a multiline Windows text box breaks lines only
            // on CR LF.
            this.tBoxManual.Text = File.ReadAllText(CalnolixSettings.DocPath + "\\manual.txt").Replace("\n", "\r\n");
        }
    }
}
