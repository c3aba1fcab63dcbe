/*
 * Maps each character to how many voice lines it has for student talk and teacher talk, and builds
 * the strings used to play those sounds. TalkInfoTable is indexed directly by the character enum's
 * integer value, so the order of its entries must follow the enum. A lookup returns -1 when the
 * table is null, the index is out of range, the entry is null or the talk type is unknown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1101
{
	public class ActivityTalkSetting : ScriptableObject
	{
		public enum eTalkType
		{
			Student = 0,
			Teacher,
			Num
		}

		[Serializable]
		public class TalkInfo
		{
			public int ToStudentNum = 3;
			public int ToTeacherNum = 1;
		}
		public List<TalkInfo> TalkInfoTable;

		public int GetTalkCount( eTalkType _e_talk, Character.Enum _e_chara )
		{
			if ( null == TalkInfoTable )
			{
				return -1;
			}
			int i_chara = (int)_e_chara;
			// Example: with a table of 3 entries, a character whose enum value is 3 falls past the
			// end and gets -1.
			if ( TalkInfoTable.Count <= i_chara )
			{
				return -1;
			}
			TalkInfo info = TalkInfoTable[ i_chara ];
			if ( null == info )
			{
				return -1;
			}
			switch ( _e_talk )
			{
			case eTalkType.Student:
				return info.ToStudentNum;
			case eTalkType.Teacher:
				return info.ToTeacherNum;
			default:
				return -1;
			}
		}


		/// <summary>
		/// サウンド再生に用いる文字列を生成します
		/// </summary>
		/// <param name="_e_talk">E talk.</param>
		/// <param name="_e_chara">E chara.</param>
		/// <param name="_index">Index.</param>
		public static string GenTextString( eTalkType _e_talk, Character.Enum _e_chara, int _index )
		{
			int i_chara = (int)_e_chara;
			var sb = new StringBuilder();
			sb.Append( _e_talk.ToString() ).Append("_");
			// Example: Teacher, character 7 and index 3 give "Teacher_c07_03". D2 pads to two
			// digits but does not shorten values of 100 or more.
			sb.AppendFormat("c{0:D2}_{1:D2}", i_chara, _index );
			return sb.ToString();
		}

		/// <summary>
		/// レスポンスキャラごとの音声ファイル名に付けるヘッダ
		/// </summary>
		public static string GenResTextHeaderString( Character.Enum _e_res_chara )
		{
			// Example: character 12 gives "Res_c12_". The trailing underscore leaves the rest of
			// the file name to be appended.
			return string.Format("Res_c{0:D2}_", (int)_e_res_chara );
		}
	}




	public static class extActivityTalkSetting
	{
		/// <summary>
		/// レスポンスの有無
		/// </summary>
		public static bool IsExistResponse( this ActivityTalkSetting.eTalkType _e )
		{
			// Only Student talk has a response; Teacher and Num both return false.
			switch ( _e )
			{
			case ActivityTalkSetting.eTalkType.Student:
				return true;
			}
			return false;
		}
	}
}
