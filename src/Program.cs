using System;
using System.Windows.Forms;
using CosmosVirtualPrinter.Forms;

namespace CosmosVirtualPrinter
{
    internal static class Program
    {
        /// <summary>
        /// Shows Page2PDF and, once it returns OK, writes the chosen PDF path to standard output
        /// for the caller.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            using (Page2PDFForm form = new Page2PDFForm())
            {
                if (form.ShowDialog() == DialogResult.OK)
                {
                    Console.WriteLine(form.OutputFilePath);
                }
            }
        }
    }
}
