/*
 * Shows a friendship level by jumping a sibling animation to a numbered index in the icon's
 * layout.
 */
namespace LandeLor.Game.Dy
{
	public class FriendshipIcon : LanbeTix.Gfx.LayoutUGUIScriptBase
	{
		private LanbeTix.Gfx.AbsoluteLayout m_absLyt;

		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			// Null when the view is missing or is not an AbsoluteLayout, which turns
			// SetFriendlyLevel into a no-op.
			m_absLyt = (layout.FindViewByExId("root_love_icon_anim_icon10") as LanbeTix.Gfx.AbsoluteLayout);
			SetFriendship(0f, 0f);
			return true;
		}

		public void SetFriendship(float to, float from)
		{
		}

		public void SetFriendlyLevel(int _level)
		{
			if (m_absLyt != null)
			{
				// Limits the index to 0 through 11, so 15 shows 11 and -2 shows 0; the same index
				// is used to go and to stop.
				_level = UnityEngine.Mathf.Clamp(_level, 0, 11);
				m_absLyt.StartSiblingAnimGoStop(_level, _level);
			}
		}
	}
}
