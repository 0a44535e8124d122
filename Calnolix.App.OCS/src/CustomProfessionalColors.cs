/*
 * Supplies tool strip and menu strip gradient colors from CalnolixSettings, reading them anew on
 * each property access instead of storing them.
 */
namespace Calnolix.App.OCS
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Color table that makes tool strips and menu strips use the gradient colors from
    /// CalnolixSettings.
    /// </summary>
    internal class CustomProfessionalColors : ProfessionalColorTable
    {
        public override Color ToolStripGradientBegin
        {
            get
            {
                return CalnolixSettings.ColorGradient1Start;
            }
        }

        /// <summary>
        /// Because the middle repeats the start color, the tool strip holds the start color up to
        /// its middle and only then blends toward the end color.
        /// </summary>
        public override Color ToolStripGradientMiddle
        {
            get
            {
                return CalnolixSettings.ColorGradient1Start;
            }
        }

        public override Color ToolStripGradientEnd
        {
            get
            {
                return CalnolixSettings.ColorGradient1End;
            }
        }

        public override Color MenuStripGradientBegin
        {
            get
            {
                return CalnolixSettings.ColorGradient1Start;
            }
        }

        /// <summary>
        /// Menu strips use the same two-color pair as tool strips.
        /// </summary>
        public override Color MenuStripGradientEnd
        {
            get
            {
                return CalnolixSettings.ColorGradient1End;
            }
        }
    }
}
