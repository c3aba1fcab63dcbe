/*
 * Request types for the server's "admincmd/cheat" debug endpoint. The base class sends two
 * parameters, a command name and an option string, and then defers to NetBase's request handling,
 * with the loading indicator turned off. Each subclass sets the command in its constructor and
 * builds the option by joining its values with single spaces. Most subclasses also offer a shorter
 * constructor that takes the login ID from UserData.Instance at construction time.
 */
using LandeLor.Net;
using LandeLor.Game.Common;

namespace LandeLor.Net
{
	/// <summary>
	/// デバッグ用API.
	/// </summary>
	public class NetAdmincmdCheat : NetBase
	{
		/// <summary>
		/// Both fields default to empty and are set by subclass constructors before the request
		/// runs.
		/// </summary>
		public string reqCommand = string.Empty;
		public string reqOption = string.Empty;

		public NetAdmincmdCheat() : base("admincmd/cheat")
		{
			// インジケータは表示しない.
			enableSequence = false;
		}

		protected override void DoRequest()
		{
			// The order is fixed: the command comes first, then the whole option string as a
			// single parameter.
			AddParam( reqCommand );
			AddParam( reqOption );
			base.DoRequest();
		}
	}

	/// <summary>
	/// キャッシュクリア.
	/// </summary>
	public class NetAdmincmdCheatCacheClear : NetAdmincmdCheat 
	{
		/// <summary>
		/// These option codes are sent as decimal text, for example "1" or "2".
		/// </summary>
		public const int OPTION_SYSTEM = 1;
		public const int OPTION_USER = 2;

		public NetAdmincmdCheatCacheClear( int option )
		{
			reqCommand = "cash-clear";
			reqOption = option.ToString();
		}
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public class NetAdmincmdCheatInitPoint : NetAdmincmdCheat
	{
		public NetAdmincmdCheatInitPoint( string loginID )
		{
			reqCommand = "init-point";
			reqOption = loginID;
		}

		/// <summary>
		/// The current user's login ID is read when the object is constructed, not when the request
		/// is sent.
		/// </summary>
		public NetAdmincmdCheatInitPoint()
			:this( UserData.Instance.loginID )
		{
		}
	}

	/// <summary>
	/// 所持数を上書き.
	/// </summary>
	public class NetAdmincmdCheatEditMc : NetAdmincmdCheat
	{
		public const int TYPE_NO_CHARGE = 1;
		public const int TYPE_CHARGE = 2;

		public NetAdmincmdCheatEditMc( string loginID, int type, int count )
		{
			reqCommand = "edit-mc";
			// For example, loginID "abc", TYPE_CHARGE and count 500 give the option "abc 2 500".
			reqOption = string.Format(
				"{0} {1} {2}",
				loginID,
				type.ToString(),
				count.ToString() );
		}

		public NetAdmincmdCheatEditMc( int type, int count )
			: this(
				UserData.Instance.loginID,
				type,
				count )
		{
		}
	}

	/// <summary>
	/// ジュエル追加.
	/// </summary>
	public class NetAdmincmdCheatEditJewel : NetAdmincmdCheat
	{
		public NetAdmincmdCheatEditJewel( string loginID, int count )
		{
			reqCommand = "edit-jewel";
			// For example, loginID "abc" and count 100 give "abc 100".
			reqOption = string.Format(
				"{0} {1}",
				loginID,
				count.ToString() );
		}

		public NetAdmincmdCheatEditJewel( int count )
			: this(
				UserData.Instance.loginID,
				count )
		{
		}
	}

	/// <summary>
	/// アイテム追加.
	/// </summary>
	public class NetAdmincmdCheatAddItem : NetAdmincmdCheat
	{
		public NetAdmincmdCheatAddItem( string loginID, int itemID, int count )
		{
			reqCommand = "add-item";
			// The order is login ID, item ID, then count, for example "abc 1001 5".
			reqOption = string.Format(
				"{0} {1} {2}",
				loginID,
				itemID.ToString(),
				count.ToString() );
		}

		public NetAdmincmdCheatAddItem( int itemID, int count )
			: this(
				UserData.Instance.loginID,
				itemID,
				count )
		{
		}
	}

	/// <summary>
	/// キャラ追加.
	/// </summary>
	public class NetAdmincmdCheatAddCharacter : NetAdmincmdCheat
	{
		public NetAdmincmdCheatAddCharacter( string loginID, int charaID )
		{
			reqCommand = "add-character";
			// The option is the login ID followed by the character ID.
			reqOption = string.Format(
				"{0} {1}",
				loginID,
				charaID.ToString() );
		}

		public NetAdmincmdCheatAddCharacter( int charaID )
			: this(
				UserData.Instance.loginID,
				charaID )
		{
		}
	}

	/// <summary>
	/// 装備追加.
	/// </summary>
	public class NetAdmincmdCheatAddEquip : NetAdmincmdCheat
	{
		public NetAdmincmdCheatAddEquip( string loginID, int equipID, int count )
		{
			reqCommand = "add-equip";
			// The order is login ID, equipment ID, then count.
			reqOption = string.Format(
				"{0} {1} {2}",
				loginID,
				equipID.ToString(),
				count.ToString() );
		}

