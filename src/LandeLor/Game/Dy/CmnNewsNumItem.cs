/*
 * Shows a count badge whose layout root views are hidden for a count of zero or less and shown
 * otherwise, and passes the count on to the digit display.
 */
using UnityEngine;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    public class CmnNewsNumItem : UIObject
    {
        public int id;

        [SerializeField]
        ManualNumberDigit m_uiNumDigit;

        public void SetNumber( int _number )
        {
            if (this.m_uiNumDigit == null)
            {
                return;
            }

            // For example, 0 or -2 hides every root view and 3 shows them.
            bool enable = (0 < _number);
            for (int i = 0; i < this.layoutRuntime.Layout.Root.viewCount; i++)
            {
                this.layoutRuntime.Layout.Root[i].enabled = enable;
            }

            this.m_uiNumDigit.SetNumber( _number, false );
        }
    }
}   // namespace LandeLor.Game.Dy
