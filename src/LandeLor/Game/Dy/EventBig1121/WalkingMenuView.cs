/*
 * Shows a party of characters, an event-point total, a progress bar, a chance counter and a speech
 * bubble, and forwards screen taps. Co_Restart loads one character item per attach point, the
 * message frame and the counter effect, then leaves taps disabled and the tap guide hidden. The
 * caller sets SetMember, eventPoint, barProgress and wonderChanceCount, then calls Refresh to push
 * them to the display. While taps are enabled, Update polls the first touch each frame and raises
 * onClickScreenTap. Co_Clear frees the prefabs that Co_Restart loaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1121 {
	public class WalkingMenuView : BaseMenuView {
		[SerializeField]
		private RectTransform m_attachMessage;
		[SerializeField]
		private List<RectTransform> m_attachCharaList;
		[SerializeField]
		private ReplaceTextFont m_rpltxtEventPoint;
		/// <summary>
		/// One item per entry of m_attachCharaList; set to null by Co_Clear.
		/// </summary>
		private List<CmnCharaListItem> m_charaItemList;
		private MessageFrame m_msgFrame;
		public MessageFrame msgFrame { get { return m_msgFrame; } }
		/// <summary>
		/// Entry i is displayed in m_charaItemList[i] by Refresh.
		/// </summary>
		private List<CharacterData> m_memberCharaDataList = new List<CharacterData>();
		private AbsoluteLayout m_absLytBar;
		private AbsoluteLayout m_absLytWonderChanceCount;
		private Dy.EventCommon.BaseTeamEffectUIObject m_wonderChanceCountEffectUI;
		private ViewBase m_viewTapGuide;

		public System.Action onClickScreenTap { get; set; }

		/// <summary>
		/// False after Co_Restart; only SetEnableScreenTap turns it on.
		/// </summary>
		private bool m_isEnableScreenTap;
		/// <summary>
		/// True from the start of the appear animation until the leave animation, bubble included,
		/// has finished.
		/// </summary>
		private bool m_isVisible;
		public bool isVisible { get { return m_isVisible; } }
		public int eventPoint { get; set; }
		public int barProgress {get;set;}
		public int wonderChanceCount {get;set;}

		/** @brief 初期化 */
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan) {
			base.InitializeFromLayout(layout, uvMan);
			m_animInOutAbs = layout.FindViewByExId("root_ptr_chara") as AbsoluteLayout;
			m_viewTapGuide = layout.FindViewByExId("root_ptr_msg");
			m_absLytBar = layout.FindViewByExId("swfrm_ptr_bar_anim_load_bar_01") as AbsoluteLayout;
			m_absLytWonderChanceCount = layout.FindViewByExId("root_ptr_icon_up") as AbsoluteLayout;
			return true;
		}

		protected override void Update() {
			if (!m_isEnableScreenTap) {
				return;
			}
			// A tap is forwarded only when Utility.IsPointerOverGameObject reports false, and only
			// touch index 0 is read.
			if (!Utility.IsPointerOverGameObject()) {
				var touchInfo = InputManager.Instance.GetTouchInfo(0);
                if (touchInfo != null && DyConst.IsTap(touchInfo)) {
					OnClick_ScreenTap();
				}
			}
		}

		/** @brief 開始 */
		public override IEnumerator Co_Restart() {
			AddRefreshCount();

			// Each setup step waits for the previous one to finish loading before starting.
			yield return StartCoroutine(this.Co_SetupCharaItem());
			yield return StartCoroutine(this.Co_SetupMessageFrame());
			if(null != m_rpltxtEventPoint) {
				yield return this.StartCoroutine(m_rpltxtEventPoint.Co_Restart());
			}
			yield return this.StartCoroutine(Co_SetupWonderChanceCount());
			m_isEnableScreenTap = false;
			m_isVisible = false;

			// Reset to 0, but the text is not updated until Refresh runs.
			this.eventPoint = 0;
			SetVisibleTapGuide(false);
			SubRefreshCount();
		}

		/** @brief 後始末 */
		public override IEnumerator Co_Clear() {
			AddRefreshCount();
			// 有効にしてあるプレハブの解放
			if(m_charaItemList != null) {
				for(var i = 0; i < m_charaItemList.Count; i++) {
					yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnCharaListItemS, m_charaItemList[i].gameObject));
				}
				m_charaItemList.Clear();
				// Setting the list to null makes a repeated Co_Clear skip this loop.
				m_charaItemList = null;
			}

			if(m_msgFrame != null) {
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.MessageFrame, m_msgFrame.gameObject));
				m_msgFrame = null;
			}
			if(null != m_rpltxtEventPoint) {
			  	yield return this.StartCoroutine(m_rpltxtEventPoint.Co_Clear());
			}
			if(m_wonderChanceCountEffectUI != null) {
				yield return this.StartCoroutine(this.Co_FreePrefab(UIAssetManager.Type.EvBig1121InfoWonderChance,m_wonderChanceCountEffectUI.gameObject));
			}
			SubRefreshCount();
		}

		/** @brief 所属キャラのセットアップ*/
		private IEnumerator Co_SetupCharaItem() {
			// FindViewBase maps each attach RectTransform back to its layout view so
			// DyUtility.SetParent can parent the item under it.
			m_charaItemList = new List<CmnCharaListItem>(m_attachCharaList.Count);
			for(int i = 0; i < m_attachCharaList.Count; i++) {
				CmnCharaListItem item = null;
				yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnCharaListItemS, (GameObject _loadObj) => {
					item = _loadObj.GetComponent<CmnCharaListItem>();
				}));
				item.useType = CmnCharaListItem.UseType.Result;
				item.isForceShowCondition = true;
				item.showMode = DyConst.ParamDispMode.Condition;
				item.SetEnableTouch(false);
				m_charaItemList.Add(item);
				RectTransform attachRT = m_attachCharaList[i];
				AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(attachRT) as AbsoluteLayout;
				DyUtility.SetParent(attachRT, attachAbs, item.rectTransform);
			}
		}

		/** @brief 吹き出しのセットアップ*/
		private IEnumerator Co_SetupMessageFrame() {
			yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.MessageFrame, (GameObject _loadObj) => {
				m_msgFrame = _loadObj.GetComponent<MessageFrame>();
			}));
			// The bubble sits at x 0 and takes its y from m_attachMessage's local position.
			m_msgFrame.SetFramePositionX(0.0f);
			m_msgFrame.SetFramePositionY(m_attachMessage.localPosition.y);
		}

		private IEnumerator Co_SetupWonderChanceCount() {
			GameObject loadGmObj = null;
			yield return this.StartCoroutine(this.Co_LoadUIObjectPref(UIAssetManager.Type.EvBig1121InfoWonderChance,(GameObject loadObj) => {
				loadGmObj = loadObj;
			}));
			// If nothing loads, the effect stays null and Refresh skips it.
			if(null != loadGmObj) {
				m_wonderChanceCountEffectUI = loadGmObj.GetComponent<Dy.EventCommon.BaseTeamEffectUIObject>();
				// Hidden until Refresh sees a positive count.
				m_wonderChanceCountEffectUI.DisableUI();
			    RectTransform rtfAttach = layoutRuntime.FindRectTransform(m_absLytWonderChanceCount);
				DyUtility.SetParent(rtfAttach,m_absLytWonderChanceCount,loadGmObj.transform);
			}
		}

		/** @brief 引数で受け取ったキャラデータをメンバーに追加する */
		public void SetMember(List<CharacterData> _dataList) {
			// Elements are copied into this list, so later changes to the caller's list do not
			// change the members. Passing null clears the members.
			m_memberCharaDataList.Clear();
			if(_dataList != null)
				m_memberCharaDataList.AddRange(_dataList);
		}

		public void Refresh() {
			refleshPoint();
			// Example: with 4 items and 3 members, items 0 to 2 show data and item 3 is
			// deactivated.
			for(int i = 0; i < m_charaItemList.Count; i++) {
				CmnCharaListItem item = m_charaItemList[i];
				if(i < m_memberCharaDataList.Count) {
					CharacterData data = m_memberCharaDataList[i];
					item.gameObject.SetActive(true);
					item.characterData = data;
					item.UpdateDisplay();
				}
				else {
					item.gameObject.SetActive(false);
				}
			}
			if (m_absLytBar != null) {
				// Using the same start and end sets the bar directly to barProgress; PlayProgress
				// animates between two values instead.
				m_absLytBar.StartSiblingAnimGoStop(barProgress, barProgress);
			}
			if(m_wonderChanceCountEffectUI != null) {
				// A zero or negative count hides the counter.
				if(wonderChanceCount <= 0) {
					m_wonderChanceCountEffectUI.DisableUI();
				}else {
					m_wonderChanceCountEffectUI.EnableUI();
					m_wonderChanceCountEffectUI.SetValue(wonderChanceCount);
				}
			}
		}

		private void refleshPoint() {
			// Appends the image-font glyph registered as "pt" to the number; for example, 120
			// becomes "120" followed by that glyph's character.
			int numIcon = UGuiImgFontAssetManager.GetExtCharaInfo("pt").ExtCharaNo;
			m_rpltxtEventPoint.uiText.text = eventPoint.ToString() +	((char)numIcon);
		}

		public void PlayProgress(int _st, int _ed) {
			if (m_absLytBar != null) {
				m_absLytBar.StartSiblingAnimGoStop(_st, _ed);
			}
		}

		protected override IEnumerator Co_AppearMain() {
			m_isVisible = true;
			yield return StartCoroutine(base.Co_AppearMain());
		}

		protected override IEnumerator Co_LeaveMain() {
			AddTransitionCount();
			// The bubble's leave starts only if it is open, runs alongside the base leave, and is
			// awaited afterwards.
			bool doLeaveMsgFrame = !m_msgFrame.IsClosedMessage();
			if(doLeaveMsgFrame) {
				m_msgFrame.LeaveMain();
			}
			yield return StartCoroutine(base.Co_LeaveMain());
			if(doLeaveMsgFrame) {
				while(m_msgFrame.isPlayTransition)
					yield return null;
			}
			m_isVisible = false;
			SubTransitionCount();
		}

		public void SetVisibleTapGuide(bool _isVisible) {
			if (m_viewTapGuide != null) {
				// Only the view's enabled flag changes; a missing guide view is ignored.
				m_viewTapGuide.enabled = _isVisible;
			}
		}

		public void SetEnableScreenTap(bool _isEnable) {
			m_isEnableScreenTap = _isEnable;
		}
		/// <summary>
		/// Public, so it can be invoked directly as well as from Update.
		/// </summary>
		public void OnClick_ScreenTap() {
			if (onClickScreenTap != null) {
				onClickScreenTap();
			}
		}
	}
}
