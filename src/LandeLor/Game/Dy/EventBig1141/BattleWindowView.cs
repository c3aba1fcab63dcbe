/*
 * Runs a tap-to-open card mini game. InitializeFromLayout collects the openable card slots, and
 * Co_Restart splits the reward set through SetGetMoney into one item per card. It loads a display
 * item into each slot and picks the success or failure animation from IsSuccess. Each OnClick_Item
 * call adds a random amount to a 0–100 gauge, and every full 100 opens the next card. Owners can
 * poll isAllDrop and isPlayingTapAnims before calling PlayFinalTapAnim, and Co_Clear frees the
 * loaded items and drops the callbacks.
 */
using LandeLor.Game.Common;
using LandeLor.Net;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using System;

namespace LandeLor.Game.Dy.EventBig1141
{

	public class BattleWindowView : UIObject
	{
		List<NetGetItemData> m_getDataList = new List<NetGetItemData>();
		List<CmnItemItem> m_cmnItemList = new List<CmnItemItem>();
		AbsoluteLayout m_absLytRoot;

		[NonSerialized] public int DropItemID;
		/// <summary>
		/// This is the requested card count; Co_Restart clamps it to the number of slots found in
		/// the layout.
		/// </summary>
		[NonSerialized] public int DropNum = 6;
		[NonSerialized] public int TapAddValMin = 10;	// ドロップ識別 加算量の最小 (100%=100)
		[NonSerialized] public int TapAddValMax = 30;   // ドロップ識別 加算量の最大 (100%=100)
		/// <summary>
		/// This is the total width of the random spread around the per-card average: 0.2 lets each
		/// card vary by up to ±10% before rounding.
		/// </summary>
		[NonSerialized] public float DropRandScale = 0.2f;

		AbsoluteLayout m_absLytTapAnim;
		AbsoluteLayout m_absLytSuccess;
		AbsoluteLayout m_absLytFailed;

		/// <summary>タップで開くアイテムのリスト</summary>
		List<AbsoluteLayout> m_absLytTapItemList;
		/// <summary>
		/// Counts the card slots found at initialization, or 0 before InitializeFromLayout has
		/// built the list.
		/// </summary>
		protected int dropLogicMax { get { return null != m_absLytTapItemList ? m_absLytTapItemList.Count : 0; }}

		/// <summary>折れた数</summary>
		int m_dropedCount;
		/// <summary>識別用 0 ～ 100</summary>
		int m_dropControlVal;
		/// <summary>報酬</summary>
		int m_getMoney;

		private OpenEventSoundSetting m_soundSetting = null;

		/// <summary>エリア選択関数</summary>
		public Action onClickAllSelect { get; set; }

		/// <summary>開始関数</summary>
		public Action onStart;

		/// <summary>タップ関数</summary>
		public Action onTap;

		/// <summary>終了関数</summary>
		public Action onFinish;

		public OpenEventSoundSetting soundSetting { get { return m_soundSetting; } }


		public bool IsSuccess {private get; set; }


		/// <summary>アニメ初期セットアップ</summary>
		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_absLytRoot = layout.FindViewByExId("root_1_tap02_layout_root") as AbsoluteLayout;
			m_animInOutAbs = layout.FindViewByExId("root_1_tap02_chara") as AbsoluteLayout;

			m_absLytSuccess = layout.FindViewByExId("sw_tap02_pict_txt_01") as AbsoluteLayout;
			m_absLytFailed = layout.FindViewByExId("sw_tap02_pict2_txt_01") as AbsoluteLayout;

