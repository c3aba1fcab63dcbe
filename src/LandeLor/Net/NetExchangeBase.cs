/*
 * Defines an exchange entry and its reward record, with checks that decide from the parsed flags,
 * counts and period whether an entry is limited, locked or sold out.
 */
using System.Collections.Generic;
using LanbeTix;
using LandeLor.Net;

namespace LandeLor.Net
{
	public class NetExchangeGetData : NetItemData
	{
		//ボーナス数
		public int bonusQuantity = 0;

		/// <summary>
		/// For example, quantity 3 with bonus 2 gives 5.
		/// </summary>
		public int totalQuantity { get { return quantity + bonusQuantity; } }
	}

	public class NetExchangeData
	{
		//交換番号
		public int ID = -1;
		//説明文
		public string comment = string.Empty;
		//受け取り日時
		public long recieveDate;
		//交換に使うアイテムリスト
		public List<NetItemData> costItemList { get; private set; }
		//交換によって取得できるアイテムリスト
		public List<NetExchangeGetData> resultItemList { get; private set; }
		//ロック解除に必要なアイテム
		public List<NetItemData> unlockItemList { get; private set; }
		//ロック解除時に表示されるメッセージ
		public string unlockText = string.Empty;
		//開始時間(販売期間)
		public long beginDate;
		//終了時間(販売期間)
		public long endDate;
		//交換数量制限
		public int exchangeLimitQuantity = 0;
		//交換回数
		public int exchangeQuantity = 0;
		//販売フラグ
		public bool isSale = false;
		//ロック解除フラグ
		public bool isUnlocked = false;
		//制限あり
		public bool isLimited = false;
		//日付変更でリセットフラグ
		public bool isDaily = false;

		/// <summary>
		/// The three lists are created here and have private setters, so they are not null on a
		/// constructed entry.
		/// </summary>
		public NetExchangeData()
		{
			costItemList = new List<NetItemData>();
			resultItemList = new List<NetExchangeGetData>();
			unlockItemList = new List<NetItemData>();
		}

		/// <summary>
		/// 交換制限付きか
		/// </summary>
		public bool IsLimited()
		{
			return 0 < exchangeLimitQuantity;
		}

		/// <summary>
		/// 交換ができないか
		/// </summary>
		public bool IsLocked()
		{
			//ロック解除していない
			if( false == isUnlocked )
			{
				return true;
			}
			// 期限内かどうか
			if( false == Utility.IsWithinPeriod(recieveDate, beginDate, endDate) )
			{
				// The period test uses recieveDate, the server time stamped when the entry was
				// parsed, rather than the current clock. The result therefore reflects the moment
				// of that response.
				return true;
			}
			return false;
		}

		/// <summary>
		/// 売り切れたか
		/// </summary>
		public bool IsSoldOut()
		{
			//制限付きでない場合は売り切れにならない
			if( IsLimited() )
			{
				// With a limit of 5, five exchanges mark the entry sold out; a limit of 0 or less
				// means unlimited, so it never sells out.
				return (exchangeLimitQuantity <= exchangeQuantity);
			}
			return false;
		}
	}

}
