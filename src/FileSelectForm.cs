using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace BellaRex
{
    /// <summary>
    /// Asks for what a fax needs: the number, the caller ID among the domain's fax numbers, and the
    /// file to send, whose full path label3.Tag holds.
    /// </summary>
    public class FileSelectForm : Form
    {
        /// <summary>The domain's fax numbers, loaded once; login clears them.</summary>
        public static List<string> FAX_NUMBERS;

        public TextBox textBox1 = new TextBox { Name = "textBox1", Location = new Point(80, 12), Width = 132 };
        public ComboBox comboBox1 = new ComboBox { Name = "comboBox1", Location = new Point(80, 40), Width = 132, DropDownStyle = ComboBoxStyle.DropDownList };
        public Label label3 = new Label { Name = "label3", Location = new Point(12, 72), Width = 120, Text = "No file" };

        public FileSelectForm(string number)
        {
            Text = "Fax";
            if (FAX_NUMBERS == null)
                FAX_NUMBERS = new QuavaNorFaxAPI2().GetFaxNumbers(Properties.Settings.Default.skyDomain);
            textBox1.Text = number;
            comboBox1.DataSource = FAX_NUMBERS;
            var browse = new Button { Name = "browse", Text = "Browse...", Location = new Point(137, 68) };
            browse.Click += (sender, e) =>
            {
                using (var dialog = new OpenFileDialog())
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        label3.Text = Path.GetFileName(dialog.FileName);
                        label3.Tag = dialog.FileName;
                    }
                }
            };
            Controls.AddRange(new Control[] {
                new Label { Name = "label1", Text = "Fax to", Location = new Point(12, 15), Width = 64 },
                new Label { Name = "label2", Text = "Caller ID", Location = new Point(12, 43), Width = 64 },
                textBox1, comboBox1, label3, browse });
            NumberForm.AddOkCancel(this, 100);
        }
    }
}
