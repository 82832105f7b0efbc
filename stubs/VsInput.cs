// Stands in for the device's hardware keys, here the keyboard. A message filter sees key downs
// and ups as Application.DoEvents pumps them; Update samples the held keys once a frame.
using System.Collections.Generic;
using System.Windows.Forms;

namespace vsnotepad
{
    public class VsInput : IMessageFilter
    {
        const int WM_KEYDOWN = 0x100, WM_KEYUP = 0x101;
        readonly HashSet<int> held = new HashSet<int>();
        HashSet<int> sampled = new HashSet<int>();

        public void RegisterAllHardwareKeys()
        {
            Application.AddMessageFilter(this);
        }

        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg == WM_KEYDOWN)
                held.Add(m.WParam.ToInt32());
            if (m.Msg == WM_KEYUP)
                held.Remove(m.WParam.ToInt32());
            return false;
        }

        public void Update()
        {
            sampled = new HashSet<int>(held);
        }

        /// <summary>True while virtual key k was held at the last Update.</summary>
        public bool KeyPressed(int k)
        {
            return sampled.Contains(k);
        }
    }
}
