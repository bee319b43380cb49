namespace MaintenanceTool
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Stand-in for the sign-in service, which is not part of this code: the user picks the role.
    /// Administrator gives DialogResult.OK, Technician gives DialogResult.Yes, closing gives Cancel.
    /// </summary>
    public class Authentification : Form
    {
        private Label label1;
        private Button button_administrator;
        private Button button_technician;

        public Authentification()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Each button's DialogResult closes ShowDialog with that value, so the buttons need no
        /// click handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.button_administrator = new Button();
            this.button_technician = new Button();
            base.SuspendLayout();
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 15);
            this.label1.Name = "label1";
            this.label1.TabIndex = 0;
            this.label1.Text = "Sign in as:";
            this.button_administrator.DialogResult = DialogResult.OK;
            this.button_administrator.Location = new Point(12, 45);
            this.button_administrator.Name = "button_administrator";
            this.button_administrator.Size = new Size(130, 30);
            this.button_administrator.TabIndex = 1;
            this.button_administrator.Text = "Administrator";
            this.button_administrator.UseVisualStyleBackColor = true;
            this.button_technician.DialogResult = DialogResult.Yes;
            this.button_technician.Location = new Point(152, 45);
            this.button_technician.Name = "button_technician";
            this.button_technician.Size = new Size(130, 30);
            this.button_technician.TabIndex = 2;
            this.button_technician.Text = "Technician";
            this.button_technician.UseVisualStyleBackColor = true;
            base.AutoScaleDimensions = new SizeF(8f, 16f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(294, 90);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.button_administrator);
            base.Controls.Add(this.button_technician);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "Authentification";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Sign in";
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
