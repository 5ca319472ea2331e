/*
 * A Windows Forms dialog that only works out where a PDF should go; it writes no file itself. The
 * path is built from the root folder in AppSettings, a main folder chosen from the root's
 * subdirectories, a typed folder name, a sub-folder from a semicolon list, and a filename. Load
 * opens the settings dialog first if the root is missing, then fills the lists and restores the
 * last choices. SavePDF joins the parts, creates the directory, stores the result in
 * OutputFilePath, persists the choices and closes with OK. Enter in the folder box saves unless
 * TextChanged has flagged that autocomplete just supplied the text.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CosmosVirtualPrinter.Localization;

namespace CosmosVirtualPrinter.Forms
{
    public class Page2PDFForm : Form
    {
        /// <summary>
        /// Null until SavePDF succeeds, and it is set right before the dialog closes with OK, so
        /// callers should read OutputFilePath only after an OK result.
        /// </summary>
        private string _outputFilePath;
        /// <summary>
        /// True while txtFolder's text appears to come from autocomplete. The next Enter in
        /// txtFolder only clears it instead of saving.
        /// </summary>
        private bool _autocompleteJustSelected;

        public string OutputFilePath => _outputFilePath;

        public Page2PDFForm()
        {
            InitializeComponent();
        }

        private void Page2PDFForm_Load(object sender, EventArgs e)
        {
            ThemeManager.ApplyTheme(this);

            // Settings open before the lists are filled so that a newly chosen root is used.
            // OpenSettings also repopulates, so in this case population runs twice.
            if (string.IsNullOrEmpty(AppSettings.Instance.RootFolder) ||
                !Directory.Exists(AppSettings.Instance.RootFolder))
            {
                OpenSettings();
            }

            ApplyLocalization();
            // This order matters because RestoreLastSelections can only select names that are
            // already in the lists.
            PopulateMainFolders();
            PopulateSubFolders();
            RestoreLastSelections();
            // The default name is "print_" plus year-month-day, an underscore and 24-hour
            // hours.minutes.seconds. Dots replace colons, which Windows forbids in file names.
            txtFilename.Text = "print_" + DateTime.Now.ToString("yyyy-MM-dd_HH.mm.ss");
            ActiveControl = txtFolder;
        }

        private void ApplyLocalization()
        {
            Text = "Page2PDF";
            lblMainFolder.Text = Strings.Get("MainFolder") + ":";
            lblFolder.Text = Strings.Get("Folder") + ":";
            lblSubFolder.Text = Strings.Get("SubFolder") + ":";
            lblFilename.Text = Strings.Get("Filename") + ":";
            btnPDF.Text = "PDF";
            toolTipSettings.SetToolTip(btnSettings, Strings.Get("Settings"));
        }

        private void PopulateMainFolders()
        {
            cboMainFolder.Items.Clear();
            string rootFolder = AppSettings.Instance.RootFolder;
            if (!string.IsNullOrEmpty(rootFolder) && Directory.Exists(rootFolder))
            {
                try
                {
                    // Only the names of immediate subdirectories are listed, sorted with the
                    // default string comparer. Any IO or access error leaves the list empty.
                    string[] subDirs = Directory.GetDirectories(rootFolder)
                        .Select(d => Path.GetFileName(d))
                        .OrderBy(d => d)
                        .ToArray();
                    cboMainFolder.Items.AddRange(subDirs);
                }
                catch
                {
                }
            }
        }

        private void PopulateSubFolders()
        {
            cboSubFolder.Items.Clear();
            string subFolderList = AppSettings.Instance.SubFolderList;
            if (!string.IsNullOrEmpty(subFolderList))
            {
                // For "Scans; Invoices;;  ;Misc", RemoveEmptyEntries drops the "" between ";;",
                // but "  " survives until Trim. That is why the Where filter is needed; the result
                // is Scans, Invoices, Misc.
                string[] parts = subFolderList.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => s.Trim())
                    .Where(s => !string.IsNullOrEmpty(s))
                    .ToArray();
                cboSubFolder.Items.AddRange(parts);
            }
            // With no entries, SelectedIndex stays -1 and SavePDF treats the sub-folder as empty.
            if (cboSubFolder.Items.Count > 0)
            {
                cboSubFolder.SelectedIndex = 0;
            }
        }

        private void RestoreLastSelections()
        {
            if (!string.IsNullOrEmpty(AppSettings.Instance.LastMainFolder))
            {
                // FindStringExact ignores case. A saved name that no longer exists gives -1 and
                // falls through to the default below.
                int idx = cboMainFolder.FindStringExact(AppSettings.Instance.LastMainFolder);
                if (idx >= 0) cboMainFolder.SelectedIndex = idx;
            }
            if (cboMainFolder.SelectedIndex < 0 && cboMainFolder.Items.Count > 0)
            {
                cboMainFolder.SelectedIndex = 0;
            }
            if (!string.IsNullOrEmpty(AppSettings.Instance.LastFolder))
            {
                // Assigning Text raises TextChanged, which can set the flag before the next line
                // clears it.
                txtFolder.Text = AppSettings.Instance.LastFolder;
                // Restored text matches a suggestion but none was accepted, so the first Enter saves.
                _autocompleteJustSelected = false;
            }
            if (!string.IsNullOrEmpty(AppSettings.Instance.LastSubFolder))
            {
                int idx = cboSubFolder.FindStringExact(AppSettings.Instance.LastSubFolder);
                if (idx >= 0) cboSubFolder.SelectedIndex = idx;
            }
        }

        private void cboMainFolder_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateFolderAutocomplete();
        }

        private void UpdateFolderAutocomplete()
        {
            AutoCompleteStringCollection suggestions = new AutoCompleteStringCollection();
            string rootFolder = AppSettings.Instance.RootFolder;
            // This is null when nothing is selected, which leaves the suggestion list empty.
            string selectedMainFolder = cboMainFolder.SelectedItem as string;

            if (!string.IsNullOrEmpty(rootFolder) && !string.IsNullOrEmpty(selectedMainFolder))
            {
                string basePath = Path.Combine(rootFolder, selectedMainFolder);
                if (Directory.Exists(basePath))
                {
                    try
                    {
                        string[] subDirs = Directory.GetDirectories(basePath)
                            .Select(d => Path.GetFileName(d))
                            .OrderBy(d => d)
                            .ToArray();
                        suggestions.AddRange(subDirs);
                    }
                    catch
                    {
                    }
                }
            }

            // A fresh collection replaces the previous suggestions entirely, so stale names from
            // another main folder never remain.
            txtFolder.AutoCompleteCustomSource = suggestions;
            txtFolder.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            txtFolder.AutoCompleteSource = AutoCompleteSource.CustomSource;
        }

        private void btnPDF_Click(object sender, EventArgs e)
        {
            SavePDF();
        }

        private void SavePDF()
        {
            string rootFolder = AppSettings.Instance.RootFolder;
            if (string.IsNullOrEmpty(rootFolder) || !Directory.Exists(rootFolder))
            {
                MessageBox.Show(Strings.Get("ErrorNoRootFolder"), "Page2PDF", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // A combo with no selection yields "", and that path segment is then skipped below.
            string mainFolder = cboMainFolder.SelectedItem as string ?? "";
            string folder = txtFolder.Text.Trim();
            string subFolder = cboSubFolder.SelectedItem as string ?? "";
            string filename = txtFilename.Text.Trim();

            // A blank filename gets a timestamp taken at save time, not at load time.
            if (string.IsNullOrEmpty(filename))
            {
                filename = "print_" + DateTime.Now.ToString("yyyy-MM-dd_HH.mm.ss");
            }
            // "report" becomes "report.pdf", while "Report.PDF" is kept unchanged because the
            // comparison ignores case.
            if (!filename.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
            {
                filename += ".pdf";
            }

            // With root C:\Out, main "Clients", folder "Acme" and sub "Scans", the directory
            // becomes C:\Out\Clients\Acme\Scans. Empty parts are simply omitted.
            string directory = rootFolder;
            if (!string.IsNullOrEmpty(mainFolder))
            {
                directory = Path.Combine(directory, mainFolder);
            }
            if (!string.IsNullOrEmpty(folder))
            {
                directory = Path.Combine(directory, folder);
            }
            if (!string.IsNullOrEmpty(subFolder))
            {
                directory = Path.Combine(directory, subFolder);
            }

            try
            {
                // CreateDirectory also creates any missing intermediate levels, such as a new
                // typed folder.
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(Strings.Get("ErrorCreateDirectory") + "\n" + ex.Message, "Page2PDF", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Only the path is recorded here; no file is created.
            _outputFilePath = Path.Combine(directory, filename);

            // Choices are persisted only after the directory exists, so a failed attempt does not
            // overwrite the last saved selections.
            AppSettings.Instance.LastMainFolder = mainFolder;
            AppSettings.Instance.LastFolder = folder;
            AppSettings.Instance.LastSubFolder = subFolder;
            AppSettings.Instance.Save();

            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnSettings_Click(object sender, EventArgs e)
        {
            OpenSettings();
        }

        private void OpenSettings()
        {
            // The settings dialog's result is ignored, and the form is refreshed either way.
            using (SettingsForm settingsForm = new SettingsForm())
            {
                settingsForm.ShowDialog(this);
            }
            // Settings may have changed the theme, language, root or sub-folder list, so every
            // derived part of the form is rebuilt.
            ThemeManager.ApplyTheme(this);
            ApplyLocalization();
            PopulateMainFolders();
            PopulateSubFolders();
            RestoreLastSelections();
            // Suggestions are rebuilt explicitly so they match the possibly changed root even if
            // no selection change event ran.
            UpdateFolderAutocomplete();
        }

        private void txtFolder_KeyDown(object sender, KeyEventArgs e)
        {
            // Keys.Return and Keys.Enter are the same value.
            if (e.KeyCode == Keys.Return)
            {
                // If an autocomplete suggestion was just accepted with Enter, suppress
                // this Enter — the second Enter (without autocomplete active) will save.
                if (_autocompleteJustSelected)
                {
                    _autocompleteJustSelected = false;
                    // Suppressing the key press stops the Enter from reaching the text box as
                    // input.
                    e.SuppressKeyPress = true;
                    return;
                }
                e.SuppressKeyPress = true;
                SavePDF();
            }
        }

        private void txtFolder_TextChanged(object sender, EventArgs e)
        {
            // AutoCompleteMode.SuggestAppend/CustomSource sets SelectionLength > 0
            // when it appends a suggestion as you type (before Enter is pressed).
            // Detect this to know autocomplete is active.
            if (txtFolder.SelectionLength > 0 && txtFolder.SelectionStart < txtFolder.Text.Length)
            {
                _autocompleteJustSelected = true;
            }
            else if (txtFolder.AutoCompleteCustomSource != null &&
                     txtFolder.AutoCompleteCustomSource.Count > 0 &&
                     txtFolder.AutoCompleteCustomSource.Contains(txtFolder.Text))
            {
                // User navigated to a suggestion via arrow keys — no selection but text matches
                _autocompleteJustSelected = true;
            }
            else
            {
                // Any typed text that matches no suggestion clears the flag, so the next Enter
                // saves.
                _autocompleteJustSelected = false;
            }
        }

        /// <summary>
        /// Unlike the folder box, Enter here always saves, because this box has no autocomplete.
        /// </summary>
        private void txtFilename_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                e.SuppressKeyPress = true;
                SavePDF();
            }
        }

        /// <summary>
        /// Disposing the designer container also disposes the tooltip created with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblMainFolder;
        private System.Windows.Forms.ComboBox cboMainFolder;
        private System.Windows.Forms.Label lblFolder;
        private System.Windows.Forms.TextBox txtFolder;
        private System.Windows.Forms.Label lblSubFolder;
        private System.Windows.Forms.ComboBox cboSubFolder;
        private System.Windows.Forms.Label lblFilename;
        private System.Windows.Forms.TextBox txtFilename;
        private System.Windows.Forms.Button btnPDF;
        private System.Windows.Forms.Button btnSettings;
        private System.Windows.Forms.ToolTip toolTipSettings;

        /// <summary>
        /// The form is a fixed, topmost, centered dialog. Its icon is loaded from favicon.ico
        /// beside the executing assembly, and any failure there is ignored.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblMainFolder = new System.Windows.Forms.Label();
            this.cboMainFolder = new System.Windows.Forms.ComboBox();
            this.lblFolder = new System.Windows.Forms.Label();
            this.txtFolder = new System.Windows.Forms.TextBox();
            this.lblSubFolder = new System.Windows.Forms.Label();
            this.cboSubFolder = new System.Windows.Forms.ComboBox();
            this.lblFilename = new System.Windows.Forms.Label();
            this.txtFilename = new System.Windows.Forms.TextBox();
            this.btnPDF = new System.Windows.Forms.Button();
            this.btnSettings = new System.Windows.Forms.Button();
            this.toolTipSettings = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();

            // lblMainFolder
            this.lblMainFolder.AutoSize = true;
            this.lblMainFolder.Location = new System.Drawing.Point(20, 20);
            this.lblMainFolder.Name = "lblMainFolder";
            this.lblMainFolder.Size = new System.Drawing.Size(80, 15);
            this.lblMainFolder.Text = "Main Folder:";

            // cboMainFolder
            this.cboMainFolder.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboMainFolder.Location = new System.Drawing.Point(20, 40);
            this.cboMainFolder.Name = "cboMainFolder";
            this.cboMainFolder.Size = new System.Drawing.Size(340, 23);
            this.cboMainFolder.SelectedIndexChanged += new System.EventHandler(this.cboMainFolder_SelectedIndexChanged);

            // lblFolder
            this.lblFolder.AutoSize = true;
            this.lblFolder.Location = new System.Drawing.Point(20, 75);
            this.lblFolder.Name = "lblFolder";
            this.lblFolder.Size = new System.Drawing.Size(50, 15);
            this.lblFolder.Text = "Folder:";

            // txtFolder
            this.txtFolder.Location = new System.Drawing.Point(20, 95);
            this.txtFolder.Name = "txtFolder";
            this.txtFolder.Size = new System.Drawing.Size(340, 23);
            this.txtFolder.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.txtFolder.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.txtFolder.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtFolder_KeyDown);
            this.txtFolder.TextChanged += new System.EventHandler(this.txtFolder_TextChanged);

            // lblSubFolder
            this.lblSubFolder.AutoSize = true;
            this.lblSubFolder.Location = new System.Drawing.Point(20, 130);
            this.lblSubFolder.Name = "lblSubFolder";
            this.lblSubFolder.Size = new System.Drawing.Size(70, 15);
            this.lblSubFolder.Text = "Sub-folder:";

            // cboSubFolder
            this.cboSubFolder.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboSubFolder.Location = new System.Drawing.Point(20, 150);
            this.cboSubFolder.Name = "cboSubFolder";
            this.cboSubFolder.Size = new System.Drawing.Size(340, 23);

            // lblFilename
            this.lblFilename.AutoSize = true;
            this.lblFilename.Location = new System.Drawing.Point(20, 185);
            this.lblFilename.Name = "lblFilename";
            this.lblFilename.Size = new System.Drawing.Size(60, 15);
            this.lblFilename.Text = "Filename:";

            // txtFilename
            this.txtFilename.Location = new System.Drawing.Point(20, 205);
            this.txtFilename.Name = "txtFilename";
            this.txtFilename.Size = new System.Drawing.Size(340, 23);
            this.txtFilename.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtFilename_KeyDown);

            // btnPDF
            this.btnPDF.Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.btnPDF.Location = new System.Drawing.Point(20, 245);
            this.btnPDF.Name = "btnPDF";
            this.btnPDF.Size = new System.Drawing.Size(340, 55);
            this.btnPDF.Text = "PDF";
            this.btnPDF.UseVisualStyleBackColor = true;
            this.btnPDF.Click += new System.EventHandler(this.btnPDF_Click);

            // btnSettings
            this.btnSettings.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.btnSettings.Location = new System.Drawing.Point(335, 310);
            this.btnSettings.Name = "btnSettings";
            this.btnSettings.Size = new System.Drawing.Size(30, 30);
            this.btnSettings.Text = "⚙";
            this.btnSettings.UseVisualStyleBackColor = true;
            this.btnSettings.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSettings.FlatAppearance.BorderSize = 0;
            this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);

            // Page2PDFForm
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(385, 350);
            this.Controls.Add(this.lblMainFolder);
            this.Controls.Add(this.cboMainFolder);
            this.Controls.Add(this.lblFolder);
            this.Controls.Add(this.txtFolder);
            this.Controls.Add(this.lblSubFolder);
            this.Controls.Add(this.cboSubFolder);
            this.Controls.Add(this.lblFilename);
            this.Controls.Add(this.txtFilename);
            this.Controls.Add(this.btnPDF);
            this.Controls.Add(this.btnSettings);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Page2PDFForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Page2PDF";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.Page2PDFForm_Load);
            try
            {
                string iconPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "favicon.ico");
                if (System.IO.File.Exists(iconPath))
                {
                    this.Icon = new System.Drawing.Icon(iconPath);
                }
            }
            catch
            {
            }
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
