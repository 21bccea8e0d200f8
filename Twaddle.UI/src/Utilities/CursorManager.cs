/*
 * Records, for each form control, whether a wait cursor has been asked for. The real cursor
 * changes only when the control asking is the one passed as current. Bridge wraps one control as
 * an ICursorManager. Because the bridge passes null as current, its calls with a non-null target
 * update the stored flag but never change the real cursor.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Twaddle.UI.Utilities
{
    public static class CursorManager
    {
        public static void Show(Interface.IFormControl control, Interface.IFormControl current)
        {
            // The indexer adds the control on first use and overwrites it later, so repeated Show
            // calls are harmless.
            fVisible[control] = true;
            if (control == current)
            {
                Cursor.Current = Cursors.WaitCursor;
                Cursor.Show();
            }
        }

        public static void Hide(Interface.IFormControl control, Interface.IFormControl current)
        {
            fVisible[control] = false;
            if (control == current)
            {
                Cursor.Current = Cursors.Default;
                Cursor.Hide();
            }
        }

        public static bool IsVisible(Interface.IFormControl control)
        {
            bool visible = false;
            // A control that was never shown or hidden is not in the dictionary. TryGetValue then
            // leaves false, so it reports not visible.
            fVisible.TryGetValue(control, out visible);
            return visible;
        }

        public static CursorManagerBridge Bridge(Interface.IFormControl target)
        {
            return new CursorManagerBridge(target);
        }

        public class CursorManagerBridge : Interface.ICursorManager
        {
            public CursorManagerBridge(Interface.IFormControl target)
            {
                fControl = target;
            }

            public void Show()
            {
                CursorManager.Show(fControl, null);
            }

            public void Hide()
            {
                CursorManager.Hide(fControl, null);
            }

            public bool IsVisible
            {
                get
                {
                    return CursorManager.IsVisible(fControl);
                }
            }

            private Interface.IFormControl fControl;
        }

        private static Dictionary<Interface.IFormControl, bool> fVisible = new Dictionary<Interface.IFormControl, bool>();
    }
}
