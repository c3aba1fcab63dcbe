/*
 * Drives one row of the character quest stage list. InitializeFromLayout binds the layout once and
 * caches view handles, rank and background UV rects, and the lock-reason format strings.
 * Co_Restart loads a shared "new" badge prefab and parents it under the new-badge view; Co_Clear
 * frees that badge and removes the drop icon images. The owning list sets AreaDat and CharaId and
 * then calls UpdateDisplay, which needs both of them and reads the cached UVs. The button handlers
 * pass AreaDat to the ChrQstStageSelect found among this row's parents.
 */
using System.Collections;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using UnityEngine;
using UnityEngine.UI;
using Network = LandeLor.Net.NetBattleGetStage;

namespace LandeLor.Game.Dy
{
	public class ChrQstStageSelectListItem : UIObject
	{
		[SerializeField]
		public ChrQstStageSelectBtnParts m_btnExecute;
		[SerializeField]
		public ChrQstStageSelectBtnParts m_btnReward;
		[SerializeField]
		Text m_txtQuestName;
		[SerializeField]
		List<LoadImageIcon> m_listDrops;
		[SerializeField]
		ManualNumberDigit m_numScore;
		[SerializeField]
		RawImageEx m_imgRank;
		[SerializeField]
		RawImageEx m_imgBG;
		[SerializeField]
		Text m_txtLockInfo;

		/// <summary>
		/// Lock-reason format strings are filled from the "day" message bank only when
		/// MessageManager exists. Otherwise they stay empty, and the lock text comes out empty.
		/// </summary>
		string m_strFmtCauseLv = string.Empty;
		string m_strFmtCauseArea = string.Empty;

		AbsoluteLayout m_absLytModeSwitch;
		AbsoluteLayout m_absLytEnableSwitch;
		AbsoluteLayout m_absLytItemListSwitch;

		public System.Action<int> OnClickExeButton { get; set; }
		public Network.AreaData AreaDat { get; set; }
		public int CharaId { get; set; }

		/// <summary>
		/// m_uvsRank is indexed by BattleRankType value, and entry 0 is always an empty rect.
		/// m_uvsBG holds the locked background at 0 and the unlocked one at 1.
		/// </summary>
		Rect[] m_uvsRank;
		Rect[] m_uvsBG;

		ViewBase m_vbCompleteItem;
		ViewBase m_vbNew;
		ViewBase m_vbRankingTarget;

		CmnNewItem m_CmnNewItem;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_animInOutAbs = layout.FindViewByExId("root_chara_episode_select_sclobj_layout_root") as AbsoluteLayout;
			m_animInOutAbs.StartAllAnimDefault();

			m_absLytModeSwitch = layout.FindViewByExId("swtbl_chara_episode_select_list_sub_list") as AbsoluteLayout;
			m_absLytEnableSwitch = layout.FindViewByExId("root_chara_episode_select_sclobj_list") as AbsoluteLayout;
			m_absLytItemListSwitch = layout.FindViewByExId("swtbl_item_icon_01") as AbsoluteLayout;

			m_vbCompleteItem = layout.FindViewByExId("sw_stage_select_list_sub_view02_ic_reword_comp");
			m_vbNew = layout.FindViewByExId("root_chara_episode_select_sclobj_new");
			m_vbRankingTarget = layout.FindViewByExId("sw_stage_select_list_sub_view02_ranking_target");

			// There is one slot per BattleRankType value, matched to an atlas key by index; for
			// example, rank 2 reads stg_sel_btn_list_rank2. Slot 0 gets a zero-size rect even if
			// its key exists, and a missing key also gives a zero rect, so the image draws
			// nothing.
			m_uvsRank = new Rect[LanbeTix.Utility.EnumCount<DyConst.BattleRankType>()];
			for (var i = 0; i < m_uvsRank.Length; ++i)
			{
				var uvData = uvMan.GetUVData(string.Format("stg_sel_btn_list_rank{0}", i));
				if (uvData != null && i > 0)
				{ // クリアしていないランクの時はランク表示しないので
					m_uvsRank[i] = uvData.MakeUnityUVRect();
				}
				else
				{
					m_uvsRank[i] = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
				}
			}

			// Index 0 is the locked background and 1 the unlocked one, matching the isUnlocked
			// lookup in UpdateDisplay. A missing key leaves the default zero rect.
			var keys = new string[]{"ch_story_off","ch_story"};
			m_uvsBG = new Rect[keys.Length];
			for (int i = 0; i < keys.Length; ++i)
			{
				var uvData = uvMan.GetUVData(keys[i]);
				if (uvData != null)
				{
					m_uvsBG[i] = uvData.MakeUnityUVRect();
				}
			}
			if (Singleton<MessageManager>.Instance != null)
			{
				m_strFmtCauseLv = Singleton<MessageManager>.Instance.GetMessage("day", "charaquest_lock_cause_lv");
				m_strFmtCauseArea = Singleton<MessageManager>.Instance.GetMessage("day", "charaquest_lock_cause_area");
			}

			return true;
		}

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();
			m_animInOutAbs.StartAllAnimIn();