			m_absLytTapItemList = new List<AbsoluteLayout>();
			// Looks up tap_01, tap_02 and so on, and stops at the first missing name. A slot with
			// no icon_item child is skipped without stopping the search, so list positions can
			// differ from the numbers in the names.
			for (int i = 0; i < 100; ++i)
			{
				string name = string.Format("root_1_tap02_tap_{0:D2}", i + 1);
				ViewBase view = layout.FindViewByExId(name);
				AbsoluteLayout absLytTapItem = view as AbsoluteLayout;

				if (null != absLytTapItem)
				{
					ViewBase vbItem = absLytTapItem.FindViewById("icon_item");
					AbsoluteLayout absLytItem = vbItem as AbsoluteLayout;
					if (null != absLytItem)
					{
						m_absLytTapItemList.Add(absLytItem);
					}
					else
					{
						continue;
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

			// Uses the smaller of DropNum and the slot count, so there is never more reward data
			// than slots.
			int iNum = DropNum <= dropLogicMax ? DropNum : dropLogicMax;

			// ドロップ数に合わせて内容を抽選する
			int remMoney = m_getMoney;
			// For example, a reward of 1000 over 6 cards gives divMoney 166. A random value of 0.5
			// makes rnd 0, and the amount is truncated to a multiple of 10 to give 160. If the
			// first five cards each get 160, the last one gets the remaining 200.
			int divMoney = m_getMoney / iNum;
			for (int i = 0; i < iNum; ++i)
			{
				// 平均値振幅の割合で、渡す報酬量を決める
				float rnd = (float)((float)divMoney * (UnityEngine.Random.value * DropRandScale - (DropRandScale * 0.5f)));
				int mny = divMoney + (int)rnd;
				mny /= 10;
				mny *= 10;

				NetGetItemData dat = new NetGetItemData();
				// The last card receives whatever is left instead of its own rounded share, so the
				// card amounts always add up to m_getMoney.
				dat.quantity = i < iNum-1 ? mny : remMoney;
				dat.itemID = DropItemID;

				remMoney -= mny;

				m_getDataList.Add(dat);
			}

			if (m_absLytTapItemList != null && m_absLytTapItemList.Count >= iNum)
			{
				// ユーザーに見せる報酬リスト
				for (int i = 0; i < iNum; ++i)
				{
					RectTransform rtfAttach = null;
					AbsoluteLayout absLytAttach = m_absLytTapItemList[i];

					if (absLytAttach != null)
					{
						rtfAttach = layoutRuntime.FindRectTransform(absLytAttach);
					}
					if(null == rtfAttach)
					{
						continue;
					}
					CmnItemItem cmnItm = null;

					// Loads one item prefab per slot in turn. A slot whose RectTransform cannot be
					// found is skipped, so m_cmnItemList can be shorter than m_getDataList.
					yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnItemItem, (loadObj) =>
					{
						cmnItm = loadObj.GetComponent<CmnItemItem>();
					}, true));

					cmnItm.SetEnableTouch(false);
					cmnItm.itemID = m_getDataList[i].itemID;
					cmnItm.itemNum = m_getDataList[i].quantity;

					cmnItm.UpdateDisplay();
					m_cmnItemList.Add(cmnItm);
					DyUtility.SetParent(rtfAttach, absLytAttach, cmnItm.transform, false);
				}
			}

			// タップ制御情報
			m_dropedCount = 0;
			m_dropControlVal = 0;

			// Only one result text animates on taps; the other is put in its hidden state, and
			// m_absLytTapAnim remembers which one was chosen.
			if (IsSuccess == true)
			{
				m_absLytFailed.StartSiblingAnimGoStop(ANIM_ST_HIDE_LABEL);
				m_absLytTapAnim = m_absLytSuccess;
			}
			else
			{
				m_absLytSuccess.StartSiblingAnimGoStop(ANIM_ST_HIDE_LABEL);
				m_absLytTapAnim = m_absLytFailed;
			}

			m_absLytRoot.StartAllAnimDefault();
			m_absLytTapAnim.StartSiblingAnimGoStop("st_in");
			if (null != onStart)
			{
				onStart();
			}
			yield return null;

			SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();
			if (m_cmnItemList != null)
			{
				// ユーザーに見せる報酬リスト
				for (int i = 0; i < m_cmnItemList.Count; ++i)
				{
					CmnItemItem cmnItm = m_cmnItemList[i];
					// Frees each item that Co_Restart loaded, one coroutine at a time; the list
					// itself is emptied by the next Co_Restart.
					yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnItemItem, cmnItm.gameObject));
				}
			}

