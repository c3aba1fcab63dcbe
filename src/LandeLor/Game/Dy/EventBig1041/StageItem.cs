/*
 * Drives one stage entry in a scrolling stage list. The owner fills the public properties
 * (areaData, names, lock message, flags) and then calls UpdateDisplay, which pushes them into the
 * button, texts, background UV, clear and NEW marks and reward slots. InitializeFromLayout
 * resolves the layout views and precomputes two background UV rects. Co_Restart disables the
 * control view and loads a CmnNewItem prefab under the NEW view, and Co_Clear frees it. The
 * control view stays disabled until CallEnableView is called, so the owner must call it once the
 * item is filled.
 */
using Database = LandeLor.Game.Common.Database;
using UIAssetManager = LandeLor.Game.Common.UIAssetManager;
using Assets = LandeLor.Game.Common.OpenEventSettingAssetManager;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Net;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1041
{
	public class StageItem : UIObject		// 演習ステージ
	{
		[SerializeField]
		private BaseMenuBtnParts m_btnBattleArea = null;
		[SerializeField]
		private Text m_txtStageName = null;
		[SerializeField]
		private RawImageEx m_imgBG = null;
		[SerializeField]
		private List<LoadImageIcon> m_loadimgRewardList = null;
		[SerializeField]
		private List<ManualNumberDigit> m_numRewardList = null;
		[SerializeField]
		private Text m_txtLock = null;

		public BaseMenuBtnParts BtnBattleArea
		{
			get { return m_btnBattleArea; }
		}

		public NetBattleGetStage.AreaData areaData { get; set; }
		public bool FlagNormalStage { get; set; }
		public string StageName { get; set; }
		public string LockMsg { get; set; }
		public bool FlagUnlocked { get; set; }

		/// <summary>
		/// Index 0 holds the normal-stage background UV and index 1 the special one; UpdateDisplay
		/// picks between them with FlagNormalStage.
		/// </summary>
		private Rect[] m_bgUVs = null;
		private ViewBase m_vbCtrl = null;
		private ViewBase m_vbClearMark = null;
		private ViewBase m_vbNew = null;
		private CmnNewItem m_CmnNewItem = null;

		/// <summary>
		/// Parallel to m_loadimgRewardList: entry i is the received mark that belongs to reward
		/// image i.
		/// </summary>
		private List<ViewBase> m_vbRewardCompList = null;

		/// <summary>
		/// UIObject.Initializeの実装クラスです。
		/// </summary>
		/// <param name="layout">View情報が入ったLayoutクラスの参照。</param>
		/// <param name="uvMan">UV情報が入ったTexUVListManagerクラスの参照。</param>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
            base.InitializeFromLayout(layout, uvMan);

			// アニメーションコンポーネント取得
			m_animInOutAbs	= layout.Root;

			m_animInOutAbs.StartAllAnimDefault();


			// コントロール部分
			m_vbCtrl		= layout.FindViewById("btn");

			m_vbClearMark	= layout.FindViewById("clear");

			m_vbNew			= layout.FindViewById("new");

			m_vbRewardCompList = new List<ViewBase>();
			for (int i = 0; i < m_loadimgRewardList.Count; ++i)
			{
				// Each reward image's view is looked up first, and then its parent, cast to
				// AbsoluteLayout, is searched for the received mark, so each mark found is the one
				// that shares that image's parent.
				ViewBase rewardComp	= layoutRuntime.FindViewBase(m_loadimgRewardList[i].rectTransform);
				AbsoluteLayout absL	= rewardComp.Parent as AbsoluteLayout;
				rewardComp			= absL.FindViewById("ic_reword_comp");
				m_vbRewardCompList.Add(rewardComp);
			}


			// BGのUV矩形を取得
			const string strStageBGName = "btn_stg_{0:D2}_base";	// "btn_stg_01_base", "btn_stg_02_base"
			StringBuilder sb = new StringBuilder(strStageBGName.Length + 8);
			m_bgUVs = new Rect[2];			// 通常ステージと特殊ステージ分の領域を確保
			for (int i = 0; i < m_bgUVs.Length; ++i)
			{
				sb.Clear();
				// i + 1 is formatted as two digits, so slots 0 and 1 look up names ending in 01
				// and 02.
				sb.AppendFormat(strStageBGName, i + 1);
				TexUVData uvData = uvMan.GetUVData(sb.ToString());
				if (uvData != null)
				{
					m_bgUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
				}
				else
				{
					// A missing UV entry leaves a zero-size rect instead of failing
					// initialization.
					m_bgUVs[i] = new Rect(0, 0, 0, 0);
				}
			}

            return true;
		}

		/// <summary>
		/// UIObject.Co_Restartの実装クラスです。
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			// Kept disabled until CallEnableView, which the list owner calls one frame after
			// filling the item.
			m_vbCtrl.enabled	= false;

			// CmnNew読込
			yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnNewItem,
				(GameObject loadObj) =>
				{
					m_CmnNewItem = loadObj.GetComponent<CmnNewItem>();
				},
				true));
			RectTransform parentRt		= layoutRuntime.FindRectTransform(m_vbNew);
			// The loaded NEW badge is reparented under the NEW view's RectTransform, so it appears
			// and disappears with m_vbNew in UpdateDisplay.
			DyUtility.SetParent(parentRt, m_vbNew as AbsoluteLayout, m_CmnNewItem.transform, false);

			SubRefreshCount();

			yield break;
		}

		/// <summary>
		/// UIObject.Co_Clearの実装クラスです。
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			if (null != m_CmnNewItem)
			{
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnNewItem, m_CmnNewItem.gameObject));
				m_CmnNewItem = null;
			}

			SubRefreshCount();

			yield break;
		}

		/// <summary>
		/// areaData must be set before calling, because it is dereferenced for the clear mark, the
		/// NEW mark and the rewards without a null check.
		/// </summary>
		public void UpdateDisplay()
		{
			// ボタン
			if (null != BtnBattleArea)
			{
				BtnBattleArea.SetEnableTouch(FlagUnlocked);
				if (FlagUnlocked)
				{
					BtnBattleArea.ForceOffIdle();
				}
				else
				{
					BtnBattleArea.SetImpossibleTouch();
				}
			}

			// ステージ名
			if (null != m_txtStageName)
			{
				m_txtStageName.text	= StageName;
			}

			// 背景
			if ((null != m_imgBG) && (null != m_bgUVs))
			{
				// FlagNormalStage true selects UV slot 0, and false selects slot 1.
				int index			= FlagNormalStage ? 0 : 1;
				m_imgBG.uvRect		= m_bgUVs[index];
			}

			// ロック解除日付
			if (null != m_txtLock)
			{
				m_txtLock.text		= LockMsg;
			}

			// クリアマーク
			if (null != m_vbClearMark)
			{
				m_vbClearMark.enabled	= areaData.isCleared;
			}

			// NEW
			if (null != m_vbNew)
			{
				m_vbNew.enabled			= areaData.isNew;
			}

			// 報酬表示更新
			if ((null != m_loadimgRewardList) && (null != m_numRewardList))
			{
				// 一旦リセット
				for (int i = 0; i < m_loadimgRewardList.Count; ++i)
				{
					m_loadimgRewardList[i].RemoveImage();
					m_loadimgRewardList[i].isVisible = false;
				}
				for (int i = 0; i < m_vbRewardCompList.Count; ++i)
				{
					m_vbRewardCompList[i].enabled = false;
				}
				for (int i = 0; i < m_numRewardList.Count; ++i)
				{
					m_numRewardList[i].SetEnable(false);
				}

				// 報酬表示
				int index				= 0;
				// index ends as 0+1+...+(n-1) for n = min(3, rewardCount), which is the first slot
				// of the group laid out for that count. With 1 reward it starts at slot 0, with 2
				// at slot 1, and with 3 or more at slot 3. For example, 2 rewards fill slots 1 and
				// 2, and 4 rewards fill slots 3 to 6.
				int addIndex			= 0;
				for (int i = 0; i < Mathf.Min(3, areaData.rewardCount); ++i)
				{
					index += addIndex;
					addIndex++;
				}

				for (int i = 0; i < areaData.rewardCount; ++i)
				{
					int num = index + i;
					// A reward whose slot lies beyond any of the three lists is skipped rather
					// than indexed out of range.
					if ((num < m_vbRewardCompList.Count) && (num < m_loadimgRewardList.Count) && (num < m_numRewardList.Count))
					{
						NetBattleGetStage.RewardData rewardData	= areaData.GetRewardData(i);
						m_vbRewardCompList[num].enabled			= rewardData.isRecieved;
						m_loadimgRewardList[num].isVisible		= true;
						m_loadimgRewardList[num].SetItemImage(rewardData.itemID, 1);
						// The count digits are shown only for more than one item; a single item
						// shows just the icon.
						if (1 < rewardData.numItem)
						{
							m_numRewardList[num].SetEnable(true);
							m_numRewardList[num].SetNumber(rewardData.numItem, false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Turns on the control view that Co_Restart disabled.
		/// </summary>
		public void CallEnableView()
		{
			m_vbCtrl.enabled	= true;
		}
	}
}
