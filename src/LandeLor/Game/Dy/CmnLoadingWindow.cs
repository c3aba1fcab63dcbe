/*
 * Looping "replacing" window indicator. After layout initialization it finds its loop layout and
 * calls OnEnable, which plays the sibling loop animations prefixed "lo_". Because isEnabled
 * toggles the whole GameObject, enabling it again replays the loop. CalcSize is overridden to do
 * nothing.
 */
using UnityEngine;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>置き換え中.</summary>
	public class CmnLoadingWindow : UIObject
	{

		#region Define field.

		private AbsoluteLayout m_animLoopAbs;

		#endregion // Define field.

		#region Override

		/// <summary>初期化.</summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			m_animLoopAbs = layout.FindViewByExId("root_loading_window_1") as AbsoluteLayout;

			// Called directly because an earlier Unity OnEnable may have run before the layout was
			// found, while m_animLoopAbs was still null.
			OnEnable();

			return true;
		}

		/// <summary>有効時にループアニメを開始する.</summary>
		protected override void OnEnable()
		{
			base.OnEnable();

			if (m_animLoopAbs != null)
			{
				m_animLoopAbs.StartSiblingAnimLoop("lo_");
			}
		}

		/// <summary>サイズを計算する.</summary>
		protected override void CalcSize()
		{
			// 計算しない.  
		}
		#endregion // Override

		#region Method
		/// <summary>有効か.</summary>
		public bool isEnabled
		{
			set
			{
				// Deactivating the object stops the loop. Reactivating it runs OnEnable again.
				gameObject.SetActive(value);
			}

			get
			{
				return gameObject.activeSelf;
			}
		}
		#endregion // Method

	}
}