			// The badge can be parented only after the load finishes, because m_CmnNewItem is
			// assigned inside the load callback.
			yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnNewItem,
				(GameObject loadObj) =>
				{
					m_CmnNewItem = loadObj.GetComponent<CmnNewItem>();

				}, true));
			RectTransform parentRt = layoutRuntime.FindRectTransform(m_vbNew);
			DyUtility.SetParent(parentRt, m_vbNew as AbsoluteLayout, m_CmnNewItem.transform, false);

			SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			if(m_listDrops != null)
			{
				for(int i = 0; i < m_listDrops.Count; ++i)
				{
					m_listDrops[i].RemoveImage();
				}
			}

			// The prefab is freed through the asset manager and the field is reset, so the next
			// Co_Restart loads a fresh badge.
			if (null != m_CmnNewItem)
			{
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnNewItem, m_CmnNewItem.gameObject ));
				m_CmnNewItem = null;
			}

			SubRefreshCount();
		}

		/// <summary>
		/// Jumps the mode switch layout straight to its stopped frame: Normal shows frame "2" and
		/// Reward shows frame "1". Any other mode leaves the layout unchanged.
		/// </summary>
		public void SwitchMode(ChrQstStageSelect.eBtnMode _mode)
		{
			switch (_mode)
			{
				case ChrQstStageSelect.eBtnMode.Normal:
					m_absLytModeSwitch.StartSiblingAnimGoStop("2", "2");
					break;
				case ChrQstStageSelect.eBtnMode.Reward:
					m_absLytModeSwitch.StartSiblingAnimGoStop("1", "1");
					break;
			}
		}

		/// <summary>
		/// Refreshes every bound view from AreaDat and CharaId. Views left unassigned are skipped
		/// by the null checks.
		/// </summary>
		public void UpdateDisplay()
		{
			if(null != m_txtQuestName)
			{
				string stageName = DyUtility.GetCharaQuestStageName(CharaId, AreaDat.index);
				m_txtQuestName.text = stageName;
			}

			if (null != m_numScore)
			{
				m_numScore.SetNumber(AreaDat.highScore, false);
			}

			if(null != m_imgRank)
			{
				// Uncleared stages use slot 0, the empty rect, so no rank badge appears. Cleared
				// stages index the table by their rank value.
				if (AreaDat.isCleared)
				{
					m_imgRank.uvRect = m_uvsRank[(int)AreaDat.rank];
				}
				else
				{
					m_imgRank.uvRect = m_uvsRank[0];
				}
			}

			if(null != m_imgBG)
			{
				m_imgBG.uvRect = m_uvsBG[AreaDat.isUnlocked ? 1 : 0];
			}

			if (m_vbCompleteItem != null)
			{
				m_vbCompleteItem.enabled = AreaDat.IsViewComplete();
			}

			if (m_vbNew != null)
			{
				m_vbNew.enabled = AreaDat.isNew;
			}

			if (m_vbRankingTarget != null)
			{
				// The ranking-target marker is always turned off in this list.
				m_vbRankingTarget.enabled = false;
			}

			if(m_listDrops != null)
			{
				for(int i = 0; i < m_listDrops.Count; ++i)
				{
					LoadImageIcon view = m_listDrops[i];
					// Icons beyond the drop count are hidden. For example, 4 icon slots and 2
					// drops show slots 0 and 1 only.
					if (i < AreaDat.dropList.Count)
					{
						view.SetItemImage(AreaDat.dropList[i].itemID, 1);
					}
					else
					{
						view.isVisible = false;
					}
				}

				if (m_absLytItemListSwitch != null)
				{
					// The switch frame is the drop count minus one, so 3 drops select frame 2.
					// Zero drops would give -1, which is clamped to frame 0.
					int tgtFrame = AreaDat.dropList.Count - 1;
					if (tgtFrame < 0)
					{
						tgtFrame = 0;
					}

					m_absLytItemListSwitch.StartSiblingAnimGoStop(tgtFrame, tgtFrame);
				}
			}

			if (m_absLytEnableSwitch != null && null != m_btnExecute)
			{
				// The character data is read only for the level check on a locked stage.
				var charaDat = SingletonBehaviour<Database>.Instance.chara.GetData_(CharaId);

				m_btnExecute.SetEnableTouch(AreaDat.isUnlocked);
				// The reward button stays touchable even when the stage is locked, while the
				// execute button follows isUnlocked.
				m_btnReward.SetEnableTouch(true);

				if (AreaDat.isUnlocked)
				{
					m_absLytEnableSwitch.StartSiblingAnimGoStop("st_in","st_in");
				}
				else
				{
					m_absLytEnableSwitch.StartSiblingAnimGoStop("st_bot_imp","st_bot_imp");
					// If the character's level is below the stage's unlockLevel, the level reason
					// is shown, formatted with the character's first name and the required level.
					// Otherwise the area reason text is used as it is.
					if (charaDat.level < AreaDat.unlockLevel)
					{
						m_txtLockInfo.text = string.Format(m_strFmtCauseLv, SingletonBehaviour<Database>.Instance.chara.GetFirstName(CharaId), AreaDat.unlockLevel);
					}
					else
					{
						m_txtLockInfo.text = m_strFmtCauseArea;
					}
				}
			}
		}

		/// <summary>
		/// Looks up the ChrQstStageSelect among the parents at click time and hands it this row's
		/// AreaDat.
		/// </summary>
		public void OnClickQstStageSelectBtn()
		{
			var root = transform.GetParentComponent<ChrQstStageSelect>() as ChrQstStageSelect;
			root.OnClickStageSelectButton(AreaDat);
		}

		public void OnClickQstStageSelectRewardBtn()
		{
			var root = transform.GetParentComponent<ChrQstStageSelect>() as ChrQstStageSelect;
			root.OnClickReward(AreaDat);
		}
	}
}
