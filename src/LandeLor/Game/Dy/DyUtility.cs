/*
 * Static helpers shared by the game's menus and scenes: weighted random picks and shuffles, angle
 * wrapping, rich-text measuring, and many name and description lookups. Most of those lookups
 * build message keys from zero-padded IDs and return an empty string when the bank is missing.
 * Character and equipment queries read the Database singleton, and CalcLevelExp turns added
 * experience into level-ups against per-level thresholds. WebView handling is a chain:
 * ExecuteWebView locks common menu touch and signals its callback, then each page message passes
 * through ExecuteHandlingWebViewMessage and handlingExtWebViewMessage, which unlock touch and then
 * open a browser or change menus. The rest formats time text, walks Transform and layout
 * hierarchies, builds and parses underscore-separated stage and area IDs, and assembles server
 * URLs; shared state is the s_str builder and the StageSelect direct-jump fields that event
 * messages write.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Net;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// Holds no instance state; most methods read the Database, MessageManager or DyScene
	/// singletons and otherwise work only on their arguments.
	/// </summary>
	public static class DyUtility
	{
        // static field
        private static Dictionary<string, int> eec;
        /// <summary>
        /// Scratch builder reused by GetPvPText to assemble "&lt;label&gt;_pvp" keys without
        /// creating a new builder per call; its contents only matter until the next call.
        /// </summary>
        private static StringBuilder s_str = new StringBuilder(32);

        /// <summary>
        /// テーブルを用いたランダム種類取得
        /// </summary>
        /// <param name="table">テーブル</param>
        /// <returns>ランダム種類</returns>
        public static int SelectRandomTable( float[] table )
        {
        	// Only positive weights are summed, so zero and negative entries can never be chosen;
        	// {1, 0, 3} gives max 4.
        	float max = 0.0f;

        	for( int i = 0; i < table.Length; ++i )
        	{
        		if( 0.0f < table[ i ] )
        		{
        			max += table[ i ];
        		}
        	}

        	// Float Random.Range includes both ends, so select lies in [0, max]; an empty or all
        	// non-positive table gives max 0, no entry matches, and the method falls through to
        	// return 0.
        	float select = UnityEngine.Random.Range( 0.0f, max );

        	for( int i = 0; i < table.Length; ++i )
        	{
        		if( 0.0f < table[ i ] )
        		{
        			// Subtracts cumulative weights until select reaches zero: with {1, 0, 3},
        			// select 0.5 ends at index 0 (0.5 - 1 ≤ 0), while 2.5 becomes 1.5 after index
        			// 0, skips index 1 and ends at index 2 (1.5 - 3 ≤ 0). Select exactly 0 returns
        			// the first positive entry.
        			select -= table[ i ];

        			if( select <= 0.0f )
        				return i;
        		}
        	}

        	// Reached when no weight is positive, so index 0 doubles as the fallback result.
        	return 0;
        }

		/// <summary>
		/// ランダムな数値配列の作成
		/// </summary>
		/// <param name="size">配列サイズ</param>
		/// <returns>ランダムな数値の配列</returns>
		public static int[] GetRandomArray( int size )
		{
			// Starts from the identity sequence 0..size-1; size 0 returns an empty array.
			int[] ar = new int[ size ];

			for( int i = 0; i < size; ++ i )
				ar[ i ] = i;

			// Makes size-1 passes, each swapping a random slot with slot 0 (integer Random.Range
			// excludes its upper bound, so 0..size-1). Swaps only move values, so each of
			// 0..size-1 still appears exactly once; for size 1 the loop does not run.
			for( int i = 0; i < size - 1; ++ i )
			{
				int ranS = UnityEngine.Random.Range( 0, size );

				int t = ar[ ranS ];
				ar[ ranS ] = ar[ 0 ];
				ar[ 0 ] = t;
			}

			return ar;
		}

		/// <summary>
		/// 角度補正
		/// </summary>
		/// <param name="angle">angle</param>
		/// <param name="min">min</param>
		/// <returns>補正した角度</returns>
		public static float CorrectionAngle( float angle, float min )
		{
			// The accepted window is [min, min+360] with both ends inclusive, so an angle equal to
			// min or min+360 comes back unchanged.
			float max = min + 360.0f;

			// Shifts by whole turns until the angle is inside the window: 370 with min -180
			// (window up to 180) becomes 10, and -400 with min 0 becomes -40 and then 320.
			while( angle < min || max < angle )
			{
				if( angle < min )
					angle += 360.0f;
				else if( max < angle )
					angle -= 360.0f;
			}

			return angle;
		}

		// n行、最大センテンス長を求める.
		public static void GetCharCountRichText(string text, out int length, out int line)
		{
			// Rich text tags are removed first so only visible characters are counted.
			text = Utility.RemoveRichTextTag(text);
			length = 0;
			line = 1;

			int max = 0;
			for (int i = 0; i < text.Length; i++)
			{
				// Each '\n' closes a line and max holds the current line's run; '\r' gets no
				// special treatment here and adds to the run, unlike in GetLengthRichText.
				if (text[i].Equals('\n'))
				{
					line++;

					if (length < max)
					{
						length = max;
					}

					max = 0;
				}
				else
				{
					max++;
				}
			}

			if (length < max)
			{
				length = max;
			}
		}

		// 文字の長さを求める.
		public static int GetLengthRichText(string text)
		{
			text = Utility.RemoveRichTextTag(text);
			int length = 0;
			for (int i = 0; i < text.Length; i++)
			{
				// Counts every visible character except line breaks, across all lines together;
				// "ab\r\ncd" gives 4.
				if (!text[i].Equals('\n') && !text[i].Equals('\r'))
				{
					length++;
				}
			}

			return length;
		}

		// イベント開催中IDか判別する(特別イベント限定).
		public static bool IsEventOpeningID(int _eventID)
        {
            SchoolDatabase schoolDb = SingletonBehaviour<Database>.Instance.school;

            // Zero and negative IDs are never open, so the special event table is not scanned for
            // them.
            if ( 0 < _eventID )
            {
                // IDチェック.
                for ( int i = 0; i < schoolDb.specialEventData.Length; i++ )
                {
                    SchoolEventData data = schoolDb.specialEventData[i];

                    // Needs both a matching ID and the Opening result type; a matching entry with
                    // another result type keeps the scan going and can still end in false.
                    if ( data.ID == _eventID && data.evResType == DyConst.eFriendEventResultType.Opening )
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        // NVS判定.
        public static bool IsEventNVS(int _eventID)
        {
            // 1ケタ目+2桁目で判定する(それ以外は無い).
            int surumeID = _eventID / 100;

            // Integer division drops the last two digits, so IDs 100 through 199 yield 1 and
            // return true, while 99 or 200 return false.
            switch ( surumeID )
            {
                case 1:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// キャラクター出撃可否の確認
        /// </summary>
        /// <param name="_charaID">キャラクター固有のID</param>
        /// <param name="_callbackOK">OKを押したときのコールバック</param>
        /// <param name="_callbackNo">Noを押したときのコールバック</param>
        public static void CheckCanAct( int _charaID, Action _callbackOK, Action _callbackNo )
        {
        	// If the character is not found, can stays true and the OK callback runs without any
        	// popup.
        	bool can = true;
        	string drawMessage = string.Empty;

			CharacterData chara = SingletonBehaviour<Database>.Instance.chara.GetData_( _charaID );

			if( chara != null )
			{
				// Messages come from the "day" bank, using entry 0 of each label.
				MessageBank msgv = Singleton<MessageManager>.Instance.GetBank( "day" );

				// Attendance is checked first, so an absent character shows the not-exist message
				// even if it is also in the down condition.
				if( !chara.IsAttendance )
				{
					drawMessage = msgv.GetMessageByLabel( "common_not_exist_message", 0 );
					can = false;
				}
				else
				{
					if( chara.isApraxiaCondition )
					{
						drawMessage = msgv.GetMessageByLabel( "common_down_message", 0 );
						can = false;
					}
				}
			}


			if( can )
			{
				if( _callbackOK != null )
					_callbackOK();
			}
			else
			{
				// Reuses the shared system popup with a single Yes button, an empty title and the
				// chosen message as body.
				PopupWindow sysPop = GameManager.Instance.systemPopup;

				sysPop.SetupWindowStyle( PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single );
				sysPop.SetupButtonText( PopupWindow.ButtonTextType.Yes );
				sysPop.SetupText( "", drawMessage );

				sysPop.onClosed = () =>
				{
					// The handler clears itself before calling _callbackNo, so a later use of the
					// same shared popup will not run this closure again.
					sysPop.onClosed = null;

					if( _callbackNo != null )
						_callbackNo();
				};
				sysPop.Open();
			}
        }

        /// <summary>
        /// 行動可能なキャラ状態かどうか
        /// </summary>
        /// <param name="_charaID">キャラクター固有のID</param>
        /// <returns>行動可能な場合はTrue</returns>
        public static bool CanAct( int _charaID )
        {
			CharacterData chara = SingletonBehaviour<Database>.Instance.chara.GetData_( _charaID );

			if( chara != null )
			{
				// Same two checks as CheckCanAct without the popup; an unknown ID returns false
				// here, whereas CheckCanAct lets it act.
				if( !chara.isApraxiaCondition && chara.IsAttendance )
					return true;
			}
			
			return false;
        }

        /// <summary>
        /// 借用率の取得
        /// </summary>
        /// <param name="_charaID">キャラクター固有のID</param>
        /// <param name="_ownerID">所持者のID</param>
        /// <returns>借用率</returns>
        public static int GetRentalEquipRate( int _charaID, int _ownerID )
        {
			CharacterData chara = SingletonBehaviour<Database>.Instance.chara.GetData_( _charaID );

			if( chara != null )
			{
				DbSchoolConfig config = SingletonBehaviour<Database>.Instance.school.schoolConfig;

				// The friendship level with the owner picks an entry of the config coefficient
				// table.
				int friendly = chara.GetFriendlyLevel( _ownerID );
				// Clamped into 1..table length and then turned into a zero-based index; with
				// coefficients {50, 70, 100}, level 0 maps to index 0 (50) and level 5 to index 2
				// (100).
				friendly = Mathf.Clamp( friendly, 1, config.friendEquipCoef.Length );

				int coefIndex = Mathf.Clamp( friendly - 1, 0, config.friendEquipCoef.Length - 1);

				return config.friendEquipCoef[ coefIndex ];
			}
			
			// An unknown character gives 0, which GetRentalEqupiCoef turns into 0.0.
			return 0;
		}

        /// <summary>
        /// 借用率の取得・小数
        /// </summary>
        /// <param name="_charaID">キャラクター固有のID</param>
        /// <param name="_ownerID">所持者のID</param>
        /// <returns>借用率</returns>
        public static float GetRentalEqupiCoef( int _charaID, int _ownerID )
        {
            // Converts the percent rate to a fraction: 70 returns 0.7.
            return GetRentalEquipRate( _charaID, _ownerID ) / 100.0f;
        }

		/// <summary>
		/// AbsoluteLayoutの子供のAbsoluteViewをすべて無効にする
		/// </summary>
		/// <param name="_parent">AbsoluteLayout</param>
		/// <param name="_isEnable">有効・無効フラグ</param>
		public static void SetEnableChildView( AbsoluteLayout _parent, bool _isEnable )
		{
			if( _parent != null )
			{
				// Sets enabled only on the direct views of this layout; views nested inside child
				// layouts are untouched, and a null parent does nothing.
				for( int i = 0; i < _parent.viewCount; i ++ )
					_parent[ i ].enabled = _isEnable;
			}
		}

		/// <summary>
		/// ステージ名の取得
		/// </summary>
		/// <param name="_worldNo">ワールド番号</param>
		/// <param name="_stageNo">ステージ番号</param>
		/// <returns>ステージ名</returns>
		public static string GetStageName( int _worldNo, int _stageNo )
		{
			// Each name lookup in this group first checks that the bank exists and otherwise
			// returns an empty string.
			if( Singleton<MessageManager>.Instance.IsExistBank( "quest" ) )
			{
				// Two-digit world and three-digit stage: world 3, stage 12 reads
				// "stage_name_03_012".
				return Singleton<MessageManager>.Instance.GetMessage( "quest", "stage_name_" + _worldNo.ToString( "D2" ) + "_" + _stageNo.ToString( "D3" ) );
			}
			
			return string.Empty;
		}

        /// <summary>
        /// イベントステージ名の取得
        /// </summary>
        /// <param name="_eventNo">ステージ番号</param>
        /// <returns>ステージ名</returns>
        public static string GetEventStageName( int _eventNo )
        {
			if( Singleton<MessageManager>.Instance.IsExistBank( "quest" ) )
			{
				// Four-digit event number: event 5 reads "event_stg_name_0005".
				return Singleton<MessageManager>.Instance.GetMessage( "quest", "event_stg_name_" + _eventNo.ToString( "D4" ) );
			}
			
			return string.Empty;
        }

		/// <summary>
		/// エリア名の取得
		/// </summary>
		/// <returns>エリア名</returns>
		public static string GetEventStageAreaName( int _eventNo, int _areaNo )
		{
			if( Singleton<MessageManager>.Instance.IsExistBank( "quest" ) )
			{
				// Event 5, area 2 reads "event_ara_name_0005_02".
				return Singleton<MessageManager>.Instance.GetMessage( "quest", "event_ara_name_" + _eventNo.ToString( "D4" ) + "_" + _areaNo.ToString( "D2" ) );
			}
			
			return string.Empty;
		}

		/// <summary>
		/// エリア種類名の取得
		/// </summary>
		/// <returns>エリア種類名</returns>
		public static string GetEventAreaTypeName( int _eventNo, int _areaNo )
		{
			if( Singleton<MessageManager>.Instance.IsExistBank( "quest" ) )
			{
				// Uses the main ID from DyConst.GetEventQuestMainID instead of the raw event
				// number, so event numbers sharing a main ID share area type names.
				int id = DyConst.GetEventQuestMainID( _eventNo );
				return Singleton<MessageManager>.Instance.GetMessage( "quest", "event_ara_type_" + id.ToString( "D2" ) + "_" + _areaNo.ToString( "D2" ) );
			}
			
			return string.Empty;
		}

		/// <summary>
		/// エリア種類名の取得(ビッグイベント用)
		/// </summary>
		/// <returns>エリア種類名</returns>
		public static string GetBigEventStageName( int _eventNo, int _areaNo, int _stageNo = 1 )
		{
			// Key order is stage, event, area: event 12, area 3 with the default stage 1 reads
			// "bigevent_name_01_0012_03". A null message becomes an empty string.
			if( Singleton<MessageManager>.Instance.IsExistBank( "quest" ) )
			{
				//bigevent_name_％stageno％%eventId％％areaNo％
				string ret = Singleton<MessageManager>.Instance.GetMessage( "quest", "bigevent_name_" + _stageNo.ToString( "D2" ) + "_" + _eventNo.ToString( "D4" ) + "_" + _areaNo.ToString( "D2" ) );
				return ( ret == null ) ? string.Empty : ret;
			}
			
			return string.Empty;
		}

		/// <summary>
		/// キャラクタークエスト名の取得(キャラクタークエスト用)
		/// </summary>
		/// <returns>エリア種類名</returns>
		public static string GetCharaQuestStageName( int _charaId, int _stageNo )
        {
			if( Singleton<MessageManager>.Instance.IsExistBank( "quest_chara" ) )
			{
				// The label holds only the stage number ("chrqst_07" for stage 7); the character
				// ID goes to GetMessageByLabel as its second argument.
				string label = "chrqst_" + _stageNo.ToString( "D2" );
                MessageBank bank = Singleton<MessageManager>.Instance.GetBank( "quest_chara" );
				string ret = bank.GetMessageByLabel( label, _charaId );
                return (ret == null) ? string.Empty : ret;
			}

			return string.Empty;
        }

        /// <summary>
		/// PICKUPイベント名の取得
		/// </summary>
        /// <param name="_eventNo">ステージ番号</param>
        /// <returns>ステージ名</returns>
        public static string GetPickUpEventStageName(int _eventNo, int _stageNo )
        {
            if (Singleton<MessageManager>.Instance.IsExistBank("quest"))
            {
                // Event 5, stage 1 reads "pick_up_event_name_0005_01"; a null message becomes
                // empty.
                string ret = Singleton<MessageManager>.Instance.GetMessage("quest", "pick_up_event_name_" + _eventNo.ToString("D4") + "_" + _stageNo.ToString("D2"));
				return (ret == null) ? string.Empty : ret;
            }

            return string.Empty;
        }

		/// <summary>
		/// PVPイベント名の取得
		/// </summary>
		/// <param name="_eventID">ステージ番号</param>
		/// <returns>ステージ名</returns>
		public static string GetPvpEventName(int _eventID )
		{
			if (Singleton<MessageManager>.Instance.IsExistBank("quest"))
			{
				// Event 31 reads "pvp_event_name_0031"; a null message becomes empty.
				string ret = Singleton<MessageManager>.Instance.GetMessage("quest", "pvp_event_name_" + _eventID.ToString("D4"));
				return (ret == null) ? string.Empty : ret;
			}

			return string.Empty;
		}

		/// <summary>
		/// 装備所持者IDを取得
		/// 所持者IDは上位が属性として使用しているのでこちらから参照
		/// ※設計にミスがあって仕方なくです
		/// </summary>
		/// <param name="_equipID">装備ID</param>
		/// <returns>キャラクターのID</returns>
		public static int GetEquipOwnerID( int _equipID )
		{
			// The item type comes from the ID itself; only dress and accessory rows are read for
			// an owner here.
			DyConst.ItemType type = DyConst.GetItemType( _equipID );

			switch( type )
			{
			case DyConst.ItemType.Dress:
				DbCostume costume = SingletonBehaviour<Database>.Instance.dress.GetDbData( _equipID );
				if( costume != null )
				{
					return costume.owner_id;
				}
				break;
			
			case DyConst.ItemType.Accessory:
				DbAccessory accessory = SingletonBehaviour<Database>.Instance.accessory.GetDbData( _equipID );
				if( accessory != null )
				{
					return accessory.owner_id;
				}
				break;
			}
			
			// Returns -1 for weapons, wings, other item types, or IDs without a database row.
			return -1;
		}

		/// <summary>
		/// ＩＤからキャラクター取得
		/// </summary>
		/// <param name="_dataList">リスト</param>
		/// <param name="_id">ＩＤ</param>
		/// <returns>キャラクターデータ</returns>
		public static CharacterData GetCharacterData( List<CharacterData> _dataList, int _id )
		{
			if( _dataList != null )
			{
				// Linear search that returns the first entry with the ID; a null list or no match
				// gives null.
				for( int i = 0; i < _dataList.Count; i ++ )
				{
					if( _dataList[ i ].id == _id )
						return _dataList[ i ];
				}
			}

			return null;
		}

		// シーケンスボイス再生.
		public static void PlaySequenceVoice(UIAssetManager.Type _menu)
		{
			// 再生成功したかを返しても特に使いみちが無いのでbool戻り値は打ち止め.

			if( SingletonBehaviour<Database>.Instance == null )
				return;

			// Returns quietly when the database or character data is not ready or no team exists,
			// because the voice needs the first team's leader.
			if( SingletonBehaviour<Database>.Instance.chara == null )
				return;

			if( SingletonBehaviour<Database>.Instance.chara.GetTeamDataNum_() <= 0 )
			{
				return;
			}

			// メニュー別ボイスIDを取得
			int voiceID_min = -1;
			int voiceID_max = -1;
			// Only these four menus have voice pairs; any other menu leaves both IDs at -1 and
			// nothing plays.
			switch( _menu )	// PlaySequenceVoice関数の仕様にメニューID制限.
			{
				case UIAssetManager.Type.QuestSelect:
					voiceID_min = 87;
					voiceID_max = 88;

					break;

				case UIAssetManager.Type.TrainingCharacterSelect:
					voiceID_min = 89;
					voiceID_max = 90;

					break;

				case UIAssetManager.Type.StrategySelect:
					voiceID_min = 91;
					voiceID_max = 92;

					break;

				case UIAssetManager.Type.GachaTop:
					voiceID_min = 93;
					voiceID_max = 94;

					break;
			}

			if( voiceID_min != -1 && voiceID_max != -1 )
			{
				// 先頭チームのリーダーのボイスを再生する.
				TeamData playerTD = SingletonBehaviour<Database>.Instance.chara.GetTeamDataByIndex_( 0 );

				// The voice belongs to the character at the first team's leader position.
				int characterID = playerTD.GetCharacterID( playerTD.leaderPosition );
				// Integer Random.Range excludes its upper bound, hence the +1: QuestSelect picks
				// 87 or 88 with equal chance.
				int voiceID = UnityEngine.Random.Range( voiceID_min, voiceID_max + 1 );
				MenuSerifDatabase.PlayMenuVoice( characterID, voiceID );
			}
		}

		public static int GetEventIDFromBannerID( int _bannerID )
		{
			// Keeps the last four decimal digits: banner 1230042 gives event 42.
			return _bannerID % 10000;
		}

		/// <summary>
		/// キャラクターの経験値計算、レベルが超えている場合は再計算する
		/// </summary>
		/// <param name="baseLevel">基本レベル</param>
		/// <param name="baseExp">基本経験値</param>
		/// <param name="addExp">加算する経験値</param>
		/// <param name="retLevel">結果</param>
		/// <param name="retExp">結果</param>
		/// <param name="retNextExp">結果</param>
		/// <returns>レベルＭＡＸならTrue,レベル変動があって再生演出がいるならFalse</returns>
		public static bool CalcCharaLevelExp(int charaID, int baseLevel, int baseExp, int addExp, out int retLevel, out int retExp, out int retNextExp)
		{
			// Thin wrapper that passes the character ID through to CalcLevelExp.
			return CalcLevelExp(charaID, baseLevel, baseExp, addExp, out retLevel, out retExp, out retNextExp);
		}

		/// <summary>
		/// ユーザーの経験値計算、レベルが超えている場合は再計算する
		/// </summary>
		/// <param name="baseLevel">基本レベル</param>
		/// <param name="baseExp">基本経験値</param>
		/// <param name="addExp">加算する経験値</param>
		/// <param name="retLevel">結果</param>
		/// <param name="retExp">結果</param>
		/// <param name="retNextExp">結果</param>
		/// <returns>レベルＭＡＸならTrue,レベル変動があって再生演出がいるならFalse</returns>
		public static bool CalcUserLevelExp(int baseLevel, int baseExp, int addExp, out int retLevel, out int retExp, out int retNextExp)
		{
			// Passing -1 makes CalcLevelExp read the user level table.
			return CalcLevelExp(-1, baseLevel, baseExp, addExp, out retLevel, out retExp, out retNextExp);
		}

		/// <summary>
		/// 経験値計算、レベルが超えている場合は再計算する
		/// </summary>
		/// <param name="charaID">キャラクターID、-1 でユーザEXP計算となる </param>
		/// <param name="baseLevel">基本レベル</param>
		/// <param name="baseExp">基本経験値</param>
		/// <param name="addExp">加算する経験値</param>
		/// <param name="retLevel">結果</param>
		/// <param name="retExp">結果</param>
		/// <param name="retNextExp">結果</param>
		/// <returns>レベルＭＡＸならTrue,レベル変動があって再生演出がいるならFalse</returns>
		private static bool CalcLevelExp(int charaID, int baseLevel, int baseExp, int addExp, out int retLevel, out int retExp, out int retNextExp)
		{
			// addExp is added once up front; the loop then spends the pool level by level.
			retLevel = baseLevel;
			retExp = baseExp + addExp;
			retNextExp = 0;

			while( true )
			{
				// Reset on each pass so a missing character level row reads as 0, which ends the
				// loop the same way as a maximal level.
				retNextExp = 0;
				if( charaID == -1 )
				{
					// ユーザー
					retNextExp = Database.Instance.user.GetNextLvExp( retLevel );
				}
				else
				{
					// キャラクター
					CharacterDatabase characterDb = Database.Instance.chara;
					CharacterLvData charaLvData = characterDb.GetLvData( charaID, retLevel );
					if( charaLvData != null )
					{
						retNextExp = charaLvData.nextExp;
					}
				}

				// Stops when the pool is below the next threshold or the threshold is 0 or less.
				// With thresholds 100 (Lv1), 150 (Lv2) and 0 (Lv3), Lv1 holding 30 plus 250 = 280
				// moves to Lv2 with 180, then Lv3 with 30, then stops.
				if ( retExp < retNextExp || retNextExp <= 0)
					break;

				// レベルアップ
				retLevel++;
				// Each level-up consumes that level's full threshold and the remainder carries on
				// to the next level.
				retExp -= retNextExp;
			}

			// MAXの判定、MAXなら経験値を強制変更する
			bool isMaxLevel = ( retNextExp <= 0);
			// In the example Lv3 has threshold 0, so it counts as maximal; without a level-up, Lv1
			// with 80 stays below 100 and the method returns false with exp 80 and next 100.
			if ( isMaxLevel )
			{
				// 経験値を上書き
				int exp = 0;
				// At max, exp and next exp both become the previous level's threshold (150 in the
				// example), so an exp/next gauge reads full and leftover experience is dropped.
				if ( charaID == -1 )
				{
					// ユーザー
					exp = Database.Instance.user.GetNextLvExp( retLevel - 1 );
				}	
				else
				{
					// キャラ

					CharacterDatabase characterDb = Database.Instance.chara;
					CharacterLvData charaLvData = characterDb.GetLvData(charaID,retLevel-1);
					exp = charaLvData.nextExp;
				}	
				retExp = exp;
				retNextExp = retExp;
			}

			// Only the max-level flag is returned; whether the level changed must be read by
			// comparing retLevel with baseLevel.
			return isMaxLevel;
		}

		/// <summary>
		/// リソースにあるjsonを取得しパースしキー→値を解析する
		/// </summary>
		/// <param name="_jsonText">Json文字列</param>
		/// <returns>resキー→オブジェクト</returns>
		public static System.Collections.Generic.Dictionary<string, object> ParseJson( string _jsonText )
		{
			System.Collections.Generic.Dictionary<string, object> ret = new System.Collections.Generic.Dictionary<string, object>();

			// Parsed with LitJson; the top level is treated as an object whose members are visited
			// by index, with GetKey giving each member's name.
			JsonData jsonData = JsonMapper.ToObject( _jsonText );

            // jsonData から textリソースに登録されてあるキーの単語を検索する
            if( 0 < jsonData.Count )
            {
                for( int i = 0; i < jsonData.Count; i++ )
                {
                        // Strings, ints and doubles are kept, with doubles narrowed to float;
                        // other value types such as booleans, longs, arrays or nested objects are
                        // logged and left out.
                        if (jsonData[i].IsString)
                        {
                            ret.Add(jsonData.GetKey(i), (string)jsonData[i]);
                        }
                        else if (jsonData[i].IsInt)
                        {
                            ret.Add(jsonData.GetKey(i), (int)jsonData[i]);
                        }
                        else if (jsonData[i].IsDouble)
                        {
                            ret.Add(jsonData.GetKey(i), (float)((double)jsonData[i]));
                        }else
                        {
                            Debug.LogWarning("not supported parameter type. key = " + jsonData.GetKey(i));
                        }
                }
            }

			// An empty object yields an empty dictionary.
			return ret;
		}

		/// <summary>
		/// Lv表示を取得
		/// </summary>
		/// <param name="_value">Lv値</param>
		/// <returns>Lv文字列</returns>
		public static string GetLevelText( int _value )
		{
			// The level_number message is a format string whose {0} receives the value.
			if( Singleton<MessageManager>.Instance.IsExistBank( "common" ) )
				return string.Format( Singleton<MessageManager>.Instance.GetMessage( "common", "level_number" ), _value );
				
			return string.Empty;
		}

		private static string GetPvPText( string bank, string label, bool isPvP )
		{
			if( isPvP )
			{
				// With isPvP the "_pvp" variant is tried first, so "skill_name_0012" becomes
				// "skill_name_0012_pvp".
				s_str.Set( label );
				s_str.Append( "_pvp" );

				string pvpLabel = s_str.ToString();
				// Falls back to the plain label when the bank lacks the PvP variant, so PvP text
				// only needs entries where it differs.
				if( Singleton<MessageManager>.Instance.IsExistMessage( bank, pvpLabel, 0 ) )
					return Singleton<MessageManager>.Instance.GetMessage( bank, pvpLabel );
			}

			return Singleton<MessageManager>.Instance.GetMessage( bank, label );
		}

		/// <summary>
		/// 挑発名取得
		/// </summary>
		/// <param name="_skillID">ID</param>
		/// <returns>挑発名</returns>
		public static string GetSkillName( int _skillID, bool isPvP = false )
		{
            if( Singleton<MessageManager>.Instance.IsExistBank( "skill" ) )
            {
                // Four-digit skill ID: skill 12 reads "skill_name_0012".
                return GetPvPText( "skill", "skill_name_" + _skillID.ToString( "D4" ), isPvP );
            }

			return string.Empty;
		}

		/// <summary>
		/// 挑発の説明文取得
		/// </summary>
		/// <param name="_skillID">ID</param>
		/// <param name="_skillLv">レベル</param>
		/// <returns>挑発説明</returns>
		public static string GetSkillDesc( int _skillID, int _skillLv, bool isPvP = false )
		{
			if( Singleton<MessageManager>.Instance.IsExistBank( "skill" ) )
			{
            	// The skill row supplies the effect values; a missing row gives an empty string.
            	DbSkill skillData = SingletonBehaviour<Database>.Instance.skill.FindSkill( _skillID );

				if( skillData != null )
				{
					int lv = _skillLv;
					// Negative levels are raised to 0, the first entry of the effect arrays.
					if( lv < 0 )
						lv = 0;
	
					string drawText = GetPvPText( "skill",  "skill_desc_" + _skillID.ToString( "D4" ), isPvP );

					// Effect values are truncated to int and then made positive, so -15.7 shows as
					// 15; they fill {0} and {1} of the description.
					return string.Format( drawText, Mathf.Abs((int)skillData.effect1[ lv ]), Mathf.Abs((int)skillData.effect2[ lv ]) );
				}
			}

			return string.Empty;
		}

		// フィニッシャー名取得関数
		public static string GetFinisherDesc( int _skillID, int _skillLv, bool isPvP = false )
		{
			// Finishers use the same description keys and formatting as skills.
			return GetSkillDesc( _skillID, _skillLv, isPvP );
		}

		// フィニッシャーのエフェクト説明文取得.(戦陣編成画面用)
		public static string GetFinisherEffectDesc( int _skillID, int _skillLv, bool isPvP = false )
		{
			if( Singleton<MessageManager>.Instance.IsExistBank( "skill" ) )
			{
				DbSkill skillData = SingletonBehaviour<Database>.Instance.skill.FindSkill( _skillID );

				if( skillData != null )
				{
					int lv = _skillLv;
					if( lv < 0 )
						lv = 0;

					string drawText = GetPvPText( "skill", "skill_speffect_"+_skillID.ToString( "D4" ), isPvP );
					// Unlike GetSkillDesc, the effect values go into the "skill_speffect_" text as
					// stored, without truncation or sign removal.
					return string.Format( drawText, skillData.effect1[ lv ], skillData.effect2[ lv ] );
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// 特訓名取得
		/// </summary>
		/// <param name="_trainingID">ID</param>
		/// <returns>特訓名</returns>
		public static string GetTrainingName( int _trainingID )
		{
			// Four-digit training ID: training 3 reads "training_name_0003".
			if( Singleton<MessageManager>.Instance.IsExistBank( "training" ) )
            {
            	//名称
				return Singleton<MessageManager>.Instance.GetMessage( "training", "training_name_" + _trainingID.ToString( "D4" ) );
            }

			return string.Empty;
		}

		/// <summary>
		/// 訓練の得意・不得意隠しステータスを取得
		/// </summary>
		/// <param name="_trainingID">訓練ID</param>
		/// <param name="_charaID">キャラクタID</param>
		/// <returns></returns>
		public static DyConst.TrainingGoodType GetTrainingGoodBad( int _trainingID, int _charaID )
		{
			TrainingDatabase trainingDatabase = SingletonBehaviour<Database>.Instance.training;

			// 訓練種類
			DbTrainingExpert expertData = trainingDatabase.GetTrainingExpertData(_trainingID);

			if( expertData != null )
			{
				// chara_expert_type is indexed directly by character ID; IDs outside the array or
				// a missing training row give Nomal.
				if( 0 <= _charaID && _charaID < expertData.chara_expert_type.Length )
				{
					return ( (DyConst.TrainingGoodType)expertData.chara_expert_type[ _charaID ] );
				}
			}

			return DyConst.TrainingGoodType.Nomal;
		}

		// WebView起動をともなう特殊処理(WebViewのURL直下以下の末尾URLに応じて、ゲーム側の処理を変更する).
		// ※本関数は、WebViewを起動する関数としてwebView系の関数を呼び出す.
		public static void ExecuteWebView( string _url, Action<bool> callback = null )
		{
			// 表示タグによる、共通メニューの入力禁止.
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( MenuTouchManager.TouchDisable.TAG_DISPLAY, false );

			// ※このタイミングでコールバックを呼び出しても、シーン途中を更新している場合は、まだ前シーンが破棄されていないため、
			//   メッセージ判定が正しく行われなくなるので、startボタンで前処理をしてboolで返しておき、コールバック側(MenuBehaviourの共通処理側)で、
			//   boolを見て共通入力を行わないように(重ねたタッチをしないように)する.
			if( callback != null )
				callback( true );

			// 画面全体に表示する.
			Rect rect = new Rect();
			// The WebView covers the whole screen from the origin; by now common menu touch is
			// locked under TAG_DISPLAY and the callback has received true.
			rect.x = 0.0f;
			rect.y = 0.0f;
			rect.width = (float)Screen.width;
			rect.height = (float)Screen.height;

			// メッセージは、画面タップなどをして、遷移イベントを挟んでそうなものは未定義.
			GameManager.Instance.OpenWebView( _url, rect, ( (string msg) =>
				{
					// Every message the page sends is routed here; the handler closes the view,
					// restores touch and calls callback(false), so the callback sees true on open
					// and false on close.
					ExecuteHandlingWebViewMessage( msg, false, callback );
				} ) );
		}

		// システム向けWebView起動(現在は処理なし).
		public static void ExecuteWebViewOnSystemPopup( string _url )
		{
		}

		// WebViewから送信されたメッセージに応じて、処理.
		private static void ExecuteHandlingWebViewMessage( string _msg, bool _isSysPop, Action<bool> callback = null )
		{
			// WebView側の指定方法によって終了方法を変えたい.
			DyConst.WebViewMsgType retMsgType = DyConst.WebViewMsgType.Close;	// 閉じるだけの場合は値指定しない.
			// UNDEFINED is the sentinel that prevents a menu transition at the end.
			UIAssetManager.Type type = UIAssetManager.Type.UNDEFINED;	// 遷移をしない場合は値を指定しない.

			// 共通用　/ 個別実装では_lowMsgを使用して共通メッセージ以外をハンドリングする.
			string browserURL = string.Empty;	// Browser用.
			// Matching uses the lowered copy so it ignores case; the original string is still
			// passed on so a browser URL keeps its case.
			string _lowMsg = _msg.ToLower();

			// 共通メッセージハンドリング (共通メッセージで処理できない指定は、個別実装側で判定する)
			if( _lowMsg == "close" )
			{
				// WebViewを閉じる.
				retMsgType = DyConst.WebViewMsgType.Close;
			}
			else
			if( DyConst.WEB_VIEW_MSG_MENU_TABLE.TryGetValue( _lowMsg, out type ) )
			{
				// メニュー遷移
				retMsgType = DyConst.WebViewMsgType.Move;
			}
			else
			{
				// 個別実装 / 
				object retValue;
				// The message is neither "close" nor a menu-table key, so the extension handler
				// decides and returns its payload in retValue.
				retMsgType = handlingExtWebViewMessage( _msg, _lowMsg, out retValue );

				// retMsgTypeによって、任意の戻り値を判定.
				switch( retMsgType )
				{
					// Move carries a menu type and Browser a URL string; a Close result leaves
					// type and browserURL unchanged.
					case DyConst.WebViewMsgType.Move:
						// メニュー遷移
						type = (UIAssetManager.Type)retValue;
						break;
					case DyConst.WebViewMsgType.Browser:
						// ブラウザ起動.
						browserURL = (string)retValue;
						break;
				}
			}

			// ブラウザ起動のメッセージを受信した場合の処理.
			if( retMsgType == DyConst.WebViewMsgType.Browser )
			{
				// The browser path signals callback(false), closes the view and restores touch
				// before handing the URL to the outside browser, then skips any menu transition.
				if( callback != null )
					callback( false );

				// WebViewを閉じる.
				GameManager.Instance.CloseWebView();

				// タグによる、共通メニューの入力禁止を戻す.
				SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( MenuTouchManager.TouchDisable.TAG_DISPLAY, true );

				// ブラウザ起動.
				GameManager.OpenURL( browserURL );

				return;
			}

			// WebViewを閉じる以外は、メニュー遷移を行う可能性がある.
			if( callback != null )
				callback( false );

			// WebViewを閉じる / 入力禁止タグを戻した後で、メニュー遷移を行ってイベントを入力できないように入力を戻すのを後処理にしておく.
			GameManager.Instance.CloseWebView();

			// タグによる、共通メニューの入力禁止を戻す[先立って解除してしまうと残りがある場合に内容更新のときにタップできてしまう].
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( MenuTouchManager.TouchDisable.TAG_DISPLAY, true );

			// 遷移 / 共通メニューの別メニューへの遷移指定、シーケンス(コンティニューなどを含む)がなく、対象メニュー前提で個別実装している場合は、上記処理で判定してそのまま終了.
			if( retMsgType == DyConst.WebViewMsgType.Move && type != UIAssetManager.Type.UNDEFINED )
			{
				// Transitions only for Move with a real menu type and only when the scene and its
				// CommonMenu exist; otherwise closing the view is all that happens.
				if( DyScene.Instance != null && DyScene.Instance.CommonMenu != null )
				{
					// An active CommonMenu is used first, then an active CommonMenu4Menu; if
					// neither is active in the hierarchy the scene transitions directly.
					if( DyScene.Instance.CommonMenu != null && DyScene.Instance.CommonMenu.gameObject.activeInHierarchy )
					{
						DyScene.Instance.CommonMenu.TransitionMenu( type, null );
					}
					else if( DyScene.Instance.CommonMenu4Menu != null && DyScene.Instance.CommonMenu4Menu.gameObject.activeInHierarchy )
					{
						DyScene.Instance.CommonMenu4Menu.TransitionMenu( type, null );
					}
					else
					{
						DyScene.Instance.MenuTransition( type, true, null );
					}
				}
			}
		}

		// WebViewのprefだけで対応できない特殊対応の処理.
		private static DyConst.WebViewMsgType handlingExtWebViewMessage( string _msg, string _lowMsg, out object _value )
		{
			// The default payload is a boxed int 0, left in place for Close and for event messages
			// whose ID fails to parse.
			_value = 0;

			// The command is the text before the first underscore; a message without one falls
			// through to Close.
			int index = _lowMsg.IndexOf( '_' );

			// 決まったメッセージを受信した場合の処理.
			if( 0 <= index )
			{
				string msg = _lowMsg.Substring( 0, index );

				switch( msg )
				{
					case "event":
						{
							string[] params_ = _lowMsg.Split( new char[]{ '_' } );
							// size counts the parts after the command: "event_12_3" splits into
							// three parts, giving size 2.
							int size = params_.Length - 1;

							int mainID = -1;
							int subID = -1;

							if( 1 <= size )
							{
								// A parsable main ID sets the StageSelect direct-jump fields,
								// which are static and so persist after this call; "event_12_3"
								// sets main 12 and sub 3, "event_12" sets only main 12.
								if( int.TryParse( params_[ 1 ], out mainID ) )
								{
									// 遷移処理はあるのでUIの再選択情報をセットしておく.
									_value = UIAssetManager.Type.StageSelect;
									StageSelect.DirectQuestType = DyConst.QuestType.Event;
									StageSelect.DirectMainID = mainID;
									// A sub ID is read only when exactly two parameters follow;
									// "event_12_3_4" sets the main ID but no sub ID.
									if( size == 2 )
									{
										if( int.TryParse( params_[ 2 ], out subID ) )
										{
											StageSelect.DirectSubID = subID;
										}
									}
								}
							}
						}
						// Event messages always report Move, even when no ID parsed.
						return DyConst.WebViewMsgType.Move;

					case "spevent":
						return DyConst.WebViewMsgType.Close;

					case "browser":
						// Taken from the original _msg, so everything after the first underscore
						// keeps its case.
						_value = _msg.Substring( index + 1 );
						return DyConst.WebViewMsgType.Browser;
				}
			}

			// 上記以外は、WebViewを閉じる.
			return DyConst.WebViewMsgType.Close;
		}
		
        /// <summary>
        /// webviewの起動処理（バナー用）
        /// </summary>
        /// <param name="_bannerData">バナー情報</param>
        public static void ExecuteBanner( NetEventBannerData _bannerData, Action<bool> webViewCallback = null )
        {
            // Null banner data does nothing.
            if( _bannerData == null )
                return;

            // バナーの種類で動作を分岐
            if( _bannerData.actionType == BannerActionType.WebView )
            {
                // WebView banners reuse ExecuteWebView, so the same touch lock and callback(true)
                // then callback(false) sequence applies.
                ExecuteWebView( _bannerData.url, webViewCallback );
            }
            else if( _bannerData.actionType == BannerActionType.Scene )
            {
                // Scene types not listed below leave UNDEFINED, which is still handed to
                // MenuTransition.
                UIAssetManager.Type type = UIAssetManager.Type.UNDEFINED;
                object[] args = null;
                switch( _bannerData.sceneType )
                {
                    case BannerSceneType.Home:
                        type = UIAssetManager.Type.Home;
                        break;
                    case BannerSceneType.Gacha:
                        type = UIAssetManager.Type.GachaTop;
                        break;
                    case BannerSceneType.Battle:
                        type = UIAssetManager.Type.QuestSelect;
                        break;
                    case BannerSceneType.Training:
                        type = UIAssetManager.Type.TrainingRoot;
                        break;
                    case BannerSceneType.Closet:
                        type = UIAssetManager.Type.ClotheChange;
                        break;
                    case BannerSceneType.VersionUp:
                        type = UIAssetManager.Type.Enhance;
                        break;
                    case BannerSceneType.Shop:
                        type = UIAssetManager.Type.Shop;
                        break;
                    case BannerSceneType.MCShop:
                        type = UIAssetManager.Type.ShopMC;
                        break;
                    case BannerSceneType.EventBigDetail:
                        type = UIAssetManager.Type.EventBigDetail;
                        // The detail screens receive event ID, begin date and end date, in that
                        // order, as transition arguments.
                        args = new object[ 3 ];
                        args[ 0 ] = _bannerData.eventID;
                        args[ 1 ] = _bannerData.beginDate;
                        args[ 2 ] = _bannerData.endDate;
                        break;
                    case BannerSceneType.PvpDetail:
                        type = UIAssetManager.Type.PvpDetail;
                        args = new object[ 3 ];
                        args[ 0 ] = _bannerData.eventID;
                        args[ 1 ] = _bannerData.beginDate;
                        args[ 2 ] = _bannerData.endDate;
                        break;
                }

                // Every Scene banner transitions through DyScene; args stays null except for the
                // two detail screens.
                DyScene.Instance.MenuTransition( type, true, args );
            }
            else if( _bannerData.actionType == BannerActionType.Application )
            {
                // Application banners open their URL through GameManager.OpenURL; any other action
                // type does nothing.
                GameManager.OpenURL( _bannerData.url );
            }
        }

        /// <summary>
        /// 経過時間テキストを返す.
        /// </summary>
        /// <param name="_time">何らかの日時</param>
        /// <returns>～～時間前</returns>
        public static string GetAgoTimeText(long _time)
        {
            // Elapsed seconds since _time, given the thresholds below; a future time gives a
            // negative value and lands in the seconds branch.
            long diffTime = Utility.GetCurrentUnixTime() - _time;

            // The largest fitting unit wins and is truncated: 90000 s shows 1 day, 7200 s shows 2
            // hours, 59 s shows 59 seconds.
            if (24*3600 /* 1日 */ <= diffTime )
            {
                return string.Format(Singleton<MessageManager>.Instance.GetMessage("common", "ago_date"), diffTime / (24*60*60) );
            }
            else if (60*60 /* 1時間 */ <= diffTime )
            {
                return string.Format(Singleton<MessageManager>.Instance.GetMessage("common", "ago_hour"), diffTime / (60*60) );
            }
            else if (60 /* 60秒 */ <= diffTime )
            {
                return string.Format(Singleton<MessageManager>.Instance.GetMessage("common", "ago_minute"), diffTime / 60 );
            }
            else
            {
                return string.Format(Singleton<MessageManager>.Instance.GetMessage("common", "ago_second"), diffTime );
            }
        }
        
        /// <summary>
		/// 残り時間テキストを返す.
		/// </summary>
		/// <param name="_time">何らかの日時</param>
		/// <returns>残り～～時間</returns>
		public static string GetRemainingTimeText( long _time )
		{
            // Same buckets applied to a remaining duration in seconds; 86399 shows 23 hours, not 1
            // day.
            if( 24 * 3600 /* 1day 日 */ <= _time )
            {
                return string.Format( Singleton<MessageManager>.Instance.GetMessage( "common", "remaining_date" ), _time / ( 24 * 60 * 60 ) );
            }
            else if( 60 * 60 /* 1時間 */ <= _time )
            {
                return string.Format( Singleton<MessageManager>.Instance.GetMessage( "common", "remaining_hour" ), _time / ( 60 * 60 ) );
            }
            else if ( 60 /* 60秒 */ <= _time )
            {
				return string.Format( Singleton<MessageManager>.Instance.GetMessage( "common", "remaining_minute" ), _time / 60 );
            }
            else
            {
				return string.Format( Singleton<MessageManager>.Instance.GetMessage( "common", "remaining_second" ), _time );
            }
		}

		/// <summary>
		/// 残り時間テキストを返す.
		/// </summary>
		/// <param name="_time">何らかの日時</param>
		/// <returns>～～時間前</returns>
		public static string GetRemainingTimeText_HHMMSS(long _time)
		{
			string retString = "00:00:00";
			// A negative time returns the literal "00:00:00" without going through the message
			// format.
			if (0 <= _time)
			{
				// Hours are not wrapped at 24: 90061 s gives 25, 1 and 1.
				long hour = (_time / (60 * 60));
				long minute = (_time / 60) % 60;
				long second = ( _time % 60);
				retString = string.Format(Singleton<MessageManager>.Instance.GetMessage("common", "remaining_time_hhmmss"), hour, minute, second );
			}
			return retString;
		}

        /// <summary>
        /// mm月dd日 kk:MMの形式の文字列を返す.
        /// </summary>
        /// <param name="_unixTime">time</param>
        /// <returns>文字列</returns>
        public static string GetDateFormatText_mmdd_hhMM(long _unixTime)
        {
            string retString = string.Empty;
            // A negative time returns an empty string.
            if( 0 <= _unixTime)
            {
                // Converted to local time first; month, day, hour and minute fill {0} to {3} of
                // the format.
                DateTime dateTime = Utility.GetLocalDateTime( _unixTime );

                retString = string.Format(Singleton<MessageManager>.Instance.GetMessage("common", "date_fmt_mmdd_hhMM")
                                         ,dateTime.Month ,dateTime.Day ,dateTime.Hour ,dateTime.Minute);
            }
            return retString;
        }

		/// <summary>
		/// 装備可能かかどうか
		/// </summary>
		/// <param name="_charaID">キャラクターID</param>
		/// <param name="_equipID">装備ID</param>
		/// <returns>装備可能ならTrue</returns>
		public static bool CanBeEquipped( int _charaID, int _equipID )
		{
			// Receives the two equip masks from whichever equipment table matches the item type.
			List<int> flag = new List<int>();

			DyConst.ItemType type = DyConst.GetItemType( _equipID );
			switch( type )
			{
				case DyConst.ItemType.Weapon:
					DbWeapon weapon = SingletonBehaviour<Database>.Instance.weapon.GetDbData( _equipID );
					flag.Add( weapon.equipValue1 );
					flag.Add( weapon.equipValue2 );
					break;

				case DyConst.ItemType.Dress:
					DbCostume costume = SingletonBehaviour<Database>.Instance.dress.GetDbData( _equipID );
					flag.Add( costume.equipValue1 );
					flag.Add( costume.equipValue2 );
					break;

				case DyConst.ItemType.Accessory:
					DbAccessory accessory = SingletonBehaviour<Database>.Instance.accessory.GetDbData( _equipID );
					flag.Add( accessory.equipValue1 );
					flag.Add( accessory.equipValue2 );
					break;

				case DyConst.ItemType.Wing:
					DbWing wing = SingletonBehaviour<Database>.Instance.wing.GetDbData( _equipID );
					flag.Add( wing.equipValue1 );
					flag.Add( wing.equipValue2 );
					break;
			}

			int loop = 0;

			// IDs below 32 test the first mask; 32 and above test the second with 32 subtracted,
			// so character 35 checks bit 3 of equipValue2.
			if( _charaID < 32 )
			{
				// なにもなし
			}
			else
			{
				loop = 1;
				_charaID -= 32;
			}

			// A set bit means the character may equip the item; equipValue1 of 5 (bits 0 and 2)
			// allows characters 0 and 2.
			if( ( flag[ loop ] & ( 1 << _charaID ) ) != 0 )
				return true;

			return false;
		}

		// デフォルト装備かどうかを判定
		public static bool IsDefaultEquip( int _equipID )
		{
		  	CharacterDatabase charaDB = SingletonBehaviour<Database>.Instance.chara;

			// Checks character rows 0 through 20.
			for( int i = 0; i < 21; ++i )
			{
				DbCharacter dbchar = charaDB.GetDbData(i);
				// Each initial ID is converted to a full item ID of its type before comparing, so
				// _equipID must be given in that full form.
				if( DyConst.GetItemID(DyConst.ItemType.Weapon, dbchar.initial_weapon_id) == _equipID ||
					DyConst.GetItemID(DyConst.ItemType.Dress, dbchar.initial_costume_id) == _equipID||
					DyConst.GetItemID(DyConst.ItemType.Accessory, dbchar.initial_accessory_id) == _equipID||
					DyConst.GetItemID(DyConst.ItemType.Wing, dbchar.initial_wing_id) == _equipID )
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// 	カテゴリ名を返す関数　装備していない時は
		/// </summary>
		/// <returns>The equipped weapon category.</returns>
		/// <param name="_charaID">Character ID.</param>
		public static WeaponType GetCharaWeaponCategory( int _charaID )
		{
			CharacterDatabase charaDB = SingletonBehaviour<Database>.Instance.chara;
			DbCharacter dbChara = charaDB.GetDbData(_charaID);
			if( dbChara != null )
			{
				WeaponDatabase WepDB = SingletonBehaviour<Database>.Instance.weapon;
				// Reads the initial weapon from the character's base data, not what is currently
				// equipped.
				DbWeapon dbData = WepDB.GetDbData(dbChara.initial_weapon_id);
				if( dbData != null )
				{
					return (WeaponType)dbData.weapon_type;
				}
			}
			// 取れない場合はデフォルトのリボル
			return WeaponType.Revolver;
		}

		/// <summary>
		/// Unlike GetCharaWeaponCategory, non-weapon IDs and missing rows give Off instead of
		/// Revolver.
		/// </summary>
		public static WeaponType GetWeaponCategory( int _weaponID )
		{
			if (GetEquipType(_weaponID) == DyConst.EquipmentType.Weapon)
			{
				WeaponDatabase WepDB = SingletonBehaviour<Database>.Instance.weapon;
				DbWeapon dbData = WepDB.GetDbData(_weaponID);
				if (dbData != null)
				{
					return (WeaponType)dbData.weapon_type;
				}
			}
			// 取れない場合はOff
			return WeaponType.Off;
		}

		/// <summary>
		/// 装備の種類を返すメソッド
		/// </summary>
		/// <param name="_id">装備 ID</param>
		/// <returns>装備種類</returns>
		public static DyConst.EquipmentType GetEquipType( int _id )
		{
			// Maps item type to equipment type; Num marks anything that is not one of the four
			// equipment kinds.
			switch( DyConst.GetItemType( _id ) )
			{
				case DyConst.ItemType.Weapon:
					return DyConst.EquipmentType.Weapon;

				case DyConst.ItemType.Dress:
					return DyConst.EquipmentType.Dress;

				case DyConst.ItemType.Accessory:
					return DyConst.EquipmentType.Accessory;

				case DyConst.ItemType.Wing:
					return DyConst.EquipmentType.Wing;
			}

			return DyConst.EquipmentType.Num;
		}

		/// <summary>
		/// レベルで変化する装備情報を取得
		/// </summary>
		/// <param name="_id">装備 ID</param>
		/// <param name="_lv">レベル</param>
		/// <returns>EquipLvData</returns>
		public static EquipLvData GetEquipLvData( int _id, int _lv )
		{
			// Null for non-equipment IDs; weapon, dress and accessory data are cast to
			// EquipLvData, wing data is assigned directly.
			EquipLvData lvEquipData = null;

			switch( DyConst.GetItemType(_id) )
			{
				case DyConst.ItemType.Weapon:
					lvEquipData = (EquipLvData)SingletonBehaviour<Database>.Instance.weapon.GetLvData( _id, _lv );
					break;

				case DyConst.ItemType.Dress:
					lvEquipData = (EquipLvData)SingletonBehaviour<Database>.Instance.dress.GetLvData( _id, _lv );
					break;

				case DyConst.ItemType.Accessory:
					lvEquipData = (EquipLvData)SingletonBehaviour<Database>.Instance.accessory.GetLvData( _id, _lv );
					break;

				case DyConst.ItemType.Wing:
					lvEquipData = SingletonBehaviour<Database>.Instance.wing.GetLvData( _id, _lv );
					break;
			}

			return lvEquipData;
		}

		/// <summary>
		/// UIカメラを探す
		/// </summary>
		/// <returns></returns>
		public static Camera FindUICamera()
		{
			// Camera.allCameras lists only enabled cameras, so a disabled UI camera is not found;
			// the first exact name match wins.
			Camera[] cams = Camera.allCameras;
			foreach( Camera cam in cams )
			{
				if( cam.gameObject.name.Equals( "UI Camera" ) )
					return cam;
			}

			return null;
		}

		//------------------------------------------------------------------
		/// <summary>
		/// メニューの名称を返す
		/// </summary>
		/// <param name="menu">メニュータイプ</param>
		/// <returns>名称</returns>
		public static string GetMenuName( UIAssetManager.Type menu )
		{
			// Fixed labels for the training screens; any other menu gives an empty string.
			switch( menu )
			{
				case UIAssetManager.Type.TrainingRoot:
					return "トレーニング";

				case UIAssetManager.Type.TrainingCharacterSelect:
					return "キャラクター選択";

				case UIAssetManager.Type.TrainingSelect:
					return "トレーニング選択";

				case UIAssetManager.Type.TrainingSupportSelect:
					return "サポート選択";

				case UIAssetManager.Type.TrainingResult:
					return "リザルト";

				default:
				  return string.Empty;
			}
		}

		/// <summary>
		/// 装備売却TP取得
		/// </summary>
		/// <param name="_id">装備 ID</param>
		/// <returns>売却TP</returns>
		public static int GetSaleTP( int _id )
		{
			// Returns 0 for non-equipment IDs or missing rows; the jewel and material quantity
			// lookups below follow the same pattern.
			switch( DyUtility.GetEquipType( _id ) )
			{
				case DyConst.EquipmentType.Weapon:
					DbWeapon weapon = SingletonBehaviour<Database>.Instance.weapon.GetDbData( _id );
					if( weapon != null )
						return weapon.sale_TP;

					break;

				case DyConst.EquipmentType.Dress:
					DbCostume costume = SingletonBehaviour<Database>.Instance.dress.GetDbData( _id );
					if( costume != null )
						return costume.sale_TP;

					break;

				case DyConst.EquipmentType.Accessory:
					DbAccessory accessory = SingletonBehaviour<Database>.Instance.accessory.GetDbData( _id );
					if( accessory != null )
						return accessory.sale_TP;

					break;

				case DyConst.EquipmentType.Wing:
					DbWing wing = SingletonBehaviour<Database>.Instance.wing.GetDbData( _id );
					if( wing != null )
						return wing.sale_TP;

					break;
			}

			return 0;
		}

		/// <summary>
		/// 装備売却ジュエル取得
		/// </summary>
		/// <param name="_id">装備 ID</param>
		/// <returns>売却ジュエル</returns>
		public static int GetSaleJewel( int _id )
		{
			// Same table dispatch as GetSaleTP, reading sale_Jewel instead.
			switch( DyUtility.GetEquipType( _id ) )
			{
				case DyConst.EquipmentType.Weapon:
					DbWeapon weapon = SingletonBehaviour<Database>.Instance.weapon.GetDbData( _id );
					if( weapon != null )
						return weapon.sale_Jewel;

					break;

				case DyConst.EquipmentType.Dress:
					DbCostume costume = SingletonBehaviour<Database>.Instance.dress.GetDbData( _id );
					if( costume != null )
						return costume.sale_Jewel;

					break;

				case DyConst.EquipmentType.Accessory:
					DbAccessory accessory = SingletonBehaviour<Database>.Instance.accessory.GetDbData( _id );
					if( accessory != null )
						return accessory.sale_Jewel;

					break;

				case DyConst.EquipmentType.Wing:
					DbWing wing = SingletonBehaviour<Database>.Instance.wing.GetDbData( _id );
					if( wing != null )
						return wing.sale_Jewel;

					break;
			}

			return 0;
		}

		/// <summary>
		/// 装備売却の上位強化素材個数取得.
		/// </summary>
		/// <param name="_id">装備 ID</param>
		/// <returns>売却数</returns>
		public static int GetSaleHighRankExItemQuantity( int _id )
		{
			// Same dispatch again, reading the high-rank material count.
			switch( DyUtility.GetEquipType( _id ) )
			{
				case DyConst.EquipmentType.Weapon:
					DbWeapon weapon = SingletonBehaviour<Database>.Instance.weapon.GetDbData( _id );
					if( weapon != null )
						return weapon.sale_high_rank_item_quantity;

					break;

				case DyConst.EquipmentType.Dress:
					DbCostume costume = SingletonBehaviour<Database>.Instance.dress.GetDbData( _id );
					if( costume != null )
						return costume.sale_high_rank_item_quantity;

					break;

				case DyConst.EquipmentType.Accessory:
					DbAccessory accessory = SingletonBehaviour<Database>.Instance.accessory.GetDbData( _id );
					if( accessory != null )
						return accessory.sale_high_rank_item_quantity;

					break;

				case DyConst.EquipmentType.Wing:
					DbWing wing = SingletonBehaviour<Database>.Instance.wing.GetDbData( _id );
					if( wing != null )
						return wing.sale_high_rank_item_quantity;

					break;
			}

			return 0;
		}

		/// <summary>
		/// 装備売却の下位強化素材個数取得.
		/// </summary>
		/// <param name="_id">装備 ID</param>
		/// <returns>売却数</returns>
		public static int GetSaleLowRankExItemQuantity(int _id)
		{
			// Same dispatch again, reading the low-rank material count.
			switch (DyUtility.GetEquipType(_id))
			{
				case DyConst.EquipmentType.Weapon:
					DbWeapon weapon = SingletonBehaviour<Database>.Instance.weapon.GetDbData(_id);
					if (weapon != null)
						return weapon.sale_low_rank_item_quantity;

					break;

				case DyConst.EquipmentType.Dress:
					DbCostume costume = SingletonBehaviour<Database>.Instance.dress.GetDbData(_id);
					if (costume != null)
						return costume.sale_low_rank_item_quantity;
					
					break;

				case DyConst.EquipmentType.Accessory:
					DbAccessory accessory = SingletonBehaviour<Database>.Instance.accessory.GetDbData(_id);
					if (accessory != null)
						return accessory.sale_low_rank_item_quantity;
					
					break;

				case DyConst.EquipmentType.Wing:
					DbWing wing = SingletonBehaviour<Database>.Instance.wing.GetDbData(_id);
					if (wing != null)
						return wing.sale_low_rank_item_quantity;

					break;
			}

			return 0;
		}

		/// <summary>
		/// アイテム名を取得
		/// 0000001形式のIDを渡す
		/// </summary>
		/// <param name="_id">対象のID 0000001~0000010000</param>
		/// <return>アイテム名</return>
		public static string GetItemName( int id )
		{
			// Equipment takes its name from its table row; anything else, including equipment
			// whose row is missing, falls through to the item message bank.
			switch( DyUtility.GetEquipType( id ) )
			{
				case DyConst.EquipmentType.Weapon:
					DbWeapon weapon = SingletonBehaviour<Database>.Instance.weapon.GetDbData( id );
					if( weapon != null )
						return weapon.weapon_name;

					break;

				case DyConst.EquipmentType.Dress:
					DbCostume costume = SingletonBehaviour<Database>.Instance.dress.GetDbData( id );
					if( costume != null )
						return costume.costume_name;

					break;

				case DyConst.EquipmentType.Accessory:
					DbAccessory accessory = SingletonBehaviour<Database>.Instance.accessory.GetDbData( id );
					if( accessory != null )
						return accessory.accessory_name;

					break;

				case DyConst.EquipmentType.Wing:
					DbWing wing = SingletonBehaviour<Database>.Instance.wing.GetDbData( id );
					if( wing != null )
						return wing.wing_name;

					break;
			}

			// Seven-digit key: ID 42 reads "item_name_0000042".
			string k = "item_name_" + id.ToString( "D7" );

			return Singleton<MessageManager>.Instance.GetMessage( "item", k );
		}

		/// <summary>
		/// アイテム名(数量)を取得
		/// 0000001形式のIDを渡す
		/// </summary>
		/// <param name="_id">対象のID 0000001~0000010000</param>
		/// <return>アイテム名(数量)</return>
		public static string GetItemNameQuantity( int _id, int _quantity )
		{
			string itemName = GetItemName( _id );

			// A null or empty name gives an empty string whatever the quantity.
			if( !string.IsNullOrEmpty(itemName) )
			{
				// 2以上なら数量付きの名前にする.
				if( 1 < _quantity )
				{
					// Quantities of 2 or more use the item_num format with the name in {0} and the
					// count in {1}; 0 and 1 show the bare name.
					string txt_item_n_num = Singleton<MessageManager>.Instance.GetMessage( "common", "item_num" );
					return string.Format( txt_item_n_num, itemName, _quantity );
				}
				else
				{
					return itemName;
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// アイテムの説明を取得
		/// 0000001形式のIDを渡す
		/// </summary>
		/// <param name="_id">対象のID 0000001~0000010000</param>
		/// <return>アイテム説明</return>
		public static string GetItemDescription( int id )
		{
			// Same seven-digit key scheme as GetItemName, without any equipment table lookup.
			string k = "item_desc_" + id.ToString( "D7" );

			return Singleton<MessageManager>.Instance.GetMessage( "item", k );
		}

		/// <summary>
		/// ソート文字の取得
		/// </summary>
		/// <returns>The sort text.</returns>
		/// <param name="filterKey">Filter key.</param>
		/// <param name="sortKey">Sort key.</param>
		/// <param name="sortOrder">Sort order.</param>
		public static string GetSortText( DataConst.FilterKey filterKey, DataConst.SortKey sortKey, DataConst.SortOrder sortOrder )
		{
			string message = string.Empty;
			// The sort key label comes first, then the order label; keys not listed yield only the
			// order text, and unlisted orders add nothing.
			switch( sortKey )
			{
				case DataConst.SortKey.Level:
					message = "レベル ";
					break;

				case DataConst.SortKey.Attack:
					message = "攻撃力 ";
					break;

				case DataConst.SortKey.Defense:
					message = "防御力 ";
					break;

				case DataConst.SortKey.Evasion:
					message = "回避力 ";
					break;
			}

			switch( sortOrder )
			{
				case DataConst.SortOrder.Asc:
					message += "昇順";
					break;

				case DataConst.SortOrder.Desc:
					message += "降順";
					break;
			}

			return message;
		}

		/// <summary>
		/// 子オブジェクトのGraphicのRaycastTargetを変更する
		/// </summary>
		public static void SetEnableRaycastInChildrenGraphic( Transform root, bool isEnable )
		{
			if( root == null )
				return;
			
			// The true argument includes inactive objects, and Graphic components on the root
			// itself are changed too.
			Graphic[] grs = root.GetComponentsInChildren<Graphic>( true );
			for( int i = 0; i < grs.Length; i ++ )
			{
				grs[ i ].raycastTarget = isEnable;
			}
		}

		/// <summary>
		/// 子要素を取得する
		/// </summary>
		/// <param name="parent">親</param>
		/// <param name="name">子の名前</param>
		/// <param name="isRecursively">再帰的に</param>
		public static Transform Find( Transform parent, string name, bool isRecursively = true )
		{
			Transform find = null;
			// Direct children are checked first, so a direct match wins over a deeper match under
			// an earlier sibling; parent itself is never compared.
			for( int i = 0; i < parent.childCount; i ++ )
			{
				Transform child = parent.GetChild( i );
				if( child.name == name )
				{
					find = child;
					break;
				}
			}

			// Only then does the search go depth-first into each child in order, returning the
			// first hit.
			if( find == null && isRecursively )
			{
				for( int i = 0; i < parent.childCount; i ++ )
				{
					find = Find( parent.GetChild( i ), name, isRecursively );
					if( find != null )
						break;
				}
			}

			return find;
		}

		/// <summary>
		/// 親子関係を解除する
		/// </summary>
		/// <param name="parent">親対象</param>
		/// <param name="parentView">親対象View</param>
		/// <param name="child">子Trans対象</param>
		public static void RemoveParent( Transform parent, AbsoluteLayout parentView, Transform child )
		{
			if( parent == null )
				return;

			if( child == null )
				return;

			if( parentView == null )
				return;

			// All three arguments must be non-null, otherwise nothing happens.
			LayoutUGUIUtility.RemoveView( parent.gameObject, parentView, child.gameObject, true );
		}

		/// <summary>
		/// 親子関係設定
		/// </summary>
		/// <param name="parent">親対象</param>
		/// <param name="parentView">親対象View</param>
		/// <param name="child">子Trans対象</param>
		/// <param name="isCopyScale">親対象のスケールを子にコピーするか</param>
		public static void SetParent( Transform parent, AbsoluteLayout parentView, Transform child, bool isWorldPosStays = false, bool isCopyScale = false )
		{
			if( parent == null )
				return;

			if( child == null )
				return;

			if( parentView == null )
				return;

			// An existing parent only triggers a warning; the child is still added to the new
			// layout.
			if( child.parent != null )
				Debug.LogWarning( "already setted parent." );

			LayoutUGUIUtility.AddView( parent.gameObject, parentView, child.gameObject );

			// Copies the parent's local scale, not its world scale.
			if( isCopyScale )
				child.localScale = parent.localScale;

			RectTransform rectTransform = child as RectTransform;
			if( rectTransform != null )
			{
				// Anchors and pivot move to the top-left corner (0, 1) in normalized coordinates
				// while the anchoredPosition values are written back unchanged.
				rectTransform.anchorMin = new Vector2( 0.0f, 1.0f );	// 左上にする.
				rectTransform.anchorMax = rectTransform.anchorMin;
				rectTransform.pivot = rectTransform.anchorMin;			// 左上にする.
				rectTransform.anchoredPosition = new Vector2( rectTransform.anchoredPosition.x, rectTransform.anchoredPosition.y );
			}
		}

		/// <summary>
		/// 親子関係設定
		/// </summary>
		/// <param name="parent">親対象</param>
		/// <param name="child">子Trans対象</param>
		public static void SetParent( Transform parent, Transform child, bool isWorldPosStays = false )
		{
			if( parent == null )
				return;

			if( child == null )
				return;

			if( child.parent != null )
				Debug.LogWarning( "already setted parent." );

			// Plain Transform parenting; with isWorldPosStays false the local position, rotation
			// and scale values are kept as they are.
			child.SetParent( parent, isWorldPosStays );

			RectTransform rectTransform = child as RectTransform;
			if( rectTransform != null )
			{
				rectTransform.anchorMin = new Vector2( 0.0f, 1.0f );	// 左上にする.
				rectTransform.anchorMax = rectTransform.anchorMin;
				rectTransform.pivot = rectTransform.anchorMin;			// 左上にする.
				rectTransform.anchoredPosition = new Vector2( rectTransform.anchoredPosition.x, rectTransform.anchoredPosition.y );
			}
		}

		/// <summary>
		/// 指定したコンポーネントを検索
		/// </summary>
		/// <param name="target">対象のオブジェクト</param>
		/// <returns></returns>
		public static T GetComponentInChildrenAbs<T>( GameObject target ) where T : Behaviour
		{
			// Searches inactive objects and the target itself; the first result is returned, or
			// null when there is none.
			T[] components = target.GetComponentsInChildren<T>( true );
			if( 0 < components.Length )
				return components[ 0 ];

			return null;
		}

		/// <summary>
		/// 指定したゲームオブジェクトの親を探す
		/// </summary>
		/// <param name="target">探索対象のゲームオブジェクト</param>
		/// <param name="objName">探索するゲームオブジェクト名</param>
		/// <returns>見つかったゲームオブジェクト</returns>
		public static GameObject GetGameObjectParent( GameObject target, string objName )
		{
			if( target != null && objName != null )
			{
				string nameParam = objName;

				// The search starts at the parent, so the target's own name never matches; the
				// nearest ancestor with the name wins.
				Transform parentTransform = target.transform.parent;
				while( parentTransform != null )
				{
					string curName = parentTransform.name;
					if( curName == nameParam )
					{
						return parentTransform.gameObject;
					}

					parentTransform = parentTransform.parent;
				}
			}

			return null;
		}

		/// <summary>
		/// 指定オブジェクトが親の階層に存在するか？
		/// </summary>
		/// <param name="_hierarchyObj">存在確認対象の親階層オブジェクト</param>
		/// <param name="_target">判定のための指定オブジェクト</param>
		/// <returns></returns>
		public static bool IsExistHierarchy( Transform _hierarchyObj, Transform _target )
		{
			if( _hierarchyObj == null )
				return false;

			if( _target == null )
				return false;

			Transform root = _hierarchyObj.transform;

			return IsExistHierarchyRecursive(root, _target);
		}

		// ゲームオブジェクトツリーを再帰的にたどり、親子関係にあるか取得
		private static bool IsExistHierarchyRecursive(Transform _root, Transform _target )
		{
			// True when the target is the root itself or any descendant; the whole subtree is
			// searched depth-first.
			if( _root == _target)
			{
				return true;
			}

			int size = _root.childCount;
			for(int i = 0; i < size; ++i)
			{
				if( IsExistHierarchyRecursive(_root.GetChild(i).transform, _target) )
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// クエストタイプから文字列を取得
		/// </summary>
		public static string GetQuestTypeString(DyConst.QuestType type)
		{
			// Only values 0 to 9 are looked up in QUEST_TYPE_ID; any other value gives an empty
			// string.
			int typeIndex = (int)type;
			// 範囲チェック
			if( 0 <= typeIndex && typeIndex < 10 )
			{
				// テーブルに登録した文字列を返します.
				return DyConst.QUEST_TYPE_ID[typeIndex];
			}
			else
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// クエストタイプの列挙体の値を取得
		/// </summary>
		public static DyConst.QuestType GetQuestTypeEnum(string id)
		{
			for(int i = 0; i < DyConst.QUEST_TYPE_ID.Count; ++i)
			{
				// Exact, case-sensitive match; the matching index is cast to the enum, so the
				// table order must follow the enum order.
				if( DyConst.QUEST_TYPE_ID[i].Equals(id) )
				{
					return (DyConst.QuestType)i;
				}
			}
			return DyConst.QuestType.Illegal;
		}

		/// <summary>
		/// 難易度タイプから文字列を取得
		/// </summary>
		public static string GetDifficultyTypeString(DyConst.DifficultyType id)
		{
			// Only values 0 to 2 are looked up; any other value gives an empty string.
			int typeIndex = (int)id;
			// 範囲チェック
			if( 0 <= typeIndex && typeIndex < 3 )
			{
				// テーブルに登録した文字列を返します.
				return DyConst.DIFFICULTY_TYPE_ID[typeIndex];
			}
			else
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// 難易度タイプの列挙体の値を取得
		/// </summary>
		public static DyConst.DifficultyType GetDifficultyTypeEnum(string id)
		{
			for(int i = 0; i < DyConst.DIFFICULTY_TYPE_ID.Count; ++i)
			{
				if( DyConst.DIFFICULTY_TYPE_ID[i].Equals(id) )
				{
					return (DyConst.DifficultyType)i;
				}
			}
			// Illegal marks an unknown string, which TryParseAreaID treats as failure.
			return DyConst.DifficultyType.Illegal;
		}

		/// <summary>
		/// ステージIDを生成
		/// </summary>
		public static string GenerateStageID(int questType, int worldIndex, int stageIndex, int difficulty, int eventID )
		{
			//この設定にしておけばそのままPlayerPrefs.SetStringで使用可能になるっぽい
			return string.Format("{0}_{1:00}_{2:000}_{3}_{4:0000}", 
								 GetQuestTypeString((DyConst.QuestType)questType),
			                     worldIndex, 
								 stageIndex, 
								 GetDifficultyTypeString((DyConst.DifficultyType)difficulty),
			                     eventID);
		}
		/// <summary>
		/// エリアIDを生成
		/// </summary>
		public static string GenerateAreaID(int questType, int worldIndex, int stageIndex, int difficulty, int eventID, int areaIndex)
		{
			// Appends a two-digit area to the stage ID: with quest string Q and difficulty string
			// D, world 3, stage 12, event 5 and area 7 read "Q_03_012_D_0005_07".
			return string.Format("{0}_{1:00}", 
			                     GenerateStageID(questType,worldIndex,stageIndex,difficulty,eventID),	
			                     areaIndex);
		}

		/// <summary>
		/// エリアIDから解析する
		/// </summary>
		/// <param name="areaID">エリアID</param>
		/// <param name="questType"></param>
		/// <param name="worldIndex"></param>
		/// <param name="stageIndex"></param>
		/// <param name="difficulty"></param>
		/// <param name="areaIndex"></param>
		/// <param name="eventID"></param>
		/// <returns>完全一致ならTrue</returns>
		public static bool TryParseAreaID(string areaID, out int questType, out int worldIndex, out int stageIndex, out int difficulty, out int eventID, out int areaIndex)
		{
			// デフォルト値
			questType=11;
			// The outputs keep these preset values whenever parsing fails.
			difficulty=4;
			worldIndex=0;
			stageIndex=0;
			eventID=0;
			areaIndex=0;
			
			if( areaID == null )
				return false;
			
			string[] list = areaID.Split('_');
			// Exactly six underscore-separated parts are required, matching the GenerateAreaID
			// layout; a quest or difficulty string containing an underscore would change the
			// count.
			if(list.Length != 6)
			{
				return false;
			}
			// クエストタイプ解析.
			DyConst.QuestType questTypeEnum = DyUtility.GetQuestTypeEnum(list[0]);
			if(questTypeEnum == DyConst.QuestType.Illegal)
			{
				return false;
			}
			// ワールド番号解析
			int worldIndexInt = 0;
			// int.TryParse accepts the zero-padded parts, so "03" reads as 3.
			if( !int.TryParse(list[1], out worldIndexInt) )
			{
				return false;
			}
			// ステージ番号解析
			int stageIndexInt = 0;
			if( !int.TryParse(list[2], out stageIndexInt) )
			{
				return false;
			}
			// 難易度解析
			DyConst.DifficultyType difficultyEnum = DyUtility.GetDifficultyTypeEnum(list[3]);
			if(difficultyEnum == DyConst.DifficultyType.Illegal)
			{
				return false;
			}
			// イベントID
			int eventIDInt = 0;
			if(!int.TryParse(list[4], out eventIDInt))
			{
				return false;
			}
			// エリアインデックス解析
			int areaIndexInt = 0;
			if( !int.TryParse(list[5], out areaIndexInt) )
			{
				return false;
			}
			
			// All six outputs are assigned together, only after every part has parsed.
			questType	= (int)questTypeEnum;
			difficulty	= (int)difficultyEnum;
			worldIndex	= worldIndexInt;
			stageIndex	= stageIndexInt;
			eventID		= eventIDInt;
			areaIndex	= areaIndexInt;
			return true;
		}


		//------------------------------------------------------------------
		/// <summary>
		/// コンポーネントの子要素から最大値を割り出す( サイズ規定あり )
		/// </summary>
		public static Vector2 CalcBoundingSize( AbsoluteLayout root )
		{
			// 開始サイズを規定.
			Vector2 maxSize = new Vector2( root.Width * root.ScaleX, root.Height * root.ScaleY );

			// 大きさ比較するスケール.
			Vector2 scale = new Vector2( root.ScaleX, root.ScaleY );

			// Takes the per-axis maximum of the root's scaled size and each child's scaled size;
			// positions are ignored, so this is the largest extent, not a union of rectangles.
			for( int i = 0; i < root.viewCount; i ++ )
			{
				ViewBase view = root[ i ];

				// 子要素を比較( Layout用 && 子供を持つもの ).
				Vector2 calcSize = Vector2.zero;
				
				if( view is AbsoluteLayout )
				{
					// Child layouts recurse with the root's scale as the inherited factor.
					calcSize = CalcBoundingSize( view as AbsoluteLayout, scale );
				}
				else
				{
					calcSize = new Vector2( view.Width * view.ScaleX * scale.x, view.Height * view.ScaleY * scale.y );
				}

				// 大きさを比較して、保存.
				if( maxSize.x < calcSize.x ) maxSize.x = calcSize.x;
				if( maxSize.y < calcSize.y ) maxSize.y = calcSize.y;
			}

			// 結果を返す.
			return maxSize;
		}

		/// <summary>
		/// CalcBoundingSize用の再帰用.
		/// </summary>
		public static Vector2 CalcBoundingSize( AbsoluteLayout root, Vector2 propScale )
		{
			// 開始サイズを規定.
			Vector2 parentSize = new Vector2( root.Width * root.ScaleX * propScale.x, root.Height * root.ScaleY * propScale.y );

			// コンポーネント参照のサイズを自分自身のスケールを考慮して足しこむ.
			propScale.x *= root.ScaleX;
			// Vector2 is a struct, so this accumulated scale is a local copy and never changes the
			// caller's value. Example: a root of scale 1 holding a layout 80 wide with ScaleX 2
			// gives 160, and a 30-wide child inside it gives 30 × 1 × 2 = 60.
			propScale.y *= root.ScaleY;

			Vector2 maxSize = parentSize;

			for( int i = 0; i < root.viewCount; i ++ )
			{
				ViewBase view = root[ i ];

				// 子要素を比較( Layout用 && 子供を持つもの ).
				Vector2 calcSize = Vector2.zero;
				
				if( view is AbsoluteLayout )
				{
					calcSize = CalcBoundingSize( view as AbsoluteLayout, propScale );
				}
				else
				{
					calcSize = new Vector2( view.Width * view.ScaleX * propScale.x, 
											view.Height * view.ScaleY * propScale.y );
				}

				// 大きさを比較して、保存.
				if( maxSize.x < calcSize.x ) maxSize.x = calcSize.x;
				if( maxSize.y < calcSize.y ) maxSize.y = calcSize.y;
			}

			// 結果を返す.
			return maxSize;
		}


		//------------------------------------------------------------------
		/// <summary>
		/// 1始点から指定方向に幅を確保できる数を返す
		/// </summary>
		public static int CalcNumPerLine( RectTransform rect, DyConst.Direction dir, float size )
		{
			if( dir == DyConst.Direction.Horizontal )
			{
				// Truncating division: a width of 500 with size 120 gives 4.
				return ( int )( rect.sizeDelta.x / size );
			}
			else
			{
				return ( int )( rect.sizeDelta.y / size );
			}
		}

		/// <summary>
		/// クエストボタンのリソース番号を返す.
		/// </summary>
		/// <param name="_quest_type">クエスト種類</param>
		/// <param name="_event_id">イベント種類</param>
		/// <param name="_enable">利用可能か</param>
		/// <returns></returns>
		public static int GetQuestButtonResNo( DyConst.QuestType _quest_type, int _event_id, bool _enable )
		{
			// Normal quests give 0, character quests 1 when enabled and 0 otherwise, and every
			// other quest type returns the event ID.
			switch ( _quest_type )
			{
				case DyConst.QuestType.Normal:
					return 0;

				case DyConst.QuestType.Chara:
					return _enable ? 1 : 0;

				case DyConst.QuestType.Event:
					// 普通のイベントクエストです.
					return _event_id;

				default:
					return _event_id;
			}
		}

		/// <summary>
		/// サーバのURLを取得する
		/// </summary>
		/// <returns></returns>
		private static string GetServerDomain()
		{
			string url = AppEnv.GetActionRootUrl();
			// Removes every "mc/" occurrence from the action root URL.
			url = url.Replace("mc/", string.Empty );

			return url;
		}

		/// <summary>
		/// App名付きのURLを整える
		/// </summary>
		/// <returns></returns>
		private static string GetInfomationURLAddAppVersion( string _url )
		{
			string path = _url;
			int size = _url.Length;
			int hitIndex = _url.IndexOf("?");
			// Inserts the app version and a slash directly before the first '?' when it is not at
			// index 0: "a/info/?k=1" becomes "a/info/<version>/?k=1"; a URL without a query is
			// returned unchanged.
			if( 0 < hitIndex )
			{
				string part1 = _url.Substring( 0, hitIndex ); 
				// part2 starts with the '?' itself, so the query string is kept whole.
				string part2 = _url.Substring( hitIndex );
				path = part1+ LanbeTix.Platform.GetApplicationVersion()+"/"+part2;
			}
			return path;
		}

		/// <summary>
		/// お知らせのWeb表示のURLを取得する
		/// </summary>
		/// <returns></returns>
		public static string GetInfomationURL()
		{
			// Only the two information URLs get the version inserted; the gacha, credit, help and
			// student URLs below are plain concatenations.
			string path =  GetServerDomain() + NetController.infomationURL;
			path = GetInfomationURLAddAppVersion(path);
			return path;
		}


		/// <summary>
		/// お知らせのWeb表示のURLを取得する(タイトルから表示する方)
		/// </summary>
		/// <returns></returns>
		public static string GetInfomationTitleURL()
		{
			string path =  GetServerDomain() + NetController.infomationFromTitleURL;
			path = GetInfomationURLAddAppVersion(path);
			return path;
		}

		/// <summary>
		/// ガチャのWeb表示のURLを取得する
		/// </summary>
		/// <returns></returns>
		public static string GetGachaURL( int gachaID )
		{
			// Domain plus gacha path together form the format string, so gachaID fills its {0}.
			string path = string.Format( GetServerDomain() + NetController.gachaURL, gachaID );
			return path;
		}

		/// <summary>
		/// クレジットの確認のURLを取得する
		/// </summary>
		/// <returns></returns>
		public static string GetCreditURL()
		{
			// Plain concatenation of the domain and the NetController path.
			string path = GetServerDomain() + NetController.creditURL;
			return path;
		}

		/// <summary>
		/// ヘルプのURLを取得する
		/// </summary>
		/// <returns></returns>
		public static string GetHelpURL()
		{
			string path = GetServerDomain() + NetController.helpURL;
			return path;
		}

		/// <summary>
		/// 生徒手帳のURLを取得する
		/// </summary>
		/// <returns></returns>
		public static string GetStudentItemURL()
		{
			string path = GetServerDomain() + NetController.studentItemURL;
			return path;
		}

		/// <summary>
		/// 先生おススメルートのURLを取得する
		/// </summary>
		/// <returns></returns>
		public static string GetBigEventManualURL( int _eventID )
		{
			// Empty when the database or system data is not ready or no URL is configured;
			// otherwise the event ID fills {0} of the domain-prefixed pattern, as in the three
			// methods below.
			if (Database.Instance != null && Database.Instance.system != null)
			{
				SystemDatabase systemDB = Database.Instance.system;
                string url = Database.Instance.system.systemData.BigEventManualURL;
				if (!string.IsNullOrEmpty(url))
				{
					url = string.Format(GetServerDomain() + url, _eventID);
					return url;
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// バトルエントリー説明とビッグイベントは同じURL
		/// </summary>
		/// <returns></returns>
		public static string GetBigEventRewardPointURL(int _eventID)
		{
			if (Database.Instance != null && Database.Instance.system != null)
			{
				SystemDatabase systemDB = Database.Instance.system;
				string url = Database.Instance.system.systemData.BigEventRewardPoint;
				if (!string.IsNullOrEmpty(url))
				{
					url = string.Format(GetServerDomain() + url, _eventID);
					return url;
				}
			}

			return string.Empty;

		}

		/// <summary>
		/// ビッグイベント報酬一覧
		/// </summary>
		/// <returns></returns>
		public static string GetBigEventRewardRankURL(int _eventID)
		{
			if (Database.Instance != null && Database.Instance.system != null)
			{
				SystemDatabase systemDB = Database.Instance.system;
				string url = Database.Instance.system.systemData.BigEventRewardRank;
				if (!string.IsNullOrEmpty(url))
				{
					url = string.Format(GetServerDomain() + url, _eventID);
					return url;
				}
			}

			return string.Empty;

		}

		/// <summary>
		/// ビッグイベント交換説明のURLを取得する
		/// </summary>
		/// <returns></returns>
		public static string GetBigEventExchangeURL(int _eventID)
		{
			if (Database.Instance != null && Database.Instance.system != null)
			{
				SystemDatabase systemDB = Database.Instance.system;
				string url = Database.Instance.system.systemData.BigEventExchangeURL;
				if (!string.IsNullOrEmpty(url))
				{
					url = string.Format(GetServerDomain() + url, _eventID);
					return url;
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// サポートページを開く
		/// </summary>
		/// <returns></returns>
		public static string GetSupportURL()
		{
			UserData user = Database.Instance.user;
	
	        string path = NetController.contactURL;
	        string gameKbn = "game_kbn=0/";				// ゲーム区分固定
	        string account = string.Empty;
	        // A customer ID of 0 sends an empty account value.
	        if( user.customerID == 0 )
	        {
	            account = "account=/";
	        }else
	        {
	            account = "account=" + user.customerID.ToString() + "/";
	        }
	        string osKbn = "os_kbn=1/";					// OS区分固定(1:IOS)
	        string osVersion = "os_version=" + SystemInfo.operatingSystem + "/";
	        // The OS and device values come straight from Unity's SystemInfo and are inserted as
	        // they are.
	        string deviceNm = "device_nm=" + SystemInfo.deviceModel + "/";
	        string versionName = "app_ver=" + LanbeTix.Platform.GetApplicationVersion();
                                 
	        // Segments are joined with '/' after "/index/", giving
	        // contactURL/index/game_kbn=0/account=123/os_kbn=1/os_version=.../device_nm=.../app_ver=<version>,
	        // with no slash after the version.
	        path += "/index/"+gameKbn+account+osKbn+osVersion+deviceNm+versionName;
	
	        return path;
		}


		/// <summary>
		/// メンバー読み込みのキューを作成
		/// </summary>
		/// <param name="_charaID"></param>
		/// <param name="_ownerID"></param>
		/// <param name="_equipID"></param>
		/// <returns></returns>
		public static DyPlayerManager.CharaLoadInfo CreateLoadInfo( int _charaID, int _ownerID, int _equipID )
		{
			// Needs DyScene and its PlayerManager to exist.
			DyPlayerManager pm = DyScene.Instance.PlayerManager;
			// Snapshot of the character IDs of the players already held by the player manager.
			List<int> loadedIDs = new List<int>(pm.Count);

			for(int i = 0; i < pm.Count;++i)
			{
				loadedIDs.Add( pm.GetPlayerScriptBaseByIndex(i).CharacterID );
			}

			return CreateLoadInfo( _charaID, _ownerID, _equipID, loadedIDs );
		}

		/// <summary>
		/// メンバー読み込みのキューを作成
		/// </summary>
		/// <param name="_charaID"></param>
		/// <param name="_ownerID"></param>
		/// <param name="_equipID"></param>
		/// <param name="_loadedIDs">ロード済みのキャラIDリスト</param>
		/// <returns></returns>
		public static DyPlayerManager.CharaLoadInfo CreateLoadInfo( int _charaID, int _ownerID, int _equipID, List<int> _loadedIDs )
		{
			DyPlayerManager.CharaLoadInfo ret = new DyPlayerManager.CharaLoadInfo();
			ret.charaId		= _charaID;
			ret.ownerId		= _ownerID;

			// With a loaded list the ID is moved to a free value through GetUniquePlayerCharaID; a
			// null list keeps the raw ID.
			if( _loadedIDs != null )
			{
				// ロードしようとしたキャラクターが既にロード済みの場合はID使い回しでどかす.
				ret.charaId	= GetUniquePlayerCharaID(ret.charaId, _loadedIDs );
			}

			// A weapon or dress ID fills that slot with level 1; accessory, wing and other IDs
			// leave the load info without equipment.
			switch( DyUtility.GetEquipType( _equipID ) )
			{
				case DyConst.EquipmentType.Weapon:
				ret.weaponId = _equipID;
                ret.weaponLv = 1;	// ダミー
				break;

				case DyConst.EquipmentType.Dress:
				ret.costumeId = _equipID;
                ret.costumeLv = 1;	// ダミー
				break;

				case DyConst.EquipmentType.Accessory:
				break;

				case DyConst.EquipmentType.Wing:
				break;
			}

			return ret;
		}

		/// <summary>
		/// プレイヤーMember.xx専用ID計算
		/// Member.xxに設定はミスですが、先方との作業の整合性を保つためにしています.
		/// </summary>
		/// <returns></returns>
		public static int GetUniquePlayerCharaID( int _charaID, List<int> _loadedIDs )
		{
			// The requested ID is returned unchanged when it is not in the list.
			int uniqueID = _charaID;
			while( true )
			{	
				bool exist = false;
				for( int i = 0; i < _loadedIDs.Count; ++i )
				{
					if( uniqueID == _loadedIDs[i] )
					{
						// A taken ID is raised by 100 and the scan starts over from the beginning:
						// 5 with loaded {5, 105} gives 205.
						uniqueID += 100;
						exist = true;
						break;
					}
				}   
		
				if( !exist )
				{
					break;
				}
			}

			return uniqueID;
		}

	}
}
