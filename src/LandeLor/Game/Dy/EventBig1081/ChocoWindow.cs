/*
 * Window that runs a chocolate-filling animation through its ChocoWindowView. Opening sets the
 * view up if needed, rebuilds it, plays the main and then the sub entrance, and starts a watcher.
 * The watcher waits until every pick is made and the last animation ends, plays the end sound and
 * closes the window itself. Closing reverses the entrance order and clears generated objects. Item
 * data and sound settings pass straight to the view, and button clicks become item picks by index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;

namespace LandeLor.Game.Dy.EventBig1081
{
	/// <summary>
	/// チョコ詰めウィンドウ
	/// </summary>
	public class ChocoWindow : BaseWindow
	{
		[SerializeField]
		private ChocoWindowView m_myView;

		/// <summary>
		/// 貢献度から種類数の抽選を実行する
		/// serverよりも先に抽選するとserverからの結果と辻褄が合わなくなってしまうので演出終了タイミングに合わせて抽選する
		/// 演出自体は先に進めよう
		/// </summary>
		/// 
		/// <param name="_dataList"></param>
		public void SetGetItemList(List<NetCampusExecute.NetCampusGetItemData> _dataList)
		{
			m_myView.SetGetItemList(_dataList);
		}

		/// <summary>
		/// サウンド用アセットを登録
		/// </summary>
		/// <param name="_soundSetting"></param>
		public void SetSoundSetting(OpenEventSoundSetting _soundSetting)
		{
			m_myView.SetSoundSetting(_soundSetting);
		}

		/// <summary>
		/// この画面を開いた時の処理を実装
		/// </summary>
		/// 
		protected override IEnumerator Co_Open()
		{
			// 初期化待ち
			if (!m_myView.isReady)
			{
				// Setup runs only when the view is not yet ready; each later step polls a view
				// flag once per frame until it settles.
				m_myView.Setup(null);
				while (!m_myView.isReady)
				{ yield return null; }
			}

			// 生成処理を行う
			m_myView.Restart();
			while (m_myView.doRefreshing)
			{ yield return null; }

			// 表示切り替え
			m_myView.Rebuild();
			while (m_myView.isRefreshing_)
			{ yield return null; }

			// メイン画面登場演出
			m_myView.AppearMain();
			while (m_myView.isPlayTransition)
			{ yield return null; }

			// サブ画面登場演出
			m_myView.AppearSub();
			while (m_myView.isPlayTransition)
			{ yield return null; }

			//演出終了監視スタート
			StartCoroutine(Co_WatchFinish());
		}

		/// <summary>
		/// この画面を閉じた時の処理を実装
		/// </summary>
		protected override IEnumerator Co_Close()
		{
			// サブ退場演出
			m_myView.LeaveSub();
			while (m_myView.isPlayTransition)
			{ yield return null; }

			// メイン退場演出
			m_myView.LeaveMain();
			while (m_myView.isPlayTransition)
			{ yield return null; }

			// 生成したものをクリアする
			m_myView.Clear();
			while (m_myView.doRefreshing)
			{ yield return null; }
		}

		/// <summary>
		/// 演出終了監視
		/// </summary>
		/// <returns></returns>
		IEnumerator Co_WatchFinish()
		{
			//詰めるチョコ選択折られるまで待つ（他所からwindow閉じられる時は考えない）
			while (!m_myView.isAllSelect)
			{ yield return null; }

			//最後に引いた詰めるチョコのアニメーションが終わるまで待つ
			while (m_myView.isAnyPlayAnim)
			{ yield return null; }

			//ここでチョコ入れるのが終わった時の音を出す
			if (m_myView.soundSetting != null)
			{
				// A missing sound setting or Se_ChocoEnd entry only skips the sound; the window
				// still closes.
				OpenEventSoundSetting.Data settingData = m_myView.soundSetting.GetSoundSetting("Se_ChocoEnd");
				if (settingData != null)
				{
					OpenEventSoundSetting.PlaySimple(m_myView.soundSetting, settingData);
				}
			}

			//演出を閉じる
			CloseOwn();
		}

		/// <summary>
		/// カテゴリボタンを選択した時、又は「実行」ボタンを押した時に呼ばれる処理
		/// </summary>
		/// <param name="_index">指定したカテゴリ内のボタンインデックス</param>
		public override void OnClick_Execute(BaseMenuBtnParts.CategoryType _cate, int _index)
		{
			// The category is ignored; only the button index is passed on.
			m_myView.OnClick_Item(_index);
		}
	}
}
