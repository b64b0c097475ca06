/*
 * Starts the Windows Forms application with visual styles on and the UI culture fixed to en-US, so
 * numbers and dates are formatted the same way on every machine, then runs MainSheet as the main
 * form.
 */
using System;
using System.Windows.Forms;
using System.Globalization;

namespace ConfRadio
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            System.Windows.Forms.Application.CurrentCulture = new CultureInfo("en-US");
            Application.Run(new MainSheet());
        }
    }
}
