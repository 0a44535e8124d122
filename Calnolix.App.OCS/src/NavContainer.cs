using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Calnolix.App.OCS {
	/// <summary>
	/// Panel with a header and a footer.
	/// </summary>
	internal class NavContainer : Panel
	{
		private PanelHeader pHead;
		private PanelFooter pFoot;
		
		/// <summary>
		/// The header and footer are added after InitializeComponent has created them, otherwise
		/// Controls.Add would receive null.
		/// </summary>
		public NavContainer() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.Controls.Add(pHead);
			this.Controls.Add(pFoot);
		}
		[System.ComponentModel.Browsable(true)]
		public string Text {
			get { return pHead.Text; }
			set { pHead.Text = value; }
		}
		[System.ComponentModel.Browsable(true)]
		public PanelFooter Foot {
			get { return pFoot; }
			set { pFoot = value; }
		}

		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pHead = new Calnolix.App.OCS.PanelHeader();
			this.pFoot = new Calnolix.App.OCS.PanelFooter();
			this.SuspendLayout();
			// 
			// pHead
			// 
			this.pHead.Dock = System.Windows.Forms.DockStyle.Top;
			this.pHead.Location = new System.Drawing.Point(0, 0);
			this.pHead.Name = "pHead";
			this.pHead.Size = new System.Drawing.Size(200, 25);
			this.pHead.TabIndex = 0;
			// 
			// pFoot
			// 
			this.pFoot.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pFoot.Location = new System.Drawing.Point(0, 0);
			this.pFoot.Name = "pFoot";
			this.pFoot.Size = new System.Drawing.Size(200, 35);
			this.pFoot.TabIndex = 0;
			
			// 
			// NavContainer Overall
			// 
			this.Size = new System.Drawing.Size(200, 60);
			this.Cursor = Cursors.Default;
			this.Margin = new Padding(0);
			
			this.ResumeLayout(false);

		}
	}
}
