/*
 * Outer shop screen that hosts the inner view. Restart loads a ShpInternalView prefab under
 * m_attachInternal and sets the title, and clear frees it. Click delegates, tab switching,
 * refresh, button toggles and transitions all pass through to the inner view, so they work only
 * after Co_Restart has created it. Only onClickClose belongs to this view; ShpViewBtnParts raises
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// ショップView
	/// </summary>
	public class ShpView : UIObject
	{
		/// <summary>
		/// 交換アイテムがクリックされた時に呼ばれるdelegate
		/// ※内部View要素
		/// </summary>
		public Action<ShpInternalView.TabType, NetExchangeItemData> onClickItem
		{
			// Reads and writes the inner view's delegate directly. m_internalView is null before
			// restart and after clear, so using this property then throws.
			get { return m_internalView.onClickItem; }
			set { m_internalView.onClickItem = value; }
		}

		/// <summary>
		/// タブ切り替えで押された時に呼ばれるdelegate
		/// ※内部View要素
		/// </summary>
		public Action<ShpInternalView.TabType> onClickTab
		{
			get { return m_internalView.onClickTab; }
			set { m_internalView.onClickTab = value; }
		}

		/// <summary>
		/// MC購入ボタン切り替えで押された時に呼ばれるdelegate
		/// ※内部View要素
		/// </summary>
		public Action onClickBuyMC
		{
			get { return m_internalView.onClickBuyMC; }
			set { m_internalView.onClickBuyMC = value; }
		}

		/// <summary>
		/// 交換ボタン切り替えで押された時に呼ばれるdelegate
		/// ※内部View要素
		/// </summary>
		public Action onClickExchange
		{
			get { return m_internalView.onClickExchange; }
			set { m_internalView.onClickExchange = value; }
		}

		/// <summary>
		/// 閉じるボタンが押されたら呼ばれるdelgate
		/// </summary>
		public Action onClickClose
		{
			get; set;
		}

		[SerializeField]
		private RectTransform m_attachInternal;

		[SerializeField]
		private Text m_title;

		// 内部View
		private ShpInternalView m_internalView = null;

		/// <summary>
		/// 初期化処理：レイアウト情報から初期化(必要に応じてoverrideすること)
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			// アニメのレイアウトビュー
			m_animInOutAbs = layout.FindViewById("set_shop") as AbsoluteLayout;
			return true;
		}

		/// <summary>
		/// リスタート処理：Co_Opened中のみ動作可能
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			// 内部Viewの生成
			yield return StartCoroutine(Co_SetupInternal());

			// タイトルの更新
			if (m_title != null)
			{
				// The title text comes from the common bank's menu_title_shop message.
				m_title.text = Singleton<MessageManager>.Instance.GetMessage("common", "menu_title_shop");
			}

			SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			// 内部Viewの破棄
			if (m_internalView != null)
			{
				// Frees the inner view prefab and drops the reference, so a later restart builds a
				// new one.
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.ShpInternalView, m_internalView.gameObject));
				m_internalView = null;
			}

			SubRefreshCount();
		}

		/// <summary>
		/// 内部View用Prefabの生成
		/// </summary>
		private IEnumerator Co_SetupInternal()
		{
			if (m_attachInternal != null)
			{
				// The callback stores the component, and the parenting below needs it to be set by
				// the time the load coroutine finishes.
				yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.ShpInternalView, (GameObject loadObj) => {
					m_internalView = loadObj.GetComponent<ShpInternalView>();
				}, true));
				// The layout view for the attach point is found through layoutRuntime and passed
				// to the parenting helper along with the inner view.
				AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(m_attachInternal) as AbsoluteLayout;

				DyUtility.SetParent(m_attachInternal.transform, attachAbs, m_internalView.transform, false);
			}
		}

		/// <summary>
		/// 現在のタブ
		/// </summary>
		public ShpInternalView.TabType currentTab
		{
			// Reads through to the inner view, so this too fails before restart.
			get { return m_internalView.currentTabType; }
		}

		/// <summary>
		/// MC購入ボタンの表示状態切り替え
		/// </summary>
		public void SetEnableShopMCButton( bool _isEnable )
		{
			m_internalView.SetEnableShopMCButton(_isEnable);
		}

		/// <summary>
		/// 交換ボタンの表示状態切り替え
		/// </summary>
		public void SetEnableExchangeButton( bool _isEnable )
		{
			m_internalView.SetEnableExchangeButton(_isEnable);
		}

		/// <summary>
		/// 演出開始(UIObjectを継承した物で独自処理を行う場合のみ利用)
		/// </summary>
		protected override IEnumerator Co_AppearSub()
		{
			AddTransitionCount();

			// Starts the inner view's AppearSub and waits while its isPlayTransition is true, so
			// this view's transition lasts as long as the inner one.
			m_internalView.AppearSub();
			while (m_internalView.isPlayTransition)
			{
				yield return null;
			}

			SubTransitionCount();
		}

		/// <summary>
		/// 演出終了(UIObjectを継承した物で独自処理を行う場合のみ利用)
		/// </summary>
		protected override IEnumerator Co_LeaveSub()
		{
			AddTransitionCount();

			// Same wait, on the leave side.
			m_internalView.LeaveSub();
			while (m_internalView.isPlayTransition)
			{
				yield return null;
			}

			SubTransitionCount();
		}

		/// <summary>
		/// タブ切り替え
		/// </summary>
		public void SwitchTab( ShpInternalView.TabType _tabType, List<NetExchangeItemData> _exchangeDataList )
		{
			StartCoroutine(Co_SwitchTab(_tabType, _exchangeDataList));
		}

		/// <summary>
		/// タブ切り替え
		/// </summary>
		public IEnumerator Co_SwitchTab( ShpInternalView.TabType _tabType, List<NetExchangeItemData> _exchangeDataList )
		{
			// Marks this view as refreshing for the whole inner tab switch.
			isRefreshing_ = true;

			yield return StartCoroutine( m_internalView.Co_SwitchTab( _tabType, _exchangeDataList ) );

			isRefreshing_ = false;
		}

		/// <summary>
		/// リフレッシュ処理開始
		/// </summary>
		public void Refresh()
		{
			StartCoroutine( Co_Refresh() );
		}

		/// <summary>
		/// リフレッシュ
		/// </summary>
		private IEnumerator Co_Refresh()
		{
			isRefreshing_ = true;

			// Waits for the inner refresh, which redraws the currency counts and the active list
			// items.
			yield return StartCoroutine( m_internalView.Co_Refresh() );

			isRefreshing_ = false;
		}

		/// <summary>
		/// 閉じるがクリックされた
		/// </summary>
		public void OnClick_Close()
		{
			if( onClickClose != null ) {
				onClickClose();
			}
		}
	}
}
