/*
 * System-style tool strip renderer that draws no tool strip border.
 */
using System.Windows.Forms;

namespace RoboSync
{
    public class CustomRenderer : ToolStripSystemRenderer
    {
        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e) { }
    }
}
