/*
 * Provides the shared request and parsing for exchange endpoints, whose subclasses supply only the
 * action path. DoRequest sends event ID, sub type, exchange ID and quantity, in that order.
 * AnalyzeResult reads five arrays: three lists of exchange entries built by GenerateExchangeData,
 * then the rewards obtained, then the cost items held. Only after all five are parsed does
 * ApplyDatabase add the rewards to the user's owned quantities. IsExceptionFail returns true for
 * the exchange-specific return codes listed there.
 */
using System.Collections.Generic;
using LanbeTix;
using LandeLor.Game.Common;

namespace LandeLor.Net
{
	public abstract class NetExchange : NetBase
	{
		/// <summary>
		/// The short form sends zeros for all four parameters, so they must be set through the
		/// properties before the request.
		/// </summary>
		protected NetExchange( string _action ) : this( _action, 0, 0, 0, 0 ) {}
		protected NetExchange( string _action, int _eventID, int _subType, int _exchangeID, int _exchangeQuantity ) : base( _action )
		{
			reqEventID			= _eventID;
			reqSubType			= _subType;
			reqExchangeID		= _exchangeID;
			reqExchangeQuantity	= _exchangeQuantity;
		}

		// パラメータ
		public int reqEventID { get; set; }
		public int reqSubType {	get; set; }
		public int reqExchangeID { get; set; }
		public int reqExchangeQuantity {	get; set; }

		/// <summary>
		/// 交換リスト
		/// </summary>
		public List<NetExchangeData> retExchangeList { get; private set; }

		/// <summary>
		/// 取得報酬リスト
		/// </summary>
		public List<NetExchangeGetData> retGetList { get; private set; }
		/// <summary>
		/// 要求アイテムリスト
		/// </summary>
		public List<NetItemData> retHaveCostList { get; private set; }

		// リクエスト
		protected override void DoRequest()
		{
			AddParam( reqEventID );
			AddParam( reqSubType );
			AddParam( reqExchangeID );
			AddParam( reqExchangeQuantity );
			base.DoRequest();
		}

		// 解析
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();

			if( onlyCommonResponse ) return true;

			// The three result lists are recreated on every full parse, so earlier results are
			// dropped. On a common-only response they keep their previous values, which are null
			// before the first full parse.
			retExchangeList = new List<NetExchangeData>();
			retGetList = new List<NetExchangeGetData>();
			retHaveCostList = new List<NetItemData>();

			// 交換可能リスト
			var _res = NextResultArray();
			// All three exchange arrays are appended to the same retExchangeList, available
			// entries first, then upcoming, then unavailable. The category is not stored apart
			// from each entry's own flags.
			for (int i = 0; i < _res.Count; ++i)
			{
				var _data = GetArrayElement(_res, i);
				retExchangeList.Add( GenerateExchangeData(_data) );
			}

			// 今後交換可能リスト
			_res = NextResultArray();
			for (int i = 0; i < _res.Count; ++i)
			{
				var _data = GetArrayElement(_res, i);
				retExchangeList.Add( GenerateExchangeData(_data) );
			}

			// 交換不可リスト
			_res = NextResultArray();
			for (int i = 0; i < _res.Count; ++i)
			{
				var _data = GetArrayElement(_res, i);
				retExchangeList.Add( GenerateExchangeData(_data) );
			}

			// 取得報酬リスト
			_res = NextResultArray();
			for (int i = 0; i < _res.Count; ++i)
			{
				var _data = GetArrayElement(_res, i);

				var item = new NetExchangeGetData();
				item.itemID = (int)GetElementValue<long>(_data, 0);
				item.quantity = (int)GetElementValue<long>(_data, 1);
				item.bonusQuantity = (int)GetElementValue<long>(_data, 2);
				retGetList.Add( item );
			}

			// 要求アイテムリスト
			_res = NextResultArray();
			for (int i = 0; i < _res.Count; ++i)
			{
				var _data = GetArrayElement(_res, i);

				var item = new NetItemData();
				item.itemID = (int)GetElementValue<long>(_data, 0);
				item.quantity = (int)GetElementValue<long>(_data, 1);
				retHaveCostList.Add(item);
			}

			//==========================================================
			// すべてのデータを解析したあとにDataの反映を行う
			//==========================================================
			ApplyDatabase();

			return true;
		}