			// Clearing the callbacks keeps a reused view from calling the previous owner's
			// handlers.
			onStart = onTap = onFinish = null;
			SubRefreshCount();
		}

		protected override IEnumerator Co_AppearMain()
		{
			AddTransitionCount();

			if (m_absLytRoot != null)
			{
				m_animInOutAbs.StartSiblingAnimIn();
				// Waits one frame after starting the in animation before polling IsPlaying.
				yield return null;
				while (m_animInOutAbs.IsPlaying()) { yield return null; } 
			}
			SubTransitionCount();
		}

		protected override IEnumerator Co_LeaveMain()
		{
			AddTransitionCount();

			if (m_absLytRoot != null)
			{
				m_absLytRoot.StartAllAnimOut();
				yield return null;
				while (m_animInOutAbs.IsPlaying()) { yield return null; } 
			}
			SubTransitionCount();
		}

		/// <summary>カードを全て開いたか</summary>
		public bool isAllDrop { get { return m_dropedCount >= m_getDataList.Count; } }

		/// <summary>タップ演出中か</summary>
		public bool isPlayingTapAnims {
			get 
			{
				// Checks only the first m_getDataList.Count slots, then falls back to the chosen
				// result text's sibling animation.
				for (int i = 0; i < m_getDataList.Count; ++i)
				{
					int cnt = i;
					AbsoluteLayout tap = m_absLytTapItemList[cnt];
					if (tap.IsPlaying())
					{
						return true;
					}
				}
				return m_absLytTapAnim.IsPlayingSibling();
			} 
		}

		/// <summary>報酬量の設定</summary>
		public void SetGetMoney(int _money)
		{
			m_getMoney = _money;
		}

		public void SetSoundSetting(OpenEventSoundSetting _soundSetting)
		{
			m_soundSetting = _soundSetting;
		}

		/// <summary>仕上げのタップ演出を開始する</summary>
		public void PlayFinalTapAnim()
		{
			// Plays the result text's go-then-stop hide animation, notifies onFinish, and plays
			// the end sound only if the sound setting has an entry for that name.
			m_absLytTapAnim.StartSiblingAnimGoStop(ANIM_GO_HIDE_LABEL, ANIM_ST_HIDE_LABEL);
			if (null != onFinish) { onFinish(); }

			if (m_soundSetting != null)
			{
				var setting = m_soundSetting.GetSoundSetting("Se_CardsEnd");
				if (null != setting)
				{
					OpenEventSoundSetting.PlaySimple(m_soundSetting, setting);
				}
			}
		}

		/// <summary>カードオブジェクトをクリック/タップした時</summary>
		public void OnClick_Item()
		{
			if (m_dropedCount >= m_getDataList.Count)
			{
				// 全て開いたら何もしない
				return;
			}

			// 折る演出を開始する
			int dropable = 0;

			// 折った数を集計する
			m_dropControlVal += UnityEngine.Random.Range(TapAddValMin, TapAddValMax + 1);	// UnityEngine.Rangeのmaxは含まれないので+1する
			// With the default 10–30 gain, taps that add up to 115 give dropable 1 and leave 15 in
			// the gauge. A single large sum such as 230 would open two cards at once.
			if (m_dropControlVal >= 100)
			{
				dropable = m_dropControlVal / 100;
				m_dropControlVal = m_dropControlVal - (dropable * 100);
			}

			// 激しく動いてから落ち着く演出(oneshot)は、ユーザーがタップし続けたときに都度開始させたいので、ここで。
			m_absLytTapAnim.StartSiblingAnimGoStop("go_in", "st_in");
			if (null != onTap) { onTap(); }

			if (m_soundSetting != null)
			{
				var setting = m_soundSetting.GetSoundSetting("Se_CardsTap");
				if (null != setting)
				{
					OpenEventSoundSetting.PlaySimple(m_soundSetting, setting);
				}
			}

			// 個数分のお知らせ（折る演出を開始するだけ）
			if (dropable > 0)
			{
				// 終点
				int DropEnd = Mathf.Min(m_absLytTapItemList.Count, (m_dropedCount + dropable));
				// Starts the open animation on each newly opened card, in slot order. The end
				// point is capped at the slot count, and m_dropedCount advances to that end point.
				for (int i = m_dropedCount; i < DropEnd; ++i)
				{
					m_absLytTapItemList[i].StartAnimIn();		// アニメーションを開始する
				}

				m_dropedCount = DropEnd;
			}
		}
	}


}
