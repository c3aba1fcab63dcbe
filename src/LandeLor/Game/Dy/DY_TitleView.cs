/*
 * Sets up the title screen: version and user ID texts, a start button, and menu buttons whose
 * decisions are forwarded to callbacks the owner assigns. Co_Restart fills the version and user ID
 * texts from the system message bank and resets the start button, wrapped in refresh counting.
 * Each TtlViewBtnParts is either the start button, which keeps a looping logo animation running,
 * or a menu button whose MenuButtonType picks one of four callbacks on the parent TtlView.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// タイトルビュー.
	/// </summary>
	public class TtlView : UIObject
	{
		/// <summary>バージョン.</summary>
		[SerializeField]
		private List<Text> m_uiVersion;
		/// <summary>ビルドID.</summary>
		[SerializeField]
		private List<Text> m_uiID;

		/// <summary>START!ボタン</summary>
		[SerializeField]
		private TtlViewBtnParts m_startBtn;

		/// <summary>スタートボタン押下時のコールバック</summary>
		public Action	onClickStart { get; set; }
		/// <summary>引き継ぎボタン押下時のコールバック</summary>
		public Action	onClickTakeover { get; set; }
		/// <summary>ストレージキャッシュクリアボタン押下時のコールバック</summary>
		public Action	onClickClearCache { get; set; }
		/// <summary>ユーザーサポートボタン押下時のコールバック</summary>
		public Action	onClickSupport { get; set; }
		/// <summary>お知らせボタン押下時のコールバック</summary>
		public Action	onClickNotice { get; set; }


        /// <summary>
        /// レイアウトを使用して初期化する.
        /// </summary>
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);
            // The root found here is only stored; unlike the terms views, it is not set to a wait
            // animation.
            m_animInOutAbs = layout.FindViewByExId("root_start_title") as AbsoluteLayout;
            return true;
        }

        public override IEnumerator Co_Restart()
        {
            // AddRefreshCount and SubRefreshCount bracket the setup. Every step between them runs
            // synchronously, and the coroutine ends without yielding a frame.
            AddRefreshCount();

            SetupVersion();
            SetupUserID();

            if (m_startBtn != null)
            {
                // Forcing the start button to OffIdle also restarts its logo loop, through the
                // ForceOffIdle override below.
                m_startBtn.ForceOffIdle();
            }

            SubRefreshCount();
            yield break;
        }

		/// <summary>
		/// バージョン表示のセットアップ
		/// </summary>
		private void SetupVersion()
		{
			// 表示文字が入っているデータベースを取得
			MessageBank mb = MessageManager.Instance.GetBank("system");
			for (int i=0; i<m_uiVersion.Count; ++i) {
				// The app_version label is used as a format string with the application version as
				// argument {0}. The same text goes into every Text in m_uiVersion.
				m_uiVersion[i].text = string.Format(mb.GetMessageByLabel("app_version", 0), Platform.GetApplicationVersion());
			}
		}

		/// <summary>
		/// ユーザーIDを表示する
		/// </summary>
		private void SetupUserID()
		{
			// ユーザーデータベースを取得
			UserData udb = Database.Instance.user;

			// (表示用)
			string strid = string.Empty;

			// Only a user with a login ID gets a customer ID string; otherwise strid stays empty.
			if(udb.HasLoginID()){
				// loginIDがあれば設定
				strid = udb.customerID.ToString();
			}

			// 表示文字が入っているデータベースを取得
			MessageBank mb = MessageManager.Instance.GetBank("system");

			// ユーザーIDを表示
            for (int i=0; i<m_uiID.Count; ++i) {
                // A non-empty strid is inserted into the user_id format. An empty one selects the
                // fixed non_user_id text instead.
                if (0 < strid.Length) {
                    m_uiID[i].text = string.Format(mb.GetMessageByLabel("user_id", 0), strid);
                } else {
                    m_uiID[i].text = mb.GetMessageByLabel("non_user_id", 0);
                }
            }
		}

        /// <summary>
        /// スタートボタン押下時イベント
        /// </summary>
        public void OnClick_Start()
		{
			if (onClickStart != null) {
				onClickStart();
			}
		}

        /// <summary>
        /// 引き継ぎボタン押下時イベント
        /// </summary>
        public void OnClick_Takeover()
		{
			if (onClickTakeover != null) {
				onClickTakeover();
			}
		}

        /// <summary>
        ///  ストレージキャッシュクリアボタン押下時イベント
        /// </summary>
        public void OnClick_ClearCache()
		{
			if (onClickClearCache != null) {
				onClickClearCache();
			}
		}

        /// <summary>
        /// ユーザーサポートボタン押下時イベント
        /// </summary>
        public void OnClick_Support()
		{
			if (onClickSupport != null) {
				onClickSupport();
			}
		}

        /// <summary>
        /// お知らせボタン押下時イベント
        /// </summary>
        public void OnClick_Notice()
        {
            if (onClickNotice != null)
            {
                onClickNotice();
            }
        }
    }

	/// <summary>
	/// ボタンパーツ.
	/// </summary>
	public class TtlViewBtnParts : AnimButtonBaseEx
	{
		/// <summary>パーツ種別.</summary>
		public enum PartsType
		{
			/// <summary>不正</summary>
			Illegal = 0,
			/// <summary>スタート.</summary>
			Start,
			/// <summary>メニューボタン.</summary>
			Menu,
		}

		/// <summary>ボタン種別</summary>
		public enum MenuButtonType
		{
			/// <summary>不正</summary>
			Illegal = 0,
			/// <summary>引き継ぎ</summary>
			Takeover,
			/// <summary>ストレージキャッシュクリア</summary>
			ClearCache,
			/// <summary>ユーザーサポート</summary>
			Support,
			/// <summary>お知らせ</summary>
			Notice,
		}

		/// <summary>パーツ種別.</summary>
		[SerializeField]
		private PartsType m_partsType = PartsType.Illegal;
		/// <summary>ボタン種別.</summary>
		[SerializeField]
		private MenuButtonType m_menuType = MenuButtonType.Illegal;
		/// <summary>親ビュー.</summary>
		[SerializeField]
		private TtlView m_root;

		/// <summary>
		/// パーツ種別を取得.
		/// </summary>
		public PartsType partsType
		{
			get { return m_partsType; }
		}

        /// <summary>
        /// レイアウトを使用して初期化する.
        /// </summary>
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);

			// Only the start button plays the looping logo_ sibling animation; menu buttons skip
			// it.
			if (m_partsType == PartsType.Start) {
				if (absLyt != null) {
					absLyt.StartSiblingAnimLoop("logo_");
				}
			}
            return true;
        }

		/// <summary>
		/// 退出終了演出コールバック.
		/// </summary>
		protected override void OnFinishExitAnim()
		{
			base.OnFinishExitAnim();

			// The logo loop is started again after each exit animation finishes, so the start
			// button returns to the looping logo.
			if (m_partsType == PartsType.Start) {
				if (absLyt != null) {
					absLyt.StartSiblingAnimLoop("logo_");
				}
			}
		}

		/// <summary>
		/// 終了予約処理.
		/// </summary>
		public override void ForceOffIdle()
		{
			base.ForceOffIdle();

			// The loop is also restarted when the button is forced to OffIdle, which Co_Restart
			// does each time the title is set up again.
			if (m_partsType == PartsType.Start) {
				if (absLyt != null) {
					absLyt.StartSiblingAnimLoop("logo_");
				}
			}
		}

		/// <summary>状態遷移のコールバック.</summary>
		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			// 非表示 → 非表示待機
			if (preState == State.Off && nextState == State.OffIdle) {
				CallbackDecide();
			}
		}

		/// <summary>
		/// 決定時コールバック.
		/// </summary>
		private void CallbackDecide()
		{
			// Without a parent view the decision is dropped.
			if (m_root == null) {
				return;
			}

			switch (m_partsType) {
				case PartsType.Start:	// スタート.
					m_root.OnClick_Start();
					break;
				case PartsType.Menu:	// メニュー
					// Menu buttons choose their callback by m_menuType; Illegal falls to the
					// default branch and does nothing.
					switch (m_menuType) {
					case MenuButtonType.Takeover:
						m_root.OnClick_Takeover();
						break;
					case MenuButtonType.ClearCache:
						m_root.OnClick_ClearCache();
						break;
					case MenuButtonType.Support:
						m_root.OnClick_Support();
						break;
					case MenuButtonType.Notice:
						m_root.OnClick_Notice();
						break;
					default:
						break;
					}
					break;
			}
		}
	}
}