		/// <summary>
		/// Reads one exchange entry whose fields sit at fixed positions: 0 ID, 1 cost items, 2
		/// result items with bonus, 3 unlock items, 4 sale flag, 5 limit, 6 limited flag, 7
		/// comment, 8 begin, 9 end, 10 exchange count, 11 unlocked flag, 12 daily flag, 13 unlock
		/// text. _idx advances once per read, so inserting a read shifts every later field.
		/// </summary>
		NetExchangeData GenerateExchangeData(Dictionary<object, object> _elem)
		{
			int _idx = 0;
			var item = new NetExchangeData();

			item.ID = (int)GetElementValue<long>(_elem, _idx++);

			//cost情報
			var _costArray = GetArrayElement(_elem, _idx++);
			for (int j = 0; j < _costArray.Count; ++j)
			{
				var _cost = GetArrayElement(_costArray, j);

				var ocost = new NetItemData();
				ocost.itemID = (int)GetElementValue<long>(_cost, 0);
				ocost.quantity = (int)GetElementValue<long>(_cost, 1);
				item.costItemList.Add(ocost);
			}
			//result情報
			_costArray = GetArrayElement(_elem, _idx++);
			for (int j = 0; j < _costArray.Count; ++j)
			{
				var _cost = GetArrayElement(_costArray, j);

				var ocost = new NetExchangeGetData();
				ocost.itemID = (int)GetElementValue<long>(_cost, 0);
				ocost.quantity = (int)GetElementValue<long>(_cost, 1);
				ocost.bonusQuantity = (int)GetElementValue<long>(_cost, 2); ;
				item.resultItemList.Add(ocost);
			}
			//解放条件情報
			_costArray = GetArrayElement(_elem, _idx++);
			for (int j = 0; j < _costArray.Count; ++j)
			{
				var _cost = GetArrayElement(_costArray, j);

				var ocost = new NetItemData();
				ocost.itemID = (int)GetElementValue<long>(_cost, 0);
				ocost.quantity = (int)GetElementValue<long>(_cost, 1);
				item.unlockItemList.Add(ocost);
			}
			//販売フラグ
			item.isSale = (GetElementValue<long>(_elem, _idx++) == 1);
			//交換数制限
			item.exchangeLimitQuantity = (int)GetElementValue<long>(_elem, _idx++);
			//limitedフラグ
			item.isLimited = (GetElementValue<long>(_elem, _idx++) == 1);
			//説明文
			item.comment = GetElementValue<string>(_elem, _idx++);
			//開始日時
			item.beginDate = GetElementValue<long>(_elem, _idx++);
			//終了日時
			item.endDate = GetElementValue<long>(_elem, _idx++);
			//交換回数
			item.exchangeQuantity = (int)GetElementValue<long>(_elem, _idx++);
			//ロック解除フラグ
			item.isUnlocked = (GetElementValue<long>(_elem, _idx++) == 1);
			//日替わりフラグ
			item.isDaily = (GetElementValue<long>(_elem, _idx++) == 1);
			//アンロックテキスト
			item.unlockText = GetElementValue<string>(_elem, _idx++);
			//受け取り日時
			item.recieveDate = NetState.serverTime;

			// Each flag above is true only when its value is exactly 1, so a value such as 2 reads
			// as false. recieveDate holds this response's server time, which IsLocked tests
			// against the sale period.
			return item;
		}

		protected override bool IsExceptionFail()
		{
			switch(NetState.returnCode)
			{
				case LandeLor.Net.NetConst.ReturnCode.EXCHANGE_SHOP_OUT_PERIOD:			// 交換所ショップ期間外	
				case LandeLor.Net.NetConst.ReturnCode.EXCHANGE_NOT_UNLOCK:			// ロック解除されていない	
				case LandeLor.Net.NetConst.ReturnCode.EXCHANGE_NUM_OVER:			// 交換数が上限以上の為、交換できない	
				case LandeLor.Net.NetConst.ReturnCode.EXCHANGE_SHORTAGE_ITEM:			// 交換不足	
				case LandeLor.Net.NetConst.ReturnCode.EXCHANGE_OUT_PERIOD:			// 交換限定商品開始期間外	
					return true;
			}
			return base.IsExceptionFail();
		}

		/// <summary>
		/// Adds only each reward's base quantity, not bonusQuantity; for example, a reward of
		/// quantity 3 with bonus 2 raises the owned count by 3.
		/// </summary>
		private void ApplyDatabase()
		{
			var _user = Database.Instance.user;
			for (int i = 0; i < retGetList.Count; ++i)
			{
				var _origin = retGetList[i];
				_user.AddOwnDataQuantity(_origin.itemID, _origin.quantity);
			}
		}
	}
}
