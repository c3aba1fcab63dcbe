/*
 * Drives a battle result screen: it shows area info, player level and experience, clear time,
 * training points, score with rank, and reward items, then plays them in as a step-by-step
 * sequence. Callers hand in the sortie, sortie result and server result data through the setters,
 * call Rebuild to fill the screen with starting values, then StartDemo to animate it. Co_Restart
 * must run before Rebuild, because it creates the reward item slots that Rebuild fills and
 * Co_Clear frees. While the sequence plays, a finished touch sets a shared skip flag that every
 * wait loop checks, so the remaining steps jump straight to their final values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Core;
using LandeLor.Game.Common;
using LandeLor.Game.Sh;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class ResUsrView : UIObject
	{
		private const float RENTRY_DEMO_INTERVAL_SEC = 0.2f;

		[SerializeField]
		private FrmAreaInfo m_uiAreaInfo;

		[SerializeField]
		private FrmEventAreaInfo m_uiEventAreaInfo;

		[SerializeField]
		private ManualNumberDigit m_uiUserLv;

		[SerializeField]
		private ManualNumberDigit m_uiUserNextLvRemainingExp;

		/// <summary>
		/// Six digit images for the clear time, filled by SetTime: indices 0-1 hold centiseconds,
		/// 2-3 seconds and 4-5 minutes, each pair ones digit first.
		/// </summary>
		[SerializeField]
		private List<RawImageEx> m_uiTimeImageList;

		[SerializeField]
		private ManualNumberDigit m_uiTP;

		[SerializeField]
		private ManualNumberDigit m_uiScore;

		[SerializeField]
		private ReplaceTextFont m_uiHPScoreBonusRate;

		[SerializeField]
		private ReplaceTextFont m_uiHPScoreBonus;

		[SerializeField]
		private RawImageEx m_uiRank;

		/// <summary>
		/// Attach points for reward items; Co_SetupReward creates one item per entry, so this count
		/// caps how many rewards can be shown.
		/// </summary>
		[SerializeField]
		private List<RectTransform> m_attachRewardList;

		/// <summary>
		/// Frame decorations behind reward slots, matched to the reward list by index in
		/// Co_Rebuild.
		/// </summary>
		[SerializeField]
		private List<RectTransform> m_rewardFrameList;

		[SerializeField]
		private List<ResUsrViewBtnParts> m_btnPartsList;

		/// <summary>
		/// Sequence steps in the order they are added in InitializeFromLayout; Co_StartDemo runs
		/// them one after another.
		/// </summary>
		private List<Func<IEnumerator>> m_execDemoList;

		private List<CmnItemItem> m_uiRewardItemList;

		private List<ViewBase> m_rewardFrameViewList;

		private AbsoluteLayout m_animLvUpAbs;

		private AbsoluteLayout m_animExpBarAbs;

		private AbsoluteLayout m_animScoreNewRecordAbs;

		private AbsoluteLayout m_animRankAbs;

		private AbsoluteLayout m_absNormalTitle;

		private AbsoluteLayout m_absEventTitle;

		private AbsoluteLayout m_absHpScoreBonusRoot;

		/// <summary>
		/// One UV rect per rank enum value, built from the "rank_en{n}_txt" entries with n starting
		/// at 1.
		/// </summary>
		private Rect[] m_rankUVs;

		/// <summary>
		/// UV rects for digits 0-9, indexed by the digit value.
		/// </summary>
		private Rect[] m_timeUVs;

		private SortieData m_sortieData;

		private SortieResultData m_sortieResultData;

		private LandeLor.Net.INetBattleResult m_resutlData;

		/// <summary>
		/// Set by a touch in Update or cleared at the start of Rebuild and StartDemo; every wait
		/// loop exits at once while it is true.
		/// </summary>
		private bool m_isSkipDemo;

		/// <summary>
		/// True only while Co_Rebuild is filling the screen.
		/// </summary>
		private bool m_isRegreshing;

		private bool m_isPlayingDemo;

		public Action onClickNext
		{
			get;
			set;
		}

		/// <summary>
		/// Skips the rest of the sequence when any touch ends while it is playing; once set, the
		/// flag stays set until Rebuild or StartDemo clears it.
		/// </summary>
		protected void Update()
		{
			if (this.m_isSkipDemo)
			{
				return;
			}
			if (this.isPlayingDemo)
			{
				if (0 < InputManager.Instance.TouchCount)
				{
					for (int i = 0; i < InputManager.Instance.TouchCount; i++)
					{
						TouchInfo touchInfo = InputManager.Instance.GetTouchInfo(i);
						if (touchInfo.isEnded)
						{
							this.m_isSkipDemo = true;
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Looks up the animated views by layout id, prepares the digit and rank UV tables, and
		/// registers the sequence steps in play order.
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			this.m_animInOutAbs = (layout.FindViewByExId("root_result_title") as AbsoluteLayout);
			this.m_animLvUpAbs = (layout.FindViewByExId("sw_lvup_anim_lvup") as AbsoluteLayout);
			this.m_animExpBarAbs = (layout.FindViewByExId("swfrm_lv_bar_anim_lv_bar1_anim") as AbsoluteLayout);
			this.m_animScoreNewRecordAbs = (layout.FindViewByExId("sw_newrecord_anim_newrecord") as AbsoluteLayout);
			this.m_animRankAbs = (layout.FindViewByExId("sw_rank4_anim_rank") as AbsoluteLayout);
			this.m_absNormalTitle = (layout.FindViewByExId("root_result_quest_title") as AbsoluteLayout);
			this.m_absEventTitle = (layout.FindViewByExId("root_result_quest_title2") as AbsoluteLayout);
			this.m_absHpScoreBonusRoot = (layout.FindViewByExId("root_result_score_bonus") as AbsoluteLayout);
			this.m_rewardFrameViewList = new List<ViewBase>(this.m_rewardFrameList.Count);
			for (int i = 0; i < this.m_rewardFrameList.Count; i++)
			{
				// Keeps the view object for each frame transform so Co_Rebuild can toggle it.
				this.m_rewardFrameViewList.Add(this.layoutRuntime.FindViewBase(this.m_rewardFrameList[i], false));
			}
			StringBuilder stringBuilder = new StringBuilder(32);
			this.m_timeUVs = new Rect[10];
			int j;
			for (j = 0; j < this.m_timeUVs.Length; j++)
			{
				stringBuilder.Clear();
				// Names run "res_num_00" to "res_num_09"; a name with no UV entry gets an empty
				// rect, so that digit draws nothing.
				stringBuilder.AppendFormat("res_num_{0:D2}", j);
				TexUVData uvData = uvMan.GetUVData(stringBuilder.ToString());
				if (uvData != null)
				{
					this.m_timeUVs[j] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
				}
				else
				{
					this.m_timeUVs[j] = new Rect(0f, 0f, 0f, 0f);
				}
			}
			// Sized by the rank enum so each rank value has a slot; Co_Rebuild reads at most four
			// of them.
			this.m_rankUVs = new Rect[Utility.EnumCount<DyConst.BattleRankType>()];
			int k;
			for (k = 0; k < this.m_rankUVs.Length; k++)
			{
				stringBuilder.Clear();
				stringBuilder.AppendFormat("rank_en{0}_txt", k + 1);
				TexUVData uvData = uvMan.GetUVData(stringBuilder.ToString());
				if (uvData != null)
				{
					this.m_rankUVs[k] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
				}
				else
				{
					this.m_rankUVs[k] = new Rect(0f, 0f, 0f, 0f);
				}
			}
			this.m_execDemoList = new List<Func<IEnumerator>>();
			this.m_execDemoList.Add(new Func<IEnumerator>(this.Co_ExecDemoAreaInfo));
			this.m_execDemoList.Add(new Func<IEnumerator>(this.Co_ExecDemoLevel));
			this.m_execDemoList.Add(new Func<IEnumerator>(this.Co_ExecDemoTime));
			this.m_execDemoList.Add(new Func<IEnumerator>(this.Co_ExecDemoTP));
			this.m_execDemoList.Add(new Func<IEnumerator>(this.Co_ExecDemoScoreRank));
			this.m_execDemoList.Add(new Func<IEnumerator>(this.Co_ExecDemoReward));
			this.m_execDemoList.Add(new Func<IEnumerator>(this.Co_ExecDemoLast));
			return true;
		}

		/// <summary>
		/// Creates the reward item slots and resets every display to zero with all reward slots
		/// hidden, ready for Rebuild.
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			this.AddRefreshCount();
			yield return base.StartCoroutine(this.Co_SetupReward());
			if (this.m_uiHPScoreBonusRate != null)
			{
				yield return base.StartCoroutine(this.m_uiHPScoreBonusRate.Co_Restart());
			}
			if (this.m_uiHPScoreBonus != null)
			{
				yield return base.StartCoroutine(this.m_uiHPScoreBonus.Co_Restart());
			}
			this.m_uiAreaInfo.questType = DyConst.QuestType.Normal;
			this.m_uiAreaInfo.worldNo = 0;
			this.m_uiAreaInfo.stageNo = 0;
			this.m_uiAreaInfo.areaNo = 0;
			this.m_uiAreaInfo.UpdateDisplay();
			this.m_uiUserLv.SetNumber(0, false);
			this.m_uiUserNextLvRemainingExp.SetNumber(0, false);
			this.m_uiTP.SetNumber(0, false);
			this.m_uiScore.SetNumber(0, false);
			for (int i = 0; i < this.m_uiRewardItemList.Count; i++)
			{
				this.m_uiRewardItemList[i].gameObject.SetActive(false);
			}
			this.SubRefreshCount();
			yield break;
		}

		/// <summary>
		/// Releases every reward item through Co_FreePrefab and drops the list, so Co_Restart must
		/// run again before Rebuild or Co_Restart's own loop can use it.
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			this.AddRefreshCount();
			if (this.m_uiRewardItemList != null)
			{
				for (int i = 0; i < this.m_uiRewardItemList.Count; i++)
				{
					yield return base.StartCoroutine(this.Co_FreePrefab(UIAssetManager.Type.CmnItemItem, this.m_uiRewardItemList[i].gameObject));
				}
				this.m_uiRewardItemList.Clear();
				this.m_uiRewardItemList = null;
			}
			if (this.m_uiHPScoreBonusRate != null)
			{
				yield return base.StartCoroutine(this.m_uiHPScoreBonusRate.Co_Clear());
			}
			if (this.m_uiHPScoreBonus != null)
			{
				yield return base.StartCoroutine(this.m_uiHPScoreBonus.Co_Clear());
			}
			// Returns the level-up, experience bar, new record and rank animations to their
			// default label so a later run starts from the same state.
			this.m_animLvUpAbs.StartSiblingAnimGoStop(ViewBase.ANIMLABEL_DEFAULT, ViewBase.ANIMLABEL_DEFAULT);
			this.m_animExpBarAbs.StartSiblingAnimGoStop(ViewBase.ANIMLABEL_DEFAULT, ViewBase.ANIMLABEL_DEFAULT);
			this.m_animScoreNewRecordAbs.StartSiblingAnimGoStop(ViewBase.ANIMLABEL_DEFAULT, ViewBase.ANIMLABEL_DEFAULT);
			this.m_animRankAbs.StartSiblingAnimGoStop(ViewBase.ANIMLABEL_DEFAULT, ViewBase.ANIMLABEL_DEFAULT);
			this.SubRefreshCount();
			yield break;
		}

		/// <summary>
		/// Loads one item prefab per attach point, waiting for each load in turn, and places it
		/// under its attach transform.
		/// </summary>
		private IEnumerator Co_SetupReward()
		{
			this.m_uiRewardItemList = new List<CmnItemItem>(this.m_attachRewardList.Count);
			for (int i = 0; i < this.m_attachRewardList.Count; i++)
			{
				CmnItemItem item = null;
				yield return base.StartCoroutine(this.Co_LoadUIObjectPref(UIAssetManager.Type.CmnItemItem, delegate(GameObject loadObj)
				{
					item = loadObj.GetComponent<CmnItemItem>();
				}, true));
				// item is assigned by the load callback; it is used here right after the load
				// coroutine finishes.
				item.SetEnableTouch(false);
				this.m_uiRewardItemList.Add(item);
				RectTransform attachRT = this.m_attachRewardList[i];
				AbsoluteLayout attachAbs = this.layoutRuntime.FindViewBase(attachRT, false) as AbsoluteLayout;
				DyUtility.SetParent(attachRT, attachAbs, item.transform, false);
			}
			yield break;
		}

		public int score
		{
			get
			{
				// The result properties below return 0, false or rank F until SetResultData or
				// SetSortieResultData has been called.
				return (this.m_resutlData != null) ? this.m_resutlData.reqScore : 0;
			}
		}

		public bool isExistHpScoreBonus
		{
			get
			{
				return this.m_sortieResultData != null && this.m_sortieResultData.ExistLifeBonus();
			}
		}

		public int hpScoreBonusHpRate
		{
			get
			{
				return (this.m_sortieResultData != null) ? this.m_sortieResultData.lifeRemainingRate : 0;
			}
		}

		public int hpScoreBonus
		{
			get
			{
				return (this.m_sortieResultData != null) ? this.m_sortieResultData.lifeRemainingBonus : 0;
			}
		}

		public DyConst.BattleRankType rank
		{
			get
			{
				return (this.m_resutlData != null) ? ((DyConst.BattleRankType)this.m_resutlData.retAcquireRank) : DyConst.BattleRankType.F;
			}
		}

		public int trainingPoint
		{
			get
			{
				return (this.m_resutlData != null) ? ((int)this.m_resutlData.retPlayerData.acquiredTotalTP) : 0;
			}
		}

		public int time
		{
			get
			{
				return (this.m_resutlData != null) ? this.m_resutlData.reqTime : 0;
			}
		}

		public bool isNewRecordScore
		{
			get
			{
				// A new record means the result score is strictly higher than the area high score
				// held in the database, so equal scores do not count.
				return this.m_resutlData != null && SingletonBehaviour<Database>.Instance.school.sortieData.areaHighScore < this.m_resutlData.reqScore;
			}
		}

		public int preLevel
		{
			get
			{
				return (this.m_resutlData != null) ? ((int)this.m_resutlData.retPlayerData.preData.lv) : 0;
			}
		}

		public int preExp
		{
			get
			{
				return (this.m_resutlData != null) ? ((int)this.m_resutlData.retPlayerData.preData.exp) : 0;
			}
		}

		public int nextLevel
		{
			get
			{
				return (this.m_resutlData != null) ? ((int)this.m_resutlData.retPlayerData.nextData.lv) : 0;
			}
		}

		public int nextExp
		{
			get
			{
				return (this.m_resutlData != null) ? ((int)this.m_resutlData.retPlayerData.nextData.exp) : 0;
			}
		}

		public long addExp
		{
			get
			{
				return (this.m_resutlData != null) ? this.m_resutlData.retPlayerData.acquiredTotalExp : 0L;
			}
		}

		public bool isRegreshing
		{
			get
			{
				return this.m_isRegreshing;
			}
		}

		public bool isPlayingDemo
		{
			get
			{
				return this.m_isPlayingDemo;
			}
		}

		public void SetSortieData(SortieData _sortieData)
		{
			this.m_sortieData = _sortieData;
		}

		public void SetSortieResultData(SortieResultData _data)
		{
			this.m_sortieResultData = _data;
		}

		public void SetResultData(LandeLor.Net.INetBattleResult _resultData)
		{
			this.m_resutlData = _resultData;
		}

		/// <summary>
		/// Rebuild reads m_sortieData and m_resutlData without null checks, so SetSortieData and
		/// SetResultData must be called first.
		/// </summary>
		public void Rebuild()
		{
			base.StartCoroutine(this.Co_Rebuild());
		}

		private IEnumerator Co_Rebuild()
		{
			// Resets the skip flag so a skip from an earlier run does not carry over.
			this.m_isRegreshing = true;
			this.m_isSkipDemo = false;
			this.m_animInOutAbs.StartSiblingAnimDefault();
			this.m_animLvUpAbs.StartSiblingAnimDefault();
			this.m_animExpBarAbs.StartSiblingAnimDefault();
			this.m_animScoreNewRecordAbs.StartSiblingAnimDefault();
			this.m_animRankAbs.StartSiblingAnimDefault();
			DyConst.QuestType questType = (DyConst.QuestType)this.m_sortieData.latestClearAreaID.questType;
			// Event, pick-up, big event and character quests use the event area panel and title;
			// every other quest type uses the normal panel.
			switch (questType)
			{
			case DyConst.QuestType.Event:
			case DyConst.QuestType.PickUp:
			case DyConst.QuestType.BigEvent:
			case DyConst.QuestType.Chara:
				this.m_uiEventAreaInfo.isPvp = false;
				this.m_uiEventAreaInfo.questType = questType;
				this.m_uiEventAreaInfo.worldNo = this.m_sortieData.latestClearAreaID.worldIndex;
				this.m_uiEventAreaInfo.stageNo = this.m_sortieData.latestClearAreaID.stageIndex;
				this.m_uiEventAreaInfo.areaNo = this.m_sortieData.latestClearAreaID.areaIndex;
				this.m_uiEventAreaInfo.eventNo = this.m_sortieData.latestClearAreaID.eventID;
				this.m_uiEventAreaInfo.UpdateDisplay();
				this.m_absNormalTitle.enabled = false;
				this.m_absEventTitle.enabled = true;
				break;
			default:
				this.m_uiAreaInfo.questType = questType;
				this.m_uiAreaInfo.worldNo = this.m_sortieData.latestClearAreaID.worldIndex;
				this.m_uiAreaInfo.stageNo = this.m_sortieData.latestClearAreaID.stageIndex;
				this.m_uiAreaInfo.areaNo = this.m_sortieData.latestClearAreaID.areaIndex;
				this.m_uiAreaInfo.UpdateDisplay();
				this.m_absNormalTitle.enabled = true;
				this.m_absEventTitle.enabled = false;
				break;
			}
			this.m_uiUserLv.SetNumber(this.preLevel, false);
			int calcLevel;
			int exp;
			int nextExp;
			// Adding 0 experience here gives the bar position and remaining experience for the
			// level before the battle.
			DyUtility.CalcUserLevelExp(this.preLevel, this.preExp, 0, out calcLevel, out exp, out nextExp);
			int animFrame = 100;
			int remainingExp = 0;
			// At max level the bar is full and the remaining number is hidden; otherwise, for
			// example, exp 30 of nextExp 120 gives frame 25 and 90 remaining.
			if (calcLevel < SingletonBehaviour<Database>.Instance.user.maxLevel)
			{
				animFrame = exp * 100 / nextExp;
				remainingExp = nextExp - exp;
			}
			this.m_animExpBarAbs.StartSiblingAnimGoStop(animFrame, animFrame);
			this.m_uiUserNextLvRemainingExp.SetEnable(0 < remainingExp);
			this.m_uiUserNextLvRemainingExp.SetNumber(remainingExp, false);
			this.SetTime(this.time);
			// TP and score start at zero because the sequence counts them up.
			this.m_uiTP.SetNumber(0, false);
			this.m_uiScore.SetNumber(0, false);
			if (this.m_absHpScoreBonusRoot != null)
			{
				this.m_absHpScoreBonusRoot.enabled = this.isExistHpScoreBonus;
			}
			if (this.m_uiHPScoreBonusRate != null)
			{
				this.m_uiHPScoreBonusRate.uiText.text = this.hpScoreBonusHpRate.ToString();
			}
			if (this.m_uiHPScoreBonus != null)
			{
				int extCharaNo = UGuiImgFontAssetManager.GetExtCharaInfo("up").ExtCharaNo;
				// Prepends the glyph registered as "up" in the image font to the bonus number.
				this.m_uiHPScoreBonus.uiText.text = (char)extCharaNo + this.hpScoreBonus.ToString();
			}
			int rankIndex = (int)this.rank;
			// Shifts the rank value down by one and keeps it in 0-3, so a value of 1 uses the
			// first UV and any value above 4 uses the fourth.
			rankIndex = Mathf.Clamp(rankIndex - 1, 0, 3);
			this.m_uiRank.uvRect = this.m_rankUVs[rankIndex];
			int rewardCount = 0;
			// Collects all rewards in a fixed order: score, reward, rank and perfect achievements,
			// then drops.
			List<LandeLor.Net.INetBattleResult.AcquiredData> acquiredList = new List<LandeLor.Net.INetBattleResult.AcquiredData>();
			if (this.m_resutlData.retAchieveScoreDataList != null)
			{
				rewardCount += this.m_resutlData.retAchieveScoreDataList.Count;
				acquiredList.AddRange(this.m_resutlData.retAchieveScoreDataList);
			}
			if (this.m_resutlData.retRewardDataList != null)
			{
				rewardCount += this.m_resutlData.retRewardDataList.Count;
				acquiredList.AddRange(this.m_resutlData.retRewardDataList);
			}
			if (this.m_resutlData.retAchieveRankDataList != null)
			{
				rewardCount += this.m_resutlData.retAchieveRankDataList.Count;
				acquiredList.AddRange(this.m_resutlData.retAchieveRankDataList);
			}
			if (this.m_resutlData.retAchievePerfectDataList != null)
			{
				rewardCount += this.m_resutlData.retAchievePerfectDataList.Count;
				acquiredList.AddRange(this.m_resutlData.retAchievePerfectDataList);
			}
			// Drops are shown as items but not counted in rewardCount, so they get no frame.
			if (this.m_resutlData.retDropDataList != null)
			{
				acquiredList.AddRange(this.m_resutlData.retDropDataList);
			}
			// Item slots past the number of rewards are hidden; rewards beyond the slot count are
			// not shown.
			for (int i = 0; i < this.m_uiRewardItemList.Count; i++)
			{
				CmnItemItem cmnItemItem = this.m_uiRewardItemList[i];
				if (i < acquiredList.Count)
				{
					LandeLor.Net.INetBattleResult.AcquiredData acquiredData = acquiredList[i];
					cmnItemItem.gameObject.SetActive(true);
					cmnItemItem.itemID = acquiredData.itemID;
					cmnItemItem.itemNum = acquiredData.num;
					cmnItemItem.UpdateDisplay();
				}
				else
				{
					cmnItemItem.gameObject.SetActive(false);
				}
			}
			for (int j = 0; j < this.m_rewardFrameViewList.Count; j++)
			{
				ViewBase viewBase = this.m_rewardFrameViewList[j];
				if (j < rewardCount)
				{
					LandeLor.Net.INetBattleResult.AcquiredData acquiredData = acquiredList[j];
					// The frame is shown for counted rewards except event point items.
					viewBase.enabled = (DyConst.GetItemType(acquiredData.itemID) != DyConst.ItemType.EventPoint);
				}
				else
				{
					viewBase.enabled = false;
				}
			}
			this.m_isRegreshing = false;
			yield break;
		}

		protected override IEnumerator Co_AppearMain()
		{
			yield break;
		}

		/// <summary>
		/// Plays the out animation and waits for it to finish, bracketed by the transition count.
		/// </summary>
		protected override IEnumerator Co_LeaveMain()
		{
			this.AddTransitionCount();
			if (this.m_animInOutAbs != null)
			{
				this.m_animInOutAbs.StartSiblingAnimGoStop("go_out", "st_out");
				while (this.m_animInOutAbs.IsPlaying())
				{
					yield return null;
				}
			}
			this.SubTransitionCount();
			yield break;
		}

		public void StartDemo()
		{
			base.StartCoroutine(this.Co_StartDemo());
		}

		/// <summary>
		/// Runs each step in turn with a 0.2 second pause between them; after a skip the steps
		/// still run, but their waits end at once and the pauses are left out.
		/// </summary>
		private IEnumerator Co_StartDemo()
		{
			this.m_isPlayingDemo = true;
			this.m_isSkipDemo = false;
			for (int i = 0; i < this.m_execDemoList.Count; i++)
			{
				yield return base.StartCoroutine(this.m_execDemoList[i]());
				if (!this.m_isSkipDemo)
				{
					yield return base.StartCoroutine(this.Co_WaitSecond(0.2f));
				}
			}
			this.m_isPlayingDemo = false;
			yield break;
		}

		private IEnumerator Co_ExecDemoAreaInfo()
		{
			// Each step starts an in/out animation label and waits for it unless the sequence is
			// skipped.
			this.m_animInOutAbs.StartSiblingAnimGoStop("go_in", "st_in");
			yield return base.StartCoroutine(this.Co_WaitAnim(this.m_animInOutAbs));
			yield break;
		}

		private IEnumerator Co_ExecDemoLevel()
		{
			this.m_animInOutAbs.StartSiblingAnimGoStop(ResUsrView.ANIM_GO_HIDE_LABEL, ResUsrView.ANIM_ST_HIDE_LABEL);
			yield return base.StartCoroutine(this.Co_WaitAnim(this.m_animInOutAbs));
			// The level-up sound plays only below max level and only when experience was gained.
			if (this.preLevel < SingletonBehaviour<Database>.Instance.user.maxLevel && 0L < this.addExp)
			{
				GameSound.PlaySE(GameSound.SeID.Result_LvUp, 0);
			}
			float maxDeltaTime = 1f;
			float deltaTime = 0f;
			// Counts experience up linearly over one second; with addExp 500 at 0.5 seconds, 250
			// is passed to CalcUserLevelExp, which can cross level boundaries.
			while (!this.m_isSkipDemo && deltaTime < maxDeltaTime)
			{
				deltaTime += Time.deltaTime;
				if (maxDeltaTime < deltaTime)
				{
					deltaTime = maxDeltaTime;
				}
				int calcLevel;
				int calcExp;
				int calcNextLvExp;
				DyUtility.CalcUserLevelExp(this.preLevel, this.preExp, (int)((float)this.addExp * (deltaTime / maxDeltaTime)), out calcLevel, out calcExp, out calcNextLvExp);
				int animFrame = 100;
				int remainingExp = 0;
				if (calcLevel < SingletonBehaviour<Database>.Instance.user.maxLevel)
				{
					animFrame = calcExp * 100 / calcNextLvExp;
					remainingExp = calcNextLvExp - calcExp;
				}
				this.m_uiUserLv.SetNumber(calcLevel, false);
				this.m_uiUserNextLvRemainingExp.SetEnable(0 < remainingExp);
				this.m_uiUserNextLvRemainingExp.SetNumber(remainingExp, false);
				this.m_animExpBarAbs.StartSiblingAnimGoStop(animFrame, animFrame);
				yield return null;
			}
			int finishLevel;
			int finishExp;
			int finishNextLvExp;
			// After the loop or a skip, the screen is set from the server's after-battle level and
			// experience, not from the interpolated values.
			DyUtility.CalcUserLevelExp(this.nextLevel, this.nextExp, 0, out finishLevel, out finishExp, out finishNextLvExp);
			int finishAnimFrame = 100;
			int finishRemainingExp = 0;
			if (this.nextLevel < SingletonBehaviour<Database>.Instance.user.maxLevel)
			{
				finishAnimFrame = finishExp * 100 / finishNextLvExp;
				finishRemainingExp = finishNextLvExp - finishExp;
			}
			this.m_uiUserLv.SetNumber(finishLevel, false);
			this.m_uiUserNextLvRemainingExp.SetEnable(0 < finishRemainingExp);
			this.m_uiUserNextLvRemainingExp.SetNumber(finishRemainingExp, false);
			this.m_animExpBarAbs.StartSiblingAnimGoStop(finishAnimFrame, finishAnimFrame);
			GameSound.StopAllSE();
			// On a level up, plays the jingle and the level-up animation, then loops it until the
			// jingle ends or the user skips.
			if (this.preLevel < this.nextLevel)
			{
				GameSound.PlayJingle(5);
				this.m_animLvUpAbs.StartSiblingAnimGoStop("go_in", "st_in");
				yield return base.StartCoroutine(this.Co_WaitAnim(this.m_animLvUpAbs));
				this.m_animLvUpAbs.StartSiblingAnimLoop("lo_go", "lo_en");
				while (!this.m_isSkipDemo && GameSound.IsPlayingJingle())
				{
					yield return null;
				}
			}
			// A skip during the jingle cuts it off.
			if (this.m_isSkipDemo)
			{
				GameSound.StopJingle();
			}
			yield break;
		}

		private IEnumerator Co_ExecDemoTime()
		{
			this.m_animInOutAbs.StartSiblingAnimGoStop("go_in_02", "st_in_02");
			yield return base.StartCoroutine(this.Co_WaitAnim(this.m_animInOutAbs));
			yield break;
		}

		private IEnumerator Co_ExecDemoTP()
		{
			this.m_animInOutAbs.StartSiblingAnimGoStop("go_in_03", "st_in_03");
			yield return base.StartCoroutine(this.Co_WaitAnim(this.m_animInOutAbs));
			GameSound.PlaySE(GameSound.SeID.Result_Count, 0);
			float maxDeltaTime = 1f;
			float deltaTime = 0f;
			// Same one-second linear count as the level step; for 200 TP at 0.25 seconds the
			// display shows 50, and the exact total is set afterwards.
			while (!this.m_isSkipDemo && deltaTime < maxDeltaTime)
			{
				deltaTime += Time.deltaTime;
				if (maxDeltaTime < deltaTime)
				{
					deltaTime = maxDeltaTime;
				}
				this.m_uiTP.SetNumber((int)((float)this.trainingPoint * (deltaTime / maxDeltaTime)), false);
				yield return null;
			}
			this.m_uiTP.SetNumber(this.trainingPoint, false);
			GameSound.StopAllSE();
			yield break;
		}

		private IEnumerator Co_ExecDemoScoreRank()
		{
			this.m_animInOutAbs.StartSiblingAnimGoStop("go_in_04", "st_in_04");
			yield return base.StartCoroutine(this.Co_WaitAnim(this.m_animInOutAbs));
			GameSound.PlaySE(GameSound.SeID.Result_Count, 0);
			float maxDeltaTime = 1f;
			float deltaTime = 0f;
			while (!this.m_isSkipDemo && deltaTime < maxDeltaTime)
			{
				deltaTime += Time.deltaTime;
				if (maxDeltaTime < deltaTime)
				{
					deltaTime = maxDeltaTime;
				}
				this.m_uiScore.SetNumber((int)((float)this.score * (deltaTime / maxDeltaTime)), false);
				yield return null;
			}
			this.m_uiScore.SetNumber(this.score, false);
			GameSound.StopAllSE();
			// The rank animation plays after the score count finishes, then loops.
			this.m_animRankAbs.StartSiblingAnimGoStop("st_wait", "st_in");
			yield return base.StartCoroutine(this.Co_WaitAnim(this.m_animRankAbs));
			this.m_animRankAbs.StartSiblingAnimLoop("lo_go", "lo_en");
			// The new record sound plays only when the score is above the stored area high score.
			if (this.isNewRecordScore)
			{
				GameSound.PlaySE(GameSound.SeID.Menu_FlowerOpen, 1);
			}
			if (this.m_isSkipDemo)
			{
				GameSound.StopAllSE();
			}
			yield break;
		}

		private IEnumerator Co_ExecDemoReward()
		{
			this.m_animInOutAbs.StartSiblingAnimGoStop("go_in_05", "st_in_05");
			yield return base.StartCoroutine(this.Co_WaitAnim(this.m_animInOutAbs));
			yield break;
		}

		private IEnumerator Co_ExecDemoLast()
		{
			// The voice for the result rank starts before the last animation.
			ShSound.PlayResultVoice(this.rank);
			this.m_animInOutAbs.StartSiblingAnimGoStop("go_in_06", "st_in_06");
			yield return base.StartCoroutine(this.Co_WaitAnim(this.m_animInOutAbs));
			yield break;
		}

		/// <summary>
		/// Waits frame by frame while the animation plays, ending early on a skip.
		/// </summary>
		private IEnumerator Co_WaitAnim(AbsoluteLayout _abs)
		{
			while (!this.m_isSkipDemo && _abs.IsPlaying())
			{
				yield return null;
			}
			yield break;
		}

		/// <summary>
		/// Time is added after each yielded frame, so the wait always lasts at least one frame
		/// unless it is already skipped.
		/// </summary>
		private IEnumerator Co_WaitSecond(float _waitTime)
		{
			float deltaTime = 0f;
			while (!this.m_isSkipDemo && deltaTime < _waitTime)
			{
				yield return null;
				deltaTime += Time.deltaTime;
			}
			yield break;
		}

		/// <summary>
		/// Takes milliseconds; 83456 gives 1 minute, 23 seconds and 45 centiseconds, drawn as
		/// digits 5,4 / 3,2 / 1,0. Minutes above 99 keep only their last two digits.
		/// </summary>
		private void SetTime(int time)
		{
			int minutes = time / 1000 / 60;
			int seconds = time / 1000 - minutes * 60;
			int centiseconds = time % 1000 / 10;
			int imageIndex = 0;
			for (int i = 0; i < 2; i++)
			{
				this.m_uiTimeImageList[imageIndex + i].uvRect = this.m_timeUVs[centiseconds % 10];
				centiseconds /= 10;
			}
			imageIndex += 2;
			for (int j = 0; j < 2; j++)
			{
				this.m_uiTimeImageList[imageIndex + j].uvRect = this.m_timeUVs[seconds % 10];
				seconds /= 10;
			}
			imageIndex += 2;
			for (int k = 0; k < 2; k++)
			{
				this.m_uiTimeImageList[imageIndex + k].uvRect = this.m_timeUVs[minutes % 10];
				minutes /= 10;
			}
		}

		/// <summary>
		/// Forwards the next button press to the registered handler, if any.
		/// </summary>
		public void OnClick_Next()
		{
			if (this.onClickNext != null)
			{
				this.onClickNext();
			}
		}
	}
}
