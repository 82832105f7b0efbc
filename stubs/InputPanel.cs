// Stand-in for Microsoft.WindowsCE.Forms.InputPanel, the device's soft keyboard. This machine has
// a real keyboard and no soft one, so the panel only keeps its Enabled flag.
namespace Microsoft.WindowsCE.Forms
{
    public class InputPanel
    {
        public bool Enabled { get; set; }
    }
}
