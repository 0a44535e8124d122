/*
 * Lets the user define a pair of function items. Each item gets a generated T-prefixed ID and up
 * to three lines of typed text. Each line is upper-cased, checked character by character against
 * the lookup table, joined with newlines, and drawn into a preview image by GUIUtils.DrawFunction.
 * The second item mirrors the first unless the reverse check box is ticked; then its own three
 * inputs are enabled and drawn separately. Accept builds two XmlFunctionDescriptor objects that
 * point at each other's IDs, passes each to a new ItemHandler on the functions menu container, and
 * then fetches fresh IDs for the next pair.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;





namespace Calnolix.App.OCS
{
	public class CreateFunctionType1Form : Form
	{
		

		
        /// <summary>
        /// Maps each allowed input character to an integer; ValidateText only tests whether a typed
        /// character is a key, never the value.
        /// </summary>
        private Hashtable lookup;
		
		/// <summary>
		/// Latest preview images drawn from strName1 and strName2; CreateFunction clones them into
		/// the descriptors.
		/// </summary>
		private Image img1;
		private Image img2;
		
		/// <summary>
		/// IDs for the current pair, set by GetNewFunctionID; the second is the first plus 32, e.g.
		/// T005 pairs with T037.
		/// </summary>
		private string strID1;
		private string strID2;
		
		/// <summary>
		/// When false, the second item reuses the first item's text and image, and
		/// AssembleFunction1 also updates pbFunction2; the reverse check box toggles it.
		/// </summary>
		private bool ReverseEnabled;
		
		private System.ComponentModel.IContainer components;
		
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Button btnAccept;
		private System.Windows.Forms.ErrorProvider errorProvider1;
		private System.Windows.Forms.PictureBox pbFunction1;
		private System.Windows.Forms.TextBox tBoxName1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.PictureBox pbFunction2;
		private System.Windows.Forms.TextBox tBoxName2;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.CheckBox cbReverse;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.TextBox tBoxInput13;
		private System.Windows.Forms.TextBox tBoxInput12;
		private System.Windows.Forms.TextBox tBoxInput11;
		private System.Windows.Forms.GroupBox groupBox6;
		private System.Windows.Forms.TextBox tBoxInput23;
		private System.Windows.Forms.TextBox tBoxInput22;
		private System.Windows.Forms.TextBox tBoxInput21;
		
		/// <summary>
		/// Newline-joined input lines of each item; null after assembly when all three boxes of
		/// that item are empty, which ValidateText and CreateFunction both check for.
		/// </summary>
		private string strName1 = "";
		private string strName2 = "";
		
		
		
		public CreateFunctionType1Form()
		{
			
			// Controls must exist before any translated caption or handler is set on them.
			InitializeComponent();
			
			
			this.Text = SingletonTranslator.Instance.translate("CreateFunctionType1Form.Text");
			
			groupBox3.Text = SingletonTranslator.Instance.translate("CreateFunctionType1Form.groupBox3.Text");
			groupBox1.Text = SingletonTranslator.Instance.translate("CreateFunctionType1Form.groupBox1.Text");
			groupBox2.Text = SingletonTranslator.Instance.translate("CreateFunctionType1Form.groupBox2.Text");
			groupBox4.Text = SingletonTranslator.Instance.translate("CreateFunctionType1Form.groupBox4.Text");
			groupBox5.Text = SingletonTranslator.Instance.translate("CreateFunctionType1Form.groupBox5.Text");
			groupBox6.Text = SingletonTranslator.Instance.translate("CreateFunctionType1Form.groupBox6.Text");
			label1.Text = SingletonTranslator.Instance.translate("CreateFunctionType1Form.label1.Text");
			label4.Text = SingletonTranslator.Instance.translate("CreateFunctionType1Form.label4.Text");
			btnAccept.Text = SingletonTranslator.Instance.translate("CreateFunctionType1Form.btnAccept.Text");
			btnClose.Text = SingletonTranslator.Instance.translate("CreateFunctionType1Form.btnClose.Text");
			
			cbReverse.Text = SingletonTranslator.Instance.translate("CreateFunctionType1Form.cbReverse.Text");
			
			
			
			// The table must be filled before AddEventHandler, since every later text change
			// validates against it.
			InitHash();
			
			
			this.errorProvider1.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.BlinkIfDifferentError;
			
			AddEventHandler();
			
			
			// Only the first item's inputs start editable; the second group stays disabled until
			// the reverse box is checked.
			ChangeEnableInput1(true);
			ChangeEnableInput2(false);
			
			
			cbReverse.CheckState = CheckState.Unchecked;
			cbReverse.Text = SingletonTranslator.Instance.translate("CreateFunctionType1Form.cbReverse.Text");
			ReverseEnabled = false;
			
			// Picks the first free ID pair and shows it in the read-only name boxes.
			InitializeState();
			
		}
		
		
		/// <summary>
		/// Adds eventhandler to the input TextBoxes in groupBox5 and groupBox6.
		/// </summary>
		private void AddEventHandler()
		{
			tBoxInput11.TextChanged += new EventHandler(InputTextChanged);
			tBoxInput12.TextChanged += new EventHandler(InputTextChanged);
			tBoxInput13.TextChanged += new EventHandler(InputTextChanged);
			
			tBoxInput21.TextChanged += new EventHandler(InputTextChanged);
			tBoxInput22.TextChanged += new EventHandler(InputTextChanged);
			tBoxInput23.TextChanged += new EventHandler(InputTextChanged);
		}
		/// <summary>
		/// Removes eventhandler from the input TextBoxes in groupBox5 and groupBox6.
		/// </summary>
		private void RemoveEventHandler()
		{
			// Removal works with a new delegate instance because delegates to the same method on
			// the same target compare equal.
			tBoxInput11.TextChanged -= new EventHandler(InputTextChanged);
			tBoxInput12.TextChanged -= new EventHandler(InputTextChanged);
			tBoxInput13.TextChanged -= new EventHandler(InputTextChanged);
			
			tBoxInput21.TextChanged -= new EventHandler(InputTextChanged);
			tBoxInput22.TextChanged -= new EventHandler(InputTextChanged);
			tBoxInput23.TextChanged -= new EventHandler(InputTextChanged);
		}
		/// <summary>
		/// Enable/Disable the input TextBoxes of groupBox5
		/// </summary>
		/// <param name="enabled">TRUE:enable inputs, FALSE:disable inputs</param>
		private void ChangeEnableInput1(bool enabled)
		{
			tBoxInput11.Enabled = enabled;
			tBoxInput12.Enabled = enabled;
			tBoxInput13.Enabled = enabled;
		}
		
		/// <summary>
		/// Enable/Disable the input TextBoxes of groupBox6
		/// </summary>
		/// <param name="enabled">TRUE:enable inputs, FALSE:disable inputs</param>
		private void ChangeEnableInput2(bool enabled)
		{
			tBoxInput21.Enabled = enabled;
			tBoxInput22.Enabled = enabled;
			tBoxInput23.Enabled = enabled;
		}
		
		/// <summary>
		/// Clears groupBox6's TextBoxes
		/// </summary>
		private void ClearInput2()
		{
			tBoxInput21.Clear();
			tBoxInput22.Clear();
			tBoxInput23.Clear();
		}
		
		#region EventHandlers 
		private void btnAccept_Click(object sender, System.EventArgs e)
		{
            // If CreateFunction throws, the message is shown and InitializeState is skipped, so
            // the current IDs and inputs stay for correction.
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
		
		private void btnClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}
		
		private void InputTextChanged(object sender, System.EventArgs e)
		{
			// Detached while validating because ValidateText rewrites the box's Text, which would
			// raise TextChanged again and recurse.
			RemoveEventHandler();
			
			
			
			TextBox senderTextBox = (TextBox)sender;
			
			bool Func1 = true;
			// The sender's group decides whether strName1 or strName2 is length-checked.
			if (senderTextBox.Equals(tBoxInput11) || senderTextBox.Equals(tBoxInput12) || senderTextBox.Equals(tBoxInput13))
			{
				Func1 = true;
			}
			else
			{
				Func1 = false;
			}
			
			ValidateText((TextBox)sender, Func1);
			
			AddEventHandler();
		}
		
		private void ValidateText(TextBox tb, bool Func1)
		{
			TextBox tbox = tb;
			
			// Saved because assigning Text resets the caret; it also locates the character just
			// typed, at SelectionStart - 1.
			int SelectionStart = tbox.SelectionStart;
			// Upper-casing first lets lower-case letters match the upper-case keys in lookup.
			tbox.Text = tbox.Text.ToUpper();
			
			try
			{
				if (tbox.Text != "")
				{
					// A character missing from lookup yields null, Concat turns it into "", and
					// int.Parse then throws, which sends it to the catch block. Only whether the
					// key exists matters here, since i is never read. At SelectionStart 0 no
					// character was typed.
					if (SelectionStart > 0)
					{
						int i = int.Parse(string.Concat(lookup[tbox.Text[SelectionStart - 1]]));
					}
					
					// Assembled before the length test so the joined name reflects the current
					// text.
					AssembleFunction(tbox);
					
					if ((Func1 == true ? strName1 : strName2) != null)
					{
						// Each line may hold at most 6 characters and the joined name at most 18,
						// counting the inserted newlines; e.g. "ABCDE" and "FGH" in the first
						// group give "ABCDE\nFGH", 9 characters.
						if (tbox.Text.Length > 6 || (Func1 == true ? strName1 : strName2).Length > 18)
						{
							throw new Exception("Max length exceeded");
						}
					}
				}
				// Reached only when no check threw, so any earlier error mark is cleared.
				errorProvider1.SetError(tbox, "");
			}
			catch (Exception ex)
			{
				
				// The fixed hint is followed by the exception's own text, such as the length
				// message.
				errorProvider1.SetError(tbox, "Only character A-Z, 0-9 are allowed." + ex.Message);
				
				// Remove the "incorrect" character
				if (SelectionStart != 0)
				{
					// Deletes the character before the caret, whether it was disallowed or pushed
					// a length over its limit; the caret moves back one so it stays after the
					// remaining text.
					tbox.Text = tbox.Text.Remove(SelectionStart - 1,1);
					SelectionStart--;
				}
			}
			finally
			{
				// Runs again after a removal so the name and preview match the corrected text.
				AssembleFunction(tbox);
				tbox.SelectionStart = SelectionStart;
			}
		}
		
		private void cbReverse_CheckedChanged(object sender, System.EventArgs e)
		{
			// Checked gives the second item its own empty inputs; Unchecked clears them and shows
			// the first item's image again so both previews agree.
			if (cbReverse.CheckState == CheckState.Checked)
			{
				ReverseEnabled = true;
				pbFunction2.Image = null;
				
				//Enable groupbox
				ClearInput2();
				strName2 = "";
				ChangeEnableInput2(true);
			}
			else if (cbReverse.CheckState == CheckState.Unchecked)
			{
				ReverseEnabled = false;
				
				//Clear gr2 and disable
				ClearInput2();
				strName2 = "";
				pbFunction2.Image = img1;
				ChangeEnableInput2(false);
			}
		}
		#endregion
		
		
		private void AssembleFunction(TextBox source)
		{
			// Routes by the box's group so only the affected item's name and image are rebuilt.
			if (source.Equals(tBoxInput11) || source.Equals(tBoxInput12) || source.Equals(tBoxInput13))
			{
				AssembleFunction1();
			}
			else
			{
				AssembleFunction2();
			}
		}
		
		private void AssembleFunction1()
		{
			
			// Starts as null so an item with all boxes empty yields a null name; concatenating
			// null with a string gives just that string.
			string source = null;
			
			if (tBoxInput11.Text != "")
			{
				// A newline follows each non-empty box except the last; e.g. "AB", "", "CD" give
				// "AB\nCD".
				source = source + tBoxInput11.Text + "\n";
			}
			
			if (tBoxInput12.Text != "")
			{
				source = source + tBoxInput12.Text + "\n";
			}
			
			if (tBoxInput13.Text != "")
			{
				source = source + tBoxInput13.Text;
			}
			
			# region Assemble image
			strName1 = source;
			
			img1 = GUIUtils.DrawFunction(strName1);
			
			pbFunction1.Image = img1;
			
			// In mirror mode the second preview shows the same image object as the first.
			if (!ReverseEnabled)
			{
				pbFunction2.Image = img1;
			}
			#endregion
		}
		private void AssembleFunction2()
		{
			
			
			
			string source = null;
			if (tBoxInput21.Text != "")
			{
				// Here a newline follows a line only if it is shorter than 6 characters; e.g.
				// "ABCDEF", "GH", "I" give "ABCDEFGH\nI".
				if (tBoxInput21.Text.Length < 6)
				{
					source = source + tBoxInput21.Text + "\n";
				}
				else
				{
					source = source + tBoxInput21.Text;
				}
			}
			
			if (tBoxInput22.Text != "")
			{
				if (tBoxInput22.Text.Length < 6)
				{
					source = source + tBoxInput22.Text + "\n";
				}
				else
				{
					source = source + tBoxInput22.Text;
				}
			}
			
			if (tBoxInput23.Text != "")
			{
				source = source + tBoxInput23.Text;
			}
			
			#region Assemble image
			strName2 = source;
			
			img2 = GUIUtils.DrawFunction(strName2);
			
			pbFunction2.Image = img2;
			
			#endregion
		}
		
		private void CreateFunction()
		{
			
			// Each descriptor names the other's ID as Reverse, which links the pair both ways.
			XmlFunctionDescriptor xmlFuncDesc1 = new XmlFunctionDescriptor();
			XmlFunctionDescriptor xmlFuncDesc2 = new XmlFunctionDescriptor();
			
			xmlFuncDesc1.Model = strID1;
			xmlFuncDesc2.Model = strID2;
			
			xmlFuncDesc1.Reverse = strID2;
			xmlFuncDesc2.Reverse = strID1;
			xmlFuncDesc1.Sections = 1;
			xmlFuncDesc2.Sections = 1;
			xmlFuncDesc1.Type = "function";
			xmlFuncDesc2.Type = "function";
			// Cloned so the descriptor holds its own image, separate from the form's preview.
			xmlFuncDesc1.Img = img1 != null ? (Image)img1.Clone() : null;
			xmlFuncDesc1.Name = strName1;
			
			
			// In reverse mode both names must be non-empty; otherwise only the first must be, and
			// the second item copies its name and image.
			if (ReverseEnabled == true)
			{
				if (strName1 == null || strName1 == "" || strName2 == null || strName2 == "")
				{
					throw new Exception("Please write something in field");
				}
				xmlFuncDesc2.Img = (Image)img2.Clone();
				xmlFuncDesc2.Name = strName2;
			}
			else
			{
				if (strName1 == null || strName1 == "")
				{
					throw new Exception("Please write something in field");
				}
				// Copied back so the second ItemHandler below receives the same name as the first.
				strName2 = strName1;
				img2 = img1;
				xmlFuncDesc2.Img = (Image)img1.Clone();
				xmlFuncDesc2.Name = strName1;
				
			}
			
			new ItemHandler(xmlFuncDesc1, strName1, TabPageControl.Instance.menuContainerFunctions.flpBody);
			new ItemHandler(xmlFuncDesc2, strName2, TabPageControl.Instance.menuContainerFunctions.flpBody);
			
		}
		
		/// <summary>
		/// Called at construction and after each accepted pair, so the name boxes show the IDs the
		/// next Accept will use.
		/// </summary>
		private void InitializeState()
		{
			// Get new function IDs
			if (!GetNewFunctionID())
			{
				MessageBox.Show("No Function IDs left, please delete Functions.");
				Dispose();
			}
			
			
			
			
			tBoxName1.Text = strID1;
			tBoxName2.Text = strID2;
			
		}
		
		/// <summary>
		/// Gets a new function ID and returns TRUE if one is found. FALSE if no functionIDs left
		/// </summary>
		private bool GetNewFunctionID()
		{
			
			// Parses the digits after the first two characters of each Model containing "T" and
			// sets id to one past any value below 33; the last such item decides. E.g. "T005"
			// parses "05" as 5, so id becomes 6, giving T006 and T038. Models of 33 or more, the
			// second half of each pair, leave id unchanged.
			int id = 1;
			int id_num = 0;
			
			foreach (FuncItem funcItem in ItemSupervisor.Instance.FunctionList)
			{
				
				if (funcItem.Model.IndexOf("T") >= 0)
				{
					id_num = int.Parse(funcItem.Model.Remove(0,2));
					if (id_num < 33)
					{
						id = id_num + 1;
					}
				}
			}
			// Ids 1 to 32 give a pair, e.g. 32 gives T032 and T064; 33 returns false.
			if (id <= 32)
			{
				// Pads to three digits; the second ID is at least 33, so it needs only one zero.
				strID1 = (id < 10) ? "T00" + id : "T0" + id;
				id = id + 32;
				strID2 = "T0" + id;
				return true;
			}
			else
			{
				return false;
			}
		}
		
		private void InitHash()
		{
			// Only A-Z and 0-9 are keys; since ValidateText upper-cases first, any other character
			// fails the lookup.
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
		}
			
    
		
		/// <summary>
		/// Counts newline characters, so "AB\nCD" gives 1, one less than its line count.
		/// </summary>
		private int NumberOfLines(string str)
		{
			int i = 0;
			foreach(char c in str)
			{
				if (c == '\n')
				{
					i++;
				}
			}
			return i;
		}
		/// <summary>
		/// Returns the index of the fourth newline, or 0 if there are fewer than four; e.g.
		/// "A\nB\nC\nD\nE" returns 7.
		/// </summary>
		private int IndexOfLastLine(string str)
		{
			int i=0;
			for (int j = 0; j < str.Length; j++)
			{
				if (str[j] == '\n')
				{
					i++;
				}
				if (i > 3)
				{
					return j;
				}
			}
			return 0;
		}
		
		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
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
			this.tBoxInput13 = new System.Windows.Forms.TextBox();
			this.tBoxInput12 = new System.Windows.Forms.TextBox();
			this.tBoxInput11 = new System.Windows.Forms.TextBox();
			this.cbReverse = new System.Windows.Forms.CheckBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.btnAccept = new System.Windows.Forms.Button();
			this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.groupBox6 = new System.Windows.Forms.GroupBox();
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
			this.groupBox3.Size = new System.Drawing.Size(237, 156);
			this.groupBox3.TabIndex = 2;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Unknown tag";
			// 
			// groupBox5
			// 
			this.groupBox5.Controls.Add(this.tBoxInput13);
			this.groupBox5.Controls.Add(this.tBoxInput12);
			this.groupBox5.Controls.Add(this.tBoxInput11);
			this.groupBox5.Location = new System.Drawing.Point(9, 45);
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.Size = new System.Drawing.Size(138, 99);
			this.groupBox5.TabIndex = 5;
			this.groupBox5.TabStop = false;
			this.groupBox5.Text = "Unknown tag";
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
			this.btnAccept.Location = new System.Drawing.Point(326, 174);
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
			this.groupBox2.Size = new System.Drawing.Size(237, 156);
			this.groupBox2.TabIndex = 4;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Unknown tag";
			// 
			// groupBox6
			// 
			this.groupBox6.Controls.Add(this.tBoxInput23);
			this.groupBox6.Controls.Add(this.tBoxInput22);
			this.groupBox6.Controls.Add(this.tBoxInput21);
			this.groupBox6.Location = new System.Drawing.Point(9, 45);
			this.groupBox6.Name = "groupBox6";
			this.groupBox6.Size = new System.Drawing.Size(138, 99);
			this.groupBox6.TabIndex = 6;
			this.groupBox6.TabStop = false;
			this.groupBox6.Text = "Unknown tag";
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
			this.btnClose.Location = new System.Drawing.Point(412, 174);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(80, 23);
			this.btnClose.TabIndex = 5;
			this.btnClose.Text = "Unknown tag";
			this.btnClose.UseVisualStyleBackColor = true;
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// CreateFunctionType1Form
			// 
			this.AcceptButton = this.btnAccept;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(504, 238);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.btnAccept);
			this.Controls.Add(this.groupBox3);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CreateFunctionType1Form";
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
}// end namespace
