/*
 * Shared background object: initialization plays the root layout's in animation, and Release frees
 * the prefab and clears the static Instance that IsValid checks. SetActive and IsActive write and
 * read the root layout's enabled flag.
 */
using LanbeTix;
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1011
{
	/// <summary>
	/// 巡回イベント用共通背景.
	/// </summary>
	public class CommonBG : UIObject {

		public static CommonBG Instance = null;

		public static bool IsValid() {
			return (null != Instance);
		}

		/// <summary>
		/// 初期化.
		/// </summary>
		public override bool InitializeFromLayout( LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan ) {
			base.InitializeFromLayout( layout, uvMan );
			m_animInOutAbs = layout.FindViewByExId( "root_ev_common_bg_layout_root" ) as LanbeTix.Gfx.AbsoluteLayout;
			m_animInOutAbs.StartAllAnimIn();

			return true;
		}

		public void Release() {
			StartCoroutine( this.Co_FreePrefab( UIAssetManager.Type.EvBig1011CommonBG, gameObject ) );
			CommonBG.Instance = null;
		}

		public void SetActive( bool _flag ) {
			m_animInOutAbs.enabled = _flag;
		}

		public bool IsActive() {
			return m_animInOutAbs.enabled;
		}
	}
}
