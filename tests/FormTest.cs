using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using CosmosVirtualPrinter.Forms;
using Xunit;

// The settings are one static instance and the forms share one display: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CosmosVirtualPrinter.Tests
{
    /// <summary>
    /// Gives each test its own settings file and root folder in a temporary folder, and drives the
    /// real forms while they are shown.
    /// </summary>
    public abstract class FormTest : IDisposable
    {
        private readonly string _temp = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        protected readonly string Root;

        protected FormTest()
        {
            Root = Path.Combine(_temp, "root");
            Directory.CreateDirectory(Root);
            // Under Mono the application data folder is $XDG_CONFIG_HOME.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(_temp, "config"));
            AppSettings.Load();
            AppSettings.Instance.RootFolder = Root;
            AppSettings.Instance.Language = "EN";
        }

        public void Dispose()
        {
            Directory.Delete(_temp, true);
        }

        protected static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        protected static T Open<T>() where T : Form
        {
            return Application.OpenForms.OfType<T>().Last();
        }

        /// <summary>
        /// Runs show, which opens a modal window, and runs steps from a timer once that window's
        /// message loop turns. Every window that opened meanwhile and is still open afterwards is
        /// closed, so that a failing step never leaves the run hanging.
        /// </summary>
        protected static void WhileShown(Action show, Action steps)
        {
            Form[] before = Application.OpenForms.Cast<Form>().ToArray();
            ExceptionDispatchInfo failure = null;
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                try
                {
                    steps();
                }
                catch (Exception ex)
                {
                    failure = ExceptionDispatchInfo.Capture(ex);
                }
                foreach (Form form in Application.OpenForms.Cast<Form>().Except(before).ToArray())
                {
                    form.Close();
                }
            };
            timer.Start();
            show();
            timer.Dispose();
            failure?.Throw();
        }

        protected static Page2PDFForm ShowPage2PDF(Action<Page2PDFForm> steps)
        {
            Page2PDFForm form = new Page2PDFForm();
            WhileShown(() => form.ShowDialog(), () => steps(form));
            return form;
        }

        /// <summary>
        /// Opens Settings with the gear button of a shown Page2PDF and runs steps on it.
        /// </summary>
        protected static void WithSettings(Page2PDFForm page2PDF, Action<SettingsForm> steps)
        {
            WhileShown(() => Field<Button>(page2PDF, "btnSettings").PerformClick(), () => steps(Open<SettingsForm>()));
        }
    }
}
