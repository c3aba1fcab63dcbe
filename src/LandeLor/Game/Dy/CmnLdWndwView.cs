/*
 * Drives the loading window's view. Co_Restart fills the message from the "day" bank and starts a
 * rotation coroutine. The rotation repeatedly picks a random loading-character image present in
 * local storage, loads it, plays it in, holds it, plays it out and removes it. SetProgress writes
 * the total, done and percent counters and moves the bar animation. Co_Clear stops the rotation
 * and clears any image left on screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class CmnLdWndwView : UIObject
	{
		/// <summary>
		/// Seconds to wait before scanning again when no other character file exists.
		/// </summary>
		private const float CHARACTER_EXIST_CHECK = 1.0f;
		/// <summary>
		/// Seconds an image stays on screen between its in and out animations.
		/// </summary>
		private const float CHARACTER_DISPLAY_SECOND = 8.0f;

		[SerializeField]
		private Text m_uiMessage = null;

		[SerializeField]
		private ManualNumberDigit m_uiTotalNum = null;

		[SerializeField]
		private ManualNumberDigit m_uiProgressNum = null;

		[SerializeField]
		private ManualNumberDigit m_uiProgressPer = null;

		[SerializeField]
		private LoadImageIcon m_charaImage = null;

		private AbsoluteLayout m_animProgressAbs = null;

		private AbsoluteLayout m_animCharaAbs = null;

		/// <summary>
		/// Holds the running rotation so Co_Clear can stop exactly that coroutine. It is null when
		/// no rotation is running.
		/// </summary>
		private IEnumerator m_coroutineChara = null;


		#region Override
		/// <summary>初期化.</summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_animInOutAbs = layout.FindViewByExId("root_load_load") as AbsoluteLayout;
			m_animProgressAbs = layout.FindViewByExId("swfrm_load_bar_anim_load_bar_01") as AbsoluteLayout;
			m_animCharaAbs = layout.FindViewByExId("sw_loading_chara_anim_load_chara") as AbsoluteLayout;

			return true;
		}

		/// <summary>リスタート開始.</summary>
		public override IEnumerator Co_Restart()
		{
			// メッセージを更新
			m_uiMessage.text = string.Empty;
			MessageBank bank = Singleton<MessageManager>.Instance.GetBank("day");
			if (bank != null)
			{
				m_uiMessage.text = bank.GetMessageByLabel("FIRST_START_DOWNLOAD_MESSAGE", 0);
			}

			// キャラ画像ローテ開始
			m_coroutineChara = Co_Character();
			StartCoroutine(m_coroutineChara);
			yield break;
		}

		/// <summary>クリア処理.</summary>
		public override IEnumerator Co_Clear()
		{
			// キャラ画像ローテ修了
			if (m_coroutineChara != null)
			{
				StopCoroutine(m_coroutineChara);
				m_coroutineChara = null;

				// 残ってたら消去
				yield return StartCoroutine(m_charaImage.Co_Clear());
			}
		}
		#endregion // Override

		#region Public method.
		/// <summary>進行度を設定する.</summary>
		public void SetProgress(int _progressNum, int _totalNum)
		{
			// Converts the counts to a ratio: 3 of 12 becomes 0.25.
			SetProgress((float)_progressNum / (float)_totalNum, _totalNum);
		}

		public void SetProgress(float _progressPer, int _totalNum)
		{
			// For 0.25 with a total of 12, perVal is 25 and the done count is floor(12 * 0.25) =
			// 3.
			int perVal = Mathf.FloorToInt(_progressPer * 100.0f);
			m_uiTotalNum.SetNumber(_totalNum, false);
			m_uiProgressNum.SetNumber(Mathf.FloorToInt(_totalNum * _progressPer), false);
			m_uiProgressPer.SetNumber(perVal, false);

			// The bar animation is driven by the whole percent value, 25 in the example above.
			m_animProgressAbs.StartSiblingAnimGoStop(perVal, perVal);
		}
		#endregion // Public method.

		#region Private method.
		/// <summary>キャラ画像ローテ</summary>
		private IEnumerator Co_Character()
		{
			m_animCharaAbs.StartAllAnimDefault();

			// -1 matches no file number, so the first scan keeps every existing image.
			int chara = -1;
			List<int> charaList = new List<int>(20);
			while (true)
			{
				// The list is rebuilt on every pass, excluding the image just shown, so files that
				// arrive during a download join the rotation.
				UpdateCharaList(ref charaList, chara);
				if (charaList.Count <= 0)
				{
					// 読み込むものが無い場合は飛ばす
					yield return new WaitForSeconds(CHARACTER_EXIST_CHECK);
					continue;
				}

				// ロード開始
				chara = charaList[Random.Range(0, charaList.Count)];
				m_charaImage.SetImage(TextureLoader.TextureType.LoadingChara, chara);
				// Waits frame by frame for the load to finish before playing the in animation.
				while (m_charaImage.isLoading)
				{
					yield return null;
				}

				// 出現
				m_animCharaAbs.StartSiblingAnimIn();
				while (m_animCharaAbs.IsPlaying())
				{
					yield return null;
				}

				// 表示待機
				yield return new WaitForSeconds(CHARACTER_DISPLAY_SECOND);

				// If no other image existed at the start of this pass, rescans. Waits while none
				// exists, so the current image stays up instead of leaving a blank slot.
				if (charaList.Count <= 1)
				{
					UpdateCharaList(ref charaList, chara);
					while (charaList.Count <= 0)
					{
						// 次に表示する物が無い場合
						yield return new WaitForSeconds(CHARACTER_EXIST_CHECK);
						UpdateCharaList(ref charaList, chara);
					}
				}

				// 退場
				m_animCharaAbs.StartSiblingAnimOut();
				while (m_animCharaAbs.IsPlaying())
				{
					yield return null;
				}

				// 消去
				m_charaImage.RemoveImage();
			}
		}

		/// <summary>表示するキャラクター画像リストを更新する</summary>
		private void UpdateCharaList(ref List<int> charaList, int current)
		{
			charaList.Clear();
			// Probes a fixed range of file numbers 0 to 19, each formatted as four digits, for
			// example 0007.
			for (int cnt = 0; cnt < 20; cnt++)
			{
				// 現在のものと同じ場合は飛ばす
				if (cnt == current)
				{
					continue;
				}

				// 存在を確認する
				string path = string.Format("texture/loading_chara/{0:D4}", cnt);
				string fullPath = AppEnv.GetLocalAssetPath(path);
				if (Utility.ExistStorageFile(fullPath) == true)
				{
					charaList.Add(cnt);
				}
			}
		}
		#endregion // Private method.

	}
}
