/*
 * Hosts the shop controller inside a system modal window. Opening restarts the controller, routes
 * its close button to closing this window, passes on the stored default tab, switches the
 * controller to window mode, rebuilds the list and plays the appear transition. Closing plays the
 * leave transition and then clears the controller.
 */
using System.Collections;
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{	
	/// <summary>
	/// ショップウィンドウ.
	/// </summary>
	public class ShopWindow : WindowBase
	{
		//==============================================================
		// UnityEditor上設定項目.
		//==============================================================
		[SerializeField]
		private		Shop			m_ctrlObj			= null;			//View制御用

		/// <summary>
		/// Handed to the controller in Co_Open, so SetDefaultTab takes effect only if called before
		/// the window opens.
		/// </summary>
		ShpInternalView.TabType m_defaultTab = ShpInternalView.TabType.MC;

		public override	WindowType	windowType	{ get { return WindowType.System; } }

		/// <summary>
		/// デフォルトのタブ切り替えメニュー.
		/// </summary>
		/// <param name="_tab"></param>
		public void SetDefaultTab( ShpInternalView.TabType _tab )
		{
			m_defaultTab = _tab;
		}

		/// <summary>
		/// ウィンドウ起動時コルーチン.
		/// </summary>
		/// <returns>コルーチン</returns>
		protected override IEnumerator Co_Open()
		{
			//========================
			// Shopの再開
			//========================
			m_ctrlObj.Restart();
			while (m_ctrlObj.doRefreshing)
			{
				yield return null;
			}

			//========================
			// コールバック設定.
			//========================
			m_ctrlObj.onClickClose = OnClick_Close;
			// Set after Restart and before Rebuild, which is the step that reads it.
			m_ctrlObj.SetDefaultTab( m_defaultTab );

			//======================================================
			// ウィンドウで表示する都合により一部のボタンを非表示
			//======================================================
			m_ctrlObj.SetEnableUniqueButton(false);

			//========================
			// 表示内容を再構築.
			//========================
			m_ctrlObj.Rebuild();
			// isRefreshing_ is set before Rebuild returns, so the appear transition waits for the
			// fetched list.
			while (m_ctrlObj.isRefreshing_)
			{
				yield return null;
			}

			//========================
			// ビューのメイン遷移表示.
			//========================
			m_ctrlObj.AppearMain();
			while (m_ctrlObj.isPlayTransition)
			{
				yield return null;
			}
		}

		/// <summary>
		/// ウィンドウ閉じるコルーチン.
		/// </summary>
		/// <returns>コルーチン</returns>
		protected override IEnumerator Co_Close()
		{
			//========================
			// ビューのメイン遷移退場.
			//========================
			m_ctrlObj.LeaveMain();
			while (m_ctrlObj.isPlayTransition)
			{
				yield return null;
			}

			//========================
			// クリア.
			//========================
			m_ctrlObj.Clear();
			// Clear resets the controller's default tab to MC. The next open therefore depends on
			// this window's own m_defaultTab.
			while (m_ctrlObj.doRefreshing)
			{
				yield return null;
			}
		}

		//==============================================================
		// UIのタッチ時コールバック.
		//==============================================================

		/// <summary>
		/// 閉じるボタンタッチ時コールバック.
		/// </summary>
		private void OnClick_Close()
		{
			CloseOwn();
		}
	}
}
