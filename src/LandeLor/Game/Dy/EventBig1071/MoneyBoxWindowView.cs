/*
 * Runs a tap-to-drop coin box. The caller sets the total money and the sound settings. Co_Restart
 * then splits the money into per-coin amounts and attaches a loaded item icon to each coin slot.
 * Each OnClick_Item call adds a random amount to a hidden gauge, and the next coin drops whenever
 * the gauge reaches 100. InitializeFromLayout must run first, because it collects the coin slots
 * that cap the number of coins. isAllDrop and isPlayingTapAnims tell the caller when every coin is
 * out and the animations have settled; PlayFinalTapAnim then plays the closing animation and
 * sound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1071
{
	/// <summary>
	/// コントローラクラス：おさいほウィンドウ.
	/// </summary>
	public class MoneyBoxWindowView : UIObject
	{
		/// <summary>ルートレイアウト.</summary>
		private AbsoluteLayout m_absLytRoot;

		/// <summary>硬貨タップアニメレイアウト.</summary>
		private AbsoluteLayout m_absLytTapAnim;
		/// <summary>硬貨アイテムレイアウトリスト.</summary>
		private List<AbsoluteLayout> m_absLytTapItemList;

		/// <summary>
		/// Requested coin count. Co_Restart lowers it to the number of coin slots found in the
		/// layout.
		/// </summary>
		[NonSerialized]
		public int DropNum = 6;
		/// <summary>ドロップ加算値.</summary>
		[NonSerialized]
		public int TapAddValMin = 10;
		/// <summary>
		/// Upper bound of the per-tap gauge increment. OnClick_Item passes it plus one because the
		/// integer Random.Range excludes its maximum.
		/// </summary>
		[NonSerialized]
		public int TapAddValMax = 30;
		/// <summary>ドロップランダム振れ幅.</summary>
		[NonSerialized]
		public float DropRandScale = 0.2f;

		/// <summary>ドロップ済個数値.</summary>
		private int m_dropedCount;
		/// <summary>ドロップ管理値.</summary>
		private int m_dropControlVal;

		/// <summary>取得GETアイテムリスト.</summary>
		private List<NetGetItemData> m_getDataList = new List<NetGetItemData>();
		/// <summary>アイテムUIリスト.</summary>
		private List<CmnItemItem> m_cmnItemList = new List<CmnItemItem>();

		/// <summary>取得金額値.</summary>
		private int m_getMoney;

		/// <summary>効果音設定.</summary>
		private OpenEventSoundSetting m_soundSetting;

		/// <summary>効果音設定取得.</summary>
		public OpenEventSoundSetting soundSetting
		{
			get { return m_soundSetting;}
		}


		/// <summary>すべてを選択する処理.</summary>
		public System.Action onClickAllSelect { get; set; }


		/// <summary>
		/// Number of coin slots collected by InitializeFromLayout, or 0 before it runs.
		/// </summary>
		protected int dropLogicMax
		{
			get
			{
				return m_absLytTapItemList != null ? m_absLytTapItemList.Count : 0;
			}
		}


		/// <summary>
		/// レイアウトからビューを初期化.
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_absLytRoot = layout.FindViewByExId("root_1_tap02_layout_root") as AbsoluteLayout;
			m_animInOutAbs = layout.FindViewByExId("root_1_tap02_pict_01") as AbsoluteLayout;
			m_absLytTapAnim = layout.FindViewByExId("sw_tap02_pict_pict_02") as AbsoluteLayout;

			m_absLytTapItemList = new List<AbsoluteLayout>();

			// Scans slots numbered 01 upward and stops at the first missing one, so 100 is only a
			// cap. A slot whose "icon_item" child is missing or is not an AbsoluteLayout is
			// skipped, so later slots move down one index.
			for (int i = 0; i < 100; i++)
			{
				ViewBase vb = layout.FindViewByExId( string.Format("root_1_tap02_tap_{0:D2}", (i + 1) ) );
				AbsoluteLayout absLyt = vb != null ? vb as AbsoluteLayout : null;

				if ( absLyt != null )
				{
					ViewBase vbItem = absLyt.FindViewById("icon_item");
					AbsoluteLayout absLytItem = vbItem != null ? vbItem as AbsoluteLayout : null;

					if ( absLytItem != null)
					{
						m_absLytTapItemList.Add(absLytItem);
					}
				}
				else
				{
					break;
				}
			}

			return true;
		}

		/// <summary>
		/// リスタート
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			m_getDataList.Clear();
			m_cmnItemList.Clear();

			//ドロップ数確保.
			int iNum = DropNum <= dropLogicMax ? DropNum : dropLogicMax;

			//小判ドロップ用に金額を配分
			int remMoney = m_getMoney;
			// Precondition: both DropNum and the slot count must be positive, since iNum is the
			// divisor here.
			int divMoney = m_getMoney / iNum;

			for ( int i = 0; i < iNum; i++)
			{
				// The offset is uniform within plus or minus DropRandScale/2 of the share. With
				// m_getMoney 1000 and 6 coins, divMoney is 166, and the offset lies within plus or
				// minus 16.6 when DropRandScale is 0.2.
				float rnd = divMoney * ( (UnityEngine.Random.value * DropRandScale) - (DropRandScale * 0.5f) );
				int mny = divMoney + (int)rnd;

				//各10単位に整形
				mny /= 10;
				mny *= 10;

				NetGetItemData dat = new NetGetItemData();
				// The last coin takes whatever is left rather than its own rounded share, so the
				// amounts always add up to m_getMoney. If the first five coins were 160 each, the
				// sixth gets 1000 - 800 = 200.
				dat.quantity = i < (iNum - 1) ? mny : remMoney;
				dat.itemID = 2900006;
				remMoney -= mny;

				m_getDataList.Add(dat);
			}


			//硬貨アイテム
			if ( m_absLytTapItemList != null && m_absLytTapItemList.Count >= iNum )
			{
				for ( int i = 0; i < iNum; i++)
				{
					RectTransform rtfAttach = null;

					AbsoluteLayout absLytAttach = m_absLytTapItemList[i];
					if ( absLytAttach != null )
					{
						//SetParentは座標補正にViewBaseの値を使うのでRectTransformでやる
						rtfAttach = layoutRuntime.FindRectTransform(absLytAttach);
					}

					// A slot without a RectTransform gets no icon. In that case m_cmnItemList is
					// shorter than m_getDataList and its indices no longer line up with the coins.
					if ( null == rtfAttach )
					{
						continue;
					}


					CmnItemItem cmnItm = null;

					// Waits for the prefab load; the callback fills cmnItm before this coroutine
					// finishes.
					yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnItemItem, loadObj =>
					{
						cmnItm = loadObj.GetComponent<CmnItemItem>();
					},
					true));

					cmnItm.SetEnableTouch(false);
					cmnItm.itemID = m_getDataList[i].itemID;
					cmnItm.itemNum = m_getDataList[i].quantity;
					cmnItm.UpdateDisplay();

					m_cmnItemList.Add(cmnItm);

					DyUtility.SetParent(rtfAttach, absLytAttach, cmnItm.transform, false);
				}
			}

			// Resets the drop count and the tap gauge so a restarted box starts empty.
			m_dropedCount = 0;
			m_dropControlVal = 0;

			m_absLytRoot.StartAllAnimDefault();

			m_absLytTapAnim.StartSiblingAnimGoStop("st_in");

			yield return null;

			SubRefreshCount();

			yield break;
		}

		/// <summary>
		/// クリア.
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			if ( m_cmnItemList != null )
			{
				// Frees every icon loaded by Co_Restart. The list itself is emptied by the next
				// Co_Restart.
				for ( int i = 0; i < m_cmnItemList.Count; i++ )
				{
					CmnItemItem cmnItm = m_cmnItemList[i];
					yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnItemItem, cmnItm.gameObject));
				}
			}

			SubRefreshCount();

			yield break;
		}


		/// <summary>
		/// 開始
		/// </summary>
		protected override IEnumerator Co_AppearMain()
		{
			AddTransitionCount();

			if (m_absLytRoot != null)
			{
				m_animInOutAbs.StartSiblingAnimIn();
				yield return null;

				while (m_animInOutAbs.IsPlaying())
				{
					yield return null;
				}
			}

			SubTransitionCount();
		}

		/// <summary>
		/// 終了
		/// </summary>
		protected override IEnumerator Co_LeaveMain()
		{
			AddTransitionCount();

			if (m_absLytRoot != null)
			{
				m_absLytRoot.StartAllAnimOut();
				yield return null;

				while (m_animInOutAbs.IsPlaying())
				{
					yield return null;
				}
			}

			SubTransitionCount();
		}



		/// <summary>
		/// 全て表示しきった状態かを返す.
		/// </summary>
		public bool isAllDrop
		{
			get
			{
				// Before any Co_Restart the data list is empty, so this reports true.
				return m_dropedCount >= m_getDataList.Count;
			}
		}


		/// <summary>
		/// タップアニメ再生中判定.
		/// </summary>
		public bool isPlayingTapAnims
		{
			get
			{
				// Indexes the slot list by coin index. This holds because Co_Restart never makes
				// more coins than there are slots.
				for ( int i = 0; i < m_getDataList.Count; i++ )
				{
					int idx = i;
					AbsoluteLayout absItem = m_absLytTapItemList[idx];
					if ( absItem.IsPlaying() )
					{
						return true;
					}
				}

				return m_absLytTapAnim.IsPlayingSibling();
			}
		}


		/// <summary>
		/// 取得金額値設定.
		/// </summary>
		public void SetGetMoney(int _money)
		{
			m_getMoney = _money;
		}

		/// <summary>
		/// 効果音設定の設定.
		/// </summary>
		public void SetSoundSetting(OpenEventSoundSetting _soundSetting)
		{
			m_soundSetting = _soundSetting;
		}


		/// <summary>
		/// 最後のタップアニメ再生開始.
		/// </summary>
		public void PlayFinalTapAnim()
		{
			// Plays the hide go/stop labels on the tap animation, then the end sound if the
			// setting and its entry both exist.
			m_absLytTapAnim.StartSiblingAnimGoStop(ANIM_GO_HIDE_LABEL, ANIM_ST_HIDE_LABEL);

			//再生する効果音を設定.
			if (m_soundSetting != null)
			{
				OpenEventSoundSetting.Data settingData = m_soundSetting.GetSoundSetting("Se_MoneyBoxEnd");
				if (settingData != null)
				{
					OpenEventSoundSetting.PlaySimple(m_soundSetting, settingData);
				}
			}
		}


		/// <summary>
		/// アイテムクリック.
		/// </summary>
		public void OnClick_Item()
		{
			// Once every coin has dropped, further taps do nothing: no animation and no sound.
			if (m_dropedCount >= m_getDataList.Count)
			{
				return;
			}

			//小判出現するか.
			bool hit = false;

			//出現管理カウント加算
			m_dropControlVal += UnityEngine.Random.Range(TapAddValMin, (TapAddValMax + 1));
			// Anything above 100 carries into the next round. With the default 10 to 30 per tap, a
			// coin needs between 4 taps (4 × 30 = 120) and 10 taps (10 × 10 = 100). For example,
			// 30+30+30+30 drops a coin and leaves 20.
			if ( m_dropControlVal >= 100 )
			{
				hit = true;
				m_dropControlVal = m_dropControlVal - 100;
			}

			//アイテムクリック演出.
			m_absLytTapAnim.StartSiblingAnimGoStop("go_in", "st_in");

			//再生する効果音を設定.
			if (m_soundSetting != null)
			{
				// The tap animation and sound play on every accepted tap, whether or not a coin
				// drops.
				OpenEventSoundSetting.Data settingData = m_soundSetting.GetSoundSetting("Se_MoneyBoxTap");
				if (settingData != null)
				{
					OpenEventSoundSetting.PlaySimple(m_soundSetting, settingData);
				}
			}

			//アイテムロゴ.
			if ( hit )
			{
				// Coins appear in slot order. The drop count both picks the slot and tracks
				// progress for isAllDrop.
				int idx = m_dropedCount;
				m_absLytTapItemList[idx].StartAnimIn();

				m_dropedCount++;
			}
		}
	}

} // end namespace LandeLor.Game.Dy.EventBig1071
