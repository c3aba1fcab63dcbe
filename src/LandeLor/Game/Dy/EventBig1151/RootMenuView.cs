/*
 * View for the event root menu that adds a held event-point caption to the base view. The caption
 * is filled on each rebuild and reset on restart.
 */
using System.Collections;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Game.Dy.EventPic.Base;
using UnityEngine;

namespace LandeLor.Game.Dy.EventBig1151
{
	//==============================================================
	/** @brief	イベントルートメニュー */
	//==============================================================
	public class RootMenuView : BaseRootMenuView
	{
		/// @brief  アクティブイベントポイント
		public int eventPointHave{ get; set; }
		//=========================================================
		// キャプションリスト
		//=========================================================
		[SerializeField]
		private ReplaceTextFont		m_rptxtEvPointHave		= null;	// アクティブイベントポイント

		/** 初期化 */
		public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
		{
			base.InitializeFromLayout( layout, uvMan );
			m_animInOutAbs		= layout.FindViewByExId( "root_1_event_pic_list" ) as AbsoluteLayout;
			m_vbRootTextCond	= layout.FindViewByExId( "root_1_event_pic_text_base" );
			return true;
		}

		public override IEnumerator Co_Restart()
		{
			// The refresh count is raised before and lowered only after both the base and the
			// caption coroutines, so the whole restart counts as one refresh.
			AddRefreshCount();
			yield return this.StartCoroutine( base.Co_Restart() );
			if( null != this.m_rptxtEvPointHave )
			{
				yield return this.StartCoroutine( this.m_rptxtEvPointHave.Co_Restart() );
			}
			// eventPointHave goes back to 0, so nothing stale is shown until the root menu sets it
			// again.
			eventPointHave = 0;
			SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();
			yield return this.StartCoroutine( base.Co_Clear() );
			if( null != this.m_rptxtEvPointHave )
			{
				yield return this.StartCoroutine( m_rptxtEvPointHave.Co_Clear() );
			}
			SubRefreshCount();
		}

		/** 中身を再構築する */
		protected override IEnumerator Co_Rebuild()
		{
			// RootMenu polls isRefreshing_ after calling Rebuild, so it stays true until the base
			// rebuild has finished.
			isRefreshing_ = true;

			RefreshHaveEventPoint();

			yield return this.StartCoroutine( base.Co_Rebuild() );

			isRefreshing_ = false;
		}

		/// @brief  アクティブイベントポイント表示
		public void RefreshHaveEventPoint()
		{
			int extChar	= UGuiImgFontAssetManager.GetExtCharaInfo( "pt" ).ExtCharaNo;
			if( null != m_rptxtEvPointHave )
			{
				// The number is followed by the extended font glyph registered for "pt"; for 150
				// the text is "150" plus that glyph.
				m_rptxtEvPointHave.uiText.text = eventPointHave.ToString() + (char)extChar;
			}
		}
	}
}
