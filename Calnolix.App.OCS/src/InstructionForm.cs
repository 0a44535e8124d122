using System;
using System.Drawing;
using System.Windows.Forms;

namespace Calnolix.App.OCS
{
    /// <summary>
    /// Form to display instructions to a user...
    /// </summary>
    public partial class InstructionForm : Form
    {
        /// <summary>
        /// standard constructor for a single instruction...
        /// </summary>
        public InstructionForm(String instuction, Bitmap image)
        {
            InitializeComponent();

            this.pictureBox_instructionPicture.Image = image;
            this.Text = SingletonTranslator.Instance.translate("InstructionForm.Text");
            button_continue.Text = SingletonTranslator.Instance.translate("InstructionForm.button_continue.Text");
            // Translations store line breaks as the literal characters backslash-r-backslash-n,
            // and this turns them into real CRLF pairs.
            label_information.Text = SingletonTranslator.Instance.translate(instuction).Replace("\\r\\n", "\r\n");
        }//end constructor InstructionForm

        /// <summary>
        /// button click continue closes form...
        /// </summary>
        private void button_continue_Click(object sender, EventArgs e)
        {
            // DialogResult must be OK before Close, or the FormClosing guard below cancels the
            // close.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }//end method button_continue_Click

        /// <summary>
        /// if the form is closing make sure it is with OK...
        /// </summary>
        private void InstructionForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Any close not started by Continue, such as Alt+F4, is cancelled, so the operator has
            // to acknowledge the instruction.
            if (this.DialogResult != System.Windows.Forms.DialogResult.OK)
            {
                e.Cancel = true;
            }
        }//end method InstructionForm_FormClosing
    }//end class InstructionForm
}//end namespace Calnolix.App.OCS
