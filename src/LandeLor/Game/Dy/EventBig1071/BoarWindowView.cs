/*
 * Shows one reward item in one of two result layouts, chosen by whether the first reward entry is
 * rare. SetGetItemList must be given at least one entry before Co_Restart, PlayFinalTapAnim or
 * IsPlayingAnyAninms run, because each reads entry 0. Co_Restart loads an item icon into the
 * chosen layout. Co_AppearMain plays the intro and then loops it. OnClick_Item sets the flag the
 * owner reads through FlagStartPlayResult, after which PlayFinalTapAnim shows the matching result
 * with a sound, and IsPlayingAnyAninms lets the owner wait for it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix.Gfx;
using NetCampusGetItemData = LandeLor.Net.NetCampusExecute.NetCampusGetItemData;

namespace LandeLor.Game.Dy.EventBig1071
{
	/// <summary>しし神探索/トル子ちゃんウィンドウ表示ビュー</summary>
	public class BoarWindowView : UIObject
	{
		/// <summary>結果アニメルート情報リスト</summary>
		private List<AbsoluteLayout> m_absLytResults;

		/// <summary>しし神トル子ちゃんアイテム配置情報</summary>
		private AbsoluteLayout m_absLytAttachItem;

		/// <summary>しし神トル子ちゃんアイテムポリゴン</summary>
		private CmnItemItem m_cmnItem;

		/// <summary>結果演出開始が可能か</summary>
		private bool m_flagStartPlayResult;

		/// <summary>結果演出開始が可能か.</summary>
		public bool FlagStartPlayResult
		{
			get
			{
				return m_flagStartPlayResult;
			}
		}

		/// <summary>音情報</summary>
		private OpenEventSoundSetting m_soundSetting;

		/// <summary>音設定</summary>
		public OpenEventSoundSetting soundSetting
		{
			get
			{
				return m_soundSetting;
			}
		}

		/// <summary>レア報酬判定.</summary>
		private bool IsRare
		{
			get
			{
				// Only entry 0 decides; an empty list counts as not rare.
				if (m_getDataList != null && 0 < m_getDataList.Count)
				{
					return m_getDataList[0].RareType == NetCampusGetItemData.eRareType.Rare;
				}
				return false;
			}
		}

		/// <summary>獲得報酬情報リスト</summary>
		private List<NetCampusGetItemData> m_getDataList = new List<NetCampusGetItemData>();

		/// <summary>レイアウトから初期化</summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// 基本インアウト情報
			m_animInOutAbs = layout.FindViewByExId("root_1_tap03_txt_01") as AbsoluteLayout;

			// 結果アニメルート情報
			m_absLytResults = new List<AbsoluteLayout>();
			// The order matters: index 0 is used for rare rewards and index 1 for all others.
			m_absLytResults.Add(layout.FindViewByExId("sw_tap03_pict_01_txt_finish") as AbsoluteLayout);
			m_absLytResults.Add(layout.FindViewByExId("sw_tap03_pict_02_txt_finish") as AbsoluteLayout);

			return true;
		}

		/// <summary>獲得報酬情報リストを適用</summary>
		public void SetGetItemList(List<NetCampusGetItemData> _dataList)
		{
			m_getDataList.Clear();
			if (_dataList != null)
			{
				m_getDataList.AddRange(_dataList);
			}
		}

		/// <summary>しし神/トル子ちゃん音設定を適用.</summary>
		public void SetSoundSetting(OpenEventSoundSetting _soundSetting)
		{
			m_soundSetting = _soundSetting;
		}

		/// <summary>リスタートコルーチン.</summary>
		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			// 開始時のフラグ初期化
			m_flagStartPlayResult = false;
			m_cmnItem = null;

			// しし神/トル子ちゃん
			AbsoluteLayout absResultRoot = (m_absLytResults[IsRare ? 0 : 1].Parent as AbsoluteLayout);
			m_absLytAttachItem = absResultRoot.FindViewById("icon_item") as AbsoluteLayout;
			CmnItemItem cmnItm = null;
			yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnItemItem, (loadObj) =>
			{
				cmnItm = loadObj.GetComponent<CmnItemItem>();
			}, true));
			cmnItm.SetEnableTouch(false);
			// Only the first reward entry is shown; any later entries are ignored.
			cmnItm.itemID = m_getDataList[0].itemID;
			cmnItm.itemNum = m_getDataList[0].quantity;
			cmnItm.UpdateDisplay();
			RectTransform rtfAttach = layoutRuntime.FindRectTransform(m_absLytAttachItem);
			DyUtility.SetParent(rtfAttach, m_absLytAttachItem, cmnItm.transform, false);
			m_cmnItem = cmnItm;

			SubRefreshCount();
			yield break;
		}

		/// <summary>クリアコルーチン.</summary>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			if (null != m_cmnItem)
			{
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnItemItem, m_cmnItem.gameObject));
			}

			SubRefreshCount();
			yield break;
		}

		/// <summary>イン演出メイン処理コルーチン.</summary>
		protected override IEnumerator Co_AppearMain()
		{
			AddTransitionCount();

			if (m_animInOutAbs != null)
			{
				// 「イン」を呼ぶ
				m_animInOutAbs.StartSiblingAnimIn();

				// インまで待機
				yield return null;
				while (m_animInOutAbs.IsPlaying())
				{
					yield return null;
				}

				// ループに移行
				m_animInOutAbs.StartSiblingAnimLoop("logo_", "loen_");
			}

			SubTransitionCount();
		}

		/// <summary>アウト演出メイン処理コルーチン.</summary>
		protected override IEnumerator Co_LeaveMain()
		{
			AddTransitionCount();

			if (m_animInOutAbs != null)
			{
				// 「アウト」を呼ぶ
				m_animInOutAbs.StartAllAnimOut();

				// アウトまで待機
				yield return null;
				while (m_animInOutAbs.IsPlaying())
				{
					yield return null;
				}
			}

			SubTransitionCount();
		}

		/// <summary>終了アニメ開始</summary>
		public void PlayFinalTapAnim()
		{
			bool isRare = (m_getDataList[0].RareType == NetCampusGetItemData.eRareType.Rare);

			// レア判定のジャンルを有効化
			m_absLytResults[0].Parent.enabled = isRare;
			m_absLytResults[1].Parent.enabled = (!isRare);

			m_animInOutAbs.StartSiblingAnimGoStop(ANIM_GO_HIDE_LABEL, ANIM_ST_HIDE_LABEL);
			m_absLytResults[isRare ? 0 : 1].StartSiblingAnimGoStop(ANIM_GO_HIDE_LABEL, ANIM_ST_HIDE_LABEL);

			// 音を鳴らす.
			if (m_soundSetting != null)
			{
				var soundSetData = m_soundSetting.GetSoundSetting("Se_BoarTap");
				if (soundSetData != null)
				{
					// Played only when a sound setting was given and it contains "Se_BoarTap".
					OpenEventSoundSetting.PlaySimple(m_soundSetting, soundSetData);
				}
			}
		}

		/// <summary>演出再生中判定</summary>
		public bool IsPlayingAnyAninms()
		{
			// True while either the intro root or the chosen result layout still has a sibling
			// animation playing.
			if (m_animInOutAbs.IsPlayingSibling())
			{
				return true;
			}

			bool isRare = (m_getDataList[0].RareType == NetCampusGetItemData.eRareType.Rare);
			if (m_absLytResults[isRare ? 0 : 1].IsPlayingSibling())
			{
				return true;
			}

			return false;
		}

		/// <summary>報酬選択時をコールバック.</summary>
		public void OnClick_Item()
		{
			// 終了アニメ再生を認める
			m_flagStartPlayResult = true;
		}
	}
}
