/*
 * Entry point: turns on visual styles and default text rendering, then runs the BcsActiveX form on
 * the STA thread that COM ActiveX hosting needs.
 */
using System;
using System.Windows.Forms;

namespace BcsActiveX.CS_NET
{
    static class Program
    {
        /// <summary>
        /// Point d'entrée principal de l'application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new BcsActiveX());
        }
    }
}
