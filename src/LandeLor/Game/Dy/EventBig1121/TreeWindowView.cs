/*
 * Splits a money amount into several drops shown as item icons on tappable slots, and reveals them
 * one at a time as the player taps. InitializeFromLayout collects the icon layouts of the numbered
 * slots. SetGetMoney must be called before Co_Restart, which divides the money, loads one item
 * prefab per drop and parents it to its slot. Each OnClick_Item call adds a random amount to a
 * counter and reveals the next slot once the counter reaches 100. The caller can poll isAllDrop
 * and isPlayingTapAnims, then call PlayFinalTapAnim; Co_Clear frees the loaded prefabs.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using LandeLor.Game.Menu;
using LandeLor.Game.UI;
using LandeLor.Game.Common;
using LandeLor.Game.Dy.EventCommon;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1121 {
	public partial class TreeWindowView : UIObject {
		/** @brief 全体Layout */
		AbsoluteLayout m_absLytRoot;
		/** @brief タップ演出Layout */
		AbsoluteLayout m_absLytTapAnim ;
		/** @brief タップリストアイテム */
		List<AbsoluteLayout> m_absLytTapItemList;
		/** @brief 落とし個数 */
		[NonSerialized] public int DropNum = 6;
		public Action onClickAllSelect { get; set; }

		private List<NetGetItemData> m_getDataList = new List<NetGetItemData>();
		private List<CmnItemItem> m_cmnItemList = new List<CmnItemItem>();
		private int m_dropedCount;
		private int m_dropControlVal;
		[NonSerialized] public int TapAddValMin = 10;
		[NonSerialized] public int TapAddValMax = 30;
		[NonSerialized] public float DropRandScale = 0.2f;
		private int m_getMoney;

		protected int dropLogicMax {
			get {
				// Number of icon slots found in the layout; it caps how many drops Co_Restart
				// creates.
				return m_absLytTapItemList != null ? m_absLytTapItemList.Count : 0;
			}
		}

		public OpenEventSoundSetting soundSetting {
			get {
				return m_soundSetting;
			}
		}

		private OpenEventSoundSetting m_soundSetting;

		/** @brief 初期化 */
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan) {
			base.InitializeFromLayout(layout, uvMan);
			// 全体のLayout
			m_absLytRoot = layout.FindViewByExId("root_1_tap02_layout_root") as AbsoluteLayout;
			// 表示非表示
			m_animInOutAbs = layout.FindViewByExId("root_1_tap02_pict_01") as AbsoluteLayout;
			// タップ演出のレイアウト
			m_absLytTapAnim = layout.FindViewByExId("sw_tap02_pict_pict_02") as AbsoluteLayout;

			// リストの初期化
			m_absLytTapItemList = new List<AbsoluteLayout>();
			// Slots are looked up as "..._tap_01", "..._tap_02" and so on, stopping at the first
			// missing root or after 100. A root without an "icon_item" child is skipped without
			// stopping the search.
			for (var i = 0 ; i < 100 ; i++) {
				var nameRoot = string.Format("root_1_tap02_tap_{0:D2}", i+1);
				var exRoot = layout.FindViewByExId(nameRoot);
				var viewRoot = exRoot != null ? exRoot as AbsoluteLayout : null;
				if(viewRoot != null) {
					var exItem = viewRoot.FindViewById("icon_item");
					var itemAbs = exItem != null ? exItem as AbsoluteLayout : null;
					if(itemAbs != null) {
						this.m_absLytTapItemList.Add(itemAbs);
					}
				}else {
					break;
				}
			}
			return true;
		}

		/** @brief 開始 */
		public override IEnumerator Co_Restart() {
			AddRefreshCount();
			m_getDataList.Clear();
			m_cmnItemList.Clear();

			// Drop count is DropNum capped by the slot count.
			int iNum = DropNum <= dropLogicMax ? DropNum : dropLogicMax;
			int remMoney = m_getMoney;
			int divMoney =  m_getMoney/iNum;
			for(int i = 0 ; i < iNum ; i++) {
				float rnd = divMoney  * (UnityEngine.Random.value * DropRandScale - (DropRandScale * 0.5f));
				int mny = divMoney + (int)rnd;
				mny /= 10;
				mny *= 10;
				var dat = new NetGetItemData();
				// The last drop takes whatever remains so the quantities sum exactly to
				// m_getMoney. For example, five drops of 170 leave 150 for the sixth, which is not
				// rounded to 10.
				dat.quantity = (i < iNum - 1) ? mny : remMoney;
				dat.itemID = 2900011;
				remMoney -= mny;
				m_getDataList.Add(dat);
			}

			// Icons are created only when there are enough slots. A slot with no RectTransform is
			// skipped, so m_cmnItemList can hold fewer entries than m_getDataList.
			if(m_absLytTapItemList != null && m_absLytTapItemList.Count >= iNum) {
				for(var i = 0 ; i < iNum; ++i) {
					RectTransform rtfAttach = null;
					var absLytAttach = m_absLytTapItemList[i];
					if (absLytAttach != null) {
						rtfAttach = layoutRuntime.FindRectTransform(absLytAttach);
					}
					if(null == rtfAttach) {
						continue;
					}
					CmnItemItem cmnItm = null;
					// Prefabs load one at a time; the callback sets cmnItm before this yield
					// resumes.
					yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnItemItem,
					(GameObject loadObj) => {
						cmnItm = loadObj.GetComponent<CmnItemItem>();
					}));
					cmnItm.SetEnableTouch(false);
					cmnItm.itemID = m_getDataList[i].itemID;
					cmnItm.itemNum = m_getDataList[i].quantity;
					cmnItm.UpdateDisplay();
					m_cmnItemList.Add(cmnItm);
					DyUtility.SetParent(rtfAttach,absLytAttach,cmnItm.transform);
				}
			}
			// Resetting the tap progress makes each restart reveal from the first slot again.
			m_dropedCount = 0;
			m_dropControlVal = 0;
			m_absLytRoot.StartAllAnimDefault();
			m_absLytTapAnim.StartSiblingAnimGoStop("st_in");
			yield return null;
			SubRefreshCount();
		}

		/** @brief 後始末 */
		public override IEnumerator Co_Clear() {
			AddRefreshCount();
			// CmnItemItemのプレハブ解放
			if(m_cmnItemList != null) {
				for(var i = 0; i < m_cmnItemList.Count; i++) {
					CmnItemItem cmnItm = m_cmnItemList[i];
					yield return this.StartCoroutine(this.Co_FreePrefab(UIAssetManager.Type.CmnItemItem, cmnItm.gameObject));
				}
			}
			SubRefreshCount();
		}

		#region アニメーション系処理
		/** @brief 入場演出 */
		protected override IEnumerator Co_AppearMain() {
			// Paired with SubTransitionCount at the end of the method.
			AddTransitionCount();
			// UI入場演出開始
			if (m_absLytRoot != null) {
				m_animInOutAbs.StartSiblingAnimIn();
				yield return null;

				// UI入場演出終了検知
				while (m_animInOutAbs.IsPlaying()) {
					yield return null;
				}
			}
			SubTransitionCount();
		}

		/** @brief 退場演出 */
		protected override IEnumerator Co_LeaveMain() {
			AddTransitionCount();
			// UI退場演出開始
			if (m_absLytRoot != null) {
				// The end of the leave animation is detected on m_animInOutAbs, the same layout
				// whose in-animation Co_AppearMain waits for.
				m_absLytRoot.StartAllAnimOut();
				yield return null;

				// UI退場演出終了検知
				while (m_animInOutAbs.IsPlaying()) {
					yield return null;
				}
			}

			SubTransitionCount();
		}
		#endregion


		public bool isAllDrop {
			get {
				// Also true before any drops exist, since 0 >= 0.
				return m_dropedCount >= m_getDataList.Count;
			}
		}

		public bool isPlayingTapAnims {
			get {
				// True while any drop slot's reveal animation or the tap effect is still playing.
				for (var i = 0 ; i < m_getDataList.Count ; i++) {
					var di = i;
					var tapAnim = this.m_absLytTapItemList[di];
					if(tapAnim.IsPlaying()) {
						return true;
					}
				}
				return m_absLytTapAnim.IsPlayingSibling();
			}
		}

		public void SetGetMoney(int _money) {
			this.m_getMoney = _money;
		}

		public void SetSoundSetting(OpenEventSoundSetting _soundSetting) {
			this.m_soundSetting = _soundSetting;
		}

		public void PlayFinalTapAnim() {
			this.m_absLytTapAnim.StartSiblingAnimGoStop(ANIM_GO_HIDE_LABEL,ANIM_ST_HIDE_LABEL);
			// 終了演出のSE
			if(m_soundSetting != null) {
				// The sound plays only when both the setting and its "Se_CardsEnd" entry exist.
				OpenEventSoundSetting.Data soundData = m_soundSetting.GetSoundSetting("Se_CardsEnd");
				if(soundData != null) {
					OpenEventSoundSetting.PlaySimple(m_soundSetting,soundData);
				}
			}
		}

		public void OnClick_Item() {
			// Taps are ignored once every drop has been revealed.
			if(m_dropedCount >= m_getDataList.Count) {
				return;
			}
			bool isOpen = false;
			// Random.Range with ints excludes the maximum, so the +1 makes the step 10 to 30
			// inclusive. Example: a counter of 85 plus 25 gives 110, which reveals a drop and
			// carries 10 over. With the defaults, the first reveal takes between 4 and 10 taps.
			m_dropControlVal += UnityEngine.Random.Range(TapAddValMin,TapAddValMax + 1);
			if(m_dropControlVal >= 100) {
				isOpen = true;
				m_dropControlVal = m_dropControlVal - 100;
			}
			// The tap effect plays on every tap, whether or not a drop is revealed.
			m_absLytTapAnim.StartSiblingAnimGoStop("go_in","st_in");

			// タップ演出のSE
			if(m_soundSetting != null) {
				OpenEventSoundSetting.Data soundData = m_soundSetting.GetSoundSetting("Se_CardsTap");
				if(soundData != null) {
					OpenEventSoundSetting.PlaySimple(m_soundSetting,soundData);
				}
			}

			if(isOpen) {
				int idx = m_dropedCount;
				// Slots are revealed in order; the index equals the number already revealed.
				m_absLytTapItemList[idx].StartAnimIn();
				m_dropedCount ++;
			}
		}
	}
}
