/*
 * Runs a mini-game window. Its open sequence makes sure the view is set up, restarts and rebuilds
 * it, then plays the main and sub appear transitions in order. After opening, it starts a watcher
 * that waits until every item is selected and all animations settle, plays an end sound if one is
 * configured, and closes the window itself. Item clicks are forwarded to the view by index, and
 * callers pass item lists and sound settings straight through to the view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventBig1141
{
	/// <summary>
	///  夏祭りミニゲーム(骸骨)のウィンドウ.
	/// </summary>
	public class SkeletonWindow : LandeLor.Game.Common.BaseWindow
	{
		// -------------------------------------------------
		// Serialize Variable.

		[SerializeField]
		private SkeletonWindowView m_myView = null;
		// -------------------------------------------------
		/// <summary>
		/// 
		/// </summary>
		public SkeletonWindow()
		{
			return;
		}
		// ------------------------------------------------------------
		/// <summary>
		/// "じんたく"帰宅で得たくるくるアイテムを差し出す
		/// </summary>
		/// <param name="_dataList"></param>
		public void SetGetItemList(List<NetCampusExecute.NetCampusGetItemData> _dataList)
		{
			m_myView.SetGetItemList(_dataList);
		}

		public void SetSoundSetting(OpenEventSoundSetting _soundSetting)
		{
			m_myView.SetSoundSetting(_soundSetting);
		}
		// ------------------------------------------------------------
		/// <summary>
		/// 開く方.
		/// </summary>
		/// <returns></returns>
		protected override IEnumerator Co_Open()
		{
			// ※ツールで作っているので、アセットは必ず読み込まれている前提.

			// プレハブアタッチされているのに…setupされていない…
			if (m_myView.isReady == false)
			{
				// Setup runs here only when the view is not yet ready, and opening waits until the
				// view reports ready.
				m_myView.Setup(null);
				while (m_myView.isReady == false)
				{
					yield return null;
				}
			}

			// Viewリスタート(消滅時の再生を止める)
			m_myView.Restart();
			// Restart and Rebuild are each awaited before the next step, so the appear transitions
			// play on a finished view.
			while (m_myView.doRefreshing == true)
			{
				yield return null;
			}

			// 再描画.
			m_myView.Rebuild();
			while (m_myView.isRefreshing_ == true)
			{
				yield return null;
			}

			// 表示前にやるべきこと
			// 自身はスライドのうごめきで内部ステートが切り替わる前に呼ばれる。
			m_myView.AppearMain();
			while (m_myView.isPlayTransition == true) { yield return null; }
			m_myView.AppearSub();
			while (m_myView.isPlayTransition == true) { yield return null; }

			// 落ち着いたら、全部選んだら終了。
			StartCoroutine(Co_WatchFinish());
		}
		// ------------------------------------------------------------
		/// <summary>
		/// 閉じる方.
		/// </summary>
		/// <returns></returns>
		protected override IEnumerator Co_Close()
		{
			m_myView.LeaveSub();
			while (m_myView.isPlayTransition == true)
			{
				yield return null;
			}
			m_myView.LeaveMain();
			while (m_myView.isPlayTransition == true)
			{
				yield return null;
			}

			// ※シーンから切り替わっても、リフレッシュ中はサブルーチンが完了しない可能性がある。
			m_myView.Clear();
			// Waits for the Clear to finish refreshing before the close routine ends.
			while (m_myView.doRefreshing == true)
			{
				yield return null;
			}
		}

		/// <summary>
		/// ぜんぶ選択されたか監視するコルーチン
		/// </summary>
		/// <returns></returns>
		private IEnumerator Co_WatchFinish()
		{
			// The close is triggered from inside the window once all items are selected, with no
			// further user action.
			while(m_myView.isAllSelect == false){ yield return null; }

			// (パフフが下からふわりと浮かび上がる)
			while(m_myView.isAnyPlayAnim == true){ yield return null; }

			if(null != m_myView.soundSetting)
			{
				var settingData = m_myView.soundSetting.GetSoundSetting("Se_CrabEnd");
				if (settingData != null)
				{
					OpenEventSoundSetting.PlaySimple(m_myView.soundSetting, settingData);
				}
			}

			// クローズ～
			CloseOwn();
		}
		// ------------------------------------------------------------
		/// <summary>
		/// ボタン
		/// </summary>
		/// <param name="_cate"></param>
		/// <param name="_index"></param>
		public override void OnClick_Execute(BaseMenuBtnParts.CategoryType _cate, int _index)
		{
			var btnCat = _cate;
			switch(btnCat)
			{
				// Only MiniGameMulti clicks reach the view; other categories are ignored.
				case BaseMenuBtnParts.CategoryType.MiniGameMulti:
				m_myView.OnClick_Item(_index);
				break;
			}
		}

	}
}
