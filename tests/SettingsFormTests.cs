using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CosmosVirtualPrinter.Localization;
using Xunit;

namespace CosmosVirtualPrinter.Tests
{
    public class SettingsFormTests : FormTest
    {
        [Fact]
        public void Save_StoresTheChoices_AndPage2PDFFollowsThem()
        {
            string newRoot = Path.Combine(Root, "new");
            Directory.CreateDirectory(Path.Combine(newRoot, "M"));
            ShowPage2PDF(page2PDF =>
            {
                WithSettings(page2PDF, settings =>
                {
                    Field<TextBox>(settings, "txtRootFolder").Text = newRoot;
                    Field<TextBox>(settings, "txtSubFolderList").Text = " a;b ";
                    Field<ComboBox>(settings, "cboLanguage").SelectedIndex = 3;
                    Field<ComboBox>(settings, "cboTheme").SelectedIndex = 2;
                    Field<Button>(settings, "btnSave").PerformClick();
                });
                Assert.Equal(new[] { "M" }, Field<ComboBox>(page2PDF, "cboMainFolder").Items.Cast<string>());
                Assert.Equal("Carpeta principal:", Field<Label>(page2PDF, "lblMainFolder").Text);
            });

            AppSettings.Load();
            AppSettings stored = AppSettings.Instance;
            Assert.Equal((newRoot, "a;b", "ES", "Dark"), (stored.RootFolder, stored.SubFolderList, stored.Language, stored.Theme));
        }

        [Fact]
        public void CancelOrTheCloseBox_AfterALanguagePreview_BringsBackTheStoredLanguage()
        {
            AppSettings.Instance.Save();
            ShowPage2PDF(page2PDF =>
            {
                WithSettings(page2PDF, settings =>
                {
                    Field<ComboBox>(settings, "cboLanguage").SelectedIndex = 2;
                    Assert.Equal("Dossier racine:", Field<Label>(settings, "lblRootFolder").Text);
                    Field<Button>(settings, "btnCancel").PerformClick();
                });
                Assert.Equal("EN", AppSettings.Instance.Language);
                Assert.Equal("Main Folder:", Field<Label>(page2PDF, "lblMainFolder").Text);

                // The title-bar close box, which closes the dialog without any button.
                WithSettings(page2PDF, settings =>
                {
                    Field<ComboBox>(settings, "cboLanguage").SelectedIndex = 2;
                    settings.Close();
                });
                Assert.Equal("EN", AppSettings.Instance.Language);
            });
        }

        [Fact]
        public void Languages_FollowTheSystem_AndFallBackToEnglishThenTheKey()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-FR");
            try
            {
                AppSettings.Instance.Language = "Default";
                ShowPage2PDF(form =>
                {
                    Assert.Equal("Dossier principal:", Field<Label>(form, "lblMainFolder").Text);
                    Assert.Equal("Nom de fichier:", Field<Label>(form, "lblFilename").Text);
                });
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = culture;
            }

            Assert.Equal("Main Folder", Strings.Get("MainFolder", "DE"));
            Assert.Equal("NoSuchKey", Strings.Get("NoSuchKey"));
        }

        [Fact]
        public void ThemePreview_DarkThenLight_ChangesAndRestoresTheColours()
        {
            ShowPage2PDF(page2PDF => WithSettings(page2PDF, settings =>
            {
                ComboBox theme = Field<ComboBox>(settings, "cboTheme");
                TextBox root = Field<TextBox>(settings, "txtRootFolder");
                Button save = Field<Button>(settings, "btnSave");

                theme.SelectedIndex = 2;
                Assert.True(settings.BackColor.GetBrightness() < 0.5f);
                Assert.True(root.BackColor.GetBrightness() < 0.5f);
                Assert.Equal(Color.White, save.ForeColor);

                theme.SelectedIndex = 1;
                Assert.Equal(SystemColors.Control, settings.BackColor);
                Assert.Equal((SystemColors.Window, SystemColors.WindowText), (root.BackColor, root.ForeColor));
                Assert.Equal(SystemColors.ControlText, save.ForeColor);
            }));
        }
    }
}
