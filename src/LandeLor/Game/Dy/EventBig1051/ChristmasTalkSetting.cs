/*
 * Stores per-character talk counts and builds the text labels for talk lines. TalkInfoTable is
 * indexed by the numeric value of Character.Enum, so entry order must follow that enum.
 * GetTalkCount returns -1 in several cases: no table, an index past the end, a null entry, or a
 * talk type other than Student or Teacher. The static builders form labels from the talk type
 * name, character number and line index. An extension method reports which talk types have
 * responses.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System;
using LandeLor.Game.Common;
using static LandeLor.Game.Common.Character;
using LanbeTix;
using LandeLor.Game.Menu;

namespace LandeLor.Game.Dy.EventBig1051 {
	/// <summary>
	/// クリスマスイベントで扱う会話の設定情報(Asset).
	/// </summary>
	public class ChristmasTalkSetting : ScriptableObject {
		/// <summary>
		/// 会話情報.
		/// </summary>
		[Serializable]
		public class TalkInfo {
			// 対生徒の会話数.
			public int ToStudentNum = 3;

			// 対先生の会話数.
			public int ToTeacherNum = 1;
		};

		/// <summary>
		/// 参考列挙型.
		/// </summary>
		public enum eTalkType {
			Student = 0,
			Teacher,
			/// <summary>
			/// Num counts the real types and is not itself a talk type; GetTalkCount returns -1 for
			/// it.
			/// </summary>
			Num,
		};

		// 会話情報.
		public List< TalkInfo > TalkInfoTable;
		
		/// <summary>
		/// 呼びかけの回数を取得.
		/// </summary>
		public int GetTalkCount( eTalkType _e_talk, LandeLor.Game.Common.Character.Enum _e_chara ) {
			if ( null == TalkInfoTable ) {
				return -1;
			}
			int idx = (int)_e_chara;
			// An enum value at or beyond the table size gives -1 instead of an index error.
			if ( TalkInfoTable.Count <= idx ) {
				return -1;
			}
			TalkInfo ti = TalkInfoTable[ idx ];
			if ( null == ti ) {
				return -1;
			}

			switch ( _e_talk ) {
			case eTalkType.Student:
				return ti.ToStudentNum;
			case eTalkType.Teacher:
				return ti.ToTeacherNum;
			default:
				return -1;
			}
		}

		/// <summary>
		/// 呼びかけ文字列の生成.
		/// </summary>
		public static string GenTextString( eTalkType _e_talk, LandeLor.Game.Common.Character.Enum _e_chara, int _index ) {
			int chara_idx = (int)_e_chara;

			// @note	可読性を優先し、StringBuilder.
			StringBuilder builder = new StringBuilder();
			// Example: Student, character 3, index 7 gives "Student_c03_07"; D2 pads to two
			// digits, while values of 100 or more print in full.
			builder.Append( _e_talk.ToString() );
			builder.Append( "_" );
			builder.AppendFormat( "c{0:D2}_{1:D2}", chara_idx, _index );	// c00_00 形式.
			return builder.ToString();
		}

		/// <summary>
		/// 対象キャラ向けの会話文字列ヘッダの生成.
		/// </summary>
		public static string GenResTextHeaderString( LandeLor.Game.Common.Character.Enum _e_res_chara ) {
			int res_chara_idx = (int)_e_res_chara;

			// Example: character 5 gives "Res_c05_", a prefix ending in an underscore.
			return string.Format( "Res_c{0:D2}_", res_chara_idx );	// Res_c00_	形式.
		}
	}

	public static class extSchoolFestTalkSetting {
		/// <summary>
		/// 返答が存在するかどうか.
		/// </summary>
		public static bool IsExistResponse( this ChristmasTalkSetting.eTalkType _e ) {
			// Only Student talks have a response; Teacher and Num return false.
			switch( _e ) {
			case ChristmasTalkSetting.eTalkType.Student:
				return true;
			}
			return false;
		}
	}
}
