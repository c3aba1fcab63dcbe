/*
 * Shows the age confirmation view as a window and passes on the age the user picks. Opening
 * restarts the view and waits for its refresh to finish. It then hooks the view's age and close
 * callbacks to this window's handlers and waits for the appear transition. Closing plays the leave
 * transition before clearing the view. Choosing an age hands the value to onClickAge and then
 * closes; the close button only closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// ショップ 使用年齢確認ウィンドウ
	/// </summary>
	public class ShopMCConfirmAge : WindowBase
	{	
		//-------------------------------------------------------------------------------------------------
		public override WindowType windowType
		{
			get { return WindowType.System; }
		}

		/// <summary>
		/// 年齢選択ボタン押下時
		/// </summary>
		public Action<int> onClickAge
		{
			get;
			set;
		}

		//-------------------------------------------------------------------------------------------------
		/// <summary>
		/// 開始
		/// </summary>
		protected override IEnumerator Co_Open()
		{
			m_view.Restart();
			while (m_view.doRefreshing)
			{
				yield return null;
			}

			m_view.onClickAge = OnClick_Age;
			m_view.onClickClose = OnClick_Close;

			m_view.AppearMain();
			while (m_view.isPlayTransition)
			{
				yield return null;
			}
		}

		/// <summary>
		/// 閉じる
		/// </summary>
		protected override IEnumerator Co_Close()
		{
			m_view.LeaveMain();
			while (m_view.isPlayTransition)
			{
				yield return null;
			}

			m_view.Clear();
			while (m_view.doRefreshing)
			{
				yield return null;
			}
		}

		#region PRIVATE_VARIABLE

		[SerializeField]
		private ShpMCCnfrmAgeView m_view;

		#endregion //PRIVATE_VARIABLE

		#region CALLBACK

		// 年齢選択クリック時
		public void OnClick_Age(int ageType)
		{
			if (onClickAge != null)
			{
				onClickAge(ageType);
			}
			// The window closes whether or not a handler is set, and only after the handler has
			// run.
			CloseOwn();
		}

		// 閉じるボタンクリック時
		public void OnClick_Close()
		{
			CloseOwn();
		}

		#endregion //CALLBACK
	}
}
