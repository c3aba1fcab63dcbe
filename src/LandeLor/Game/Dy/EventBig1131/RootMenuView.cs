// @file RootMenuView.cs
// @brief 1131 ルートメニューシーン
//

using System.Collections;
using LandeLor.Game.Common;
using LandeLor.Game.Dy.EventPic.Base;

// 1131 ルートメニューシーン
namespace LandeLor.Game.Dy.EventBig1131
{
	///////////////////////////////////////////////////////////////////
	// ビュー.
	/// @note
	///		- RootMenuView.
	///		.
	public class RootMenuView : BaseRootMenuView
	{
		///////////////////////////////////////////////////////////////
		// メンバ変数
		[UnityEngine.SerializeField] private ReplaceTextFont m_rptxtEvPointHave;

		// コンストラクタ.
		public RootMenuView()
		{
		}

		//-------------------------------------------------------.
		// 基準レイアウトから必要なデータを作る.
		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// リスト部分の絶対座標を取っておく.
			this.m_animInOutAbs = layout.FindViewByExId( "root_1_event_pic_list" ) as LanbeTix.Gfx.AbsoluteLayout;

			// テキスト--------.
			// ここでは、テキスト用の領域を find して記録しておくだけだ.
			m_vbRootTextCond = layout.FindViewByExId("root_1_event_pic_text_base");
			return true;
		}	// InitializeFromLayout.

		//-------------------------------------------------------.
		// 初回起動時処理.

		public override IEnumerator Co_Restart()
		{
			// The Add and Sub calls bracket the whole restart, including the base restart and the
			// point text restart.
			AddRefreshCount();
			// スーパー側の処理	.
			yield return StartCoroutine(base.Co_Restart());

			if(null != m_rptxtEvPointHave)
			{
				// The point text is restarted only when it is assigned in the inspector; all later
				// uses check for null the same way.
				yield return StartCoroutine(m_rptxtEvPointHave.Co_Restart());
			}
			// Points reset to 0 on restart. RootMenu writes the value from the event data before
			// it calls Rebuild.
			this.eventPointHave = 0;
			SubRefreshCount();
		}

		//-------------------------------------------------------.
		// 終了通知.
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();
			// スーパー側の処理	.
			yield return StartCoroutine(base.Co_Clear());

			if(null != m_rptxtEvPointHave)
			{
				yield return StartCoroutine(m_rptxtEvPointHave.Co_Clear());
			}
			SubRefreshCount();
		}

		//-------------------------------------------------------.

		// 再構築
		protected override IEnumerator Co_Rebuild()
		{
			// 再構築を始めた(立てた).
			this.isRefreshing_ = true;

			// The point text is written from eventPointHave before the base rebuild runs.
			this.RefreshHaveEventPoint();
			// スーパー側の処理	.
			yield return StartCoroutine(base.Co_Rebuild());

			// 再構築完了を伝える(降ろす).
			this.isRefreshing_ = false;
		}

		//-------------------------------------------------------.
		// 所持しているEventPointテキスト
		public int eventPointHave{ get; set; }
		public void RefreshHaveEventPoint()
		{
			int ExtNo;
			{
				// The text is the number followed by the single character whose code is the
				// ext-char number looked up for "pt". For example, 120 becomes "120" plus that
				// glyph.
				UGuiImgFontAssetManager.extChara ext_chara = UGuiImgFontAssetManager.GetExtCharaInfo("pt");
				ExtNo = ext_chara.ExtCharaNo;
			}
			if (null != m_rptxtEvPointHave) {
				m_rptxtEvPointHave.uiText.text = this.eventPointHave.ToString() + (char)ExtNo;
			}
		}
	}	// class RootMenuView.
}	// namespace LandeLor.Game.Dy.EventBig1131
