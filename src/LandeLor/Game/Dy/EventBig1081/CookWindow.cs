/*
 * Window for the cookie tapping animation, driven through CookWindowView. The menu pushes tap step
 * limits, the money and drop count, and sound settings into the view. Opening then waits for
 * setup, generation and the main entrance before starting a watcher. The watcher waits for all
 * drops and tap animations, plays the end sound, runs one final tap animation and closes the
 * window. Closing plays the exit animation and clears generated objects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Dy.EventBig1081
{
	public class CookWindow : BaseWindow
	{
		[SerializeField]
		private CookWindowView m_myView;

		/// <summary>
		/// タップで増減する数
		/// </summary>
		/// <param name="_min"></param>
		/// <param name="_max"></param>
		public void SetTapAddVal(int _min, int _max)
		{
			// Passed on as given, with no check here that _min is at most _max.
			m_myView.TapAddValMin = _min;
			m_myView.TapAddValMax = _max;
		}

		/// <summary>
		/// シーン側でserverから受け取ったクッキーを落とす数を入れる
		/// </summary>
		/// <param name="_num"></param>
		public void SetDropInfo(int _money, int _num, float _rand_scl = 0.2f)
		{
			// _rand_scl defaults to 0.2, the same value as CookRandScale in PatrolSetting.
			m_myView.SetGetMoney(_money);
			m_myView.DropNum = _num;
			m_myView.DropRandScale = _rand_scl;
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
		protected override IEnumerator Co_Open()
		{
			// 初期化待ち
			if (!m_myView.isReady)
			{
				m_myView.Setup(null);
				while (!m_myView.isReady)
				{ yield return null; }
			}

			// 生成処理を行う
			m_myView.Restart();
			while (m_myView.doRefreshing)
			{ yield return null; }

			// メイン画面登場演出
			m_myView.AppearMain();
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
			//最後に拾ったクッキーボタンを弾くまで待つ（他所からwindow閉じられる時は考えない）
			while (!m_myView.isAllDrop)
			{ yield return null; }

			//演出が終わるまで待つ
			while (m_myView.isPlayingTapAnims)
			{ yield return null; }

			//ここで全てのクッキーが削れたときの音を出す
			if (m_myView.soundSetting != null)
			{
				// A missing sound setting or Se_MoneyBoxEnd entry skips the sound; the final
				// animation and close still happen.
				OpenEventSoundSetting.Data settingData = m_myView.soundSetting.GetSoundSetting("Se_MoneyBoxEnd");
				if (settingData != null)
				{
					OpenEventSoundSetting.PlaySimple(m_myView.soundSetting, settingData);
				}
			}

			//最終ふり
			m_myView.PlayFinalTapAnim();
			// The final animation sets the same isPlayingTapAnims flag, so the window closes only
			// after it ends.
			while (m_myView.isPlayingTapAnims)
			{ yield return null; }

			//演出を閉じる
			CloseOwn();
		}

		/// <summary>
		/// カテゴリボタンを選択した時、又は「実行」ボタンを押した時に呼ばれる処理
		/// </summary>
		/// <param name="_index">指定したカテゴリ内のボタンインデックス</param>
		public override void OnClick_Execute(BaseMenuBtnParts.CategoryType _cate, int _index)
		{
			// Category and index are both ignored; each execute click counts as one tap.
			m_myView.OnClick_Item();
		}
	}
}
