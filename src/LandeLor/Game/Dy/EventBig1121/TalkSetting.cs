/*
 * ScriptableObject holding per-character talk counts, plus helpers that build talk text keys.
 * TalkInfoTable is indexed by the numeric value of Character.Enum. GetTalkCount returns -1 when
 * the table, row or type is missing. The static helpers build text keys from the talk type,
 * character number and line index. The extension method reports that only the Student type has
 * responses.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1121 {
	public class TalkSetting : ScriptableObject {
		/// <summary>
		/// Row i holds the counts for the character whose enum value is i.
		/// </summary>
		public List<TalkInfo> TalkInfoTable;

		//========================================================
		/// <summary>
		/// 会話のタイプ
		/// </summary>
		public enum eTalkType {
			/// <summary>生徒用</summary>
			Student = 0,
			/// <summary>先生用</summary>
			Teacher,

			/// <summary>タイプの数</summary>
			Num,
		}

		//--------------------------------------------------------
		/// <summary>
		/// 一キャラ毎の会話情報
		/// </summary>
		[System.Serializable]
		public class TalkInfo {
			//--------------------------------------------------------
			/// <summary>生徒側の会話数</summary>
			public int ToStudentNum = 3;
			/// <summary>先生側の会話数</summary>
			public int ToTeacherNum = 1;
		}

		//--------------------------------------------------------
		public int GetTalkCount(eTalkType _e_talk, Character.Enum _e_chara)
		{
			if (null == TalkInfoTable) {
				return -1;
			}

			int chara_i = (int)_e_chara;
			// Example: 5 rows and character value 5 gives -1.
			if (TalkInfoTable.Count <= chara_i) {
				return -1;
			}

			TalkInfo t_info = TalkInfoTable[chara_i];
			if (null == t_info) {
				return -1;
			}

			switch (_e_talk) {
				case eTalkType.Student:
				return t_info.ToStudentNum;

				case eTalkType.Teacher:
				return t_info.ToTeacherNum;

			}

			// Reached for Num or any other value outside Student and Teacher.
			return -1;
		}

		//--------------------------------------------------------
		public static string GenTextString(eTalkType _e_talk, Character.Enum _e_chara, int _index)
		{
			int chara_i = (int)_e_chara;
			StringBuilder sb = new StringBuilder();
			sb.Append(_e_talk.ToString());
			sb.Append("_");
			// Example: Student, character 3, index 1 gives "Student_c03_01".
			sb.AppendFormat("c{0:D2}_{1:D2}", chara_i, _index);
			return sb.ToString();
		}

		//--------------------------------------------------------
		public static string GenResTextHeaderString(Character.Enum _e_res_chara)
		{
			// Example: character 3 gives the prefix "Res_c03_".
			return (string.Format("Res_c{0:D2}_", (int)_e_res_chara));
		}
	}

	//--------------------------------------------------------
	public static class extSchoolFestTalkSetting {
		/// <summary>
		/// Only Student returns true; Teacher and Num return false.
		/// </summary>
		public static bool IsExistResponse(this TalkSetting.eTalkType _e)
		{
			switch (_e)
			{
				case TalkSetting.eTalkType.Student:
				return true;
			}
			return false;
		}
	}

}