		public NetAdmincmdCheatAddEquip( int equipID, int count )
			: this(
				UserData.Instance.loginID,
				equipID,
				count )
		{
		}
	}

	/// <summary>
	/// 素材追加.
	/// </summary>
	public class NetAdmincmdCheatAddMaterial : NetAdmincmdCheat
	{
		public NetAdmincmdCheatAddMaterial( string loginID, int materialID, int count )
		{
			reqCommand = "add-material";
			// The order is login ID, material ID, then count.
			reqOption = string.Format(
				"{0} {1} {2}",
				loginID,
				materialID.ToString(),
				count.ToString() );
		}

		public NetAdmincmdCheatAddMaterial( int materialID, int count )
			: this(
				UserData.Instance.loginID,
				materialID,
				count )
		{
		}
	}

	/// <summary>
	/// チュートリアルの戦闘をスキップ.
	/// </summary>
	public class NetAdmincmdCheatInitBattle : NetAdmincmdCheat
	{
		public NetAdmincmdCheatInitBattle( string loginID )
		{
			reqCommand = "init-battle";
			// The option is only the login ID, with no other values.
			reqOption = loginID;
		}

		public NetAdmincmdCheatInitBattle()
			:this( UserData.Instance.loginID )
		{
		}
	}

	/// <summary>
	/// チュートリアル終了.
	/// </summary>
	public class NetAdmincmdCheatTutorialEnd : NetAdmincmdCheat
	{
		public NetAdmincmdCheatTutorialEnd( string loginID )
		{
			reqCommand = "tutorial-end";
			reqOption = loginID;
		}

		public NetAdmincmdCheatTutorialEnd()
			:this( UserData.Instance.loginID )
		{
		}
	}

	/// <summary>
	/// FeelLow設定.
	/// </summary>
	public class NetAdmincmdCheatFeelLow : NetAdmincmdCheat
	{
		public NetAdmincmdCheatFeelLow( string loginID, int charaID )
		{
			reqCommand = "set-feellow";
			// The option is the login ID followed by the character ID.
			reqOption = string.Format(
				"{0} {1}",
				loginID,
				charaID.ToString() );
		}

		public NetAdmincmdCheatFeelLow( int charaID )
			: this(
				UserData.Instance.loginID,
				charaID )
		{
		}
	}

	/// <summary>
	/// 雑用バトルをクリア.
	/// </summary>
	public class NetAdmincmdCheatAddBattleClear : NetAdmincmdCheat
	{
		public NetAdmincmdCheatAddBattleClear( string loginID, string areaID )
		{
			reqCommand = "add-battle-clear";
			// The area ID is a string and is inserted exactly as given.
			reqOption = string.Format(
				"{0} {1}",
				loginID,
				areaID );
		}

		public NetAdmincmdCheatAddBattleClear( string areaID )
			: this(
				UserData.Instance.loginID,
				areaID )
		{
		}
	}

	/// <summary>
	/// ログインボーナス受け取り済みに.
	/// </summary>
	public class NetAdmincmdCheatLoginBonusUpd : NetAdmincmdCheat
	{
		public NetAdmincmdCheatLoginBonusUpd( string loginID, int day )
		{
			reqCommand = "login-bonus-upd";
			// The day number is formatted as decimal text after the login ID.
			reqOption = string.Format(
				"{0} {1}",
				loginID,
				day );
		}

		public NetAdmincmdCheatLoginBonusUpd( int day )
			: this(
				UserData.Instance.loginID,
				day )
		{
		}
	}

	/// <summary>
	/// デイリーミッションの更新状態リセット.
	/// </summary>
	public class NetAdmincmdCheatDailyMissionUpd : NetAdmincmdCheat
	{
		public NetAdmincmdCheatDailyMissionUpd( string loginID )
		{
			reqCommand = "daily-mission-upd";
			// The option is only the login ID.
			reqOption = loginID;
		}

		public NetAdmincmdCheatDailyMissionUpd()
			:this( UserData.Instance.loginID )
		{
		}
	}

	/// <summary>
	/// 声援リセット.
	/// </summary>
	public class NetAdmincmdCheatCheerUpd : NetAdmincmdCheat
	{
		public NetAdmincmdCheatCheerUpd( string loginID )
		{
			reqCommand = "cheer-upd";
			reqOption = loginID;
		}

		public NetAdmincmdCheatCheerUpd()
			:this( UserData.Instance.loginID )
		{
		}
	}

	/// <summary>
	/// 無料日リセット.
	/// </summary>
	public class NetAdmincmdCheatGachaDailyUpd : NetAdmincmdCheat
	{
		public NetAdmincmdCheatGachaDailyUpd( string loginID )
		{
			reqCommand = "gacha-dayly-upd";
			// The option is only the login ID.
			reqOption = loginID;
		}

		public NetAdmincmdCheatGachaDailyUpd()
			:this( UserData.Instance.loginID )
		{
		}
	}

