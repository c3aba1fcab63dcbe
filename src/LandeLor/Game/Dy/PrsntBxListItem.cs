/*
 * Shows one row of the present box. It holds a NetPresentData, loads an item icon prefab into its
 * attachment on restart and frees it on clear. It writes a title, a description and a countdown to
 * the text fields. The countdown is recomputed every frame from the present's limit date, the
 * static server time captured on receipt and the game time elapsed since then. UpdateDisp pushes
 * the data into the icon and texts, then calls Update so the countdown is current at once, and
 * clicks report the present ID through onClickPresent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// プレゼントボックスアイテム
	/// </summary>
	public class PrsntBxListItem : UIObject
	{
		/// <summary>
		/// アニメから参照できる、受信時点のゲーム内時間
		/// </summary>
		public static float receiveGameTime = 0;

		/// <summary>
		/// アニメから参照できる、受信時点のサーバー時間
		/// </summary>
		public static long receiveSeverTime = 0;

		/// <summary>
		/// [Inspector] アイテム表示アタッチメント（ 画像用 ）
		/// </summary>
		[SerializeField]
		private RectTransform m_attachItem = null;

		/// <summary>
		/// [Inspector] タイトル
		/// </summary>
		[SerializeField]
		private Text m_uiTitle = null;
		/// <summary>
		/// [Inspector] 期限
		/// </summary>
		[SerializeField]
		private Text m_uiLimitDate = null;

		/// <summary>
		/// [Inspector] 説明
		/// </summary>
		[SerializeField]
		private Text m_uiDescription = null;

		/// <summary>
		/// アイテムアイコン
		/// </summary>
		private CmnItemItem m_itemIcon = null;

		/// <summary>
		/// 押下通知
		/// </summary>
		public System.Action<int> onClickPresent { get; set; }

		/// <summary>
		/// 毎フレームの更新関数
		/// </summary>
		protected override void Update()
		{
			if (m_uiLimitDate == null)
			{
				return;
			}

			if (this.presentData == null)
			{
				return;
			}

			// Remaining time is the limit minus the server time at receipt, minus the game time
			// elapsed since receipt. For example, with limit 10000, server time 9000 and 250.7
			// elapsed, the cast truncates to 250 and the result is 750.
			long limitTime = this.presentData.limitDate;
			long remainingTime = limitTime - receiveSeverTime;
			remainingTime -= (long)(TimeWrapper.time - receiveGameTime);
			// Clamped at zero so a present past its limit shows zero rather than a negative value.
			if (remainingTime < 0L)
			{
				remainingTime = 0L;
			}

			m_uiLimitDate.text = DyUtility.GetRemainingTimeText(remainingTime);
		}

		/// <summary>
		/// リスタート
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			// The refresh count is raised before the icon load and lowered after it, so it returns
			// to its starting value only once setup has finished.
			this.AddRefreshCount();
			yield return StartCoroutine(this.Co_SetupItem());
			this.SubRefreshCount();
		}

		/// <summary>
		/// 破棄
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			this.AddRefreshCount();

			if (m_itemIcon != null)
			{
				// The icon is released through the same asset type it was loaded with. It is then
				// nulled so a second Clear frees nothing and UpdateDisp skips the icon.
				yield return StartCoroutine(this.Co_FreePrefab(UIAssetManager.Type.CmnItemItem, m_itemIcon.gameObject));
				m_itemIcon = null;
			}

			this.SubRefreshCount();
		}

		/// <summary>
		/// アイテムアイコンの更新
		/// </summary>
		private IEnumerator Co_SetupItem()
		{
			if (m_attachItem != null)
			{
				// The callback stores the loaded component, and the next line dereferences it, so
				// this relies on the callback having run by the time the load coroutine ends.
				yield return StartCoroutine(this.Co_LoadUIObjectPref(UIAssetManager.Type.CmnItemItem, (loadObj) =>
				{
					m_itemIcon = loadObj.GetComponent<CmnItemItem>();
				}, true));

				m_itemIcon.SetEnableTouch(false);

				// The attachment's layout view is looked up so that SetParent places the icon
				// under both the RectTransform and its layout.
				AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(m_attachItem) as AbsoluteLayout;
				DyUtility.SetParent(m_attachItem, attachAbs, m_itemIcon.transform, false);
			}
		}

		/// <summary>
		/// レイアウトの初期化
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// The layout must contain a view with this ExId that is an AbsoluteLayout, because the
			// next line calls it without a null check.
			m_animInOutAbs = layout.FindViewByExId("root_menu_present_box_list_present_list") as AbsoluteLayout;
			m_animInOutAbs.StartSiblingAnimGoStop("go_in", "go_in");

			return true;
		}

		/// <summary>
		/// [Public] プレゼントデータ
		/// </summary>
		public NetPresentData presentData { get; set; }

		/// <summary>
		/// [Public] プレゼントデータ：プレゼントID
		/// </summary>
		public int presentID
		{
			get
			{
				// With no data, the row reports ID 0, item -1 and count 0. These are the defaults
				// the other getters also use.
				return (this.presentData != null) ? this.presentData.presentID : 0;
			}
		}

		/// <summary>
		/// [Public] プレゼントデータ：物品区分
		/// </summary>
		public int itemID
		{
			get
			{
				return (this.presentData != null) ? this.presentData.itemID : -1;
			}
		}

		/// <summary>
		/// [Public] プレゼントデータ：物品数
		/// </summary>
		public int itemNum
		{
			get
			{
				return (this.presentData != null) ? this.presentData.itemNum : 0;
			}
		}

		/// <summary>
		/// [Public] プレゼントデータ：タイトル
		/// </summary>
		public string titleText
		{
			get
			{
				if (this.presentData != null)
				{
					string text = string.Empty;

					// For two or more items the "item_name_multi" format gets the name and the
					// count, e.g. 3 of an item fills both arguments. One item or fewer shows only
					// the name.
					if (2 <= this.presentData.itemNum)
					{
						text = Singleton<MessageManager>.Instance.GetMessage("item", "item_name_multi");
						text = string.Format(text, DyUtility.GetItemName(this.presentData.itemID), this.presentData.itemNum);
					}
					else
					{
						text = DyUtility.GetItemName(this.presentData.itemID);
					}

					return text;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// [Public] プレゼントデータ：受信日付
		/// </summary>
		public string presentDateText
		{
			get
			{
				if (this.presentData != null)
				{
					return Utility.GetDayStringFromUNIXTime(this.presentData.presentDate);
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// [Public] プレゼントデータ：説明
		/// </summary>
		public string descriptionText
		{
			get
			{
				if (this.presentData != null)
				{
					return this.presentData.presentContent;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// [Public] 出現しているかどうか
		/// </summary>
		public void SetAppeared(bool isAppeared)
		{
			if (m_animInOutAbs != null)
			{
				if (isAppeared)
				{
					// いるよ状態へ
					m_animInOutAbs.StartSiblingAnimGoStop("st_in", "st_in");
				}
				else
				{
					// 存在しない状態へ
					m_animInOutAbs.StartSiblingAnimGoStop("st_wait", "st_wait");
				}
			}
		}

		/// <summary>
		/// [Public] 表示更新
		/// </summary>
		public void UpdateDisp()
		{
			if (m_itemIcon != null)
			{
				m_itemIcon.itemID = this.itemID; 
				// The icon is given count 0, so the quantity appears only through titleText, and
				// only when it is 2 or more.
				m_itemIcon.itemNum = 0;
				m_itemIcon.UpdateDisplay();
			}

			if (m_uiTitle != null)
			{
				m_uiTitle.text = this.titleText;
			}
			
			if (m_uiDescription != null)
			{
				m_uiDescription.text = this.descriptionText;
			}

			// Calling Update here fills the countdown immediately instead of on the next frame.
			// Update returns early if there is no data or no limit text.
			this.Update();
		}

		/// <summary>
		/// 押下通知
		/// </summary>
		public void OnClick_Present()
		{
			// With no handler attached, a click does nothing.
			if (this.onClickPresent != null)
			{
				this.onClickPresent.Invoke(this.presentID);
			}
		}
	}
}
