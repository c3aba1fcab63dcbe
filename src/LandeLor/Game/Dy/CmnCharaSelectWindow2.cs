/*
 * Runs the same open and close sequence as CmnCharaSelectWindow, but around
 * CmnCharaSelectWindow2View, which fills a fixed set of icon buttons. After both appear
 * transitions finish, SetSelected puts the cursor on the button of the stored selected ID. Picking
 * a character forwards its ID to onClickChara and then closes the window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class CmnCharaSelectWindow2 : WindowBase {

		#region Fields
		/// <summary>
		/// ビュー
		/// </summary>
		[SerializeField] private CmnCharaSelectWindow2View		m_myView;

		/// <summary>
		/// 選択時のコールバック
		/// </summary>
		public Action<int> onClickChara { get; set; }
		#endregion

		#region Methods

		/// <summary>
		/// 初期化します
		/// </summary>
		public override bool InitializeFromLayout( LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan )
		{
			base.InitializeFromLayout( layout, uvMan );
			isCloseOutOfRange	= true;
			return true;
		}

		#region セッター・ゲッター

		/// <summary>
		/// 選択中のキャラIDを設定
		/// </summary>
		public void SetSelectCharacterID(int _charaID)
		{
			m_myView.SetSelectCharacterID(_charaID);
		}

		/// <summary>
		/// キャラクター情報を設定
		/// </summary>
		public void SetCharacterDataList(List<CharacterData> _dataList)
		{
			// The view copies the list; which characters get a button is decided when Rebuild runs
			// inside Co_Open.
			m_myView.SetCharacterData(_dataList);
		}

		#endregion

		#region Coroutine

		/// <summary>
		/// 開きます
		/// </summary>
		protected override IEnumerator Co_Open()
		{
			// This setup runs on the first open only; the view keeps onClickSelect across later
			// opens.
			if( !m_myView.isReady) {
				m_myView.Setup(null);
				while( !m_myView.isReady)
					yield return null;
				m_myView.onClickSelect	= OnClick_Character;
			}

			// キャラリストの情報更新
			// リストの初期化
			m_myView.Restart();
			while( m_myView.doRefreshing)
				yield return null;

			// キャラリストの構築
			m_myView.Rebuild();
			while( m_myView.isRefreshing_)
				yield return null;

			// 親要素の登場演出
			m_myView.AppearMain();
			while( m_myView.isPlayTransition)
				yield return null;

			// 子要素の開始演出
			// アニメーション開始
			m_myView.AppearSub();
			// The cursor is placed only after the sub transition has finished, by which point
			// Rebuild has filled m_enabledCharaIdList.
			while( m_myView.isPlayTransition)
				yield return null;

			// 選択状態セット
			m_myView.SetSelected();
		}

		/// <summary>
		/// 閉じます
		/// </summary>
		protected override IEnumerator Co_Close()
		{
			// 子要素の消去演出
			m_myView.LeaveSub();
			while( m_myView.isPlayTransition)
				yield return null;

			// 親要素の退場演出開始
			m_myView.LeaveMain();
			while( m_myView.isPlayTransition)
				yield return null;

			// クリア
			m_myView.Clear();
			while( m_myView.doRefreshing)
				yield return null;
		}

		#endregion
		#region Event

		/// <summary>
		/// キャラクタボタン押下
		/// </summary>
		private void OnClick_Character(int _charaID)
		{
			if (onClickChara != null)
			{
				// If onClickChara is unset, the window still closes.
				onClickChara(_charaID);
			}

			// 閉じる
			this.CloseOwn();
		}

		#endregion
		#endregion
	}
}
