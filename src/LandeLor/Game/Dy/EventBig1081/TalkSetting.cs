/*
 * Holds per-character talk counts in a list indexed by the character enum value, and builds
 * message keys. GetTalkCount returns -1 when the table is null, the index is past its end, the
 * entry is null, or the type is unknown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LandeLor.Game.Dy.EventBig1081 {
	public class TalkSetting : ScriptableObject {
		[Serializable]
		public class TalkInfo {
			public int ToStudentNum = 3;
			public int ToTeacherNum = 1;
		}

		public enum eTalkType {
			Student,
			Teacher,
			Num
		}

		public List<TalkInfo> TalkInfoTable;

		public int GetTalkCount(eTalkType _e_talk, LandeLor.Game.Common.Character.Enum _e_chara) {
			if(null == TalkInfoTable) { return -1; }
			int idxChara = (int)_e_chara;
			if(TalkInfoTable.Count <= idxChara) { return -1; }

			TalkInfo tlkInfo = TalkInfoTable[idxChara];
			if(null == tlkInfo) { return -1; }

			switch(_e_talk) {
			case eTalkType.Student:
				return tlkInfo.ToStudentNum;
			case eTalkType.Teacher:
				return tlkInfo.ToTeacherNum;
			default:
				return -1;
			}
		}

		public static string GenTextString(eTalkType _e_talk, LandeLor.Game.Common.Character.Enum _e_chara, int _index) {
			int idxChara = (int)_e_chara;
			
			System.Text.StringBuilder strbuilder = new System.Text.StringBuilder();
			strbuilder.Append(_e_talk.ToString());
			strbuilder.Append("_");
			// For example, Student, character value 3 and index 7 give "Student_c03_07"; D2 pads
			// to at least two digits.
			strbuilder.AppendFormat("c{0:D2}_{1:D2}", idxChara, _index);
			
			return strbuilder.ToString();
		}

		public static string GenResTextHeaderString(LandeLor.Game.Common.Character.Enum _e_res_chara) {
			// A character value of 5 gives the prefix "Res_c05_".
			return string.Format("Res_c{0:D2}_", (int)_e_res_chara);
		}
	}
}
