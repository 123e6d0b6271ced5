/*
 * Builds the fax dialog, which has a text box prefilled with the target number, a drop-down list
 * of caller IDs, and a label with a Browse button that records the chosen file. The caller IDs
 * come from QuavaNorFaxAPI.GetFaxNumbers for the skyDomain setting and are cached in the static
 * FAX_NUMBERS, so the first form fetches them and later forms reuse that list.
 * NumberForm.AddOkCancel supplies OK and Cancel, so the form closes with a DialogResult and the
 * caller reads the public fields afterwards.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace BellaRex
{
    /// <summary>
    /// Asks for what a fax needs: the number, the caller ID among the domain's fax numbers, and the
    /// file to send, whose full path fileLabel.Tag holds.
    /// </summary>
    public class FileSelectForm : Form
    {
        /// <summary>The domain's fax numbers, loaded once; login clears them.</summary>
        public static List<string> FAX_NUMBERS;

        public TextBox numberTextBox = new TextBox { Name = "numberTextBox", Location = new Point(80, 12), Width = 132 };
        public ComboBox callerIdComboBox = new ComboBox { Name = "callerIdComboBox", Location = new Point(80, 40), Width = 132, DropDownStyle = ComboBoxStyle.DropDownList };
        public Label fileLabel = new Label { Name = "fileLabel", Location = new Point(12, 72), Width = 120, Text = "No file" };

        public FileSelectForm(string number)
        {
            Text = "Fax";
            // A fetch happens only while the list is null, so it stays as loaded until something
            // sets it back to null, as the fax test does before checking it.
            if (FAX_NUMBERS == null)
                FAX_NUMBERS = new QuavaNorFaxAPI().GetFaxNumbers(Properties.Settings.Default.skyDomain);
            numberTextBox.Text = number;
            callerIdComboBox.DataSource = FAX_NUMBERS;
            var browse = new Button { Name = "browse", Text = "Browse...", Location = new Point(137, 68) };
            browse.Click += (sender, e) =>
            {
                using (var dialog = new OpenFileDialog())
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        fileLabel.Text = Path.GetFileName(dialog.FileName);
                        // Text shows only the file name, and Tag keeps the full path for sending.
                        // On Cancel neither changes, so Tag stays null and the label still reads
                        // "No file".
                        fileLabel.Tag = dialog.FileName;
                    }
                }
            };
            Controls.AddRange(new Control[] {
                new Label { Name = "numberLabel", Text = "Fax to", Location = new Point(12, 15), Width = 64 },
                new Label { Name = "callerIdLabel", Text = "Caller ID", Location = new Point(12, 43), Width = 64 },
                numberTextBox, callerIdComboBox, fileLabel, browse });
            NumberForm.AddOkCancel(this, 100);
        }
    }
}
