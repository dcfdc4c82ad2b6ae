/*
 * Shows the message in a modal box titled "Error" with an OK button and the stop icon.
 */
using System.Windows.Forms;

namespace TTDotNet.Util
{
    class DebugMessage
    {
        public static void Debug( string message )
        {
            MessageBox.Show( message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand );
        }
    }
}
