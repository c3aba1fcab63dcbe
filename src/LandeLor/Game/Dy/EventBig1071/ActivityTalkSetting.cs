/*
 * Keeps per-character talk counts in a table indexed by the character enum's int value, and builds
 * text label keys from talk type, character and index. GetTalkCount reads that table; the static
 * helpers only format strings.
 */
using System.Text;
using UnityEngine;
using Character = LandeLor.Game.Common.Character;

namespace LandeLor.Game.Dy.EventBig1071
{
	public class ActivityTalkSetting : ScriptableObject
	{
		public enum eTalkType
		{
			Student = 0,
			Teacher,

			Num,
		}

		[System.Serializable]
		public class TalkInfo
		{
			public int ToStudentNum = 3;
			public int ToTeacherNum = 1;
		}



		public System.Collections.Generic.List<TalkInfo> TalkInfoTable;



		/// <summary>
		/// Returns -1 when the table is missing, the ID is past its end, the entry is null, or the
		/// type is neither Student nor Teacher (such as Num).
		/// </summary>
		public int GetTalkCount( eTalkType _e_talk, Character.Enum _e_chara )
		{
			if( TalkInfoTable == null ) {
				return -1;
			}

			int chara_id = (int)_e_chara;

			if( TalkInfoTable.Count <= (int)_e_chara ) {
				return -1;
			}
				
			TalkInfo info = TalkInfoTable[ chara_id ];
			if( info == null ) {
				return -1;
			}

			switch( _e_talk ) {
			case eTalkType.Student:
				return info.ToStudentNum;

			case eTalkType.Teacher:
				return info.ToTeacherNum;
			}

			return -1;
		}

		static public string GenTextString( eTalkType _e_talk, Character.Enum _e_chara, int _index )
		{
			int chara_id = (int)_e_chara;

			StringBuilder build = new StringBuilder();

			build.Append( _e_talk.ToString() );
			build.Append( "_" );
			// For Student, character 3 and index 1 this produces "Student_c03_01"; D2 pads to two
			// digits but does not cut wider values.
			build.AppendFormat( "c{0:D2}_{1:D2}", chara_id, _index );

			return build.ToString();
		}

		static public string GenResTextHeaderString( Character.Enum _e_res_chara )
		{
			return string.Format( "Res_c{0:D2}_", (int)_e_res_chara );
		}
	}


	static public class extActivityTalkSetting
	{
		/// <summary>
		/// Only Student reports a response; Teacher and Num return false.
		/// </summary>
		static public bool IsExistResponse( this ActivityTalkSetting.eTalkType _e )
		{
			switch( _e ) {
			case ActivityTalkSetting.eTalkType.Student:
				return true;
			}

			return false;
		}
	}
}
