namespace MaintenanceTool
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Asks the parking name and the technician before a scan. OK with both fields filled gives
    /// DialogResult.OK, Cancel gives DialogResult.Abort; OK with an empty field, or closing the window,
    /// gives Cancel, so MainForm asks again.
    /// </summary>
    public class QuestionForm : Form
    {
        private Label label1;
        private Label label2;
        public TextBox textBox_answer;
        public TextBox textBox_technicien;
        private Button button_ok;
        private Button button_cancel;

        public QuestionForm()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// button_ok has no DialogResult of its own; setting it here closes the modal dialog, with
        /// Cancel when a field is empty or only spaces.
        /// </summary>
        private void button_ok_Click(object sender, EventArgs e)
        {
            bool filled = this.textBox_answer.Text.Trim().Length > 0 && this.textBox_technicien.Text.Trim().Length > 0;
            base.DialogResult = filled ? DialogResult.OK : DialogResult.Cancel;
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.label2 = new Label();
            this.textBox_answer = new TextBox();
            this.textBox_technicien = new TextBox();
            this.button_ok = new Button();
            this.button_cancel = new Button();
            base.SuspendLayout();
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 15);
            this.label1.Name = "label1";
            this.label1.TabIndex = 0;
            this.label1.Text = "Parking name:";
            this.textBox_answer.Location = new Point(120, 12);
            this.textBox_answer.Name = "textBox_answer";
            this.textBox_answer.Size = new Size(200, 22);
            this.textBox_answer.TabIndex = 1;
            this.label2.AutoSize = true;
            this.label2.Location = new Point(12, 45);
            this.label2.Name = "label2";
            this.label2.TabIndex = 2;
            this.label2.Text = "Technician:";
            this.textBox_technicien.Location = new Point(120, 42);
            this.textBox_technicien.Name = "textBox_technicien";
            this.textBox_technicien.Size = new Size(200, 22);
            this.textBox_technicien.TabIndex = 3;
            this.button_ok.Location = new Point(140, 78);
            this.button_ok.Name = "button_ok";
            this.button_ok.Size = new Size(85, 28);
            this.button_ok.TabIndex = 4;
            this.button_ok.Text = "OK";
            this.button_ok.UseVisualStyleBackColor = true;
            this.button_ok.Click += new EventHandler(this.button_ok_Click);
            this.button_cancel.DialogResult = DialogResult.Abort;
            this.button_cancel.Location = new Point(235, 78);
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.Size = new Size(85, 28);
            this.button_cancel.TabIndex = 5;
            this.button_cancel.Text = "Cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            base.AcceptButton = this.button_ok;
            base.AutoScaleDimensions = new SizeF(8f, 16f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.CancelButton = this.button_cancel;
            base.ClientSize = new Size(334, 118);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.textBox_answer);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.textBox_technicien);
            base.Controls.Add(this.button_ok);
            base.Controls.Add(this.button_cancel);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "QuestionForm";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Scan information";
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
