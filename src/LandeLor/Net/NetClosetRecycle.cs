using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Net
{
	/// <summary>
	/// 所持品をリサイクルするコネクト.
	/// </summary>
	public class NetClosetRecycle : NetBase
	{
		/// <summary>
		/// The default constructor sends type Illegal and data ID 0.
		/// </summary>
		public NetClosetRecycle() : this( NetClosetData.TargetType.Illegal, 0 ) {}
		
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="type">売却対象.</param>
		/// <param name="dataID">データID.</param>
		public NetClosetRecycle( NetClosetData.TargetType type, long dataID) : base( "closet/recycle" )
		{
			reqRecycleType = type;
			reqDataID = dataID;
		}

		/// <summary>
		/// 要求：売却対象.
		/// </summary>
		public NetClosetData.TargetType reqRecycleType{ get; set; }

		/// <summary>
		/// 要求：データID.
		/// </summary>
		public long reqDataID{ get; set; }

		/// <summary>
		/// 返答：獲得したトレーニングポイント.
		/// </summary>
		public int retObtainedTP{ get; set; }

		/// <summary>
		/// 返答：獲得同調の数.
		/// </summary>
		public int retObtainedMoney{ get; set; }

		/// <summary>
		/// 返答：獲得したジュエル.
		/// </summary>
		public int retObtainedJewel{ get; set; }

		/// <summary>
		/// 返答：獲得した上位アイテムの数.
		/// </summary>
		public int retObtainedHighRankItemQuantity{ get; set; }

		/// <summary>
		/// 返答：獲得した下位アイテムの数.
		/// </summary>
		public int retObtainedLowRankItemQuantity{ get; set; }

		/// <summary>
		/// 返答：キャラクターID.
		/// </summary>
		public int retCharacterID{ get; set; }

		/// <summary>
		/// 返答：トレーニングポイント.
		/// </summary>
		public int retTP{ get; set; }

		/// <summary>
		/// 返答：同調.
		/// </summary>
		public int retMoney{ get; set; }

		/// <summary>
		/// 返答：ジュエル.
		/// </summary>
		public int retJewel{ get; set; }

		/// <summary>
		/// 返答：上位アイテムの数.
		/// </summary>
		public int retHighRankItemQuantity{ get; set; }

		/// <summary>
		/// 返答：下位アイテムの数.
		/// </summary>
		public int retLowRankItemQuantity{ get; set; }

		/// <summary>
		/// リクエスト.
		/// </summary>
		protected override void DoRequest()
		{
			// The type goes as an int and the data ID as a long, in this order.
			AddParam( (int)reqRecycleType );
			AddParam( reqDataID );
			base.DoRequest();
		}

		/// <summary>
		/// 結果解析.
		/// </summary>
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();

			// The eleven values come in a fixed order that differs from the property order. The
			// gained TP, money and jewel come first, then the character ID and the current TP,
			// money and jewel, then the gained items, then the current item totals.
			if (onlyCommonResponse) return true;

			// 獲得したトレーニングポイント.
			retObtainedTP = (int)NextResultValue<long>( 0 );
			// 獲得同調の数.
			retObtainedMoney = (int)NextResultValue<long>( 0 );
			// 獲得したジュエル.
			retObtainedJewel = (int)NextResultValue<long>( 0 );
			// キャラクターID.
			retCharacterID = (int)NextResultValue<long>( 0 );
			// トレーニングポイント.
			retTP = (int)NextResultValue<long>( 0 );
			// 同調.
			retMoney = (int)NextResultValue<long>( 0 );
			// ジュエル.
			retJewel = (int)NextResultValue<long>( 0 );
			// 獲得した上位アイテム.
			retObtainedHighRankItemQuantity = (int)NextResultValue<long>( 0 );
			// 獲得した下位アイテム.
			retObtainedLowRankItemQuantity = (int)NextResultValue<long>( 0 );
			// 上位アイテム.
			retHighRankItemQuantity = (int)NextResultValue<long>( 0 );
			// 下位アイテム.
			retLowRankItemQuantity = (int)NextResultValue<long>( 0 );

			// Runs only after every value has been read.
			ApplyToDatabase();

			return true;
		}

		/// <summary>
		/// ドメインに反映.
		/// </summary>
		private void ApplyToDatabase()
		{
			// Current totals replace the stored values instead of adding the gained amounts, so
			// applying the same response twice gives the same result. retMoney is not written
			// here.
			UserData userData = SingletonBehaviour<Database>.Instance.user;
			userData.trainingPoint = retTP;
			userData.jewel = retJewel;
			// The high-rank count maps to exchangeCrystal and the low-rank count maps to
			// exchangeStone.
			userData.exchangeCrystal = retHighRankItemQuantity;
			userData.exchangeStone = retLowRankItemQuantity;
		}
	}
}
