/*
 * Loads the game's packed master data from one binary asset and hands each section to its
 * in-memory database. BeginDownload records a start time, registers LoadCallback with
 * GameAssetManager and requests the Database file. When the asset arrives, LoadCallback passes its
 * bytes to ReadBytes. ReadBytes reads the header of offset/size entries through
 * DbPackFileInfo.Create and gives each database the whole buffer plus the entry picked by PACK_ID,
 * then EndDownLoad marks loading done. The static Get* helpers are the shared primitives that read
 * values at a moving cursor.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;

namespace LandeLor.Game.Common
{
	// バイナリデータ管理
	public class DbLoader : LanbeTix.Singleton<DbLoader>, System.IDisposable
	{
		// 登録PackID
		private enum PACK_ID : int
		{
			/// <summary>
			/// Each member's value is an index into the array built by DbPackFileInfo.Create, so
			/// the members must keep the same order as the header entries; inserting one mid-list
			/// shifts every later index. NUM equals the number of members before it.
			/// </summary>
			SYSTEM = 0,
			CALL,
			EVENT_SETTING,
			EVENT_MOTION_ALIAS,
			LEVEL_GROW,
			USER_LEVEL_STEP,
			CHARACTER,
			CHARACTER_LEVEL_STEP,
			WEAPON,
			BULLET_CHARA,
			VERSION_UP_WEAPON,
			COSTUME,
			VERSION_UP_COSTUME,
			ACCESSORY,
			VERSION_UP_ACCESSORY,
			WING,
			VERSION_UP_WING,
			BATTLE_CONFIG,
			BATTLE_ENEMY,
			TRAINING,
			TRAINING_EXPERT,
			SKILL,
			BULLET_ENEMY,
			CHARACTER_PLACE,
			DAILY_MISSION,
			SPECIAL_MISSION,
			FRIEND_MISSION,
			CRYSTAL,
			SCHOOL_CONFIG,
			LUNCH_SETTING,
			COSTUME_REFERENCE,
			BIG_EVENT_SETTING,
			MOTION,
			WALLPAPER,
			NUM,
		}

		// メンバ変数
		private bool mLoaded;
		private bool mFailed;
		/// <summary>
		/// Holds the start timestamp until EndDownLoad replaces it with the elapsed seconds.
		/// </summary>
		private float mDownloadTime;
		/// <summary>
		/// Handle returned by GameAssetManager.Load; zero means there is nothing left to release.
		/// </summary>
		private int mHash;

		// コンストラクタ
		public DbLoader()
		{
			// 初期化
			this.mLoaded = false;
			this.mFailed = false;
		}

		// ロード済み
		public bool IsLoaded {
			get {
				// Needs both the parsed data and an idle GameAssetManager, so it can stay false
				// briefly after EndDownLoad.
				bool loaded = ( this.mLoaded && !LanbeTix.SingletonBehaviour<GameAssetManager>.Instance.isLoading );

				// アンロードを実行
				if ( loaded && ( this.mHash != 0 ) ) {
					LanbeTix.SingletonBehaviour<GameAssetManager>.Instance.Unload( this.mHash, true );
					this.mHash = 0;
				}

				return loaded;
			}
		}

		// 失敗
		public bool IsFailed {
			get {
				return this.mFailed;
			}
		}

		// 使用可能で失敗していない
		public bool IsValid {
			get {
				// Unlike IsLoaded, this ignores GameAssetManager's state and never releases the
				// asset.
				return this.mLoaded && !this.mFailed;
			}
		}

		// 解放
		public void Dispose()
		{
		}

		// ファイルからロードする
		public void BeginDownload()
		{
			// 初期化
			this.mDownloadTime	= Time.realtimeSinceStartup;
			// Clearing the flags makes IsLoaded and IsValid report false until the new data has
			// been read.
			this.mLoaded		= false;
			this.mFailed		= false;

			// 非同期ロードを開始
			LanbeTix.SingletonBehaviour<GameAssetManager>.Instance.loadedCallback = this.LoadCallback;
            this.mHash = LanbeTix.SingletonBehaviour<GameAssetManager>.Instance.Load( GameAssetManager.FileType.Database, 0 );
		}

		// ロード終了
		private void EndDownLoad()
		{
			// かかった時間を記録
			this.mDownloadTime	= Time.realtimeSinceStartup - this.mDownloadTime;
			this.mLoaded		= true;
			this.mFailed		= false;
		}

		// ロードしたデータを処理
		private System.Collections.IEnumerator LoadCallback( UnityEngine.Object[] objlist )
		{
			// Only the first loaded object is used, and its raw bytes are read through the
			// TextAsset.
			TextAsset bytes = objlist[0] as TextAsset;

			// バイナリからデータベース生成
			this.ReadBytes( bytes.bytes );
		
			// ロード終了
			this.EndDownLoad();

            // All parsing runs before this first yield, so the coroutine finishes in a single
            // step.
            yield break;
		}

		// バイナリ読み出し
		private void ReadBytes( byte[] bytes )
		{
			// 登録データ数分 終端データの生成
			DbPackFileInfo[] info = DbPackFileInfo.Create( bytes );

			//------------------
			// システム
			//------------------
			SystemDatabase system = Database.Instance.system;
			system.LoadDatabase( bytes , info[(int)PACK_ID.SYSTEM] );

			//------------------
			// 学園モード
			//------------------
			SchoolDatabase school = Database.Instance.school;
			// Sections are read in any order because each one is found by its own offset, not by
			// its position in the enum.
			school.LoadEventSettingDatabase( bytes , info[(int)PACK_ID.EVENT_SETTING] );
			school.LoadEventMotionAliasDatabase( bytes, info[(int)PACK_ID.EVENT_MOTION_ALIAS] );
			school.LoadSchoolConfigDatabase( bytes, info[(int)PACK_ID.SCHOOL_CONFIG] );
			school.LoadLunchSettingDatabase( bytes, info[(int)PACK_ID.LUNCH_SETTING] );
			school.LoadBigEventSettingDatabase( bytes, info[(int)PACK_ID.BIG_EVENT_SETTING] );

			//------------------
			// レベルアップ
			//------------------
			LevelGrowDatabase levelGrow = Database.Instance.levelGrow;
			levelGrow.LoadDatabase( bytes , info[(int)PACK_ID.LEVEL_GROW] );
			UserData userData = Database.Instance.user;
			userData.LoadUserLvStepData( bytes , info[(int)PACK_ID.USER_LEVEL_STEP] );

			//------------------
			// キャラ
			//------------------
			CharacterDatabase chara = Database.Instance.chara;
			// The cache clear comes before the new records in each group, and that order should be
			// kept when a group is extended.
			chara.ClearLvDataCache();
			chara.LoadDatabase( bytes , info[(int)PACK_ID.CHARACTER] );
			chara.LoadLevelStepDatabase( bytes , info[(int)PACK_ID.CHARACTER_LEVEL_STEP] );
			chara.LoadCallDatabase( bytes , info[(int)PACK_ID.CALL] );
			chara.LoadCharacterPlaceDatabase( bytes , info[(int)PACK_ID.CHARACTER_PLACE] );
			
			//------------------
			// 武器
			//------------------
			WeaponDatabase weapon = Database.Instance.weapon;
			weapon.ClearLvDataCache();
			weapon.LoadDatabase( bytes , info[(int)PACK_ID.WEAPON] );
			weapon.LoadBulletChara( bytes , info[(int)PACK_ID.BULLET_CHARA] );
			weapon.LoadVersionUpDatabase( bytes , info[(int)PACK_ID.VERSION_UP_WEAPON] );

			//------------------
			// 衣装
			//------------------
			DressDatabase dress = Database.Instance.dress;
			dress.ClearLvDataCache();
			dress.LoadDatabase( bytes , info[(int)PACK_ID.COSTUME] );
			dress.LoadVersionUpDatabase( bytes , info[(int)PACK_ID.VERSION_UP_COSTUME] );
			dress.LoadCostumeReference( bytes , info[(int)PACK_ID.COSTUME_REFERENCE] );

			//------------------
			// アクセサリ
			//------------------
			AccessoryDatabase acc = Database.Instance.accessory;
			acc.ClearLvDataCache();
			acc.LoadDatabase( bytes , info[(int)PACK_ID.ACCESSORY] );
			acc.LoadVersionUpDatabase( bytes , info[(int)PACK_ID.VERSION_UP_ACCESSORY] );

			//------------------
			// 召喚
			//------------------
			WingDatabase wing = Database.Instance.wing;
			wing.ClearLvDataCache();
			wing.LoadDatabase( bytes , info[(int)PACK_ID.WING] );
			wing.LoadVersionUpDatabase( bytes , info[(int)PACK_ID.VERSION_UP_WING] );

			//------------------
			// バトル
			//------------------
			BattleDatabase battle = Database.Instance.battle;
			// The battle data is cleared before its three sections are read in.
			battle.Clear();

			battle.LoadBattleConfig( bytes, info[(int)PACK_ID.BATTLE_CONFIG] );
			battle.LoadBattleEnemy( bytes , info[(int)PACK_ID.BATTLE_ENEMY] );
			battle.LoadBulletEnemy( bytes, info[(int)PACK_ID.BULLET_ENEMY] );

			//------------------
			// 訓練所
			//------------------
			TrainingDatabase training = Database.Instance.training;
			training.LoadTrainingDatabase( bytes , info[(int)PACK_ID.TRAINING] );
			training.LoadExpertDatabase( bytes , info[(int)PACK_ID.TRAINING_EXPERT] );

			//------------------
			// 必殺・固有スキル
			//------------------
			Database.Instance.skill.ClearDatabase();
			Database.Instance.skill.LoadDatabase( bytes , info[(int)PACK_ID.SKILL] );

			//------------------
			// ミッション
			//------------------
			MissionDatabase mission = Database.Instance.mission;
			mission.LoadDailyMissionDatabase		( bytes , info[(int)PACK_ID.DAILY_MISSION] );
			mission.LoadSpecialMissionDatabase		( bytes , info[(int)PACK_ID.SPECIAL_MISSION] );
			mission.LoadFriendMissionDatabase		( bytes , info[(int)PACK_ID.FRIEND_MISSION] );

			//------------------
			// 魔法石屋
			//------------------
			CrystalDatabase crystal = Database.Instance.crystal;
			crystal.LoadCrystalDatabase( bytes , info[(int)PACK_ID.CRYSTAL] );

			//------------------
			// 壁紙
			//------------------
			WallpaperDatabase wallpaper = Database.Instance.wallpaper;
			wallpaper.LoadWallpaperDatabase( bytes , info[(int)PACK_ID.WALLPAPER]);

			//------------------
			// モーションデータベース更新
			//------------------
			MotionDatabase motion = Database.Instance.motion;
			motion.LoadMotionDatabase( bytes , info[(int)PACK_ID.MOTION] );
		}

		// 1バイト取得
		static public byte GetByte( byte[] bytes , ref int current )
		{
			// current is a ref cursor shared by successive calls, so a record is read by calling
			// these helpers in field order.
			byte value = LanbeTix.Utility.GetValueByte( bytes , ref current );
			return value;
		}
		static public sbyte GetSbyte( byte[] bytes , ref int current )
		{
			// The unchecked cast reinterprets the byte, so 0xFF becomes -1.
			sbyte value = (sbyte)LanbeTix.Utility.GetValueByte( bytes , ref current );
			return value;
		}

		// 2バイトintを取得
		static public short GetShort( byte[] bytes , ref int current )
		{
			short value = LanbeTix.Utility.GetValueInt16( bytes , ref current );
			return value;
		}

		// 4バイトintを取得
		static public int GetInt( byte[] bytes , ref int current )
		{
			int value = LanbeTix.Utility.GetValueInt32( bytes , ref current );
			return value;
		}

		// 文字列取得
		static public string GetString( byte[] bytes , ref int current )
		{
			// Strings are stored as a 16-bit byte length followed by UTF-16 little-endian bytes,
			// so a length of 6 gives 3 characters. A length of zero or less returns an empty
			// string and moves the cursor only past the length.
			int size = LanbeTix.Utility.GetValueInt16( bytes , ref current );

			string value = string.Empty;
			if ( size > 0 ) { 
				value = System.Text.Encoding.Unicode.GetString( bytes , current , size );
				current += size;
			}
			return value;
		}
		// 数値の文字列(浮動小数点数)取得
		static public float GetFloat( byte[] bytes , ref int current )
		{
			// Floats are stored as text and parsed with the invariant culture, so "1.5" reads the
			// same on any device locale; an empty string gives 0.
			string str = GetString( bytes , ref current );

			float value = 0.0f;
			if ( ! string.IsNullOrEmpty( str ) ) {
				value = float.Parse( str, System.Globalization.CultureInfo.InvariantCulture );
			}
			return value;
		}

		// 日付取得
		static public long GetDate( byte[] bytes , ref int current )
		{
			// Dates are stored as 32-bit ints and widened to long.
			long value = LanbeTix.Utility.GetValueInt32( bytes , ref current );
			return value;
		}
	}


	// パックファイル情報
	public class DbPackFileInfo
	{
		// メンバ変数
		private int mOffset;
		private int mSize;
		private int mEnd;

		// コンストラクタ
		public DbPackFileInfo()							{ this.mOffset = this.mSize = this.mEnd = 0; }
		/// <summary>
		/// end is offset plus size; for example, offset 100 and size 40 give 140.
		/// </summary>
		public DbPackFileInfo( int of , int sz )		{ this.mOffset = of; this.mSize = sz; this.mEnd = of + sz; }

		// オフセット
		public int offset {get {return this.mOffset;}}
		// サイズ
		public int size {get {return this.mSize;}}
		// 終端オフセット
		public int end {get {return this.mEnd;}}

		// 生成
		static public DbPackFileInfo[] Create( byte[] bytes )
		{
			// オフセットサイズ数
			int current = 0;
			// The header starts at byte 0 as an int count, followed by that many pairs of int
			// offset and int size.
			int num = LanbeTix.Utility.GetValueInt32( bytes , ref current );
			
			// パック数ぶんの読み込み
			DbPackFileInfo[] data = new DbPackFileInfo[(int)num];
			for( int k = 0 ; k < num ; ++k ){
				// オフセット
				int of = LanbeTix.Utility.GetValueInt32( bytes , ref current );
				// サイズ
				int sz = LanbeTix.Utility.GetValueInt32( bytes , ref current );

				// 追加
				DbPackFileInfo nw = new DbPackFileInfo( of , sz );
				data[k] = nw;
			}
			return data;
		}
	}
}
