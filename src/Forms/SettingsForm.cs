/*
 * Shows the stored folder, language and theme values in a dialog, lets the user edit them, and
 * writes them back through the AppSettings singleton. Load fills both combo boxes from the stored
 * codes, and ApplyLocalization later rebuilds them with translated text while keeping the selected
 * index. Each combo has its own switch that maps an index to a stored code, and these switches
 * must stay in step with the order of the items. The _isInitializing flag keeps selections made in
 * code from running the preview handlers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CosmosVirtualPrinter.Localization;

namespace CosmosVirtualPrinter.Forms
{
   /// <summary>
   /// Settings dialog. Language and theme choices are written to AppSettings as soon as they
   /// change, and Cancel or the close box undoes them by reloading the stored settings.
   /// </summary>
   public class SettingsForm : Form
   {
      /// <summary>
      /// True while code fills or selects combo items. Setting SelectedIndex raises
      /// SelectedIndexChanged, and without this guard every refill would write to AppSettings and
      /// run ApplyLocalization again.
      /// </summary>
      private bool _isInitializing;

      public SettingsForm()
      {
         InitializeComponent();
      }

      private void SettingsForm_Load(object sender, EventArgs e)
      {
         // Raised before any SelectedIndex assignment, so that loading the stored values is not
         // treated as a user change.
         _isInitializing = true;
         try
         {
            ThemeManager.ApplyTheme(this);

            // Populate from current settings
            this.txtRootFolder.Text = AppSettings.Instance.RootFolder;
            this.txtSubFolderList.Text = AppSettings.Instance.SubFolderList;

            // Language combo
            this.cboLanguage.Items.Clear();
            this.cboLanguage.Items.Add(Strings.Get("LangDefault"));
            this.cboLanguage.Items.Add(Strings.Get("LangEnglish"));
            this.cboLanguage.Items.Add(Strings.Get("LangFrench"));
            this.cboLanguage.Items.Add(Strings.Get("LangSpanish"));

            // Item order is Default, EN, FR, ES. Any other code, including "Default", selects
            // index 0.
            switch (AppSettings.Instance.Language)
            {
               case "EN":
                  this.cboLanguage.SelectedIndex = 1;
                  break;
               case "FR":
                  this.cboLanguage.SelectedIndex = 2;
                  break;
               case "ES":
                  this.cboLanguage.SelectedIndex = 3;
                  break;
               default:
                  this.cboLanguage.SelectedIndex = 0;
                  break;
            }

            // Theme combo
            this.cboTheme.Items.Clear();
            this.cboTheme.Items.Add(Strings.Get("ThemeDefault"));
            this.cboTheme.Items.Add(Strings.Get("ThemeLight"));
            this.cboTheme.Items.Add(Strings.Get("ThemeDark"));

            // Any theme string other than "Light" or "Dark" falls back to index 0.
            switch (AppSettings.Instance.Theme)
            {
               case "Light":
                  this.cboTheme.SelectedIndex = 1;
                  break;
               case "Dark":
                  this.cboTheme.SelectedIndex = 2;
                  break;
               default:
                  this.cboTheme.SelectedIndex = 0;
                  break;
            }
         }
         finally
         {
            // Cleared in finally, so a throw while filling the combos cannot leave the preview
            // handlers switched off.
            _isInitializing = false;
         }

         // Runs after the flag is cleared because it sets and clears the flag itself. It also
         // rebuilds both combos a second time with the current translations.
         ApplyLocalization();
      }

      private void ApplyLocalization()
      {
         this.Text = Strings.Get("Settings");
         this.lblRootFolder.Text = Strings.Get("RootFolder") + ":";
         this.lblSubFolderList.Text = Strings.Get("SubFolderList") + ":";
         this.lblLanguage.Text = Strings.Get("Language") + ":";
         this.lblTheme.Text = Strings.Get("Theme") + ":";
         this.btnBrowse.Text = Strings.Get("Browse");
         this.btnSave.Text = Strings.Get("Save");
         this.btnCancel.Text = Strings.Get("Cancel");

         // Refresh combo box items with localized text
         _isInitializing = true;
         try
         {
            // The index is read before Clear, which resets SelectedIndex to -1. For example,
            // Spanish at index 3 is selected again after its item text is replaced.
            int langIdx = this.cboLanguage.SelectedIndex;
            this.cboLanguage.Items.Clear();
            this.cboLanguage.Items.Add(Strings.Get("LangDefault"));
            this.cboLanguage.Items.Add(Strings.Get("LangEnglish"));
            this.cboLanguage.Items.Add(Strings.Get("LangFrench"));
            this.cboLanguage.Items.Add(Strings.Get("LangSpanish"));
            // A combo that had no selection (-1) stays unselected instead of throwing on an
            // out-of-range index.
            if (langIdx >= 0 && langIdx < this.cboLanguage.Items.Count)
            {
               this.cboLanguage.SelectedIndex = langIdx;
            }

            int themeIdx = this.cboTheme.SelectedIndex;
            this.cboTheme.Items.Clear();
            this.cboTheme.Items.Add(Strings.Get("ThemeDefault"));
            this.cboTheme.Items.Add(Strings.Get("ThemeLight"));
            this.cboTheme.Items.Add(Strings.Get("ThemeDark"));
            if (themeIdx >= 0 && themeIdx < this.cboTheme.Items.Count)
            {
               this.cboTheme.SelectedIndex = themeIdx;
            }
         }
         finally
         {
            _isInitializing = false;
         }
      }

      /// <summary>
      /// Reverses the language switch in Load. Index 0 and -1, meaning no selection, both give
      /// "Default".
      /// </summary>
      private string GetLanguageCodeFromIndex(int index)
      {
         switch (index)
         {
            case 1: return "EN";
            case 2: return "FR";
            case 3: return "ES";
            default: return "Default";
         }
      }

      private void cboLanguage_SelectedIndexChanged(object sender, EventArgs e)
      {
         if (_isInitializing) return;

         // Preview the language change immediately
         AppSettings.Instance.Language = GetLanguageCodeFromIndex(this.cboLanguage.SelectedIndex);
         // The language setting is written before the texts are read again with Strings.Get.
         ApplyLocalization();
      }

      private void cboTheme_SelectedIndexChanged(object sender, EventArgs e)
      {
         if (_isInitializing) return;

         // Preview the theme change immediately
         string theme;
         // Uses the same index-to-theme mapping as btnSave_Click and the theme switch in Load.
         switch (this.cboTheme.SelectedIndex)
         {
            case 1: theme = "Light"; break;
            case 2: theme = "Dark"; break;
            default: theme = "Default"; break;
         }
         AppSettings.Instance.Theme = theme;
         ThemeManager.ApplyTheme(this);
      }

      private void btnBrowse_Click(object sender, EventArgs e)
      {
         using (FolderBrowserDialog dlg = new FolderBrowserDialog())
         {
            dlg.Description = Strings.Get("RootFolder");
            dlg.ShowNewFolderButton = true;
            // The dialog opens at the current folder only when one is set. The text box is
            // read-only, so this dialog is the only way to change it.
            if (!string.IsNullOrEmpty(this.txtRootFolder.Text))
            {
               dlg.SelectedPath = this.txtRootFolder.Text;
            }

            // Cancelling the folder dialog leaves the current text unchanged.
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
               this.txtRootFolder.Text = dlg.SelectedPath;
            }
         }
      }

      private void btnSave_Click(object sender, EventArgs e)
      {
         // Values are trimmed, so stray spaces or trailing blank lines are not stored.
         AppSettings.Instance.RootFolder = this.txtRootFolder.Text.Trim();
         AppSettings.Instance.SubFolderList = this.txtSubFolderList.Text.Trim();
         AppSettings.Instance.Language = GetLanguageCodeFromIndex(this.cboLanguage.SelectedIndex);

         switch (this.cboTheme.SelectedIndex)
         {
            case 1: AppSettings.Instance.Theme = "Light"; break;
            case 2: AppSettings.Instance.Theme = "Dark"; break;
            default: AppSettings.Instance.Theme = "Default"; break;
         }

         // Writing the values to AppSettings alone does not persist them; Save is what makes them
         // stick.
         AppSettings.Instance.Save();
         // The result is set before Close, so FormClosed sees OK and does not reload over the
         // saved values.
         this.DialogResult = DialogResult.OK;
         this.Close();
      }

      private void btnCancel_Click(object sender, EventArgs e)
      {
         // Revert preview changes by reloading the stored settings
         AppSettings.Load();
         // FormClosed reloads the settings a second time, because the result here is not OK.
         this.DialogResult = DialogResult.Cancel;
         this.Close();
      }

      private void SettingsForm_FormClosed(object sender, FormClosedEventArgs e)
      {
         // The title-bar close box returns Cancel without btnCancel_Click, so the preview is
         // undone here too.
         if (this.DialogResult != DialogResult.OK)
         {
            // Restores the stored language and theme that the preview handlers overwrote.
            AppSettings.Load();
         }
      }

      #region Designer Generated Code
      private System.ComponentModel.IContainer components = null;
      private System.Windows.Forms.Label lblRootFolder;
      private System.Windows.Forms.TextBox txtRootFolder;
      private System.Windows.Forms.Button btnBrowse;
      private System.Windows.Forms.Label lblSubFolderList;
      private System.Windows.Forms.TextBox txtSubFolderList;
      private System.Windows.Forms.Label lblLanguage;
      private System.Windows.Forms.ComboBox cboLanguage;
      private System.Windows.Forms.Label lblTheme;
      private System.Windows.Forms.ComboBox cboTheme;
      private System.Windows.Forms.Button btnSave;
      private System.Windows.Forms.Button btnCancel;

      /// <summary>
      /// Disposes the component container only on an explicit dispose, not from the finalizer.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// DropDownList blocks typed text, so SelectedIndex always matches one of the items. The
      /// label and button texts set here are replaced by ApplyLocalization when the form loads.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         this.lblRootFolder = new System.Windows.Forms.Label();
         this.txtRootFolder = new System.Windows.Forms.TextBox();
         this.btnBrowse = new System.Windows.Forms.Button();
         this.lblSubFolderList = new System.Windows.Forms.Label();
         this.txtSubFolderList = new System.Windows.Forms.TextBox();
         this.lblLanguage = new System.Windows.Forms.Label();
         this.cboLanguage = new System.Windows.Forms.ComboBox();
         this.lblTheme = new System.Windows.Forms.Label();
         this.cboTheme = new System.Windows.Forms.ComboBox();
         this.btnSave = new System.Windows.Forms.Button();
         this.btnCancel = new System.Windows.Forms.Button();

         this.SuspendLayout();

         // lblRootFolder
         this.lblRootFolder.AutoSize = true;
         this.lblRootFolder.Location = new System.Drawing.Point(20, 20);
         this.lblRootFolder.Name = "lblRootFolder";
         this.lblRootFolder.Text = "Root folder:";

         // txtRootFolder
         this.txtRootFolder.Location = new System.Drawing.Point(20, 40);
         this.txtRootFolder.Name = "txtRootFolder";
         this.txtRootFolder.Size = new System.Drawing.Size(280, 23);
         this.txtRootFolder.ReadOnly = true;

         // btnBrowse
         this.btnBrowse.Location = new System.Drawing.Point(310, 39);
         this.btnBrowse.Name = "btnBrowse";
         this.btnBrowse.Size = new System.Drawing.Size(80, 25);
         this.btnBrowse.Text = "Browse...";
         this.btnBrowse.UseVisualStyleBackColor = true;
         this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);

         // lblSubFolderList
         this.lblSubFolderList.AutoSize = true;
         this.lblSubFolderList.Location = new System.Drawing.Point(20, 80);
         this.lblSubFolderList.Name = "lblSubFolderList";
         this.lblSubFolderList.Text = "Sub-folder list:";

         // txtSubFolderList
         this.txtSubFolderList.Location = new System.Drawing.Point(20, 100);
         this.txtSubFolderList.Name = "txtSubFolderList";
         this.txtSubFolderList.Size = new System.Drawing.Size(370, 60);
         this.txtSubFolderList.Multiline = true;
         this.txtSubFolderList.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;

         // lblLanguage
         this.lblLanguage.AutoSize = true;
         this.lblLanguage.Location = new System.Drawing.Point(20, 175);
         this.lblLanguage.Name = "lblLanguage";
         this.lblLanguage.Text = "Language:";

         // cboLanguage
         this.cboLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.cboLanguage.Location = new System.Drawing.Point(20, 195);
         this.cboLanguage.Name = "cboLanguage";
         this.cboLanguage.Size = new System.Drawing.Size(175, 23);
         this.cboLanguage.SelectedIndexChanged += new System.EventHandler(this.cboLanguage_SelectedIndexChanged);

         // lblTheme
         this.lblTheme.AutoSize = true;
         this.lblTheme.Location = new System.Drawing.Point(210, 175);
         this.lblTheme.Name = "lblTheme";
         this.lblTheme.Text = "Theme:";

         // cboTheme
         this.cboTheme.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.cboTheme.Location = new System.Drawing.Point(210, 195);
         this.cboTheme.Name = "cboTheme";
         this.cboTheme.Size = new System.Drawing.Size(180, 23);
         this.cboTheme.SelectedIndexChanged += new System.EventHandler(this.cboTheme_SelectedIndexChanged);

         // btnSave
         this.btnSave.Location = new System.Drawing.Point(210, 240);
         this.btnSave.Name = "btnSave";
         this.btnSave.Size = new System.Drawing.Size(85, 30);
         this.btnSave.Text = "Save";
         this.btnSave.UseVisualStyleBackColor = true;
         this.btnSave.Click += new System.EventHandler(this.btnSave_Click);

         // btnCancel
         this.btnCancel.Location = new System.Drawing.Point(305, 240);
         this.btnCancel.Name = "btnCancel";
         this.btnCancel.Size = new System.Drawing.Size(85, 30);
         this.btnCancel.Text = "Cancel";
         this.btnCancel.UseVisualStyleBackColor = true;
         this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);

         // SettingsForm
         this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.ClientSize = new System.Drawing.Size(410, 285);
         this.Controls.Add(this.lblRootFolder);
         this.Controls.Add(this.txtRootFolder);
         this.Controls.Add(this.btnBrowse);
         this.Controls.Add(this.lblSubFolderList);
         this.Controls.Add(this.txtSubFolderList);
         this.Controls.Add(this.lblLanguage);
         this.Controls.Add(this.cboLanguage);
         this.Controls.Add(this.lblTheme);
         this.Controls.Add(this.cboTheme);
         this.Controls.Add(this.btnSave);
         this.Controls.Add(this.btnCancel);
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "SettingsForm";
         this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
         this.Text = "Settings";
         this.Load += new System.EventHandler(this.SettingsForm_Load);
         this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SettingsForm_FormClosed);

         this.ResumeLayout(false);
         this.PerformLayout();
      }
      #endregion
   }
}
