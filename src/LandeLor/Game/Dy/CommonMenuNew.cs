/*
 * Controls a NEW mark on the AbsoluteLayout that is this object's parent view. Initialization
 * resolves that view through the owning layout runtime and hides it. SetEnable shows or hides the
 * view and restarts its looping animation each time it is shown.
 */
using UnityEngine;

namespace LandeLor.Game.Dy
{
	public class CommonMenuNew : LanbeTix.Gfx.LayoutUGUIScriptBase
	{
		LanbeTix.Gfx.AbsoluteLayout m_abs;
		[SerializeField]
		int m_id = int.MinValue;

		public CommonMenuNew() { }

		public int id{ get{ return m_id; } set{ m_id = value; } }

		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			RectTransform parentRectTransform = this.transform.parent as RectTransform;
			LanbeTix.Gfx.LayoutUGUIRuntime runtime = LanbeTix.Gfx.LayoutUGUIUtility.GetParentRuntime(parentRectTransform);
			LanbeTix.Gfx.ViewBase parentView = runtime.FindViewBase(parentRectTransform);
			m_abs = parentView as LanbeTix.Gfx.AbsoluteLayout;
			
			this.SetEnable(false);

			return true;
		}

		public void SetEnable(bool isEnable)
		{
			m_abs.enabled = isEnable;
			if (m_abs.enabled == true)
			{	// NEW文字のアニメーション再生
				m_abs.StartSiblingAnimLoop("lo_");
			}
		}

	}
}
