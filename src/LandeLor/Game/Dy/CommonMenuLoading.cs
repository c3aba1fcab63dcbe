/*
 * Drives a loading mark on a layout view found by a serialized name; the serialized type tells
 * callers which mark it is. Initialization finds the view and puts it in its waiting state, and
 * every later enable does the same. StartAnimation loops the mark and StopAnimation returns it to
 * waiting.
 */
using UnityEngine;

namespace LandeLor.Game.Dy
{
	public class CommonMenuLoading : LanbeTix.Gfx.LayoutUGUIScriptBase
	{
		public enum Type
		{
			// つむつむマーク
			TsumTsum,
			// Loadingマーク
			Loading,
		}

		LanbeTix.Gfx.AbsoluteLayout m_abs;
		[SerializeField]
		string m_absName;
		[SerializeField]
		Type m_type;

		public CommonMenuLoading() { }
		public Type GetLoadingType() { return m_type; }

		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			m_abs = layout.FindViewByExId(m_absName) as LanbeTix.Gfx.AbsoluteLayout;

			this.OnEnable();

			return true;
		}

		private void OnEnable()
		{
			// The view is null until InitializeFromLayout has found it, so an enable before that
			// does nothing.
			if (m_abs != null)
			{
        StopAnimation();
			}
		}

		public void StartAnimation()
		{
			m_abs.StartSiblingAnimLoop("logo_", "loen_");
		}
		public void StopAnimation()
		{
			m_abs.StartSiblingAnimGoStop("st_wait");
		}
	}
}
