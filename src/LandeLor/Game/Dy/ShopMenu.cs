/*
 * Hosts the shop controller as a full menu screen. On start it refreshes user status and items,
 * restarts the controller and then runs the base start; on end it clears the controller before the
 * base end. Entry enables the special buttons, which puts the controller in menu mode, rebuilds
 * the list for the default tab and plays the appear transition. When the transition name is the
 * Shop type, entry also shows the common menu's slide panel with a back button, and exit hides it
 * and waits for it last.
 */
using System.Collections;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// ショップメニュークラス.
	/// </summary>
	public class ShopMenu : MenuBase
	{
		//==============================================================
		// UnityEditor上設定項目.
		//==============================================================
		[SerializeField]
		private		Shop				m_ctrlObj		= null;		//View制御用

		//--------------------------------------------------------------
		// プロパティ
		//--------------------------------------------------------------
		/// <summary>
		/// 制御オブジェクト.
		/// </summary>
		private Shop ctrlObj
		{
			get
			{
				if (m_ctrlObj == null)
				{
					// Falls back to m_menuView cast to Shop when the serialized reference is
					// empty. A view of another type yields null.
					m_ctrlObj = m_menuView as Shop;
				}
				return m_ctrlObj;
			}
		}

		//==============================================================
		// メソッド (unity override).
		//==============================================================
		
		/// <summary>
		/// 開始時処理.
		/// </summary>
		/// <returns>コルーチン</returns>
		protected override IEnumerator ExecuteStart()
		{
			//========================
			// New共通情報を取得する.
			//========================
			yield return StartCoroutine(NetController.Instance.CoroutineRequest(new NetUserStatus()));
			//========================
			// User情報取得.
			//========================
			yield return StartCoroutine(NetController.Instance.CoroutineRequest(new NetUserGetItemList()));

			//========================
			// 実行.
			//========================
			m_ctrlObj.Restart();
			// Waits on doRefreshing so the base start runs only after the view is set up and its
			// callbacks are registered.
			while (m_ctrlObj.doRefreshing)
			{
				yield return null;
			}

			//========================
			// 継承元処理の実行.
			//========================
			yield return StartCoroutine(base.ExecuteStart());
		}

		/// <summary>
		/// 終了時処理.
		/// </summary>
		/// <returns>コルーチン</returns>
		protected override IEnumerator ExecuteEnd()
		{
			//========================
			// クリア.
			//========================
			m_ctrlObj.Clear();
			while (m_ctrlObj.doRefreshing)
			{
				yield return null;
			}

			//========================
			// 継承元処理の実行.
			//========================
			yield return StartCoroutine(base.ExecuteEnd());
		}

		/// <summary>
		/// 遷移初期化.
		/// </summary>
		/// <returns>コルーチン</returns>
		protected override IEnumerator ExecuteEntryTransition()
		{
			// The back button and slide panel are driven only when the transition targets the Shop
			// type itself.
			if (transitionName == UIAssetManager.Type.Shop)
			{
				CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
				comMenu.isEnableBackButton = true;
				comMenu.slideMgr.Appear(null);
			}

			//======================================================
			// 必要なボタンのみ表示、表示を前提として各項目を再構築.
			//======================================================
			m_ctrlObj.SetEnableUniqueButton(true);
			// Rebuild uses the controller's default tab, MC unless set otherwise. isRefreshing_ is
			// already true when Rebuild returns, so this loop cannot pass early.
			m_ctrlObj.Rebuild();
			while (m_ctrlObj.isRefreshing_)
			{
				yield return null;
			}

			//========================
			// メイン遷移表示.
			//========================
			m_ctrlObj.AppearMain();
			while (m_ctrlObj.isPlayTransition)
			{
				yield return null;
			}
		}

		/// <summary>
		/// 退場遷移.
		/// </summary>
		/// <returns>コルーチン</returns>
		protected override IEnumerator ExecuteExitTransition()
		{
			if (transitionName == UIAssetManager.Type.Shop)
			{
				// Started without waiting, so the slide panel animates alongside the main leave.
				// The wait for it comes at the end.
				DyScene.Instance.CommonMenu4Menu.slideMgr.Leave(null);
			}

			//========================
			// 表示中.
			//========================
			if (IsVisible)
			{
				//========================
				// メイン遷移退場.
				//========================
				m_ctrlObj.LeaveMain();
				while (m_ctrlObj.isPlayTransition)
				{
					yield return null;
				}
			}

			// Same Shop-type condition as above, so the wait happens only when Leave was started.
			if (transitionName == UIAssetManager.Type.Shop)
			{
				while (DyScene.Instance.CommonMenu4Menu.slideMgr.isShow)
				{
					yield return null;
				}
			}
		}
		
		/// <summary>
		/// 表示遷移.
		/// </summary>
		/// <returns>コルーチン</returns>
		protected override IEnumerator ExecuteShowTransition()
		{
			//========================
			// 表示.
			//========================
			m_ctrlObj.Show();
			while (m_ctrlObj.isPlayTransition)
			{
				yield return null;
			}
		}

		/// <summary>
		/// 非表示遷移.
		/// </summary>
		/// <returns>コルーチン</returns>
		protected override IEnumerator ExecuteHideTransition()
		{
			//========================
			// 非表示.
			//========================
			m_ctrlObj.Hide();
			while (m_ctrlObj.isPlayTransition)
			{
				yield return null;
			}
		}
	}
}
