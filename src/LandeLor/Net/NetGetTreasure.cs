using System.Collections.Generic;

namespace LandeLor.Net
{
	/// <summary>
	/// SNSイベント・宝箱情報取得API.
	/// </summary>
	public abstract class NetGetTreasure : NetBase
	{
		/// <summary>
		/// 宝箱ボックスの種類列挙.
		/// </summary>
		public enum eBoxType
		{
			None   = 0,
			Normal = 1,
			Rare   = 2,
		}

		/// <summary>
		/// 完成鍋の種類列挙.
		/// </summary>
		public enum eCompleteType
		{
			None              = 0,
			RoyalSupponNabe   = 1,    // 王道スッポン鍋
			FiveFoodNabe      = 2,    // 五大食材鍋
			FourFoodNabe      = 3,    // 四大食材鍋
			FullhouseNabe     = 4,    // 皆ong鍋
			YamanoMegumiNabe  = 5,    // 山の恵み鍋
			UminoMegumiNabe   = 6,    // 海の恵み鍋
			ThreeFoodNabe     = 7,    // 三大食材鍋
			TwoPairNabe       = 8,    // ツーペア鍋
			OnePairNabe       = 9,    // ワンペア鍋
			BarabaraNabe      = 10,   // バラバラ鍋
			/// <summary>
			/// OFF aliases None (0), and COMPLETE shares 1 with RoyalSupponNabe, so a value of 1
			/// prints as one name and a switch cannot have case labels for both.
			/// </summary>
			OFF               = None, // 完了報酬なし
			COMPLETE          = 1,    // 完成（鍋以外のイベントでの完成）
		}

		/// <summary>
		/// デフォルトコンストラクタ.
		/// </summary>
		public NetGetTreasure( string _action) : this( _action, 0, 0 ) { }

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="_eventID">イベントID.</param>
		/// <param name="_boxID">ボックスID.</param>
		public NetGetTreasure( string _action, int _eventID, int _boxID ) : base( _action )
		{
			// The parameterless form leaves both IDs at 0.
			reqEventID = _eventID;
			reqBoxID   = _boxID;
		}

		/// <summary>
		/// リクエスト・イベントID.
		/// </summary>
		public int reqEventID{ get; set; }

		/// <summary>
		/// リクエスト・宝箱ID.
		/// </summary>
		public int reqBoxID{ get; set; }

		/// <summary>
		/// 宝箱アイテムデータリスト.
		/// </summary>
		public List<NetTreasureItemData> retTreasureItemList { get; protected set; }

		/// <summary>
		/// 手に入れたアイテムデータリスト.
		/// </summary>
		public List<NetGetItemData> retGetItemList { get; protected set; }

		/// <summary>
		/// 宝箱を開けることで減ったMC
		/// </summary>
		/// <value>The ret cost M.</value>
		public int retCostMC { get; protected set; }

		/// <summary>
		/// 課金MC.
		/// </summary>
		public int retPayMC { get; protected set; }

		/// <summary>
		/// 無料MC.
		/// </summary>
		public int retFreeMC { get; protected set; }

		/// <summary>
		/// 宝箱の種類.
		/// </summary>
		public eBoxType retBoxType { get; protected set; }
		/// <summary>
		/// 完成鍋の種類.
		/// </summary>
		public eCompleteType retCompleteType { get; protected set; }

		/// <summary>
		/// 宝箱完成時のお得MC.
		/// </summary>
		public int retCompleteCostMC { get; protected set; }

		/// <summary>
		/// リクエスト.
		/// </summary>
		protected override void DoRequest()
		{
			// No parameters are added here; subclasses such as NetPvpGetExtraPrize add event and
			// box IDs before calling this.
			base.DoRequest();
		}
	}
}
