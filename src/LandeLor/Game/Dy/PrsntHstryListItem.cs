/*
 * Shows one row of the present history. It wraps a NetPresentHistoryData, loads an untouchable
 * item icon into its attachment on restart and frees it on clear. UpdateDisplay fills the title,
 * history date, present date, status and message texts from derived properties, then passes item
 * ID and quantity to the icon. The date and status texts come from the "day" message bank and are
 * empty when that bank is missing or no data is set. The title uses the "item" bank's multi-name
 * format for quantities of 2 or more.
 */
using System.Collections;
using UnityEngine;
using LanbeTix.Gfx;
using UnityEngine.UI;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// プレゼント一覧画面：アイテム
	/// </summary>
	public class PrsntHstryListItem : UIObject
	{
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
		/// [Inspector] 受取状態の日
		/// </summary>
		[SerializeField]
		private Text m_uiHistoryDate = null;

		/// <summary>
		/// [Inspector] 制限期限
		/// </summary>
		[SerializeField]
		private Text m_uiAddDate = null;

		/// <summary>
		/// [Inspector] 受取状態メッセージ
		/// </summary>
		[SerializeField]
		private Text m_uiStatusMsg = null;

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
		/// リスタート
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			// The refresh count brackets the icon load so it is restored only after the icon is
			// parented.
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
				// Nulling after release keeps a repeated Clear from freeing twice and makes
				// UpdateDisplay skip the icon.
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
				// The callback sets m_itemIcon, which the lines below dereference directly, so the
				// load must have invoked it by the time it finishes.
				yield return StartCoroutine(this.Co_LoadUIObjectPref(UIAssetManager.Type.CmnItemItem, (loadObj) =>
				{
					m_itemIcon = loadObj.GetComponent<CmnItemItem>();
				}, true));

				// タッチ不可設定にする
				m_itemIcon.SetEnableTouch(false);

				// The attachment's layout view is found so SetParent can attach the icon under
				// both the transform and the layout.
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
			return true;
		}

		/// <summary>
		/// 履歴データ
		/// </summary>
		public NetPresentHistoryData historyData { get; set; }

		/// <summary>
		///  履歴データ：受取状態の日
		/// </summary>
		public string historyDateText
		{
			get
			{
				// Needs both data and the "day" bank. The timestamp is converted to local time and
				// passed as year, month, day, hour and minute, format arguments 0 to 4.
				if ((this.historyData != null) && Singleton<MessageManager>.Instance.IsExistBank("day"))
				{
					System.DateTime dateTime = Utility.GetLocalDateTime(this.historyData.historyDate);

					string text = Singleton<MessageManager>.Instance.GetMessage("day", "present_history_history_date");
					return string.Format(text, dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute);
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// 履歴データ：受取状態
		/// </summary>
		public string statusText
		{
			get
			{
				if ((this.historyData != null) && Singleton<MessageManager>.Instance.IsExistBank("day"))
				{
					// Any history type other than these three falls through to an empty status.
					switch(this.historyData.historyType)
					{
						case PresentHistoryType.Acquired: return Singleton<MessageManager>.Instance.GetMessage("day", "present_history_acquired");
						case PresentHistoryType.TimeOver: return Singleton<MessageManager>.Instance.GetMessage("day", "present_history_time_over");
						case PresentHistoryType.LimitOver: return Singleton<MessageManager>.Instance.GetMessage("day", "present_history_limit_over");
					}
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// 履歴データ：制限期限
		/// </summary>
		public string presentDateText
		{
			get
			{
				if ((this.historyData != null) && Singleton<MessageManager>.Instance.IsExistBank("day"))
				{
					// Same formatting as historyDateText, but from presentDate and its own format
					// label.
					System.DateTime dateTime = Utility.GetLocalDateTime(this.historyData.presentDate);
					string text = Singleton<MessageManager>.Instance.GetMessage("day", "present_history_present_date");
					return string.Format(text, dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute);
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// 履歴データ：メッセージ
		/// </summary>
		public string presentMessage
		{
			get
			{
				if (this.historyData != null)
				{
					return this.historyData.presentMessage;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// 履歴データ：タイトル
		/// </summary>
		public string titleText
		{
			get
			{
				string text = string.Empty;
				if (this.historyData != null)
				{
					// Quantities of 2 or more use the multi format with name and quantity.
					// Otherwise, or with no data, the title is just the name or empty.
					if (2 <= this.historyData.itamQuantity)
					{
						text = Singleton<MessageManager>.Instance.GetMessage("item", "item_name_multi");
						text = string.Format(text, DyUtility.GetItemName(this.historyData.itemID), this.historyData.itamQuantity);
					}
					else
					{
						text = DyUtility.GetItemName(this.historyData.itemID);
					}
				}
				return text;
			}
		}

		/// <summary>
		/// 履歴データ：物品ID
		/// </summary>
		public int itemID
		{
			get
			{
				if (this.historyData != null)
				{
					return this.historyData.itemID;
				}
				// -1 marks "no item" when no history data is set, the same default the box row
				// uses.
				return -1;
			}
		}

		/// <summary>
		/// 履歴データ：物品数
		/// </summary>
		public int itemQuantity
		{
			get
			{
				if (this.historyData != null)
				{
					return this.historyData.itamQuantity;
				}
				return 0;
			}
		}

		/// <summary>
		/// 再更新
		/// </summary>
		public void UpdateDisplay()
		{
			if (m_uiTitle != null)
			{
				m_uiTitle.text = this.titleText;
			}

			if (m_uiHistoryDate != null)
			{
				m_uiHistoryDate.text = this.historyDateText;
			}

			if (m_uiAddDate != null)
			{
				m_uiAddDate.text = this.presentDateText;
			}

			if (m_uiStatusMsg != null)
			{
				m_uiStatusMsg.text = this.statusText;
			}

			if (m_uiDescription != null)
			{
				m_uiDescription.text = this.presentMessage;
			}

			// The icon is updated last and only once loaded. Unlike the box row, it receives the
			// real quantity.
			if (m_itemIcon != null)
			{
				m_itemIcon.itemID = this.itemID;
				m_itemIcon.itemNum = this.itemQuantity;
				m_itemIcon.UpdateDisplay();
			}
		}
	}
}
