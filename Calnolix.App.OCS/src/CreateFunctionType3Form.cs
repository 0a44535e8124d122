/*
 * Lets the user design a pair of linked function items, a primary one and its reverse, each typed
 * as up to four lines of text and previewed as an image drawn by GUIUtils.DrawFunction. Every edit
 * to an input box goes through InputTextChanged. That handler uppercases the text, strips
 * characters missing from the weight table, truncates a box whose weighted length passes 50, then
 * redraws the preview for that side. While the reverse box is unchecked the second side is
 * disabled and shows the first side's picture. Accepting builds two descriptors whose Reverse
 * fields name each other's ID, passes them to ItemHandler with the functions panel, then picks the
 * next free ID pair.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;



namespace Calnolix.App.OCS
{
    public class CreateFunctionType3Form : Form
    {
        private System.ComponentModel.IContainer components;
        private GroupBox groupBox3;
        private Button btnAccept;
        private ErrorProvider errorProvider1;
        private PictureBox pbFunction1;
        private TextBox tBoxName1;
        private Label label1;
        private GroupBox groupBox1;
        private Button btnClose;
        private GroupBox groupBox2;
        private GroupBox groupBox4;
        private PictureBox pbFunction2;
        private TextBox tBoxName2;
        private Label label4;
        private CheckBox cbReverse;
        private GroupBox groupBox5;
        private TextBox tBoxInput14;
        private TextBox tBoxInput13;
        private TextBox tBoxInput12;
        private TextBox tBoxInput11;
        private GroupBox groupBox6;
        private TextBox tBoxInput24;
        private TextBox tBoxInput23;
        private TextBox tBoxInput22;
        private TextBox tBoxInput21;
        /// <summary>
        /// Newline-joined text of the first side's non-empty boxes; null once AssembleFunction1
        /// runs with all four boxes empty.
        /// </summary>
        private string strName1 = "";
        private string strName2 = "";
        /// <summary>
        /// Maps each allowed character to a weight summed by ValidateText; line breaks weigh 0 and
        /// a space weighs 2.
        /// </summary>
        private Hashtable lookup;
        private Image img1;
        private Image img2;
        /// <summary>
        /// Model ID of the first item, such as "FT006"; strID2 holds its partner, 32 higher.
        /// </summary>
        private string strID1;
        private string strID2;
        /// <summary>
        /// Mirrors cbReverse; when false, the second item copies the first item's name and image.
        /// </summary>
        private bool ReverseEnabled;

        public CreateFunctionType3Form()
        {
            // Must run first, since the translated texts below are assigned to controls it
            // creates.
            this.InitializeComponent();

            //Translate
            this.Text = SingletonTranslator.Instance.translate("CreateFunctionType3Form.Text");

            groupBox3.Text = SingletonTranslator.Instance.translate("CreateFunctionType3Form.groupBox3.Text");
            groupBox1.Text = SingletonTranslator.Instance.translate("CreateFunctionType3Form.groupBox1.Text");
            groupBox2.Text = SingletonTranslator.Instance.translate("CreateFunctionType3Form.groupBox2.Text");
            groupBox4.Text = SingletonTranslator.Instance.translate("CreateFunctionType3Form.groupBox4.Text");
            groupBox5.Text = SingletonTranslator.Instance.translate("CreateFunctionType3Form.groupBox5.Text");
            groupBox6.Text = SingletonTranslator.Instance.translate("CreateFunctionType3Form.groupBox6.Text");

            label1.Text = SingletonTranslator.Instance.translate("CreateFunctionType3Form.label1.Text");
            label4.Text = SingletonTranslator.Instance.translate("CreateFunctionType3Form.label4.Text");

            btnAccept.Text = SingletonTranslator.Instance.translate("CreateFunctionType3Form.btnAccept.Text");
            btnClose.Text = SingletonTranslator.Instance.translate("CreateFunctionType3Form.btnClose.Text");
            cbReverse.Text = SingletonTranslator.Instance.translate("CreateFunctionType3Form.cbReverse.Text");

            // The error icon blinks only when a box's message changes, not on every repeated
            // failure.
            errorProvider1.BlinkStyle = ErrorBlinkStyle.BlinkIfDifferentError;

            // The table has to exist before handlers are attached, because ValidateText reads it
            // on the first TextChanged.
            InitHash();
            AddEventHandler();
            ChangeEnableInput1(true);
            ChangeEnableInput2(false);
            cbReverse.CheckState = CheckState.Unchecked;

            cbReverse.Text = SingletonTranslator.Instance.translate("CreateFunctionType3Form.cbReverse.Text");

            ReverseEnabled = false;
            // Fills the read-only ID boxes. If no ID pair is free, the form is disposed straight
            // away.
            InitializeState();
        }

        private void AddEventHandler()
        {
            tBoxInput11.TextChanged += new EventHandler(InputTextChanged);
            tBoxInput12.TextChanged += new EventHandler(InputTextChanged);
            tBoxInput13.TextChanged += new EventHandler(InputTextChanged);
            tBoxInput14.TextChanged += new EventHandler(InputTextChanged);
            tBoxInput21.TextChanged += new EventHandler(InputTextChanged);
            tBoxInput22.TextChanged += new EventHandler(InputTextChanged);
            tBoxInput23.TextChanged += new EventHandler(InputTextChanged);
            tBoxInput24.TextChanged += new EventHandler(InputTextChanged);

        }

        private void RemoveEventHandler()
        {
            tBoxInput11.TextChanged -= new EventHandler(InputTextChanged);
            tBoxInput12.TextChanged -= new EventHandler(InputTextChanged);
            tBoxInput13.TextChanged -= new EventHandler(InputTextChanged);
            tBoxInput14.TextChanged -= new EventHandler(InputTextChanged);
            tBoxInput21.TextChanged -= new EventHandler(InputTextChanged);
            tBoxInput22.TextChanged -= new EventHandler(InputTextChanged);
            tBoxInput23.TextChanged -= new EventHandler(InputTextChanged);
            tBoxInput24.TextChanged -= new EventHandler(InputTextChanged);
        }

        private void ChangeEnableInput1(bool enabled)
        {
            this.tBoxInput11.Enabled = enabled;
            this.tBoxInput12.Enabled = enabled;
            this.tBoxInput13.Enabled = enabled;
            this.tBoxInput14.Enabled = enabled;
        }
        private void ChangeEnableInput2(bool enabled)
        {
            this.tBoxInput21.Enabled = enabled;
            this.tBoxInput22.Enabled = enabled;
            this.tBoxInput23.Enabled = enabled;
            this.tBoxInput24.Enabled = enabled;
        }
        private void ClearInput2()
        {
            this.tBoxInput21.Clear();
            this.tBoxInput22.Clear();
            this.tBoxInput23.Clear();
            this.tBoxInput24.Clear();
        }

        private void btnAccept_Click(object sender, EventArgs e)
        {
            try
            {
                CreateFunction();

                InitializeState();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void InputTextChanged(object sender, EventArgs e)
        {
            // ValidateText rewrites tBox.Text, which raises TextChanged again. Detaching the
            // handlers first stops that from re-entering validation.
            RemoveEventHandler();
            ValidateText((TextBox)sender);
            AddEventHandler();
        }
        private void ValidateText(TextBox tb)
        {
            TextBox tBox = tb;
            // Assigning Text moves the caret, so its position is saved here and restored in the
            // finally block.
            int SelPos = tBox.SelectionStart;
            tBox.Text = tBox.Text.ToUpper();

            int len = 0;
            int num = 0;
            int i = 0;
            try
            {
                if (tBox.Text!="")
                {
                    // Evaluated only to fail fast: an unlisted character at the caret (lowercase
                    // is gone after ToUpper) yields null, Convert.ToString gives "", int.Parse
                    // throws, and the generic handler strips that one character. At SelPos 0 no
                    // character was typed, and the loop below checks the text.
                    if (SelPos > 0)
                        num = int.Parse(Convert.ToString(this.lookup[ tBox.Text[ (SelPos-1) ] ]));

                    i = 0;
                    // Sums the weight of every character, plus one extra unit for each pair of
                    // adjacent characters that both weigh 2 or more.
                    for (i = 0; i < tBox.Text.Length; i++)
                    {
                        num = int.Parse(Convert.ToString(lookup[tBox.Text[i]]));
                        len = len + num;
                        if (num >= 2)
                        {
                            try
                            {
                                // On the last character the index runs past the end, and an
                                // unlisted next character fails to parse. Either throw is
                                // swallowed, so no extra unit is added, and the outer loop still
                                // rejects the unlisted character on its next pass.
                                num = int.Parse(Convert.ToString(this.lookup[tBox.Text[i + 1]]));
                                if (num >= 2)
                                {
                                    len++;
                                }
                            }
                            catch { }
                        }
                        // Example with "MMMMMMM", each M weighing 7 plus 1 for the following M:
                        // totals run 8, 16, 24, 32, 40, 48, then 55 at i = 6, which throws.
                        if (len > (50))
                        {
                            throw new IOException("Max Length Exceeded");
                        }
                    }
                }
                // Only reached when every character is listed and the total stays within 50.
                AssembleFunction(tBox);
                // An empty message clears the error icon for this box.
                errorProvider1.SetError(tBox, "");
            }
            catch (IOException ex)
            {
                errorProvider1.SetError(tBox, ex.Message);
                // Keeps the first i characters, dropping the one that pushed the total past 50 and
                // everything after it. In the example above, six Ms remain.
                tBox.Text = tBox.Text.Remove(i);
            }
            catch (Exception ex)
            {
                errorProvider1.SetError(tBox, "Only character A-Z, 0-9 are allowed." + ex.Message);
                if (SelPos != 0)
                {
                    // Drops the character just left of the caret and moves the caret back one
                    // place to match.
                    tBox.Text = tBox.Text.Remove(SelPos - 1, 1);
                    SelPos--;
                }
            }
            finally
            {
                tBox.SelectionStart = SelPos;
            }
        }

        private void cbReverse_CheckedChanged(object sender, EventArgs e)
        {
            // Checking clears and enables the second side so it can get its own text, and removes
            // the mirrored picture.
            if (this.cbReverse.CheckState == CheckState.Checked)
            {
                this.ReverseEnabled = true;
                this.pbFunction2.Image = null;
                ClearInput2();
                strName2 = "";
                ChangeEnableInput2(true);
            }
            else
                if (this.cbReverse.CheckState == CheckState.Unchecked)
                {
                    ReverseEnabled = false;
                    ClearInput2();
                    strName2 = "";
                    // Clearing the boxes can raise TextChanged, which redraws pbFunction2 from the
                    // emptied inputs. Setting img1 afterwards puts the first side's picture back.
                    this.pbFunction2.Image = img1;
                    ChangeEnableInput2(false);
                }
        }

        private void AssembleFunction(TextBox source)
        {
            // Routes by owning group: the four first-side boxes rebuild function 1, and any other
            // box rebuilds function 2.
            if (source.Equals(tBoxInput11) || source.Equals(tBoxInput12) || source.Equals(tBoxInput13) || source.Equals(tBoxInput14))
                AssembleFunction1();
            else
            {
                AssembleFunction2();
            }
        }
        private void AssembleFunction1()
        {
            // Starts as null, and += treats null as empty. Boxes "AB", "", "C", "" give "AB\nC\n",
            // since empty boxes are skipped and later lines move up.
            String str = null;
            if (tBoxInput11.Text != "")
            {
                str += tBoxInput11.Text + "\n";
            }
            if (tBoxInput12.Text != "")
            {
                str += tBoxInput12.Text + "\n";
            }
            if (tBoxInput13.Text != "")
            {
                str += tBoxInput13.Text + "\n";
            }
            if (tBoxInput14.Text != "")
            {
                str += tBoxInput14.Text;
            }
            strName1 = str;
            img1 = GUIUtils.DrawFunction(strName1);
            pbFunction1.Image = img1;
            // Without reverse mode, the second preview follows every change to the first.
            if (!ReverseEnabled)
                pbFunction2.Image = img1;
        }
        private void AssembleFunction2()
        {
            String str = null;
            if (tBoxInput21.Text != "")
            {
                str += tBoxInput21.Text + "\n";
            }
            if (tBoxInput22.Text != "")
            {
                str += tBoxInput22.Text + "\n";
            }
            if (tBoxInput23.Text != "")
            {
                str += tBoxInput23.Text + "\n";
            }
            if (tBoxInput24.Text != "")
            {
                str += tBoxInput24.Text;
            }
            strName2 = str;
            img2 = GUIUtils.DrawFunction(strName2);
            pbFunction2.Image = img2;
        }

        private void CreateFunction()
        {
            // Filled field by field without new, so every field must be assigned on each path
            // before the values are passed on.
            XmlFunctionDescriptor f1, f2;

            f1.Model = strID1;
            f2.Model = strID2;
            // Each descriptor's Reverse names the other's Model, linking the pair both ways.
            f1.Reverse = strID2;
            f2.Reverse = strID1;
            f1.Sections = 1;
            f2.Sections = 1;
            f1.Type = "function";
            f2.Type = "function";
            // Cloned so each descriptor holds its own image rather than the one shown in the
            // preview box.
            f1.Img = img1 != null ? (Image)img1.Clone() : null;
            f1.Name = strName1;
            if (ReverseEnabled)
            {
                // Reverse mode requires text on both sides, otherwise the thrown message is shown
                // by btnAccept_Click.
                if (strName1 != null && strName1 != "" && strName2 != null && strName2 != "")
                {
                    f2.Img = (Image)img2.Clone();
                    f2.Name = strName2;
                }
                else { throw new Exception("Please write something in field"); }
            }
            else
            {
                if (strName1 != null && strName1 != "")
                {
                    // Without reverse mode the second item takes the first's name and image, so
                    // both items render alike.
                    strName2 = strName1;
                    img2 = img1;
                    f2.Img = (Image)img1.Clone();
                    f2.Name = strName1;
                }
                else { throw new Exception("Please write something in field"); }
            }

            // The handlers are not kept after this method returns.
            ItemHandler h1 = new ItemHandler(f1, strName1, TabPageControl.Instance.menuContainerFunctions.flpBody);
            ItemHandler h2 = new ItemHandler(f2, strName2, TabPageControl.Instance.menuContainerFunctions.flpBody);
        }

        private void InitializeState()
        {
            // After a successful accept this advances to the next free ID pair, so repeated
            // accepts do not reuse IDs.
            if (!GetNewFunctionID())
            {
                MessageBox.Show("No Function IDs left, please delete Functions.");
                Dispose();
            }

            this.tBoxName1.Text = strID1;
            this.tBoxName2.Text = strID2;
        }
        private Boolean GetNewFunctionID()
        {
            int id = 1;
            int toCompare;

            foreach (FuncItem function in ItemSupervisor.Instance.FunctionList)
            {
                // Models without "FT" are ignored. For the others, the two characters at the front
                // are removed and the rest parsed as a number.
                if (function.Model.IndexOf("FT") >= 0)
                {
                    toCompare =int.Parse(function.Model.Remove(0, 2));
                    // IDs of 33 and above are partner IDs and are skipped. The id ends as one more
                    // than the last primary ID met in list order.
                    if (toCompare < 33) { id = toCompare + 1; }
                }
            }

            // Only primary IDs 1 through 32 are handed out.
            if (id > 32)
                return false
                    ;           
            else
            {
                // Pads to three digits: id 6 gives "FT006" and id 12 gives "FT012".
                strID1 = (id < 10 ? "FT00" + id : "FT0" + id);
                id = id + 32;
                // The partner sits 32 higher: id 6 gives "FT038". Up to id 32 the sum stays two
                // digits, so one leading zero suffices.
                strID2 = "FT0" + id;
                return true;
            }
        }

        private void InitHash()
        {
            // Keys are chars, so lookups with a boxed char from the text match. A key that is not
            // present returns null, which ValidateText turns into a parse failure.
            lookup = new Hashtable();
            lookup.Add('A', 6);
            lookup.Add('B', 6);
            lookup.Add('C', 6);
            lookup.Add('D', 6);
            lookup.Add('E', 5);
            lookup.Add('F', 5);
            lookup.Add('G', 6);
            lookup.Add('H', 6);
            lookup.Add('I', 4);
            lookup.Add('J', 6);
            lookup.Add('K', 6);
            lookup.Add('L', 5);
            lookup.Add('M', 7);
            lookup.Add('N', 6);
            lookup.Add('O', 7);
            lookup.Add('P', 6);
            lookup.Add('Q', 7);
            lookup.Add('R', 6);
            lookup.Add('S', 6);
            lookup.Add('T', 6);
            lookup.Add('U', 6);
            lookup.Add('V', 7);
            lookup.Add('W', 7);
            lookup.Add('X', 6);
            lookup.Add('Y', 6);
            lookup.Add('Z', 5);
            lookup.Add('0', 6);
            lookup.Add('1', 6);
            lookup.Add('2', 6);
            lookup.Add('3', 6);
            lookup.Add('4', 6);
            lookup.Add('5', 6);
            lookup.Add('6', 6);
            lookup.Add('7', 6);
            lookup.Add('8', 6);
            lookup.Add('9', 6);
            lookup.Add(' ', 2);
            lookup.Add('\n', 0);
            lookup.Add('\r', 0);
            lookup.Add('\a', 0);
        }

        /// <summary>
        /// Counts '\n' characters only, so "A\nB\nC" gives 2.
        /// </summary>
        private int NumberOfLines(String str)
        {
            int numLines = 0;
            foreach (char letter in str)
            {
                if (letter == '\n')
                {
                    numLines++;
                }
            }
            return numLines;
        }
        /// <summary>
        /// Returns the index of the fourth '\n', or 0 if there are fewer. For "A\nB\nC\nD\nE" that
        /// is 7.
        /// </summary>
        private int IndexOfLastLine(String str)
        {
            int numLines = 0;
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] == '\n')
                {
                    numLines++;
                }
                if (numLines > 3)
                    return i;
            }
            return 0;
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components owns errorProvider1, which was created with it, so disposing it releases
            // the provider.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tBoxName1 = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.pbFunction1 = new System.Windows.Forms.PictureBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.tBoxInput14 = new System.Windows.Forms.TextBox();
            this.tBoxInput13 = new System.Windows.Forms.TextBox();
            this.tBoxInput12 = new System.Windows.Forms.TextBox();
            this.tBoxInput11 = new System.Windows.Forms.TextBox();
            this.cbReverse = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnAccept = new System.Windows.Forms.Button();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.tBoxInput24 = new System.Windows.Forms.TextBox();
            this.tBoxInput23 = new System.Windows.Forms.TextBox();
            this.tBoxInput22 = new System.Windows.Forms.TextBox();
            this.tBoxInput21 = new System.Windows.Forms.TextBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.pbFunction2 = new System.Windows.Forms.PictureBox();
            this.tBoxName2 = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pbFunction1)).BeginInit();
            this.groupBox3.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.groupBox4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbFunction2)).BeginInit();
            this.SuspendLayout();
            // 
            // tBoxName1
            // 
            this.tBoxName1.Location = new System.Drawing.Point(47, 19);
            this.tBoxName1.Name = "tBoxName1";
            this.tBoxName1.ReadOnly = true;
            this.tBoxName1.Size = new System.Drawing.Size(100, 20);
            this.tBoxName1.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(71, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Unknown tag";
            // 
            // pbFunction1
            // 
            this.pbFunction1.Location = new System.Drawing.Point(8, 19);
            this.pbFunction1.Name = "pbFunction1";
            this.pbFunction1.Size = new System.Drawing.Size(52, 50);
            this.pbFunction1.TabIndex = 0;
            this.pbFunction1.TabStop = false;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.groupBox5);
            this.groupBox3.Controls.Add(this.cbReverse);
            this.groupBox3.Controls.Add(this.groupBox1);
            this.groupBox3.Controls.Add(this.tBoxName1);
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Location = new System.Drawing.Point(12, 12);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(237, 186);
            this.groupBox3.TabIndex = 2;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Unknown tag";
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.tBoxInput14);
            this.groupBox5.Controls.Add(this.tBoxInput13);
            this.groupBox5.Controls.Add(this.tBoxInput12);
            this.groupBox5.Controls.Add(this.tBoxInput11);
            this.groupBox5.Location = new System.Drawing.Point(9, 45);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(138, 125);
            this.groupBox5.TabIndex = 5;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Unknown tag";
            // 
            // tBoxInput14
            // 
            this.tBoxInput14.Location = new System.Drawing.Point(6, 97);
            this.tBoxInput14.Name = "tBoxInput14";
            this.tBoxInput14.Size = new System.Drawing.Size(108, 20);
            this.tBoxInput14.TabIndex = 3;
            // 
            // tBoxInput13
            // 
            this.tBoxInput13.Location = new System.Drawing.Point(6, 71);
            this.tBoxInput13.Name = "tBoxInput13";
            this.tBoxInput13.Size = new System.Drawing.Size(108, 20);
            this.tBoxInput13.TabIndex = 2;
            // 
            // tBoxInput12
            // 
            this.tBoxInput12.Location = new System.Drawing.Point(6, 45);
            this.tBoxInput12.Name = "tBoxInput12";
            this.tBoxInput12.Size = new System.Drawing.Size(108, 20);
            this.tBoxInput12.TabIndex = 1;
            // 
            // tBoxInput11
            // 
            this.tBoxInput11.Location = new System.Drawing.Point(6, 19);
            this.tBoxInput11.Name = "tBoxInput11";
            this.tBoxInput11.Size = new System.Drawing.Size(108, 20);
            this.tBoxInput11.TabIndex = 0;
            // 
            // cbReverse
            // 
            this.cbReverse.AutoSize = true;
            this.cbReverse.Location = new System.Drawing.Point(153, 21);
            this.cbReverse.Name = "cbReverse";
            this.cbReverse.Size = new System.Drawing.Size(90, 17);
            this.cbReverse.TabIndex = 4;
            this.cbReverse.Text = "Unknown tag";
            this.cbReverse.UseVisualStyleBackColor = true;
            this.cbReverse.CheckedChanged += new System.EventHandler(this.cbReverse_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.pbFunction1);
            this.groupBox1.Location = new System.Drawing.Point(153, 45);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(69, 77);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Unknown tag";
            // 
            // btnAccept
            // 
            this.btnAccept.Location = new System.Drawing.Point(326, 204);
            this.btnAccept.Name = "btnAccept";
            this.btnAccept.Size = new System.Drawing.Size(80, 23);
            this.btnAccept.TabIndex = 3;
            this.btnAccept.Text = "Unknown tag";
            this.btnAccept.UseVisualStyleBackColor = true;
            this.btnAccept.Click += new System.EventHandler(this.btnAccept_Click);
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.groupBox6);
            this.groupBox2.Controls.Add(this.groupBox4);
            this.groupBox2.Controls.Add(this.tBoxName2);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Location = new System.Drawing.Point(255, 12);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(237, 186);
            this.groupBox2.TabIndex = 4;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Unknown tag";
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.tBoxInput24);
            this.groupBox6.Controls.Add(this.tBoxInput23);
            this.groupBox6.Controls.Add(this.tBoxInput22);
            this.groupBox6.Controls.Add(this.tBoxInput21);
            this.groupBox6.Location = new System.Drawing.Point(9, 45);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(138, 125);
            this.groupBox6.TabIndex = 6;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "Unknown tag";
            // 
            // tBoxInput24
            // 
            this.tBoxInput24.Location = new System.Drawing.Point(6, 97);
            this.tBoxInput24.Name = "tBoxInput24";
            this.tBoxInput24.Size = new System.Drawing.Size(108, 20);
            this.tBoxInput24.TabIndex = 3;
            // 
            // tBoxInput23
            // 
            this.tBoxInput23.Location = new System.Drawing.Point(6, 71);
            this.tBoxInput23.Name = "tBoxInput23";
            this.tBoxInput23.Size = new System.Drawing.Size(108, 20);
            this.tBoxInput23.TabIndex = 2;
            // 
            // tBoxInput22
            // 
            this.tBoxInput22.Location = new System.Drawing.Point(6, 45);
            this.tBoxInput22.Name = "tBoxInput22";
            this.tBoxInput22.Size = new System.Drawing.Size(108, 20);
            this.tBoxInput22.TabIndex = 1;
            // 
            // tBoxInput21
            // 
            this.tBoxInput21.Location = new System.Drawing.Point(6, 19);
            this.tBoxInput21.Name = "tBoxInput21";
            this.tBoxInput21.Size = new System.Drawing.Size(108, 20);
            this.tBoxInput21.TabIndex = 0;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.pbFunction2);
            this.groupBox4.Location = new System.Drawing.Point(153, 45);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(69, 77);
            this.groupBox4.TabIndex = 3;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Unknown tag";
            // 
            // pbFunction2
            // 
            this.pbFunction2.Location = new System.Drawing.Point(8, 19);
            this.pbFunction2.Name = "pbFunction2";
            this.pbFunction2.Size = new System.Drawing.Size(52, 50);
            this.pbFunction2.TabIndex = 0;
            this.pbFunction2.TabStop = false;
            // 
            // tBoxName2
            // 
            this.tBoxName2.Location = new System.Drawing.Point(47, 19);
            this.tBoxName2.Name = "tBoxName2";
            this.tBoxName2.ReadOnly = true;
            this.tBoxName2.Size = new System.Drawing.Size(100, 20);
            this.tBoxName2.TabIndex = 1;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 22);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(71, 13);
            this.label4.TabIndex = 0;
            this.label4.Text = "Unknown tag";
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(412, 204);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(80, 23);
            this.btnClose.TabIndex = 5;
            this.btnClose.Text = "Unknown tag";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // CreateFunctionType3Form
            // 
            this.AcceptButton = this.btnAccept;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(504, 264);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.btnAccept);
            this.Controls.Add(this.groupBox3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateFunctionType3Form";
            this.Text = "Unknown tag";
            ((System.ComponentModel.ISupportInitialize)(this.pbFunction1)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbFunction2)).EndInit();
            this.ResumeLayout(false);

        }

		#endregion

}
}