	/// <summary>
	/// セッションの発行.
	/// </summary>
	public class NetAdmincmdCheatCreateSession : NetAdmincmdCheat
	{
		public NetAdmincmdCheatCreateSession( string loginID )
		{
			reqCommand = "create-session";
			// The option is only the login ID.
			reqOption = loginID;
		}

		public NetAdmincmdCheatCreateSession()
			:this( UserData.Instance.loginID )
		{
		}
	}

	/// <summary>
	/// EXP追加.
	/// </summary>
	public class NetAdmincmdCheatAddExp : NetAdmincmdCheat
	{
		public NetAdmincmdCheatAddExp( string loginID, int charaID, int exp )
		{
			reqCommand = "add-exp";
			// The integers are formatted directly by string.Format, giving the same text as
			// ToString, for example "abc 3 250".
			reqOption = string.Format(
				"{0} {1} {2}",
				loginID,
				charaID,
				exp );
		}

		public NetAdmincmdCheatAddExp( int charaID, int exp )
			: this(
				UserData.Instance.loginID,
				charaID,
				exp )
		{
		}
	}

	/// <summary>
	/// 贈り物を追加.
	/// </summary>
	public class NetAdmincmdCheatAddPresent : NetAdmincmdCheat
	{
		public NetAdmincmdCheatAddPresent( string loginID, int itemID, int count )
		{
			reqCommand = "add-present";
			// The order is login ID, item ID, then count.
			reqOption = string.Format(
				"{0} {1} {2}",
				loginID,
				itemID,
				count );
		}

		public NetAdmincmdCheatAddPresent( int itemID, int count )
			: this(
				UserData.Instance.loginID,
				itemID,
				count )
		{
		}
	}

	/// <summary>
	/// キャラクター同士の好感度を変更.
	/// </summary>
	public class NetAdmincmdCheatEditFriendLv : NetAdmincmdCheat
	{
		public NetAdmincmdCheatEditFriendLv( string loginID, int fromChara, int toChara, int lv )
		{
			reqCommand = "edit-friendlv";
			// The order is login ID, source character, target character, then level, for example
			// "abc 1 2 5".
			reqOption = string.Format(
				"{0} {1} {2} {3}",
				loginID,
				fromChara,
				toChara,
				lv );
		}

		public NetAdmincmdCheatEditFriendLv( int fromChara, int toChara, int lv )
			: this(
				UserData.Instance.loginID,
				fromChara,
				toChara,
				lv )
		{
		}
	}

	/// <summary>
	/// スタミナを減らす.
	/// この操作をしたキャラクターのスタミナが減ります.
	/// </summary>
	public class NetAdmincmdCheatRemStamina : NetAdmincmdCheat
	{
		public NetAdmincmdCheatRemStamina( string loginID, int chara, int stamina )
		{
			reqCommand = "rem-stamina";
			// The order is login ID, character, then stamina amount.
			reqOption = string.Format(
				"{0} {1} {2}",
				loginID,
				chara,
				stamina );
		}

		public NetAdmincmdCheatRemStamina( int chara, int stamina )
			: this(
				UserData.Instance.loginID,
				chara,
				stamina )
		{
		}
	}

	/// <summary>
	/// 指定したユーザーに申請中にする.
	/// </summary>
	public class NetAdmincmdCheatApplyFriend : NetAdmincmdCheat
	{
		public NetAdmincmdCheatApplyFriend( string fromLoginID, string toLoginID )
		{
			reqCommand = "apply-friend";
			// Both values are login IDs. The one-argument constructor uses the current user as the
			// sender.
			reqOption = string.Format(
				"{0} {1}",
				fromLoginID,
				toLoginID );
		}

		public NetAdmincmdCheatApplyFriend( string toLoginID )
			: this(
				UserData.Instance.loginID,
				toLoginID )
		{
		}
	}

	/// <summary>
	/// キャラクター同士の関係性を変更.
	/// </summary>
	public class NetAdmincmdCheatEditCharRelation : NetAdmincmdCheat
	{
		public NetAdmincmdCheatEditCharRelation( string loginID, int fromChara, int toChara, int relation )
		{
			reqCommand = "edit-char-relation";
			// The order is login ID, source character, target character, then relation value.
			reqOption = string.Format(
				"{0} {1} {2} {3}",
				loginID,
				fromChara,
				toChara,
				relation );
		}

		public NetAdmincmdCheatEditCharRelation( int fromChara, int toChara, int relation )
			: this(
				UserData.Instance.loginID,
				fromChara,
				toChara,
				relation )
		{
		}
	}

	/// <summary>
	/// アクティブイベント無料日数を0日に.
	/// </summary>
	public class NetAdmincmdCheatActiveEventDailyUpd : NetAdmincmdCheat
	{
		public NetAdmincmdCheatActiveEventDailyUpd( string loginID, int bigEventID )
		{
			reqCommand = "active-event-dayly-upd";
			// The option is the login ID followed by the event ID.
			reqOption = string.Format(
				"{0} {1}",
				loginID,
				bigEventID );
		}

		public NetAdmincmdCheatActiveEventDailyUpd( int bigEventID )
			: this(
				UserData.Instance.loginID,
				bigEventID )
		{
		}
	}
}
