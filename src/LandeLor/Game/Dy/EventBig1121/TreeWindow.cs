/*
 * Tap window where the flowers on a tree bloom. The setters pass tap and drop settings straight to
 * the view, so they need m_myView assigned. Co_Open makes sure the view is ready, restarts it,
 * waits for the rebuild, then plays the appear animation and starts a watcher. The watcher waits
 * until every drop is done and the tap animations finish, plays the end sound, plays one final tap
 * animation, then closes the window. Co_Close plays the leave animation, then clears the view and
 * waits for it to finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1121 {
	/// <summary>
	/// 木に咲いた花の開花ウィンドウロジック
	/// </summary>
	public class TreeWindow : BaseWindow {
		//-------------------------------------------------------------------
		// 自身のビュー
		[SerializeField]
		TreeWindowView m_myView;

		/// <summary>
		/// Sets the minimum and maximum values the view uses for what each tap adds.
		/// </summary>
		public void SetTapAddVal(int _min, int _max) {
			m_myView.TapAddValMin = _min;
			m_myView.TapAddValMax = _max;
		}

		/// <summary>
		/// _rand_scl defaults to 0.2 when it is not given.
		/// </summary>
		public void SetDropInfo(int _money, int _num, float _rand_scl = 0.2f) {
			m_myView.SetGetMoney(_money);
			m_myView.DropNum = _num;
			m_myView.DropRandScale = _rand_scl;
		}

		public void SetSoundSetting(OpenEventSoundSetting _soundSetting)
		{
			m_myView.SetSoundSetting(_soundSetting);
		}

		//-------------------------------------------------------------------
		protected override IEnumerator Co_Open() {
			// ビューが表示可能状態になるまで待機
			if (!m_myView.isReady) {
				// Setup runs only when the view is not ready yet, and opening waits for it.
				m_myView.Setup(null);
				while (!m_myView.isReady) {
					yield return null;
				}
			}

			// 再構築
			m_myView.Restart();

			// 構築されるまで待機
			while (m_myView.doRefreshing) {
				yield return null;
			}

			// 再生
			m_myView.AppearMain();

			// 再生が終わるまで待機
			while (m_myView.isPlayTransition) {
				yield return null;
			}

			// ウィンドウの処理が終わるまで待つコルーチンを起動
			StartCoroutine(Co_WatchFinish());
		}

		//-------------------------------------------------------------------
		protected override IEnumerator Co_Close() {
			// 消える演出
			m_myView.LeaveMain();

			// 再生が終わるまで待機
			while (m_myView.isPlayTransition) {
				yield return null;
			}

			// Clear runs only after the leave animation ends, and closing waits for the refresh to
			// finish.
			m_myView.Clear();

			// 構築されるまで待機
			while (m_myView.doRefreshing) {
				yield return null;
			}
		}

		//-------------------------------------------------------------------
		/// <summary>
		/// ウィンドウの処理が終わるまで待つコルーチン
		/// </summary>
		IEnumerator Co_WatchFinish() {
			// Waits for every drop first, then for any tap animations still playing.
			while(m_myView.isAllDrop == false) {
				yield return null;
			}

			while (m_myView.isPlayingTapAnims == true) {
				yield return null;
			}

			// 連続で早押ししたときのために、
			// ループが抜けた時にSEを２重で再生
			if (m_myView.soundSetting != null)
			{
				// Plays "Se_MoneyBoxEnd" only when a sound setting is present and it has that
				// entry.
				var settingData = m_myView.soundSetting.GetSoundSetting("Se_MoneyBoxEnd");
				if (settingData != null)
				{
					OpenEventSoundSetting.PlaySimple(m_myView.soundSetting, settingData);
				}
			}

			// もう一回タッチしたことにして、終わりのアニメを再生させる
			m_myView.PlayFinalTapAnim();

			// アニメの再生が終わったら閉じられる
			while (m_myView.isPlayingTapAnims == true) {
				yield return null;
			}
			// Closes the window only after the final tap animation has finished.
			CloseOwn();
		}
		//----------------------------------------------------------

		//===========================================================
		// クリックイベント
		//===========================================================
		//-------------------------------------------------------------------
		// 実行
		public override void OnClick_Execute(BaseMenuBtnParts.CategoryType _cate, int _index) {
			// Every category goes to the view's item tap; the index is not used.
			switch (_cate) {
				//　タップしたやつ
				default:
				m_myView.OnClick_Item();
				break;
			}
		}
	}
}
