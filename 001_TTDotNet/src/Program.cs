/*
 * Starts the Windows Forms message loop with a Game built from the first command-line argument, or
 * from the string "512" when no argument is given.
 */
using System;
using System.Windows.Forms;
using TTDotNet.Engine;

namespace TTDotNet
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            if(args.Length != 0)
                Application.Run(new Game(args[0]));
            else
                Application.Run(new Game("512"));
        }
    }
}
