/*
 * A modal form where the user picks two whole numbers inside a range the caller supplies, using
 * two spin boxes. The constructor builds the controls, limits both boxes to that range and starts
 * them at its two ends. The chosen numbers are copied into FirstValue and SecondValue only by the
 * OK handler, so after Cancel or closing the window both properties stay 0.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace App.Dialogs
{
	internal class RangeDialog : Form
	{
		// Fields
		private int firstValue;
		private int secondValue;
		private IContainer components;
		private NumericUpDown firstUpDown;
		private NumericUpDown secondUpDown;
		private Label firstLabel;
		private Label secondLabel;
		private Button okButton;
		private Button cancelButton;

		// Properties
		public int FirstValue
		{
			get
			{
				return this.firstValue;
			}
		}

		public int SecondValue
		{
			get
			{
				return this.secondValue;
			}
		}

		// Methods
		public RangeDialog(int minimum, int maximum)
		{
			this.InitializeComponent();
			this.firstUpDown.Minimum = new decimal(minimum);
			this.secondUpDown.Minimum = new decimal(minimum);
			this.firstUpDown.Maximum = new decimal(maximum);
			this.secondUpDown.Maximum = new decimal(maximum);
			// Value is assigned only after Minimum and Maximum, because a NumericUpDown rejects a
			// value outside its range. For example, minimum 1 and maximum 10 start the boxes at 1
			// and 10.
			this.firstUpDown.Value = new decimal(minimum);
			this.secondUpDown.Value = new decimal(maximum);
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			// The two numbers are returned as shown, and no order between them is enforced here.
			this.firstValue = (int)this.firstUpDown.Value;
			this.secondValue = (int)this.secondUpDown.Value;
			base.DialogResult = DialogResult.OK;
			base.Close();
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			base.DialogResult = DialogResult.Cancel;
			base.Close();
		}

		private void RangeDialog_Load(object sender, EventArgs e)
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.firstUpDown = new NumericUpDown();
			this.secondUpDown = new NumericUpDown();
			this.firstLabel = new Label();
			this.secondLabel = new Label();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.firstUpDown.BeginInit();
			this.secondUpDown.BeginInit();
			base.SuspendLayout();
			this.firstUpDown.Location = new Point(0x76, 13);
			this.firstUpDown.Name = MessageText.adm("ݗͭୱ৳౶");
			this.firstUpDown.Size = new Size(50, 20);
			this.firstUpDown.TabIndex = 0;
			this.secondUpDown.Location = new Point(0xe5, 13);
			this.secondUpDown.Name = MessageText.adm("ݗͭୱ৳ஷ");
			this.secondUpDown.Size = new Size(50, 20);
			this.secondUpDown.TabIndex = 1;
			this.firstLabel.AutoSize = true;
			this.firstLabel.Location = new Point(0x10, 13);
			this.firstLabel.Name = MessageText.adm("ݗͭୱ৳౶");
			this.firstLabel.Size = new Size(0x5e, 13);
			this.firstLabel.TabIndex = 2;
			this.firstLabel.Text = MessageText.adm("Ѯ٩ᑪᙬ❮⑰か㉴ 㡶㡘㹚㱜⹞㹠㹢㹤");
			this.secondLabel.AutoSize = true;
			this.secondLabel.Location = new Point(170, 13);
			this.secondLabel.Name = MessageText.adm("ݗͭୱ৳౶");
			this.secondLabel.Size = new Size(0x38, 13);
			this.secondLabel.TabIndex = 3;
			this.secondLabel.Text = MessageText.adm("ࡰᅲ™‸⍺ⅼ⁾⹀⹂");
			this.okButton.Location = new Point(0x71, 0x35);
			this.okButton.Name = MessageText.adm("ݗͭୱ৳౶");
			this.okButton.Size = new Size(0x4b, 0x17);
			this.okButton.TabIndex = 4;
			this.okButton.Text = MessageText.adm("ڬኮḰἲ็");
			this.okButton.Click += new EventHandler(this.okButton_Click);
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new Point(0xcc, 0x35);
			this.cancelButton.Name = MessageText.adm("ݗͭୱ৳౶");
			this.cancelButton.Size = new Size(0x4b, 0x17);
			this.cancelButton.TabIndex = 5;
			this.cancelButton.Text = MessageText.adm("ڬኮḰἼ౾ั");
			this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
			base.AcceptButton = this.okButton;
			base.AutoScaleBaseSize = new Size(5, 13);
			base.CancelButton = this.cancelButton;
			base.ClientSize = new Size(0x126, 0x5e);
			base.Controls.Add(this.cancelButton);
			base.Controls.Add(this.okButton);
			base.Controls.Add(this.secondLabel);
			base.Controls.Add(this.firstLabel);
			base.Controls.Add(this.secondUpDown);
			base.Controls.Add(this.firstUpDown);
			base.Name = MessageText.adm("྿̵ଷৱ౳ಷ");
			this.Text = MessageText.adm("ڬኮḰ἞౾ᵀ");
			base.Load += new EventHandler(this.RangeDialog_Load);
			this.firstUpDown.EndInit();
			this.secondUpDown.EndInit();
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
