/*
 * A Panel whose window gets the WS_EX_TRANSPARENT extended style and which skips background
 * painting, leaving only what paint handlers draw.
 */
using System.Windows.Forms;

namespace VTCM_Manager
{
    public class DoubleBufferPanel : Panel
    {
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= 0x00000020;    // Turn on WS_EX_TRANSPARENT
                return cp;
            }
        }
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
    }
}
