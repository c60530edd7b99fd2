/*
 * Relays mouse button presses in the drawing view to C# events. It registers with CWrapper on
 * construction and removes itself on Dispose.
 */
using System;


namespace ScreenMenuNet
{
    public class DwgViewReactor : CEventBase, IDisposable
    {

        public DwgViewReactor()
        {
            CWrapper.RegistryEvent(this);
        }

        public void Dispose()
        {
            CWrapper.RemoveEvent(this);
        }


        public event DwgMouseEventHandle LButtonDown;
        public event DwgMouseEventHandle RButtonDown;
        public override bool OnLButtonDown(System.Drawing.Point pt)
        {
            // Reports the press as handled only when a subscriber returns true; with several
            // subscribers, only the last one's result is seen.
            if (LButtonDown?.Invoke(pt) == true)
            {
                return true;
            }

            return false;
        }

        public override bool OnRButtonDown(System.Drawing.Point pt)
        {
            if (RButtonDown?.Invoke(pt) == true)
            {
                return true;
            }

            return false;
        }

    }
}
