/*
 * Holds per-character talk counts in an asset and builds the text labels for talk lines.
 * TalkInfoTable is indexed by the Character.Enum value.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1011
{
    public static class extSchoolFestTalkSetting
    {
        /// <summary>
        /// Only student talks have a response; teacher talks and Num return false.
        /// </summary>
        public static bool IsExistResponse(this SchoolFestTalkSetting.eTalkType _e)
        {
            switch (_e)
            { 
            case SchoolFestTalkSetting.eTalkType.Student: return true;
            }
            return false;
        }
    }

    public class SchoolFestTalkSetting : ScriptableObject
    {
        public enum eTalkType
        {
            Student = 0,         // 生徒間の会話
            Teacher = 1,         // 先生と生徒の会話
            Num = 2
        };

        public List<TalkInfo> TalkInfoTable;

        [System.Serializable]
        public class TalkInfo
        {
            public int ToStudentNum = 3;
            public int ToTeacherNum = 1;
        }

        public int GetTalkCount(eTalkType _e_talk, Character.Enum _e_chara)
        {
            // -1 marks a missing table, a character index past the end, an empty entry, or a talk
            // type without a count such as Num.
            if (null == TalkInfoTable)
            {
                return -1;
            }
            int chara_index = (int)_e_chara;
            if (TalkInfoTable.Count <= chara_index)
            {
                return -1;
            }
            var info = TalkInfoTable[chara_index];
            if (null == info)
            {
                return -1;
            }
            switch (_e_talk)
            {
            case eTalkType.Student: return info.ToStudentNum;
            case eTalkType.Teacher: return info.ToTeacherNum;
            }
            return -1;
        }

        public static string GenTextString(eTalkType _e_talk, Character.Enum _e_chara, int _index)
        {
            int chara_index = (int)_e_chara;
            StringBuilder sb = new StringBuilder();
            sb.Append(_e_talk.ToString());
            sb.Append("_");
            // For example, Student with character 7 and index 3 gives Student_c07_03. D2 pads to
            // two digits, but longer numbers are kept in full.
            sb.AppendFormat("c{0:D2}_{1:D2}", chara_index, _index);
            return sb.ToString();
        }
        public static string GenResTextHeaderString(Character.Enum _e_res_chara)
        {
            int chara_index = (int)_e_res_chara;
            // Character 7 gives Res_c07_, a prefix the caller completes.
            return string.Format("Res_c{0:D2}_", chara_index);
        }
    }
}
