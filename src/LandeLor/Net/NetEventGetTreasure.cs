/*
 * Sends the event treasure box request with an event ID, a box ID and a retry flag, then parses
 * the reply into the treasure and obtained item lists and the MC figures declared on
 * NetGetTreasure. AnalyzeResult walks the reply in a fixed order: first the box contents, then the
 * obtained items, then seven numbers. Along the way it adds the obtained item counts to the user
 * data from Database.Instance and replaces both MC balances there. IsExceptionFail singles out
 * three return codes before deferring to the base.
 */
using System.Collections.Generic;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Net
{

	/// <summary>
	/// SNSイベント・宝箱情報取得API
	/// </summary>
	public class NetEventGetTreasure : NetGetTreasure
	{
		/// <summary>
		/// デフォルトコンストラクタ.
		/// </summary>
		public NetEventGetTreasure() : this( 0, 0, false ) { }

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="_eventID">イベントID.</param>
		/// <param name="_boxID">宝箱ID.</param>
		public NetEventGetTreasure( int _eventID, int _boxID ) : this( _eventID, _boxID, false ) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="NetEventGetTreasure"/> class.
		/// </summary>
		/// <param name="_eventID">イベントID.</param>
		/// <param name="_boxID">宝箱ID.</param>
		/// <param name="_doChance">宝箱でやり直し</param>
		public NetEventGetTreasure( int _eventID, int _boxID, bool _doChance ) : base( "event/getTreasure", _eventID, _boxID )
		{
			// Kept as a public property so the retry choice can still be changed after
			// construction.
			reqDoChance = _doChance;
		}

		/// <summary>
		/// 宝箱でやり直しするか.
		/// </summary>
		public bool reqDoChance{ get; set; }

		/// <summary>
		/// 宝箱でやり直し MC
		/// </summary>
		public int retChanceCostMC { get; protected set; }

		/// <summary>
		/// リクエスト.
		/// </summary>
		protected override void DoRequest()
		{
			AddParam( reqEventID );
			AddParam( reqBoxID );
			// The retry flag goes out as 1 or 0 after the two IDs, so the parameter order is
			// event, box, retry.
			AddParam( reqDoChance ? 1 : 0 );

			base.DoRequest();
		}

		/// <summary>
		/// 結果解析を行い、Databaseに反映する.
		/// </summary>
		/// <returns><c>true</c>, success</returns>
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();

			// Both lists are created before the common-only check, so after analysis they are
			// empty rather than null on a common-only response.
			retTreasureItemList = new List<NetTreasureItemData>();
			retGetItemList = new List<NetGetItemData>();

			if ( onlyCommonResponse ) {
				return true;
			}

			UserData user = Database.Instance.user;
			// トレジャーアイテムリスト
			Dictionary<object, object> treasureData = NextResultArray();
			for ( int idx = 0; idx < treasureData.Count; ++idx )
			{
				Dictionary<object, object> element = GetArrayElement( treasureData, idx );

				NetTreasureItemData tempTreasureItem = new NetTreasureItemData();
				// Each treasure element holds item ID, quantity, obtained flag and panel type at
				// indexes 0 to 3.
				tempTreasureItem.itemID    = ( int )GetElementValue<long>( element, 0 );
				tempTreasureItem.quantity  = ( int )GetElementValue<long>( element, 1 );
				// Any positive third field marks the item as already obtained; 0 or below leaves
				// isGet false.
				tempTreasureItem.isGet     = 0 < GetElementValue<long>( element, 2 );
				tempTreasureItem.panelType = ( int )GetElementValue<long>( element, 3 );
				retTreasureItemList.Add( tempTreasureItem );
			}

			// 手に入れたアイテムリスト
			Dictionary<object, object> getItemList = NextResultArray();
			for ( int idx = 0; idx < getItemList.Count; ++idx )
			{
				Dictionary<object, object> element = GetArrayElement( getItemList, idx );

				NetGetItemData tempGetItem = new NetGetItemData();
				tempGetItem.itemID   = ( int )GetElementValue<long>( element, 0 );
				tempGetItem.quantity = ( int )GetElementValue<long>( element, 1 );
				retGetItemList.Add( tempGetItem );

				// Quantities are added once per entry, so an item listed twice is added to the
				// user's stock twice.
				user.AddOwnDataQuantity( tempGetItem.itemID, tempGetItem.quantity );
			}

			// 宝箱情報
			retCostMC       = ( int )NextResultValue<long>( (long)0 );
			retPayMC        = ( int )NextResultValue<long>( (long)0 );
			retFreeMC       = ( int )NextResultValue<long>( (long)0 );
			retBoxType      = ( eBoxType )NextResultValue<long>( (long)0 );
			// A value of 1 matches both RoyalSupponNabe and COMPLETE, since the enum gives them
			// the same number.
			retCompleteType = ( eCompleteType )NextResultValue<long>( (long)0 );
			retCompleteCostMC = ( int )NextResultValue<long>( (long)0 );
			// Read last, after the complete-cost value, so it depends on the server appending it
			// at the end of the reply.
			retChanceCostMC = ( int )NextResultValue<long>( (long)0 );

			// 所持MC
			user.payMC  = retPayMC;
			// The MC balances from the reply replace the user's stored ones rather than being
			// combined with them.
			user.freeMC = retFreeMC;

			return true;
		}

		/// <summary>
		/// 戻り値によって処理を分ける.
		/// </summary>
		/// <returns><c>true</c>, success</returns>
		protected override bool IsExceptionFail()
		{
			switch ( NetState.returnCode )
			{
				// These three codes return true here; any other code falls through to the base
				// handling.
				case NetConst.ReturnCode.EVENT_NOT_TREASURE:
				case NetConst.ReturnCode.EVENT_OUT_PERIOD:
				case NetConst.ReturnCode.USER_SHORT_MC:
					return true;
			}
			return base.IsExceptionFail();
		}
	}

}
