/*
 * Adds to the base new-item setup by finding its own loop layout and calling OnEnable, so the loop
 * starts right after initialization.
 */
using UnityEngine;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>お知らせメニュー項目.</summary>
	public class CmnAttentionItem : CmnNewItem
	{
		#region Override

		/// <summary>初期化.</summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_animLoopAbs = layout.FindViewByExId("root_attention_anim_attention") as AbsoluteLayout;

			OnEnable();

			return true;
		}
		#endregion // Override
	}
}
