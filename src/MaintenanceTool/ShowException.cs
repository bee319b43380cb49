/*
 * Callers fill this dialog with AppendLine, giving each line its own colour, and NewLine for blank
 * lines; OK closes it with DialogResult.OK and, as the accept button, also answers Enter.
 */
namespace MaintenanceTool
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Error dialog: coloured lines in a read-only text box and an OK button.
    /// </summary>
    public class ShowException : Form
    {
        private RichTextBox richTextBox_message;
        private Button button_ok;

        public ShowException()
        {
            this.InitializeComponent();
        }

        public void AppendLine(string text, Color color)
        {
            int start = this.richTextBox_message.TextLength;
            this.richTextBox_message.AppendText(text + Environment.NewLine);
            // start is read before appending, so with 12 characters present and the text "Disk
            // full" (9 characters) only characters 12 to 20 are recoloured, not the newline after
            // them.
            this.richTextBox_message.Select(start, text.Length);
            this.richTextBox_message.SelectionColor = color;
            this.richTextBox_message.Select(this.richTextBox_message.TextLength, 0);
        }

        public void NewLine()
        {
            this.richTextBox_message.AppendText(Environment.NewLine);
        }

        private void InitializeComponent()
        {
            this.richTextBox_message = new RichTextBox();
            this.button_ok = new Button();
            base.SuspendLayout();
            this.richTextBox_message.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left) | (AnchorStyles.Top | AnchorStyles.Right);
            this.richTextBox_message.BackColor = SystemColors.Window;
            this.richTextBox_message.Location = new Point(12, 12);
            this.richTextBox_message.Name = "richTextBox_message";
            this.richTextBox_message.ReadOnly = true;
            this.richTextBox_message.Size = new Size(460, 180);
            this.richTextBox_message.TabIndex = 0;
            this.richTextBox_message.Text = "";
            this.button_ok.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.button_ok.DialogResult = DialogResult.OK;
            this.button_ok.Location = new Point(387, 202);
            this.button_ok.Name = "button_ok";
            this.button_ok.Size = new Size(85, 28);
            this.button_ok.TabIndex = 1;
            this.button_ok.Text = "OK";
            this.button_ok.UseVisualStyleBackColor = true;
            base.AcceptButton = this.button_ok;
            base.AutoScaleDimensions = new SizeF(8f, 16f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(484, 242);
            base.Controls.Add(this.richTextBox_message);
            base.Controls.Add(this.button_ok);
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "ShowException";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Error";
            base.ResumeLayout(false);
        }
    }
}
