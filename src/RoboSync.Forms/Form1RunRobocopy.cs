/*
 * Declares an internal class whose parameterless constructor does nothing and holds no state.
 */
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace RoboSync
{
    class Form1RunRobocopy
    {
        public Form1RunRobocopy ()
        {

        }
    }
}
