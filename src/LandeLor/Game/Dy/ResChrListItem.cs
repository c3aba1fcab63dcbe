/*
 * Shows one character's row on the battle result screen and animates it from the character's
 * level, experience and stats before the battle to those after it. Setting resultData looks up the
 * character record and the level-table rows for the before and after levels, and every derived
 * property reads those cached lookups. The row is used in order: Co_Restart loads the small
 * character icon, Rebuild fills the row with the before values, and StartDemo counts the gained
 * experience into the bar and leaves the after values showing. Setting isSkipDemo ends the
 * count-up and the level-up wait early, and Co_Clear frees the icon again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy {
	public class ResChrListItem : UIObject {
		/// <summary>
		/// The count-up lasts this many seconds; acquired experience is fed into the bar in
		/// proportion to the time elapsed within it.
		/// </summary>
		private const float ENTRY_DEMO_TIME_SEC = 2.0f;

		[SerializeField]
		private RectTransform m_attachIcon;

		[SerializeField]
		private RectTransform m_leaderMark;

		[SerializeField]
		private Text m_uiLevel;

		[SerializeField]
		private Text m_uiName;

		[SerializeField]
		private List<ResultStatusParam> m_uiParamList;

		private CmnCharaListItem m_uiIcon;

		private AbsoluteLayout m_animExpBarAbs;
		private AbsoluteLayout m_animLvUpAbs;

		private ViewBase m_leaderMarkView;

		private ViewBase m_shotDownMarkView;

		/// <summary>
		/// Set to false and Co_Rebuild shows the shot-down mark instead of leaving it hidden.
		/// </summary>
		public bool isAlive = true;

		private INetBattleResult.CharaResultData m_resultData;
		private CharacterData m_charaData;
		/// <summary>
		/// Level-table rows for the before and after levels, cached by the resultData setter and
		/// read by the pre and next stat properties.
		/// </summary>
		private CharacterLvData m_preLvData;
		private CharacterLvData m_nextLvData;

		private bool m_isRegreshing;
		private bool m_isPlayingDemo;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan) {
			base.InitializeFromLayout(layout, uvMan);

			m_animExpBarAbs = layout.FindViewByExId("swfrm_chara_bar_anim_bar_anim") as AbsoluteLayout;
			m_animLvUpAbs = layout.FindViewByExId("sw_lvup_chara_anim_lvup") as AbsoluteLayout;

			m_leaderMarkView = this.layoutRuntime.FindViewBase(m_leaderMark);
			m_shotDownMarkView = layout.FindViewByExId("root_list_chara_down");

			return true;
		}

#region Sequence Function
		/// <summary>
		/// The icon load is bracketed by AddRefreshCount and SubRefreshCount, so the count stays
		/// raised until the prefab is attached.
		/// </summary>
		public override IEnumerator Co_Restart() {
			this.AddRefreshCount();

			yield return StartCoroutine(this.Co_SetupIcon());

			this.SubRefreshCount();
		}

		/// <summary>
		/// Hands the icon back to the asset manager and nulls the reference; Co_Rebuild uses
		/// m_uiIcon directly, so Co_Restart must run again before the next rebuild.
		/// </summary>
		public override IEnumerator Co_Clear() {
			this.AddRefreshCount();

			if (m_uiIcon != null) {
				yield return StartCoroutine(this.Co_FreePrefab(UIAssetManager.Type.CmnCharaListItemS, m_uiIcon.gameObject));
				m_uiIcon = null;
			}

			this.SubRefreshCount();
		}
#endregion

#region Setup Child
		/// <summary>
		/// The icon is created only when an attach point is assigned; without one, m_uiIcon stays
		/// null.
		/// </summary>
		private IEnumerator Co_SetupIcon() {
			if (m_attachIcon != null) {
				yield return StartCoroutine(this.Co_LoadUIObjectPref(UIAssetManager.Type.CmnCharaListItemS, delegate( GameObject loadObj ) {
					m_uiIcon = loadObj.GetComponent<CmnCharaListItem>();
				}, true));
				// m_uiIcon is assigned inside the load callback, so it is only used after the load
				// coroutine has finished.
				m_uiIcon.SetEnableTouch(false);

				AbsoluteLayout attachAbs = this.layoutRuntime.FindViewBase(m_attachIcon) as AbsoluteLayout;
				DyUtility.SetParent(m_attachIcon, attachAbs, m_uiIcon.transform, false);
			}
		}
#endregion

#region Public Accessor
		/// <summary>
		/// Checked every frame by the demo loops; Co_Rebuild resets it to false.
		/// </summary>
		public bool isSkipDemo { get; set; }

		public INetBattleResult.CharaResultData resultData {
			get {
				return m_resultData;
			}
			// Also caches the character record and the before and after level rows. Assigning null
			// clears only m_resultData and leaves the earlier cached lookups in place.
			set {
				m_resultData = value;
				if (m_resultData != null) {
					CharacterDatabase cdb = SingletonBehaviour<Database>.Instance.chara;
					m_charaData = cdb.GetData_(m_resultData.charaID);
					m_preLvData = cdb.GetLvData(m_resultData.charaID, (int)m_resultData.preData.lv);
					m_nextLvData = cdb.GetLvData(m_resultData.charaID, (int)m_resultData.nextData.lv);
				}
			}
		}

		public int charaID {
			get {
				return this.resultData != null ? this.resultData.charaID : -1;
			}
		}

		public string charaName {
			get {
				return m_charaData != null ? SingletonBehaviour<Database>.Instance.chara.GetFullName(this.charaID) : string.Empty;
			}
		}

		public bool isLeader { get; set; }

		public long acquiredExp {
			get {
				return this.resultData != null ? this.resultData.acquiredTotalExp : 0;
			}
		}

		public int preLv {
			get {
				return this.resultData != null ? (int)this.resultData.preData.lv : 0;
			}
		}

		public int preExp {
			get {
				return this.resultData != null ? (int)this.resultData.preData.exp : 0;
			}
		}

		public int preNextLvExp {
			get {
				return this.resultData != null ? m_preLvData.nextExp : 0;
			}
		}

		/// <summary>
		/// Combines the equipment and boost part with the level-table HP. For example, equipHP 20,
		/// boostHP 5 and a level row with 300 HP give 325.
		/// </summary>
		public int preHP {
			get {
				int hp = this.baseHP;
				if (m_preLvData != null) {
					hp += (int)m_preLvData.hp;
				}
				return hp;
			}
		}

		public int preAttack {
			get {
				int attack = this.baseAttack;
				if (m_preLvData != null) {
					attack += (int)m_preLvData.attack;
				}
				return attack;
			}
		}

		public int preDefense {
			get {
				int defance = this.baseDefense;
				if (m_preLvData != null) {
					defance += (int)m_preLvData.defense;
				}
				return defance;
			}
		}

		public int preEvasion {
			get {
				int evasion = this.baseEvasion;
				if (m_preLvData != null) {
					evasion += (int)m_preLvData.evasion;
				}
				return evasion;
			}
		}

		public int prePrecision {
			get {
				int precision = this.basePrecision;
				if (m_preLvData != null) {
					precision += (int)m_preLvData.precision;
				}
				return precision;
			}
		}

		public int nextLv {
			get {
				return this.resultData != null ? (int)this.resultData.nextData.lv : 0;
			}
		}

		public int nextExp {
			get {
				return this.resultData != null ? (int)this.resultData.nextData.exp : 0;
			}
		}

		public int nextNextLvExp {
			get {
				return this.resultData != null ? m_nextLvData.nextExp : 0;
			}
		}

		/// <summary>
		/// Built like preHP, but adds the level-table row for nextData.lv, the level after the
		/// battle.
		/// </summary>
		public int nextHP {
			get {
				int hp = this.baseHP;
				if (m_preLvData != null) {
					hp += (int)m_nextLvData.hp;
				}
				return hp;
			}
		}

		public int nextAttack {
			get {
				int attack = this.baseAttack;
				if (m_preLvData != null) {
					attack += (int)m_nextLvData.attack;
				}
				return attack;
			}
		}

		public int nextDefense {
			get {
				int defance = this.baseDefense;
				if (m_preLvData != null) {
					defance += (int)m_nextLvData.defense;
				}
				return defance;
			}
		}

		public int nextEvasion {
			get {
				int evasion = this.baseEvasion;
				if (m_preLvData != null) {
					evasion += (int)m_nextLvData.evasion;
				}
				return evasion;
			}
		}

		public int nextPrecision {
			get {
				int precision = this.basePrecision;
				if (m_preLvData != null) {
					precision += (int)m_nextLvData.precision;
				}
				return precision;
			}
		}

		/// <summary>
		/// The part of a stat that does not depend on level, which is equipHP plus boostHP. This
		/// part is the same for the before and after values.
		/// </summary>
		private int baseHP {
			get {
				return m_charaData != null ? (int)(m_charaData.status.equipHP + m_charaData.status.boostHP) : 0;
			}
		}

		private int baseAttack {
			get {
				return m_charaData != null ? (int)(m_charaData.status.equipAttack + m_charaData.status.boostAttack) : 0;
			}
		}

		private int baseDefense {
			get {
				return m_charaData != null ? (int)(m_charaData.status.equipDefense + m_charaData.status.boostDefense) : 0;
			}
		}

		private int baseEvasion {
			get {
				return m_charaData != null ? (int)(m_charaData.status.equipEvasion + m_charaData.status.boostEvasion) : 0;
			}
		}

		private int basePrecision {
			get {
				return m_charaData != null ? (int)(m_charaData.status.equipPrecision + m_charaData.status.boostPrecision) : 0;
			}
		}

		public bool isRegreshing {
			get {
				return m_isRegreshing;
			}
		}

		public bool isPlayingDemo {
			get {
				return m_isPlayingDemo;
			}
		}
#endregion

#region Public Function
		/// <summary>
		/// Co_Rebuild has no yield before its end, so it runs to completion inside this
		/// StartCoroutine call.
		/// </summary>
		public void Rebuild() {
			StartCoroutine(this.Co_Rebuild());
		}

		/// <summary>
		/// Needs resultData set, the layout views found by InitializeFromLayout and the icon loaded
		/// by Co_Restart. It puts everything back to the before-battle state so StartDemo can
		/// animate from there.
		/// </summary>
		public IEnumerator Co_Rebuild() {
			m_isRegreshing = true;

			this.isSkipDemo = false;

			m_animExpBarAbs.StartSiblingAnimDefault();
			m_animLvUpAbs.StartSiblingAnimDefault();

			m_uiLevel.text = DyUtility.GetLevelText(this.preLv);
			m_uiName.text = SingletonBehaviour<Database>.Instance.chara.GetFullName(this.charaID);

			int calcLevel, calcExp, calcNextLvExp;
			// Passing 0 extra experience only normalizes the stored level and experience into the
			// level, the progress within it and the amount needed for the next level.
			DyUtility.CalcCharaLevelExp(this.charaID, this.preLv, this.preExp, 0, out calcLevel, out calcExp, out calcNextLvExp);

			// The bar frame is the percentage towards the next level, using integer division. For
			// example, 30 of 120 gives frame 25. At the maximum level the bar stays full at 100.
			int animFrame = 100;
			if (calcLevel < SingletonBehaviour<Database>.Instance.chara.maxLevel) {
				animFrame = calcExp * 100 / calcNextLvExp;
			}
			m_animExpBarAbs.StartAllAnimGoStop(animFrame, animFrame);

			m_leaderMarkView.enabled = this.isLeader;
			m_shotDownMarkView.enabled = !this.isAlive;

			m_uiIcon.useType = CmnCharaListItem.UseType.Result;
			m_uiIcon.showMode = DyConst.ParamDispMode.Condition;
			m_uiIcon.characterData = m_charaData;
			m_uiIcon.UpdateDisplay();

			for (int i = 0; i < m_uiParamList.Count; ++i) {
				ResultStatusParam prm = m_uiParamList[i];
				switch (prm.mode) {
					case ResultStatusParam.Param.HP: prm.SetNumber(this.preHP); break;
					case ResultStatusParam.Param.Attack: prm.SetNumber(this.preAttack); break;
					case ResultStatusParam.Param.Defense: prm.SetNumber(this.preDefense); break;
					case ResultStatusParam.Param.Evasion: prm.SetNumber(this.preEvasion); break;
					case ResultStatusParam.Param.Precision: prm.SetNumber(this.prePrecision); break;
				}
			}

			m_isRegreshing = false;
			yield break;
		}

		public void StartDemo() {
			StartCoroutine(this.Co_StartDemo());
		}

		/// <summary>
		/// Runs the count-up for ENTRY_DEMO_TIME_SEC, then snaps to the stored after values and, if
		/// the level rose, waits for the level-up animation and sound. isPlayingDemo stays true
		/// until the end.
		/// </summary>
		private IEnumerator Co_StartDemo() {
			m_isPlayingDemo = true;
			// The count-up sound plays only when experience can still raise the level.
			if (this.preLv < SingletonBehaviour<Database>.Instance.chara.maxLevel && 0 < this.acquiredExp) {
				GameSound.PlaySE(GameSound.SeID.Result_LvUp, 0);
			}

			// Holds the level row last shown, so the stats are rewritten only when the computed
			// level passes it.
			CharacterLvData currentCharaLvData = m_preLvData;
			float deltaTime = 0.0f;
			while (!this.isSkipDemo && deltaTime < ENTRY_DEMO_TIME_SEC) {
				deltaTime += Time.deltaTime;
				if (ENTRY_DEMO_TIME_SEC <= deltaTime) {
					deltaTime = ENTRY_DEMO_TIME_SEC;
				}

				int calcLevel, calcExp, calcNextLvExp;
				// Feeds a time-proportional share of the gain. For example, with 400 acquired
				// experience, 0.5 seconds into a 2-second demo adds (int)(400 * 0.25) = 100 to the
				// before values.
				DyUtility.CalcCharaLevelExp(this.charaID, this.preLv, this.preExp, (int)(this.acquiredExp * (deltaTime / ENTRY_DEMO_TIME_SEC)), out calcLevel, out calcExp, out calcNextLvExp);

				bool isLvUp = false;
				// A frame that jumps more than one level loads only the row of the level finally
				// reached.
				if (currentCharaLvData.level < calcLevel) {
					CharacterDatabase cdb = SingletonBehaviour<Database>.Instance.chara;
					currentCharaLvData = cdb.GetLvData(this.charaID, calcLevel);
					isLvUp = true;
				}

				if (isLvUp) {
					for (int i = 0; i < m_uiParamList.Count; ++i) {
						ResultStatusParam prm = m_uiParamList[i];
						switch (prm.mode) {
							case ResultStatusParam.Param.HP: prm.SetNumber(this.baseHP + (int)currentCharaLvData.hp); break;
							case ResultStatusParam.Param.Attack: prm.SetNumber(this.baseAttack + (int)currentCharaLvData.attack); break;
							case ResultStatusParam.Param.Defense: prm.SetNumber(this.baseDefense + (int)currentCharaLvData.defense); break;
							case ResultStatusParam.Param.Evasion: prm.SetNumber(this.baseEvasion + (int)currentCharaLvData.evasion); break;
							case ResultStatusParam.Param.Precision: prm.SetNumber(this.basePrecision + (int)currentCharaLvData.precision); break;
						}
						AbsoluteLayout abs = prm.view as AbsoluteLayout;
						// Replays the in animation on each stat so the level-up change stands out.
						abs.StartAllAnimGoStop("go_in_", "st_in");
					}
				}

				int animFrame = 100;
				if (calcLevel < SingletonBehaviour<Database>.Instance.chara.maxLevel) {
					animFrame = calcExp * 100 / calcNextLvExp;
				}
				m_animExpBarAbs.StartSiblingAnimGoStop(animFrame, animFrame);

				yield return null;
			}

			{
				// After the loop ends or is skipped, the display is set from the stored after
				// values, so it does not rely on the last rounded step.
				int calcLevel, calcExp, calcNextLvExp;
				DyUtility.CalcCharaLevelExp(this.charaID, this.nextLv, this.nextExp, 0, out calcLevel, out calcExp, out calcNextLvExp);

				m_uiLevel.text = DyUtility.GetLevelText(this.nextLv);

				int animFrame = 100;
				if (this.nextLv < SingletonBehaviour<Database>.Instance.chara.maxLevel) {
					animFrame = calcExp * 100 / calcNextLvExp;
				}
				m_animExpBarAbs.StartSiblingAnimGoStop(animFrame, animFrame);

				for (int i = 0; i < m_uiParamList.Count; ++i) {
					ResultStatusParam prm = m_uiParamList[i];
					switch (prm.mode) {
						case ResultStatusParam.Param.HP: prm.SetNumber(this.nextHP); break;
						case ResultStatusParam.Param.Attack: prm.SetNumber(this.nextAttack); break;
						case ResultStatusParam.Param.Defense: prm.SetNumber(this.nextDefense); break;
						case ResultStatusParam.Param.Evasion: prm.SetNumber(this.nextEvasion); break;
						case ResultStatusParam.Param.Precision: prm.SetNumber(this.nextPrecision); break;
					}
				}
			}

			// Stops the count-up sound before the level-up sound starts.
			GameSound.StopAllSE();
			if (this.preLv < this.nextLv) {
				// The second argument is 1, the same value later polled with IsPlayingSE(1) to
				// wait for this sound to finish.
				GameSound.PlaySE(GameSound.SeID.Menu_FlowerOpen, 1);

				m_animLvUpAbs.StartSiblingAnimGoStop("go_in", "st_in");
				// Waits for the in animation before switching to the loop; a skip stops the wait
				// at once.
				while (!this.isSkipDemo && m_animLvUpAbs.IsPlaying()) {
					yield return null;
				}
				m_animLvUpAbs.StartSiblingAnimLoop("lo_go", "lo_en");

				while (!this.isSkipDemo && GameSound.IsPlayingSE(1)) {
					yield return null;
				}
			}
			// A skip can stop the waits while the level-up sound is still playing, so all sounds
			// are stopped here.
			if (this.isSkipDemo) {
				GameSound.StopAllSE();
			}

			m_isPlayingDemo = false;
		}
#endregion
	} // class ResChrListItem
} // namespace LandeLor.Game.Dy
