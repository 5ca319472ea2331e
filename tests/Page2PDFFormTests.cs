using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CosmosVirtualPrinter.Forms;
using Xunit;

namespace CosmosVirtualPrinter.Tests
{
    public class Page2PDFFormTests : FormTest
    {
        [Fact]
        public void Start_PrintsThePathOfTheChoices_CreatesItsFolder_AndRemembersThem()
        {
            Directory.CreateDirectory(Path.Combine(Root, "M"));
            AppSettings.Instance.SubFolderList = "S";
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                WhileShown(() => typeof(Page2PDFForm).Assembly.EntryPoint.Invoke(null, null), () =>
                {
                    Page2PDFForm form = Open<Page2PDFForm>();
                    Field<TextBox>(form, "txtFolder").Text = "F";
                    Field<TextBox>(form, "txtFilename").Text = "scan";
                    Field<Button>(form, "btnPDF").PerformClick();
                });
            }
            finally
            {
                Console.SetOut(console);
            }

            string expected = Path.Combine(Root, "M", "F", "S", "scan.pdf");
            Assert.Equal(expected, output.ToString().Trim());
            Assert.True(Directory.Exists(Path.GetDirectoryName(expected)));
            AppSettings.Load();
            Assert.Equal(("M", "F", "S"), (AppSettings.Instance.LastMainFolder, AppSettings.Instance.LastFolder, AppSettings.Instance.LastSubFolder));
        }

        [Fact]
        public void Pdf_SkipsEmptyParts_KeepsAnyCaseOfTheExtension_AndNamesAnEmptyFile()
        {
            Directory.CreateDirectory(Path.Combine(Root, "M"));
            AppSettings.Instance.SubFolderList = "S";

            Page2PDFForm kept = ShowPage2PDF(form =>
            {
                Field<TextBox>(form, "txtFilename").Text = "scan.PDF";
                Field<Button>(form, "btnPDF").PerformClick();
            });
            Assert.Equal(DialogResult.OK, kept.DialogResult);
            Assert.Equal(Path.Combine(Root, "M", "S", "scan.PDF"), kept.OutputFilePath);

            Page2PDFForm named = ShowPage2PDF(form =>
            {
                Field<TextBox>(form, "txtFilename").Text = " ";
                Field<Button>(form, "btnPDF").PerformClick();
            });
            Assert.Equal(Path.Combine(Root, "M", "S"), Path.GetDirectoryName(named.OutputFilePath));
            Assert.Matches(@"^print_\d{4}-\d\d-\d\d_\d\d\.\d\d\.\d\d\.pdf$", Path.GetFileName(named.OutputFilePath));
        }

        [Fact]
        public void Pdf_WithTheRootFolderGone_WarnsAndGivesNoPath()
        {
            string warning = null;
            Page2PDFForm page2PDF = ShowPage2PDF(form =>
            {
                Directory.Delete(Root);
                WhileShown(() => Field<Button>(form, "btnPDF").PerformClick(), () =>
                    warning = Application.OpenForms.Cast<Form>().Last().GetType().Name);
            });

            Assert.Contains("MessageBox", warning);
            Assert.Null(page2PDF.OutputFilePath);
        }

        [Fact]
        public void NextForm_RestoresTheLastChoices_OrTheFirstMainFolderWhenItIsGone()
        {
            Directory.CreateDirectory(Path.Combine(Root, "A"));
            Directory.CreateDirectory(Path.Combine(Root, "M"));
            AppSettings.Instance.SubFolderList = " a ; ;b;";
            ShowPage2PDF(form =>
            {
                Field<ComboBox>(form, "cboMainFolder").SelectedIndex = 1;
                Field<TextBox>(form, "txtFolder").Text = "F";
                Field<ComboBox>(form, "cboSubFolder").SelectedIndex = 1;
                Field<Button>(form, "btnPDF").PerformClick();
            });

            AppSettings.Load();
            ShowPage2PDF(form =>
            {
                Assert.Equal("M", Field<ComboBox>(form, "cboMainFolder").SelectedItem);
                Assert.Equal("F", Field<TextBox>(form, "txtFolder").Text);
                ComboBox subFolders = Field<ComboBox>(form, "cboSubFolder");
                Assert.Equal(new[] { "a", "b" }, subFolders.Items.Cast<string>());
                Assert.Equal("b", subFolders.SelectedItem);
            });

            Directory.Delete(Path.Combine(Root, "M"), true);
            ShowPage2PDF(form => Assert.Equal("A", Field<ComboBox>(form, "cboMainFolder").SelectedItem));
        }

        [Fact]
        public void FolderSuggestions_AreTheChildFoldersOfTheSelectedMainFolder()
        {
            Directory.CreateDirectory(Path.Combine(Root, "M1", "y"));
            Directory.CreateDirectory(Path.Combine(Root, "M1", "x"));
            Directory.CreateDirectory(Path.Combine(Root, "M2", "z"));
            ShowPage2PDF(form =>
            {
                TextBox folder = Field<TextBox>(form, "txtFolder");
                Assert.Equal(new[] { "x", "y" }, folder.AutoCompleteCustomSource.Cast<string>());
                Field<ComboBox>(form, "cboMainFolder").SelectedIndex = 1;
                Assert.Equal(new[] { "z" }, folder.AutoCompleteCustomSource.Cast<string>());
            });
        }
    }
}
