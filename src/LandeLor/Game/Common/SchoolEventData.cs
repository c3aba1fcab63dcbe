/*
 * Holds one school event's master settings and decides whether the event may trigger. SetFromDB
 * copies the scalar columns of a DbEventSetting row and splits the album field into album and
 * episode IDs. It turns short-name strings into Character.Enum arrays through the static lookup
 * tables, and parses the trigger string into a Terms object. Triggering runs in two passes.
 * IsMeetTermsFirst checks the period, the time slot and Terms.IsMeet, which appends the event's
 * event-clear IDs to the caller's list; IsMeetTermsSecond then tests each event-clear rule against
 * that list. IsMatchGroup separately tests a group's activity, place, size, members, conditions
 * and states, and SortCompare orders events for sorting.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using LandeLor.Game.Menu;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// スクールイベントデータ-class.
	/// </summary>
	[Serializable]
	public class SchoolEventData
	{
		/// <summary>
		/// Tiebreaker in SortCompare: among equal priorities, lower IDs sort first.
		/// </summary>
		public int						ID;
		/// <summary>
		/// Higher values sort earlier in SortCompare.
		/// </summary>
		public int						priority;
		/// <summary>
		/// Unix time; IsMeetTermsFirst passes it with closeDate and the current Unix time to
		/// Utility.IsWithinPeriod.
		/// </summary>
		public long						openDate;
		public long						closeDate;
		public string					titleLabel;
		/// <summary>
		/// Null when the main-character column is empty or starts with NG_. When set and main
		/// checking is requested, every group member must appear here.
		/// </summary>
		public Character.Enum[]			mainCharacterList;
		/// <summary>
		/// Left unset unless the main-character column contains NG_. Any group member found here
		/// rejects the group.
		/// </summary>
		public Character.Enum[]			ngCharacterList;
		/// <summary>
		/// The characters the event needs; isValid is false when this is null or empty.
		/// IsMatchGroup reads its Length without a null check.
		/// </summary>
		public Character.Enum[]			characterList;
		public Character.Enum[]			battleMember;
		public DyConst.eTime			time;
		public DyConst.ePlace			place;
		public Terms					termsTrigger;
		public ParameterChange			paramChange;
		/// <summary>
		/// Stays -1, as does episodeID, unless the album column splits into at least two underscore
		/// parts.
		/// </summary>
		public int						albumID;
		public int						episodeID;
		/// <summary>
		/// Chooses how IsMatchGroup compares group size with characterList and whether each listed
		/// character must be present.
		/// </summary>
		public eMemberMatch				memberMatch;
		/// <summary>
		/// In IsMatchGroup, only Group turns on the place test.
		/// </summary>
		public ePlaceMatch				placeMatch;
		public bool						isDisableTapEvent;
		public DyConst.eFriendEventResultType	evResType;
		public int						attribute;

		/// <summary>
		/// Each value is the index of its symbol in s_compare, so GetCompare depends on both
		/// keeping the same order.
		/// </summary>
		public enum eCompare
		{
			Equal = 0,
			Greater = 1,
			Less = 2,
			EqualGreater = 3,
			EqualLess = 4,
		}

		/// <summary>
		/// Each flag is 1 shifted by the index of its label in s_eventType. For example, the label
		/// at index 6 yields 64, PvPNormal, so both lists must keep the same order.
		/// </summary>
		[Flags]
		public enum eEventType
		{
			Normal = 1,
			Active = 2,
			Summer2016 = 4,
			Halloween2016 = 8,
			Christmas2016 = 16,
			Valentine2017 = 32,
			PvPNormal = 64,
			PvPWin = 128,
			PvPLose = 256,
			Sakura2017 = 512,
			RPG2017 = 1024,
			NabeWars2017 = 2048,
			Wedding2017 = 4096,
		}

		/// <summary>
		/// Perfect and Count need an exact group size, Include needs at least that many members,
		/// and MaxCount needs at most that many. Only Perfect and Include also require every listed
		/// character to be present.
		/// </summary>
		public enum eMemberMatch
		{
			Perfect = 0,
			Include = 1,
			Count = 2,
			MaxCount = 3,
		}

		public enum ePlaceMatch
		{
			DB = 0,
			Group = 1,
		}

		/// <summary>
		/// A fromChara-to-toChara friendly value compared with value. Terms uses it as a
		/// requirement; ParameterChange stores it as data.
		/// </summary>
		[Serializable]
		public class StateFriendly
		{
			public Character.Enum	fromChara;
			public Character.Enum	toChara;
			public eCompare			compare;
			public float			value;
		}

		[Serializable]
		public class StateParameter
		{
			public Character.Enum	chara;
			public eCompare			compare;
			public float			value;
		}

		[Serializable]
		public class CharacterCondition
		{
			public Character.Enum				chara;
			public DyConst.Condition			value;

			/// <summary>
			/// A null entry counts as not matching. Otherwise the character must be in attendance
			/// and have exactly this condition.
			/// </summary>
			public bool IsMatch(CharacterData cd)
			{
				if (cd == null)
				{
					return false;
				}

				return cd.IsAttendance && cd.condition == this.value;
			}

			/// <summary>
			/// Passes chara, the optional member list and the per-character overload above as the
			/// predicate to cdb.IsMatch, which decides how they combine.
			/// </summary>
			public bool IsMatch(CharacterDatabase cdb, List<int> member=null)
			{
				return cdb.IsMatch(this.chara, member, IsMatch);
			}
		}

		[Serializable]
		public class CharacterState
		{
			public Character.Enum				chara;
			public DyConst.CharacterState		value;

			/// <summary>
			/// Same rule as CharacterCondition, applied to state instead of condition.
			/// </summary>
			public bool IsMatch(CharacterData cd)
			{
				if (cd == null)
				{
					return false;
				}

				return cd.IsAttendance && cd.state == this.value;
			}

			/// <summary>
			/// Delegates to cdb.IsMatch with the per-character overload as the predicate; the
			/// group's member IDs are passed when given.
			/// </summary>
			public bool IsMatch(CharacterDatabase cdb, List<int> member=null)
			{
				return cdb.IsMatch(this.chara, member, IsMatch);
			}

		}

		[Serializable]
		public class EventClear
		{
			/// <summary>
			/// With isClear false, the ID must be absent from the list checked in the second pass;
			/// with true, it must be present.
			/// </summary>
			public int		eventID;
			public bool		isClear;
		}

		[Serializable]
		public class QuestClear
		{
			public int		worldIdx;
			public int		stageIdx;
			public int		areaIdx;
		}

		/// <summary>
		/// Maps the short names used in master strings to characters. Lookups use the indexer, so a
		/// name not listed throws KeyNotFoundException and stops the parse.
		/// </summary>
		private static Dictionary<string, Character.Enum>	s_dicCharacterShortName = new Dictionary<string, Character.Enum>()
			{
				{"学代", Character.Enum.LGD },
				{"良い", Character.Enum.YOI },
				{"クー", Character.Enum.COD },
				{"ボー", Character.Enum.BOY },
				{"お姉", Character.Enum.ONE },
				{"あわ", Character.Enum.AWA },
				{"特殊", Character.Enum.TOK },
				{"アホ", Character.Enum.AHO },
				{"剣士", Character.Enum.KEN },
				{"清純", Character.Enum.SEI },
				{"褐色", Character.Enum.ODE },
				{"眼鏡", Character.Enum.MEG },
				{"和服", Character.Enum.WAF },
				{"猫娘", Character.Enum.NEK },
				{"貧乏", Character.Enum.BIN },
				{"双姉", Character.Enum.FUA },
				{"双妹", Character.Enum.FUI },
				{"ヤン", Character.Enum.YAN },
				{"おた", Character.Enum.OTA },
				{"熱血", Character.Enum.NET },
				{"姫様", Character.Enum.HIM },
				{"お猿", Character.Enum.MON },
				{"執事", Character.Enum.BTL },
				{"フラ", Character.Enum.FRA },

				{"誰か", Character.Enum.Any },
				{"空き", Character.Enum.Empty },
			};

		/// <summary>
		/// GetCharacterCondition adds 1 to a label's position, so the first label becomes condition
		/// value 1. An unlisted label gives 0.
		/// </summary>
		private static string[] s_characterCondition = new string[]
			{
				"通常",
				"疲労",
				"疲労困憊",
				"ダウン",
				"ハイ",
			};

		/// <summary>
		/// A label's position is used directly as the DyConst.CharacterState value.
		/// </summary>
		private static string[] s_characterState = new string[]
			{
				"通常",
				"落胆",
			};

		/// <summary>
		/// Positions match eCompare; for example, "≧" at index 3 becomes EqualGreater.
		/// </summary>
		private static string[] s_compare = new string[]
			{
				"＝",
				"＞",
				"＜",
				"≧",
				"≦",
			};

		/// <summary>
		/// GetEventType turns position n into the flag 1 &lt;&lt; n.
		/// </summary>
		private static string[] s_eventType = new string[]
			{
				"通常",
				"アクティブ",
				"夏イベント2016",
				"ハロウィン2016",
				"クリスマス2016",
				"バレンタイン2017",
				"PvP通常",
				"PvP勝利",
				"PvP敗北",
				"花見2017",
				"RPG2017",
				"センゴク鍋2017",
				"純白花嫁2017",
			};

		private static bool IsActiveEventType(eEventType evType)
		{
			// True when the Active bit is set, whatever other bits are also set.
			return (evType & eEventType.Active) > 0;
		}


		/// <summary>
		/// アクティブなイベントか.
		/// </summary>
		/// <returns><c>true</c>, if active event type was ised, <c>false</c> otherwise.</returns>
		public bool IsActiveEventType()
		{
			return IsActiveEventType(termsTrigger.eventType);
		}

		/// <summary>
		/// 強制発動イベントかどうか.
		/// </summary>
		/// <value><c>true</c> if this instance is force; otherwise, <c>false</c>.</value>
		public bool isForce {
			get{
				// Set when the trigger string contains the 自動 token.
				return termsTrigger.isAuto;
			}
		}

		public bool isValid {
			get {
				return characterList != null && 0 < characterList.Length;
			}
		}

		public bool isPvP {
			get {
				// True if any one of the three PvP bits is set.
				return (termsTrigger.eventType & (eEventType.PvPNormal | eEventType.PvPWin | eEventType.PvPLose)) > 0;
			}
		}

		/// <summary>
		/// 条件を満たしているか.
		/// </summary>
		/// <returns><c>true</c>, if met terms first was ised, <c>false</c> otherwise.</returns>
		/// <param name="cdb">Cdb.</param>
		/// <param name="sdb">Sdb.</param>
		/// <param name="eventType">Event type.</param>
		public bool IsMeetTermsFirst(CharacterDatabase cdb, SchoolDatabase sdb, UserData user, DyConst.eTime currentTime, eEventType eventType, ref List<int> eventIDs)
		{
			// Rejects outside the open period first, before Terms.IsMeet, so the ID list and the
			// random roll are not touched.
			long now = Utility.GetCurrentUnixTime();
			if (!Utility.IsWithinPeriod(now, openDate, closeDate))
			{
				return false;
			}
			// NONE accepts any time slot; otherwise the slot must equal currentTime.
			if (this.time != DyConst.eTime.NONE && this.time != currentTime)
			{
				return false;
			}
			// On success this has appended this event's event-clear IDs to eventIDs.
			return this.termsTrigger.IsMeet(cdb, sdb, user, eventType, ref eventIDs);
		}

		/// <summary>
		/// 条件を満たしているか.
		/// </summary>
		/// <returns><c>true</c>, if met terms second was ised, <c>false</c> otherwise.</returns>
		public bool IsMeetTermsSecond(List<int> eventIDs)
		{
			// Uses the list built by IsMeetTermsFirst calls. Each event-clear rule passes only
			// when the presence of its ID equals its isClear flag.
			return this.termsTrigger.IsMeet(eventIDs);
		}

		/// <summary>
		/// ソート用関数(プライオリティが降順).
		/// </summary>
		/// <returns>The compare.</returns>
		/// <param name="a">比較対象A.</param>
		/// <param name="b">比較対象B.</param>
		public static int SortCompare(SchoolEventData a, SchoolEventData b)
		{
			// Descending priority. For example, a.priority 5 and b.priority 3 give 3 - 5 = -2, so
			// a sorts first. Equal priorities fall back to ascending ID.
			int ret = b.priority - a.priority;
			if (ret == 0)
			{
				ret = a.ID - b.ID;// マスタ登録順にする
			}
			return ret;
		}

		private static bool IsCompare(float value0, eCompare compare, float value1)
		{
			// An eCompare value outside the five cases leaves the result false.
			bool ret = false;
			switch(compare)
			{
			case eCompare.Equal:
				// Equality tolerates float rounding through Mathf.Approximately rather than using
				// ==.
				ret = Mathf.Approximately(value0, value1);
				break;
			case eCompare.Greater:
				ret = value0 > value1;
				break;
			case eCompare.Less:
				ret = value0 < value1;
				break;
			case eCompare.EqualGreater:
				ret = value0 >= value1;
				break;
			case eCompare.EqualLess:
				ret = value0 <= value1;
				break;
			}
			return ret;
		}

		/// <summary>
		/// 一人づつ.
		/// </summary>
		/// <returns><c>true</c>, if match first group was ised, <c>false</c> otherwise.</returns>
		/// <param name="cdb">Cdb.</param>
		/// <param name="sdb">Sdb.</param>
		/// <param name="charaList">Chara list.</param>
		public bool IsMatchFirstGroup(CharacterDatabase cdb, SchoolDatabase sdb, List<int> charaList)
		{
			// 必ず登場するキャラ群.
			for(int i=0;i<this.characterList.Length;i++)
			{
				// Every character in characterList must be in charaList; extra entries in
				// charaList are allowed.
				if (!charaList.Contains((int)this.characterList[i]))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// グループとの条件判定.
		/// </summary>
		/// <returns><c>true</c>, if match group was ised, <c>false</c> otherwise.</returns>
		/// <param name="cdb">Cdb.</param>
		public bool IsMatchGroup(CharacterDatabase cdb, DyGroupSetting.GroupState group, bool isMainCharaCheck)
		{
			// Active events match only active groups, and non-active events match only non-active
			// groups.
			bool isActiveEvent = IsActiveEventType(this.termsTrigger.eventType);
			if (group.IsActiveEvent != isActiveEvent)
			{
				return false;
			}

			// The place test applies only with placeMatch Group and a place other than NONE.
			if (this.placeMatch == SchoolEventData.ePlaceMatch.Group &&
				this.place != DyConst.ePlace.NONE &&
				group.Place != this.place)
			{
				return false;
			}

			// A group with no members skips every size rule.
			if (group.Member.Count > 0)
			{
				if (this.memberMatch == eMemberMatch.Perfect || this.memberMatch == eMemberMatch.Count)	// 完全一致|個数
				{
					if (group.Member.Count != this.characterList.Length)
					{
						return false;
					}
				}
				else if (this.memberMatch == eMemberMatch.Include)	// 含む
				{
					if (group.Member.Count < this.characterList.Length)
					{
						return false;
					}
				}
				else if (this.memberMatch == eMemberMatch.MaxCount)	// 最大
				{
					// For example, with three listed characters, groups of 2 or 3 pass and groups
					// of 1 or 4 fail. With one listed character, a group of 1 passes.
					if (group.Member.Count > this.characterList.Length ||
						(group.Member.Count <= 1 && this.characterList.Length > 1))
					{
						return false;
					}
				}
			}

			// The reverse direction of the characterList test: every group member must be one of
			// the main characters. A null list or a false flag skips this.
			if (this.mainCharacterList != null && isMainCharaCheck)// メインキャラ必要な場合
			{
				for(int i=0;i<group.Member.Count;i++)
				{
					Character.Enum charId = (Character.Enum)group.Member[i];
					if (!this.mainCharacterList.Contains(charId))
					{
						return false;
					}
				}
			}
			if (this.ngCharacterList != null)// NGキャラ
			{
				for(int i=0;i<group.Member.Count;i++)
				{
					Character.Enum charId = (Character.Enum)group.Member[i];
					if (this.ngCharacterList.Contains(charId))
					{
						return false;
					}
				}
			}

			// Count and MaxCount compare sizes only. Perfect and Include also need each listed
			// character to be in the group.
			if (this.memberMatch != eMemberMatch.Count &&
				this.memberMatch != eMemberMatch.MaxCount)
			{
				for (int i=0; i<this.characterList.Length; i++)
				{
					int id = (int)this.characterList[i];
					if (!group.Member.Contains(id))
					{
						return false;
					}
				}
			}

			// Conditions and states are checked against this group's members, not the whole
			// database.
			for (int i=0; i<this.termsTrigger.condition.Length; i++)
			{
				var cond = this.termsTrigger.condition[i];
				if (!cond.IsMatch(cdb, group.Member))
				{
					return false;
				}
			}
			for (int i=0; i<this.termsTrigger.state.Length; i++)
			{
				var state = this.termsTrigger.state[i];
				if(!state.IsMatch(cdb, group.Member))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// DBから.
		/// </summary>
		/// <param name="db">Db.</param>
		public void SetFromDB(DbEventSetting db)
		{
			// termsTrigger is built from the trigger string only after all columns are copied. A
			// parse error there throws out of this method with the fields already assigned.
			this.ID = db.Id;
			this.priority = db.Priority;
			this.openDate = db.OpenDate;
			this.closeDate = db.CloseDate;
			this.time = (DyConst.eTime)db.Time;
			this.place = (DyConst.ePlace)db.Place;
			this.memberMatch = (eMemberMatch)db.MemberMatch;
			this.placeMatch = (ePlaceMatch)db.PlaceMatch;
			// Only the value 1 disables tap events; any other value leaves them enabled.
			this.isDisableTapEvent = db.DisableTapEvent == 1;
			this.evResType = (DyConst.eFriendEventResultType)db.ResultDispType;	// スクールイベント結果のアイコン表示タイプ
			this.attribute = db.Attribute;	// イベント内部で使用するフラグ.

			// For example, "12_3" yields album 12 and episode 3. A part that fails to parse
			// becomes 0 through TryParse; fewer than two parts keeps both IDs at -1.
			this.albumID = -1;
			this.episodeID = -1;
			if (!string.IsNullOrEmpty(db.AlbumID))
			{
				string[] squ = db.AlbumID.Split('_');
				if (2 <= squ.Length)
				{
					int.TryParse(squ[0], out this.albumID);
					int.TryParse(squ[1], out this.episodeID);
				}
			}

			// 働いてる人.主キャラ.
			GetMainAndNGCharacterList(db.MainCharaList);

			// 出演キャラ.
			this.characterList = GetCharacterList(db.CharaList);

			// 来ている人.負けた後も来ている人.戦闘にいるキャラクター.
			this.battleMember = GetCharacterList(db.BattleMember);

			// 発動条件生成
			this.termsTrigger = new Terms(db.TermsTrigger);
		}

		private static Character.Enum[] GetCharacterList(string param)
		{
			// Returns null rather than an empty array for null or empty input, so callers must
			// handle null.
			if (string.IsNullOrEmpty(param))
			{
				return null;
			}
			// Splits on commas and drops empty entries, so "学代,,良い" gives two characters.
			string[] squ = param.Split(new string[]{","}, System.StringSplitOptions.RemoveEmptyEntries);
			Character.Enum[] charIDs = new Character.Enum[squ.Length];
			for (int i = 0; i < squ.Length; i++)
			{
				charIDs[i] = GetCharacterFromShortName(squ[i]);
			}
			return charIDs;
		}

		private static Character.Enum GetCharacterFromShortName(string shortName)
		{
			// Throws KeyNotFoundException for a name not in the table.
			var ret = s_dicCharacterShortName[shortName];
			return ret;
		}

		private static StateFriendly CreateStateFriendly(string[] param)
		{
			// Expects at least five underscore parts: the tag, source, target, compare symbol and
			// value. Index 0 (the tag) is not read here.
			return new StateFriendly()
			{
				fromChara = GetCharacterFromShortName(param[1]),
				toChara = GetCharacterFromShortName(param[2]),
				compare = GetCompare(param[3]),
				value = float.Parse(param[4]),
			};
		}

		/// <summary>
		/// Swaps source and target but keeps the comparison and value, so a 両 token sets the same
		/// rule in both directions.
		/// </summary>
		private static StateFriendly CreateStateFriendlyInverse(StateFriendly sf)
		{
			return new StateFriendly()
			{
				fromChara = sf.toChara,
				toChara = sf.fromChara,
				compare = sf.compare,
				value = sf.value,
			};
		}

		private static DyConst.Condition GetCharacterCondition(string str)
		{
			// The +1 offset means the first label maps to condition 1.
			var ret = (DyConst.Condition)(System.Array.IndexOf(s_characterCondition, str)+1);
			return ret;
		}
		private static DyConst.CharacterState GetCharacterState(string str)
		{
			var ret = (DyConst.CharacterState)System.Array.IndexOf(s_characterState, str);
			return ret;
		}
		private static eCompare GetCompare(string str)
		{
			var ret = (eCompare)System.Array.IndexOf(s_compare, str);
			return ret;
		}
		public static eEventType GetEventType(string str)
		{
			int value = System.Array.IndexOf(s_eventType, str);
			// For example, "PvP勝利" at index 7 gives 1 << 7 = 128, PvPWin.
			var ret = (eEventType)(1 << value);
			return ret;
		}

		/// <summary>
		/// 主キャラとNGキャラの取得.
		/// </summary>
		/// <param name="str">Str.</param>
		private void GetMainAndNGCharacterList(string str)
		{
			// Text before "NG_" is the comma-separated main list; the text after it is an
			// underscore-separated NG list. For example, "学代,良いNG_アホ_猫娘" gives main [LGD, YOI] and
			// NG [AHO, NEK]. The input must not be null.
			string mainStr = null;
			if (str.Contains("NG_"))
			{
				string[] squ = str.Split(new string[]{"NG_"}, System.StringSplitOptions.None);
				mainStr = squ[0];
				// Only the part after the first NG_ is read; any later NG_ sections are ignored.
				string[] ngSqu = squ[1].Split('_');
				this.ngCharacterList = new Character.Enum[ngSqu.Length];
				for (int i = 0; i < ngSqu.Length; i++)
				{
					this.ngCharacterList[i] = GetCharacterFromShortName(ngSqu[i]);
				}
			}
			else
			{
				// With no NG_ section, ngCharacterList keeps whatever value it already had.
				mainStr = str;
			}
			this.mainCharacterList = GetCharacterList(mainStr);
		}


		[Serializable]
		public class Terms
		{
			/// <summary>
			/// After construction, character, level, friendly, condition, state and eventClear are
			/// never null; userLevel and questClear stay null unless their tokens appear.
			/// </summary>
			public Character.Enum[]				character;
			public StateParameter[]				level;
			public StateParameter				userLevel;
			public StateFriendly[]				friendly;
			public CharacterCondition[]			condition;
			public CharacterState[]				state;
			public EventClear[]					eventClear;
			public QuestClear					questClear;
			public eEventType					eventType;
			public float						randomRate;
			public bool							isAuto;
			public bool							isInvalid;

			/// <summary>
			/// Drops newlines, then splits on commas. Each token is split on underscores, and its
			/// first part selects the rule kind; tokens with any other tag are ignored.
			/// </summary>
			public Terms(string termsStr)
			{
				// 配列に格納するよ.
				string[] arrTerms = termsStr.Replace("\n",string.Empty).Split(',');
				// Capacity is doubled because one 両 token adds two entries.
				List<StateFriendly>			friendlyList	= new List<StateFriendly>(arrTerms.Length*2);
				List<StateParameter>		levelList		= new List<StateParameter>(arrTerms.Length);
				List<EventClear>			eventClearList	= new List<EventClear>(arrTerms.Length);
				List<CharacterCondition>	conditionList	= new List<CharacterCondition>(arrTerms.Length);
				List<CharacterState>		stateList		= new List<CharacterState>(arrTerms.Length);

				// Defaults: without a 分類 token the event is Normal, and a negative randomRate
				// skips the random roll.
				this.eventType = eEventType.Normal;
				this.randomRate = -1f;

				for(int i=0;i<arrTerms.Length;i++)
				{
					if (arrTerms[i].Equals("無効"))
					{
						this.isInvalid = true;
					}
					else if (arrTerms[i].Equals("自動"))
					{
						this.isAuto = true;
					}
					else
					{
						string[] split = arrTerms[i].Split('_');
						if (split[0].Equals("キャラ"))
						{
							// A later キャラ token replaces the earlier list instead of extending it.
							this.character = new Character.Enum[split.Length-1];
							for (int j=1;j<split.Length;j++)
							{
								this.character[j-1] = GetCharacterFromShortName(split[j]);
							}
						}
						else if (split[0].StartsWith("友好"))// 友好関係.
						{
							StateFriendly sf = CreateStateFriendly(split);
							friendlyList.Add(sf);
							// For example, 友好両_学代_良い_＞_50 adds both LGD-to-YOI and YOI-to-LGD
							// rules.
							if (split[0].Equals("友好両"))
							{
								StateFriendly sf2 = CreateStateFriendlyInverse(sf);
								friendlyList.Add(sf2);
							}
						}
						else if (split[0].Equals("コン"))
						{
							CharacterCondition cc = new CharacterCondition();
							cc.chara	= GetCharacterFromShortName(split[1]);
							cc.value	= GetCharacterCondition(split[2]);
							conditionList.Add(cc);
						}
						else if (split[0].Equals("状態"))
						{
							CharacterState cs = new CharacterState();
							cs.chara	= GetCharacterFromShortName(split[1]);
							cs.value	= GetCharacterState(split[2]);
							// NORMAL entries are not stored, so they add no requirement.
							if (cs.value != DyConst.CharacterState.NORMAL)// 通常のときはいらねー.
							{
								stateList.Add(cs);
							}
						}
						else if (split[0].Equals("Lv"))
						{
							StateParameter sp = new StateParameter();
							sp.chara	= GetCharacterFromShortName(split[1]);
							sp.compare	= GetCompare(split[2]);
							// Parsed as a float; IsMeet rounds it to the nearest int before
							// comparing.
							sp.value	= float.Parse(split[3]);
							levelList.Add(sp);
						}
						else if (split[0].Equals("ULv"))
						{
							StateParameter sp = new StateParameter();
							sp.compare	= GetCompare(split[1]);
							sp.value	= float.Parse(split[2]);
							this.userLevel = sp;
						}
						else if (split[0].StartsWith("イベ"))
						{
							EventClear ec	= new EventClear();
							ec.eventID		= int.Parse(split[1]);
							// イベ前 requires the event to be absent from the list. Any other tag
							// starting with イベ requires it to be present.
							if (split[0].Equals("イベ前"))
							{
								ec.isClear	= false;
							}
							else
							{
								ec.isClear	= true;
							}
							eventClearList.Add(ec);
						}
						else if (split[0].Equals("クエ"))
						{
							QuestClear qc = new QuestClear();
							qc.worldIdx	= int.Parse(split[1]);
							qc.stageIdx	= int.Parse(split[2]);
							qc.areaIdx	= int.Parse(split[3]);
							this.questClear = qc;
						}
						else if (split[0].Equals("分類"))
						{
							// Clears the default Normal, then ORs together the flag of each listed
							// label.
							this.eventType = 0;
							for(int j=1;j<split.Length;j++)
							{
								this.eventType |= GetEventType(split[j]);
							}
						}
						else if (split[0].Equals("確率"))
						{
							// A percentage checked against a roll in IsMeet.
							float num	= float.Parse(split[1]);
							this.randomRate = num;
						}
					}
				}
				// Empty arrays replace nulls so that IsMeet can loop over them without null
				// checks.
				if (this.character == null)
				{
					this.character = new Character.Enum[0];
				}
				if (0 < friendlyList.Count)
				{
					this.friendly = friendlyList.ToArray();
				}
				else
				{
					this.friendly = new StateFriendly[0];
				}
				if (0 < levelList.Count)
				{
					this.level = levelList.ToArray();
				}
				else
				{
					this.level = new StateParameter[0];
				}
				if (0 < conditionList.Count)
				{
					this.condition = conditionList.ToArray();
				}
				else
				{
					this.condition = new CharacterCondition[0];
				}
				if (0 < stateList.Count)
				{
					this.state = stateList.ToArray();
				}
				else
				{
					this.state = new CharacterState[0];
				}
				if (0 < eventClearList.Count)
				{
					this.eventClear = eventClearList.ToArray();
				}
				else
				{
					this.eventClear = new EventClear[0];
				}
			}

			public bool IsMeet(CharacterDatabase cdb, SchoolDatabase sdb, UserData user, eEventType eType, ref List<int> eventIDs)
			{
				if(this.isInvalid)
				{
					return false;
				}
				// Rejects when the requested type and this event's type share no bit.
				if ((eType & this.eventType) == 0)
				{
					return false;
				}
				// Active events need the requested type to equal their type exactly, not just
				// overlap with it.
				if (0 < (this.eventType & eEventType.Active) && eType != this.eventType)
				{
					return false;
				}
				if (0 <= this.randomRate)
				{
					// For example, with randomRate 30, a roll of 0 to 100 passes only at 30 or
					// below, about a 30% chance.
					float rate = UnityEngine.Random.Range(0, 100f);
					if (this.randomRate < rate)
					{
						return false;
					}
				}
				for(int i=0;i<this.character.Length;i++)
				{
					int chara = (int)this.character[i];
					// Every listed character must exist in the database.
					if (!cdb.IsExist_(chara))
					{
						return false;
					}
				}
				for(int i=0;i<this.level.Length;i++)
				{
					var st = this.level[i];
					CharacterData cd = cdb.GetData_((int)st.chara);
					// For example, a threshold of 4.6 is compared as 5. A missing character fails.
					int lv = Mathf.RoundToInt(st.value);
					if (cd == null || !IsCompare(cd.level, st.compare, lv))
					{
						return false;
					}
				}
				// A threshold of 0 or less turns off the user-level check.
				if (this.userLevel != null && 0 < userLevel.value)
				{
					if (!IsCompare(user.level, userLevel.compare, userLevel.value))
					{
						return false;
					}
				}
				for(int i=0;i<this.friendly.Length;i++)
				{
					var st = this.friendly[i];
					CharacterData cd = cdb.GetData_((int)st.fromChara);
					// The target must exist and the source must have data; friendly_ is indexed by
					// the target's int value.
					if (!cdb.IsExist_((int)st.toChara))
					{
						return false;
					}
					if (cd == null || !IsCompare((float)cd.friendly_[(int)st.toChara], st.compare, st.value))
					{
						return false;
					}
				}
				for(int i=0;i<this.condition.Length;i++)
				{
					var cond = this.condition[i];
					if (!cond.IsMatch(cdb))
					{
						return false;
					}
				}
				for(int i=0;i<this.state.Length;i++)
				{
					var st = this.state[i];
					if (!st.IsMatch(cdb))
					{
						return false;
					}
				}
				// クエストクリア
				if (this.questClear != null && 0 < this.questClear.worldIdx)
				{
					// Runs only when worldIdx is above 0; the quest position must be cleared
					// according to user.latestAreaId.
					if (!user.latestAreaId.IsClear(this.questClear.worldIdx, this.questClear.stageIdx, this.questClear.areaIdx))
					{
						return false;
					}
				}
				// イベントフラグ格納.
				for(int i=0;i<this.eventClear.Length;i++)
				{
					// Reached only when every check above passed, so rejected events add no IDs.
					// IDs are appended whatever their isClear flag.
					eventIDs.Add(this.eventClear[i].eventID);
				}

				return true;
			}

			/// <summary>
			/// An empty eventClear array always passes. For example, a rule {7, isClear false}
			/// passes only when 7 is absent from the list.
			/// </summary>
			public bool IsMeet(List<int> eventIDs)
			{
				// イベント終了フラグ. 上記で取得済みのIDならOK. （もうイベントが無い状況のために、空のリストのチェックは無し）
				for(int i=0;i<this.eventClear.Length;i++)
				{
					var evc = this.eventClear[i];
					bool sc = eventIDs.Contains(evc.eventID);
					if (sc != evc.isClear)
					{
						return false;
					}
				}
				return true;
			}

		}

		[Serializable]
		public class ParameterChange
		{
			public StateFriendly[]			friendly;
			public StateFriendly[]			opposition;
			public CharacterState[]			state;

			/// <summary>
			/// Uses the same token format as Terms: 友好 tokens fill friendly, 対立 tokens fill
			/// opposition, and 両 variants add the inverse. States are kept even when NORMAL, and
			/// other tags are ignored. All three arrays end non-null.
			/// </summary>
			public ParameterChange(string paramStr)
			{
				// 配列に格納するよ.
				string[] arrParam = paramStr.Replace("\n",string.Empty).Split(',');
				List<StateFriendly>			friendlyList	= new List<StateFriendly>(arrParam.Length*2);
				List<StateFriendly>			oppositionList	= new List<StateFriendly>(arrParam.Length*2);
				List<CharacterState>		stateList		= new List<CharacterState>(arrParam.Length);

				for(int i=0;i<arrParam.Length;i++)
				{
					string[] split = arrParam[i].Split('_');
					if (split[0].StartsWith("友好"))// 友好関係.
					{
						StateFriendly sf = CreateStateFriendly(split);
						friendlyList.Add(sf);
						if (split[0].Equals("友好両"))
						{
							StateFriendly sf2 = CreateStateFriendlyInverse(sf);
							friendlyList.Add(sf2);
						}
					}
					else if (split[0].StartsWith("対立"))// 対立関係.
					{
						StateFriendly sf = CreateStateFriendly(split);
						oppositionList.Add(sf);
						if (split[0].Equals("対立両"))
						{
							StateFriendly sf2 = CreateStateFriendlyInverse(sf);
							oppositionList.Add(sf2);
						}
					}
					else if (split[0].Equals("状態"))
					{
						CharacterState cs = new CharacterState();
						cs.chara	= GetCharacterFromShortName(split[1]);
						cs.value	= GetCharacterState(split[2]);
						stateList.Add(cs);
					}
				}
				if (0 < friendlyList.Count)
				{
					this.friendly = friendlyList.ToArray();
				}
				else
				{
					this.friendly = new StateFriendly[0];
				}
				if (0 < oppositionList.Count)
				{
					this.opposition = oppositionList.ToArray();
				}
				else
				{
					this.opposition = new StateFriendly[0];
				}
				if (0 < stateList.Count)
				{
					this.state = stateList.ToArray();
				}
				else
				{
					this.state = new CharacterState[0];
				}
			}

		}
	}
}
