/*
 * Runs the cookie tapping screen. SetGetMoney sets the total, then Co_Restart splits it into money
 * drops and attaches an icon for each drop. Each OnClick_Item adds random progress and reveals the
 * next drop when progress reaches 100. The caller waits on isAllDrop and isPlayingTapAnims, then
 * calls PlayFinalTapAnim for the closing animation and sound. SetGetMoney must come before
 * Co_Restart, because the split is computed there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1081
{
	public class CookWindowView : UIObject
	{
		private AbsoluteLayout m_absLytRoot = null;
		private AbsoluteLayout m_absLytTapAnim = null;
		private List<AbsoluteLayout> m_absLytTapItemList;

		/// <summary> 選択決定アクション </summary>
		public Action onClickAllSelect { get; set; }

		/// <summary> 1回目のクッキーでのドロップ数 </summary>
		[NonSerialized]
		public int DropNum = 6;
		/// <summary> タップ進行値加算 最小 </summary>
		[NonSerialized]
		public int TapAddValMin = 10;
		/// <summary> タップ進行値加算 最大 </summary>
		[NonSerialized]
		public int TapAddValMax = 30;
		/// <summary> ドロップ獲得金額の揺らぎ スケール </summary>
		[NonSerialized]
		public float DropRandScale = 0.2f;
		/// <summary>
		/// The number of drop slots found in the layout caps how many drops Co_Restart creates.
		/// </summary>
		protected int dropLogicMax { get {	// ドロップ限界値
			return (m_absLytTapItemList != null) ? (m_absLytTapItemList.Count) : 0;
		} }

		/// <summary>
		/// m_dropedCount is how many drops have been revealed, and it is also the index of the next
		/// slot to reveal.
		/// </summary>
		private int m_dropedCount = 0;
		/// <summary>
		/// Tap progress toward the next drop. Only the amount above 100 is kept after each drop.
		/// </summary>
		private int m_dropControlVal = 0;
		private List<Net.NetGetItemData> m_getDataList = new List<Net.NetGetItemData>();
		/// <summary> クッキーから獲得したお金 </summary>
		private int m_getMoney = 0;
		private List<CmnItemItem> m_cmnItemList = new List<CmnItemItem>();
		private OpenEventSoundSetting m_soundSetting = null;

		public OpenEventSoundSetting soundSetting { get { return m_soundSetting; } }

		/// <summary> レイアウトから初期化 </summary>
		public override bool InitializeFromLayout(Layout _layout, TexUVListManager _uvMan)
		{
			base.InitializeFromLayout(_layout, _uvMan);
			m_absLytRoot = _layout.FindViewByExId("root_1_tap02_layout_root") as AbsoluteLayout;
			m_animInOutAbs = _layout.FindViewByExId("root_1_tap02_pict_01") as AbsoluteLayout;
			m_absLytTapAnim = _layout.FindViewByExId("sw_tap02_pict_pict_02") as AbsoluteLayout;
			m_absLytTapItemList = new List<AbsoluteLayout>();
			// Scans the labels tap_01, tap_02 and so on, up to 100 of them, and stops at the first
			// missing label. A label without an icon_item child is skipped without stopping the
			// scan, so list positions can differ from label numbers.
			for (int idx = 0; idx < 100; ++idx)
			{
				String labelName = string.Format("root_1_tap02_tap_{0:D2}", idx + 1);
				AbsoluteLayout absLyt = _layout.FindViewByExId(labelName) as AbsoluteLayout;
				if (absLyt != null)
				{
					ViewBase aViewBase = absLyt.FindViewById("icon_item");
					AbsoluteLayout absLytAttach = (aViewBase != null) ? aViewBase as AbsoluteLayout : null;
					if (absLytAttach != null)
					{
						m_absLytTapItemList.Add(absLytAttach);
					}
				}
				else
				{
					break;
				}
			}
			return true;
		}

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			m_getDataList.Clear();
			m_cmnItemList.Clear();

			// The drop count is DropNum capped at the slot count. For example, with the default 6
			// and 4 slots there are 4 drops.
			int iNum = (DropNum <= dropLogicMax) ? DropNum : dropLogicMax;
			int remMoney = m_getMoney;
			int divMoney = m_getMoney / iNum;
			for (int idx = 0; idx < iNum; ++idx)
			{
				const int multTen = 10;
				// Each drop varies by up to half of DropRandScale around the even share. For 1000
				// over 6 drops, divMoney is 166 and rnd lies in about ±16.6. A result of 176 is
				// then truncated down to 170.
				float rnd = (float)divMoney * (UnityEngine.Random.value * DropRandScale - DropRandScale * 0.5f);
				int mny = divMoney + (int)rnd;
				mny /= multTen; mny *= multTen;

				Net.NetGetItemData dat = new Net.NetGetItemData();
				// Every drop but the last gets its rounded amount. The last gets whatever is left,
				// so the drops add up to the total. Each entry uses the same fixed item ID.
				dat.quantity = (idx < iNum - 1) ? mny : remMoney;
				dat.itemID = 2900007;
				remMoney -= mny;
				m_getDataList.Add(dat);
			}

			{
				// Icons are attached only when there are enough slots. Slots without a
				// RectTransform are skipped, so m_cmnItemList can be shorter than m_getDataList.
				if (m_absLytTapItemList != null && m_absLytTapItemList.Count >= iNum)
				{
					for (int idx = 0; idx < iNum; ++idx)
					{
						RectTransform rtfAttach = null;
						AbsoluteLayout absLytAttach = m_absLytTapItemList[idx];
						if (absLytAttach != null)
						{
							rtfAttach = layoutRuntime.FindRectTransform(absLytAttach);
						}
						if (null == rtfAttach)
						{
							continue;
						}
						CmnItemItem cmnItm = null;
						yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnItemItem,
							(GameObject loadObj) => {
								cmnItm = loadObj.GetComponent<CmnItemItem>();
							}));
						cmnItm.SetEnableTouch(false);
						cmnItm.itemID = m_getDataList[idx].itemID;
						cmnItm.itemNum = m_getDataList[idx].quantity;
						cmnItm.UpdateDisplay();
						m_cmnItemList.Add(cmnItm);

						DyUtility.SetParent(rtfAttach, absLytAttach, cmnItm.transform, false);
					}
				}
			}

			// Progress is reset here so that a new round starts with no drops and no carried
			// progress.
			m_dropedCount = 0;
			m_dropControlVal = 0;

			m_absLytRoot.StartAllAnimDefault();

			m_absLytTapAnim.StartSiblingAnimGoStop("st_in");

			yield return null;
			SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();
			if (m_cmnItemList != null)
			{
				for (int i = 0; i < m_cmnItemList.Count; ++i)
				{
					CmnItemItem cmnItm = m_cmnItemList[i];

					yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnItemItem, cmnItm.gameObject));
				}
			}
			SubRefreshCount();
			yield break;
		}

		protected override IEnumerator Co_AppearMain()
		{
			AddTransitionCount();
			if (null != m_absLytRoot)
			{
				m_animInOutAbs.StartSiblingAnimIn();
				yield return null;
				// After starting the in animation, it waits one frame and then each frame until
				// the animation stops playing.
				while (m_animInOutAbs.IsPlaying())
				{
					yield return null;
				}
			}
			SubTransitionCount();
		}
		protected override IEnumerator Co_LeaveMain()
		{
			AddTransitionCount();
			if (null != m_absLytRoot)
			{
				m_absLytRoot.StartAllAnimOut();
				yield return null;
				// The out animation is started on the root, but completion is judged by
				// m_animInOutAbs.
				while (m_animInOutAbs.IsPlaying())
				{
					yield return null;
				}
			}
			SubTransitionCount();
		}

		/// <summary> 全ドロップチェック </summary>
		public bool isAllDrop { get { return m_dropedCount >= m_getDataList.Count; } }

		/// <summary> タップ中かチェック用 </summary>
		public bool isPlayingTapAnims
		{
			get
			{
				// These indices stay in range because the drop count was capped at the slot list's
				// count.
				for (int idx = 0; idx < m_getDataList.Count; ++idx)
				{
					AbsoluteLayout absLytTapItm = m_absLytTapItemList[idx];
					if (absLytTapItm.IsPlaying())
					{
						return true;
					}
				}
				if (m_absLytTapAnim.IsPlayingSibling())
				{
					return true;
				}
				return false;
			}
		}

		/// <summary> ゲット金額セット </summary>
		public void SetGetMoney(int _money)
		{
			m_getMoney = _money;
		}

		public void SetSoundSetting(OpenEventSoundSetting _soundSetting)
		{
			m_soundSetting = _soundSetting;
		}

		/// <summary> 最終タップアニメ再生 </summary>
		public void PlayFinalTapAnim()
		{
			m_absLytTapAnim.StartSiblingAnimGoStop(ANIM_GO_HIDE_LABEL, ANIM_ST_HIDE_LABEL);

			// se再生
			if (m_soundSetting != null)
			{
				OpenEventSoundSetting.Data data = m_soundSetting.GetSoundSetting("Se_CookEnd");
				if (data != null)
				{
					OpenEventSoundSetting.PlaySimple(m_soundSetting, data);
				}
			}
		}

		/// <summary> アイテム 本体が押された時のtap </summary>
		public void OnClick_Item()
		{
			// Further taps do nothing once every drop has been revealed.
			if (m_dropedCount >= m_getDataList.Count)
			{
				return;
			}

			bool dropFlg = false;

			// Adds a random integer from TapAddValMin to TapAddValMax inclusive, since the integer
			// Range excludes its max. With the defaults of 10 to 30, taps of 30, 30, 30 and 25
			// reach 115. That tap drops an item and carries 15 forward.
			m_dropControlVal += UnityEngine.Random.Range(TapAddValMin, TapAddValMax + 1);
			if (m_dropControlVal >= 100)
			{
				dropFlg = true;
				m_dropControlVal -= 100;
			}

			m_absLytTapAnim.StartSiblingAnimGoStop("go_in", "st_in");
			// se再生
			if (m_soundSetting != null)
			{
				OpenEventSoundSetting.Data data = m_soundSetting.GetSoundSetting("Se_CookTap");
				if (data != null)
				{
					OpenEventSoundSetting.PlaySimple(m_soundSetting, data);
				}
			}

			if (dropFlg)
			{
				// Drops are revealed in slot order 0, 1, 2, and so on, matching the order of the
				// data entries.
				int dropIdx = m_dropedCount;
				m_absLytTapItemList[dropIdx].StartAnimIn();
				m_dropedCount += 1;
			}
		}
	}
}
