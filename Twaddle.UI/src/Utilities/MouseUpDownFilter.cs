/*
 * A single shared message filter that watches left-button down and up messages sent to registered
 * controls. For each one, it raises its MouseDown or MouseUp event with the control as sender.
 * Controls are added and removed through the static WatchControl and UnwatchControl, and
 * PreFilterMessage matches each message's window handle against that list.
 */
using System.Collections.Generic;
using OpenNETCF.Windows.Forms;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace Twaddle.UI.Utilities
{
    public class MouseUpDownFilter : System.Windows.Forms.IMessageFilter
    {
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONUP = 0x0202;

        /// <summary>
        /// Created once when the type is loaded; every static method works on this instance's list.
        /// </summary>
        private static MouseUpDownFilter fInstance = new MouseUpDownFilter();

        private List<Control> fControls;

        public event MouseEventHandler MouseUp;
        public event MouseEventHandler MouseDown;

        private MouseUpDownFilter()
        {
            fControls = new List<Control>();
        }

        public static void WatchControl(Control control)
        {
            MouseUpDownFilter.Instance.fControls.Add(control);
        }

        public static void UnwatchControl(Control control)
        {
            // A control that was never watched, or was already removed, is left untouched by
            // List.Remove.
            MouseUpDownFilter.Instance.fControls.Remove(control);
        }

        public static MouseUpDownFilter Instance
        {
            get
            {
                return fInstance;
            }
        }

        public bool PreFilterMessage(ref System.Windows.Forms.Message m)
        {
            if (m.Msg != WM_LBUTTONUP && m.Msg != WM_LBUTTONDOWN)
            {
                return false;
            }

            foreach(Control control in fControls)
            {
                if (m.HWnd == control.Handle)
                {
                    // LParam packs the client coordinates, with x in the low 16 bits and y in the
                    // high 16 bits; for example, 0x00320014 gives x 20 and y 50.
                    int lp = (int)m.LParam;
                    int x = lp & 0xFFFF;
                    int y = (lp >> 16) & 0xFFFF;

                    // Every event reports the left button with a click count of one and a wheel
                    // delta of zero, whatever the message.
                    MouseEventArgs args = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);

                    if (m.Msg == WM_LBUTTONDOWN)
                    {
                        if (MouseDown != null)
                        {
                            MouseDown(control, args);
                        }
                    }
                    else
                    {
                        if (MouseUp != null)
                        {
                            MouseUp(control, args);
                        }
                    }

                    // The message passes on, so the watched control itself still handles this
                    // button press or release.
                    return false;
                }
            }

            return false;
        }
    }
}
