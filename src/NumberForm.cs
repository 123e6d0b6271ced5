using System.Drawing;
using System.Windows.Forms;

namespace BellaRex
{
    /// <summary>
    /// Shows the number about to be called, with OK and Cancel. The number can be edited only while
    /// the Call Edit Prompt toggle is on.
    /// </summary>
    public class NumberForm : Form
    {
        public TextBox numberTextBox = new TextBox { Name = "numberTextBox", Location = new Point(12, 12), Width = 200 };

        public NumberForm(string number)
        {
            Text = "Call";
            numberTextBox.Text = number;
            numberTextBox.ReadOnly = !Properties.Settings.Default.skyEnableCallEdit;
            Controls.Add(numberTextBox);
            AddOkCancel(this, 44);
        }

        internal static void AddOkCancel(Form form, int top)
        {
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(56, top) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(137, top) };
            form.Controls.AddRange(new Control[] { ok, cancel });
            form.AcceptButton = ok;
            form.CancelButton = cancel;
            form.ClientSize = new Size(224, top + 34);
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
        }
    }
}
