/*
 * Holds the signed-in player's profile, currencies, owned items and materials, tutorial progress
 * and level tables, reachable through the static Instance set when the asset is enabled. The login
 * name, its encrypted form and the customer ID are saved as one " - "-joined string under a key
 * chosen by server environment, and Load must run before anything reads them. Owned quantities are
 * routed by item ID. Two exchange IDs map to their own fields, currency types map to counters, and
 * tickets, exchange items and materials go into two lists whose entries are dropped at zero or
 * below.
 */
using LandeLor.Game.Dy;
using System;
using System.Text;
using LandeLor.Game.Menu;
using LandeLor.Game;
using UnityEngine;
using System.Collections.Generic;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// ユーザー情報
	/// </summary>
	[Serializable]
	public class UserData : ScriptableObject
	{
		/// <summary>
		/// チュートリアルフェイズ
		/// </summary>
		public enum TutorialPhase
		{
			/// <summary>
			/// Phases run from ST = 0 to END = 11; IsTutorial reports true for every phase except
			/// END.
			/// </summary>
			ST = 0,
			OP = 1,
			HM1 = 2,
			BT = 3,
			HM2 = 4,
			GC = 5,
			AD = 6,
			HM3 = 7,
			VU = 8,
			HM4 = 9,
			TR = 10,
			END = 11,
		}

		/// <summary>
		/// Instance
		/// </summary>
		private static UserData mInstance;


		/// <summary>
		/// Instanceを取得する。
		/// </summary>
		public static UserData Instance
		{
			get
			{
				// Null until some UserData asset runs OnEnable; if more than one is enabled, the
				// last one to do so wins.
				return mInstance;
			}
		}

		/// <summary>
		/// 顧客ID
		/// </summary>
		public long customerID;

		/// <summary>
		/// ログイン名
		/// </summary>
		public string loginID = string.Empty;

		/// <summary>
		/// ログイン暗号
		/// </summary>
		public string encryptedLoginID = string.Empty;

		/// <summary>
		///有料MC
		/// </summary>
		public long payMC;

		/// <summary>
		/// 無料MC
		/// </summary>
		public long freeMC;

		/// <summary>
		/// 有料コイン
		/// </summary>
		public long payCoin;

		/// <summary>
		/// 無料コイン
		/// </summary>
		public long freeCoin;

		/// <summary>
		/// プレシャスじゅえる
		/// </summary>
		public long jewel;

		/// <summary>
		/// 交換用結晶
		/// </summary>
		public long exchangeCrystal;

		/// <summary>
		/// 交換用石
		/// </summary>
		public long exchangeStone;

        /// <summary>
        /// Birthday
        /// </summary>
        public int birthType;

        /// <summary>
        /// 自動合成設定
        /// </summary>
        public long autoMix;
        
        /// <summary>
		/// チュートリアルフェイズ
		/// </summary>
		public TutorialPhase tutorialPhase = TutorialPhase.ST;

		/// <summary>
		/// レベル
		/// </summary>
		public long level;

		/// <summary>
		/// トレーニングポイント
		/// </summary>
		public long trainingPoint;

		/// <summary>
		/// アクションポイント
		/// </summary>
		public long actionPoint;

		/// <summary>
		/// サポートポイント
		/// </summary>
		public long supportPoint;

		/// <summary>
		/// 経験値
		/// </summary>
		public long exp;

		/// <summary>
		/// フレンド通知数
		/// </summary>
		public long friendNoticeCount;

		/// <summary>
		/// プレゼント通知数
		/// </summary>
		public long presentNoticeCount;

		/// <summary>
		/// チャット通知数	
		/// </summary>
		public long chatNoticeCount;

		/// <summary>
		/// Unity serializes this field even though it is private, so the value stored in the asset
		/// is kept; maxLevel simply reads and writes it.
		/// </summary>
		[UnityEngine.SerializeField]
		private int m_maxLevel;

		/// <summary>
		/// 最大レベル
		/// </summary>
		public int maxLevel
		{
			get 
			{
				return this.m_maxLevel;
			}
			set 
			{
				this.m_maxLevel = value;
			}
		}

		/// <summary>
		/// 合計MC
		/// </summary>
		public long totalMC
		{
			get
			{
				// Sum of paid and free MC; hasMC is true only when this sum is positive.
				return this.payMC + this.freeMC;
			}
		}

		/// <summary>
		/// MCを所持しているか
		/// </summary>
		public bool hasMC
		{
			get
			{
				return 0 < this.totalMC;
			}
		}

		/// <summary>
		/// 合計コイン
		/// </summary>
		public long totalCoin
		{
			get
			{
				// Coins follow the same paid-plus-free rule as MC, and hasCoin needs a positive
				// sum.
				return this.payCoin + this.freeCoin;
			}
		}

		/// <summary>
		/// コインを所持しているか
		/// </summary>
		public bool hasCoin
		{
			get
			{
				return 0 < this.totalCoin;
			}
		}

		/// <summary>
		/// チュートリアル中か
		/// </summary>
		public bool IsTutorial
		{
			get
			{
				return !(this.tutorialPhase == TutorialPhase.END);
			}
		}

		/// <summary>		/// 最新クエストエリア
		/// </summary>
		public QuestAreaID latestAreaId = new QuestAreaID();

		/// <summary>  /// ユーザーID（旧タイトルID） </summary>
		public int userID;
		/// <summary>		/// タイトル
		/// </summary>
		public int titleID = -1;

		/// <summary>
		/// TIPSカウント
		/// </summary>
		public int tipsNum = 5;

		/// <summary>
		/// クラスID
		/// </summary>
		public int classID = -1;

		/// <summary>
		/// クラス名
		/// </summary>
		public string className = string.Empty;

		/// <summary>
		/// ユーザー名
		/// </summary>
		public string nickname = string.Empty;

		/// <summary>
		/// メールアドレス
		/// </summary>
		public string mailAddress = string.Empty;

		/// <summary>
		/// 引き継ぎコード
		/// </summary>
		public string shiftCode = string.Empty;

		/// <summary>
		/// 引き継ぎパスワード
		/// </summary>
		public string shiftPassword = string.Empty;

		/// <summary>
		/// 未識別エラー情報有無
		/// </summary>
		public bool unidentifiedInfo;

		/// <summary>
		/// ミッション通知表示区分
		/// </summary>
		public long missionNoticeType;

		/// <summary>
		/// 一言コメント
		/// </summary>
		public string comment = string.Empty;

		/// <summary>
		/// 未識別コメント
		/// </summary>
		public bool unidentifiedComment;

		/// <summary>
		/// 合成設定確認
		/// </summary>
		public bool isAutoMix
		{
            get
            {
                // Any non-zero autoMix value turns automatic mixing on.
                return this.autoMix != 0;
            }
        }

        /// <summary>
        /// 所有アイテムリスト
        /// </summary>
        private List<ItemOwnData> m_itemList = new List<ItemOwnData>();


        /// <summary>
        /// 素材リスト
        /// </summary>
        private List<ItemOwnData> m_materialList = new List<ItemOwnData>();


        /// <summary>
        /// ユーザー情報を初期化する。
        /// </summary>
        public void Initialize()
		{
			// Restores the saved login data, then empties the owned-item list.
			this.Load();

			// 所有アイテム情報を初期化
			this.ClearOwnItem();
		}

		#region Preference

		public static readonly int TUTORIAL_PHASE_COUNT = LanbeTix.Utility.EnumCount<TutorialPhase>();

		private static readonly string KEY_DEFAULT = "UserInfo";
		private static readonly string KEY_PRO = "UserInfo_Pro";
		private string GetKey() {
			// Application and production servers share one preference key and every other
			// environment uses the default key, so login data saved under one group is not read
			// under the other.
			switch(AppEnv.actionServerType){
			case AppEnv.ActionServerType.APPLICATION:
			case AppEnv.ActionServerType.PRODUCTION:
				return KEY_PRO;
			default:
				return KEY_DEFAULT;
			}
		}

		/// <summary>
		/// 起動した時のオブジェクト
		/// </summary>
		void OnEnable()
		{
			UserData.mInstance = this;
		}

		/// <summary>
		/// 保存しているユーザー情報を読み込む
		/// </summary>
		public void Load()
		{
			// PlayerPrefsから復元
			string s = null;
			// PlayerPrefs is checked first. Only when it has no entry does the platform preference
			// store supply the string, and the null check below covers a missing value.
			bool hasKeyPP = UnityEngine.PlayerPrefs.HasKey ( this.GetKey() );
			if ( hasKeyPP ) {
				s = UnityEngine.PlayerPrefs.GetString ( this.GetKey(), string.Empty );
			} else {
				s = LanbeTix.Platform.LoadPreference( this.GetKey() );
			}
			// Fields are reset before parsing, so an absent or malformed string leaves an empty
			// login and a customer ID of 0.
			this.loginID = string.Empty;
			this.encryptedLoginID = string.Empty;
			this.customerID = 0;
			if ( s != null ) {
				string[] separator = { " - " };
				string[] split = s.Split( separator, StringSplitOptions.None );
				// Three parts give the login, the encrypted login and the customer ID; two parts
				// give only the first two; any other count keeps the reset values. Example: "abc -
				// xyz - 42" yields loginID abc, encryptedLoginID xyz and customerID 42.
				switch ( split.Length ) {
				case 3:
					this.loginID = split[0];
					this.encryptedLoginID = split[1];
					long costomerIdParsed;
					// A customer ID that fails to parse becomes 0, the value TryParse sets on
					// failure.
					long.TryParse( split[2], out costomerIdParsed );
					this.customerID = costomerIdParsed;
					break;
				case 2:
					this.loginID = split[0];
					this.encryptedLoginID = split[1];
					this.customerID = 0;
					break;
				}
			}
		}

		/// <summary>
		/// ユーザー情報をPlayerPrefsに保存する.
		/// </summary>
		public void Save()
		{
			// Nothing is written without a login name, so any earlier saved entry remains.
			if ( !HasLoginID() ) {
				return;
			}
			// Uses the same " - " format that Load splits. The string is written to PlayerPrefs,
			// flushed, and copied to the platform store, which Load falls back to.
			string save = this.loginID + " - " + this.encryptedLoginID + " - " + this.customerID;
			string saveKey = this.GetKey();
			UnityEngine.PlayerPrefs.SetString( saveKey, save );
			UnityEngine.PlayerPrefs.Save();
			LanbeTix.Platform.SavePreference( saveKey, save );
		}

		/// <summary>
		/// LoginIDを持っているかどうか
		/// </summary>
		public bool HasLoginID()
		{
			// Null and empty both count as having no login.
			if(null == this.loginID) 
			{ 
				return false; 
			}
			if(string.Empty == this.loginID) 
			{ 
				return false; 
			}
			return true;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Clear()
		{
		}

		#endregion

		#region UserLvStepData

		/// <summary>
		/// ユーザーレベルステップデータベース
		/// </summary>
		public List<DbUserLevelStep> userLvStepDatabase;

		/// <summary>
		/// プレイヤーレベルのステップにおける種類
		/// </summary>
		public enum  UserLvStepType		
		{
			// TrainingCharacterLvStepDatabaseの種類に合わせる
			Exp		= 1,	// 経験値テーブル
			Friend	= 2,	// フレンド数テーブル
		};

		//ユーザーレベルステップDBの読み込み
		public void LoadUserLvStepData(byte[] bytes, DbPackFileInfo fileInfo)
		{
			if(fileInfo == null) return;
			this.userLvStepDatabase = new List<DbUserLevelStep>();
			int pntr = fileInfo.offset;
			while (pntr < fileInfo.end)
			{
				var data = new DbUserLevelStep();
				data.Make(bytes, ref pntr);
				this.userLvStepDatabase.Add(data);
			}
		}

		/// <summary>
		/// メニューのレベルの経験値取得
		/// </summary>
		public int GetNextLvExp(int lv)
		{
			// Takes the first step row of type 1 (UserLvStepType.Exp) and passes lv with that
			// row's rate, max and min to LevelGrowDatabase.CalcLvValue. Returns 0 when no such row
			// exists.
			for (int i = 0; i < this.userLvStepDatabase.Count; i++) {

				if (this.userLvStepDatabase[i].type == 1) {

					DbUserLevelStep step = this.userLvStepDatabase[i];
					return LevelGrowDatabase.CalcLvValue(lv, step.rate, step.max, step.min);
				}
			}

			// 検索はずれ（使い方が間違っていると思われます）
			return 0;
		}

		public int GetFriendMaxCount(int lv)
		{
			// Same lookup as GetNextLvExp, but it uses the first type 2 (Friend) row.
			for (int i = 0; i < this.userLvStepDatabase.Count; i++) {

				if (this.userLvStepDatabase[i].type == 2) {

					DbUserLevelStep step = this.userLvStepDatabase[i];
					return LevelGrowDatabase.CalcLvValue(lv, step.rate, step.max, step.min);
				}
			}

			// 検索はずれ（使い方が間違っていると思われます）
			return 0;
		}

		#endregion

		#region OwnDataQuantity

		/// <summary>
		/// 交換用結晶のアイテムID
		/// </summary>
		private const int EXCHANGE_CRYSTAL_ID = 2900008;

		/// <summary>
		/// 交換用石のアイテムID
		/// </summary>
		private const int EXCHANGE_STONE_ID = 2900009;

		/// <summary>
		/// 所有情報を表示するかチェックする
		/// </summary>
		public  bool IsShowOwnData(int id)
		{
            // Items are checked before materials. An ID found in neither list reports true, so
            // entries created through the two-argument SetOwnDataQuantity start out shown.
            for ( int i = 0; i < this.m_itemList.Count; ++i ) {
                if ( this.m_itemList[i].id == id ) return this.m_itemList[i].isShow;
            }
            for ( int i = 0; i < this.m_materialList.Count; ++i ) {
                if ( this.m_materialList[i].id == id ) return this.m_materialList[i].isShow;
            }

            return true;
		}


        /// <summary>
        /// 所有数量を取得する
        /// </summary>
        public int GetOwnDataQuantity(int _id)
		{
			// 結晶
			if(_id == EXCHANGE_CRYSTAL_ID)return (int)this.exchangeCrystal;
			// 石
			if(_id == EXCHANGE_STONE_ID)return (int)this.exchangeStone;

			// The two exchange IDs return before this type lookup. Every other ID is routed by
			// DyConst.GetItemType, and every result is cast to int.
			var dyType = DyConst.GetItemType(_id);
			switch(dyType)
			{
			// 職員証
			case DyConst.ItemType.MC:
				// Reports paid plus free MC, while SetOwnDataQuantity writes only freeMC. With
				// payMC 100 and freeMC 50 this returns 150; setting 30 then makes it return 130.
				return (int)this.totalMC;
			// ジュエル
			case DyConst.ItemType.Coin:
				return (int)this.jewel;
			// 訓練ポイント
			case DyConst.ItemType.TrainingPoint:
				return (int)this.trainingPoint;
			// チケット、交換アイテム
			default:
                // Tickets, exchange items and any other type are looked up in the item list, then
                // in the material list; no match returns 0.
                for (int i = 0; i < this.m_itemList.Count; ++i)
                {
                    if (this.m_itemList[i].id == _id) return this.m_itemList[i].quantity;
                }
                // 素材
                for (int i = 0; i < this.m_materialList.Count; ++i)
                {
                    if (this.m_materialList[i].id == _id) return this.m_materialList[i].quantity;
                }
				break;
			}

			return 0;
		}

        public void SetOwnDataQuantity(int id, int quantity)
        {
            // Keeps the current visibility of an existing entry, or uses true for a new one.
            this.SetOwnDataQuantity(id, quantity, this.IsShowOwnData(id));
        }

        /// <summary>
        /// 所有数量を設定する
        /// </summary>
        /// <param name="id">アイテムID</param>
        /// <param name="quantity">数量</param>
        /// <param name="isShow">表示する</param> 
        public void SetOwnDataQuantity(int id, int quantity, bool isShow)
		{
			// 結晶
			if(id == EXCHANGE_CRYSTAL_ID){this.exchangeCrystal = quantity;}
			// 石
			if(id == EXCHANGE_STONE_ID){this.exchangeStone = quantity;}

			// The exchange-ID checks above do not return, so those IDs still pass through this
			// type switch.
			var dyType = DyConst.GetItemType(id);
			switch(dyType)
			{
				// 無料MC
			case DyConst.ItemType.MC:
				this.freeMC = quantity;
				break;
				// ジュエル
			case DyConst.ItemType.Coin:
				this.jewel = quantity;
				break;
				// 訓練ポイント
			case DyConst.ItemType.TrainingPoint:
				this.trainingPoint = quantity;
				break;
				// チケット
			case DyConst.ItemType.Ticket:
				// 交換アイテム
			case DyConst.ItemType.ExchangeItem:
                // Tickets and exchange items share the item list and materials use their own list;
                // any other type changes nothing.
                this.SetItemToOwnList(this.m_itemList, id, quantity, isShow);
				break;
				// 素材
			case DyConst.ItemType.Material:
                this.SetItemToOwnList(this.m_materialList, id, quantity, isShow);
				break;
			default:
				break;
			}

			return;
		}

		/// <summary>
		/// 所有数量を増減する
		/// </summary>
		/// <param name="id">アイテムID</param>
		/// <param name="quantity">数量。減らす時はマイナス値</param>
		public void AddOwnDataQuantity(int id, int quantity)
		{
			// 結晶
			if(id == EXCHANGE_CRYSTAL_ID){this.exchangeCrystal += quantity;}
			// 石
			if(id == EXCHANGE_STONE_ID){this.exchangeStone += quantity;}

			// Adds the signed quantity with no lower bound, so the currency fields take whatever
			// total results. List entries are removed once they reach zero or below.
			var dyType = DyConst.GetItemType(id);
			switch(dyType)
			{
				// 無料MC
			case DyConst.ItemType.MC:
				this.freeMC += quantity;
				break;
				// ジュエル
			case DyConst.ItemType.Coin:
				this.jewel += quantity;
				break;
				// 訓練ポイント
			case DyConst.ItemType.TrainingPoint:
				this.trainingPoint += quantity;
				break;
				// チケット, 交換アイテム
			case DyConst.ItemType.Ticket:
				// 交換アイテム
			case DyConst.ItemType.ExchangeItem:
                this.AddItemToOwnList(this.m_itemList, id, quantity);
                break;
			// 素材
			case DyConst.ItemType.Material:
                this.AddItemToOwnList(this.m_materialList, id, quantity);
                break;
			default:
				break;
			}

			return;
		}

        /// <summary>
        /// A positive count overwrites quantity and visibility, adding the entry if it is missing.
        /// A count of zero or less removes the entry, so this path never leaves a non-positive
        /// quantity in a list.
        /// </summary>
        private void SetItemToOwnList(List<ItemOwnData> _list, int _id, int _quantity, bool _isShow)
        {
            ItemOwnData data = null;
            for(int i = 0; i < _list.Count; ++i)
            {
                if(_list[i].id == _id)
                {
                    data = _list[i];
                    break;
                }
            }

            if(0 < _quantity)
            {
                if(data == null)
                {
                    data = new ItemOwnData(_id);
                    _list.Add(data);
                }
                data.quantity = _quantity;
                data.isShow = _isShow;
            }
            else
            {
                if(data != null)
                {
                    _list.Remove(data);
                }
            }

            return;
        }

        /// <summary>
        /// A positive delta creates the entry if needed and adds to it. A zero or negative delta
        /// only touches an existing entry and drops it at zero or below. Example: quantity 3 plus
        /// -5 gives -2, so the entry is removed; -5 for an absent ID does nothing.
        /// </summary>
        private void AddItemToOwnList(List<ItemOwnData> _list, int _id, int _quantity)
        {
            ItemOwnData data = null;
            for(int i = 0; i < _list.Count; ++i)
            {
                if(_list[i].id == _id)
                {
                    data = _list[i];
                    break;
                }
            }

            if(0 < _quantity)
            {
                if(data == null)
                {
                    data = new ItemOwnData(_id);
                    _list.Add(data);
                }
                data.quantity += _quantity;
            }
            else
            {
                if(data != null)
                {
                    data.quantity += _quantity;
                    if(data.quantity <= 0)
                    {
                        _list.Remove(data);
                    }
                }
            }

            return;
        }

        /// <summary>
        /// 所有アイテム数を取得する。
        /// </summary>
        public int ownItemCount
        {
            get
            {
                return this.m_itemList.Count;
            }
        }

        /// <summary>
        /// 所有アイテムを取得する。
        /// </summary>
        public ItemOwnData GetOwnItemByIndex(int index)
        {
            // Index-checked accessor that returns null when out of range; together with
            // ownItemCount it lets callers walk the list.
            if (0 <= index && index < this.m_itemList.Count)
            {
                return this.m_itemList[index];
            }

            return null;
        }

        /// <summary>
        /// 所有アイテムリストをクリアする。
        /// </summary>
        public void ClearOwnItem()
        {
            this.m_itemList.Clear();
        }

        /// <summary>
        /// 所有素材数を取得する。
        /// </summary>
        public int ownMaterialCount
        {
            get
            {
                return this.m_materialList.Count;
            }
        }

        /// <summary>
        /// 所有素材を取得する。
        /// </summary>
        public ItemOwnData GetOwnMaterialByIndex(int index)
        {
            if (0 <= index && index < this.m_materialList.Count)
            {
                return this.m_materialList[index];
            }

            return null;
        }

        /// <summary>
        /// 所有素材リストをクリアする。
        /// </summary>
        public void ClearOwnMaterial()
        {
            this.m_materialList.Clear();
        }
        #endregion

        #region SpecialSale

        /// <summary>
        /// スペシャルセールの情報
        /// </summary>
        public class SpecialSaleInfo
        {
            /// <summary>
            /// 販売開始日
            /// </summary>
            public long beginSaleDate = 0;

            /// <summary>
            /// 販売終了日
            /// </summary>
            public long endSaleDate = 0;

            /// <summary>
            /// 商品ID
            /// </summary>
            public string productID;

            /// <summary>
            /// 販売回数
            /// </summary>
            public int limitCount = -1;
        }

        /// <summary>
        /// スペシャルセールリスト
        /// </summary>
        public List<SpecialSaleInfo> specialSaleList;

        /// <summary>
        /// スペシャルセールが存在するか
        /// </summary>
        public bool IsExistSpecialSale
        {
            // Reads specialSaleList.Count directly, so the list must be assigned before this
            // property is used.
            get { return this.specialSaleList.Count > 0; }
        }

        public SpecialSaleInfo GetSpecialSaleInfo()
        {
            if (this.IsExistSpecialSale)
            {
                // Only the first sale in the list is returned.
                return this.specialSaleList[0];
            }

            return null;
        }

        #endregion

        #region Motion

        /// <summary>
        /// モーションリスト
        /// </summary>
        public List<int> motionList;

        /// <summary>
        /// 所有モーション数
        /// </summary>
        public int ownMotionCount
        {
            get
            {
                // A null list counts as zero owned motions.
                if (this.motionList == null)
                {
                    return 0;
                }

                return this.motionList.Count;
            }
        }

        #endregion

        #region Background

        /// <summary>
        /// 背景リスト
        /// </summary>
		public List<int> backgroundList;

        /// <summary>
        /// 所有背景数
        /// </summary>
        public int ownBackgroundCount
        {
            get
            {
                // Same null rule as ownMotionCount.
                if (this.backgroundList == null)
                {
                    return 0;
                }

                return this.backgroundList.Count;
            }
        }

        #endregion
    }
}
