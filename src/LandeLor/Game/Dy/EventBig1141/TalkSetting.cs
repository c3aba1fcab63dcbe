using System.Collections.Generic;
using System.Text;
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1141
{
	/// <summary>
	/// TalkType,自キャラ、呼びかけ先 の組み合わせごとの会話数。
	/// Typeの総数でList<>の要素数を決定し、enum CharacterのValueを取り出してList<>のインデックスを決定する。
	/// </summary>
	public class TalkSetting : ScriptableObject
	{
		/// <summary>
		/// 会話タイプ
		/// これを要素中のデータが保有しているような構造にしたかったが、
		/// テーブル接続を簡単にするため回りくどい方法をとっているので、
		/// 要素数を確保するために念のため”Num”を作っておく。。
		/// </summary>
		public enum eTalkType
		{
			// 必ず0からはじまって「飛び値無し」で記述。
			Student = 0,
			/// <summary>
			/// Values must stay contiguous from 0, with Num last, so that Num equals the count of
			/// talk types.
			/// </summary>
			Teacher,

			Num,	// 総数が欲しいだけなので、一番最後に置く.
		}

		/// <summary>
		/// 会話回数
		/// </summary>
		[System.Serializable]
		public class TalkInfo
		{
			// 生徒へ
			public int ToStudentNum = 3;
			// 先生へ
			public int ToTeacherNum = 1;
		}

		// ------------------------------------------------------------
		// パブリックなやつら

		/// <summary>
		/// 実際の設定値。
		/// キャラ毎の設定を TalkInfo を要素とする Listに格納している。
		/// 各要素の順番が Enum CharacterのValueと一致するようにセットする必要がある。
		/// </summary>
		public List<TalkInfo> TalkInfoTable;



		// ------------------------------------------------------------
		// インターフェイス.

		/// <summary>
		/// おしゃべり回数を取得.
		/// </summary>
		/// <param name="_e_talk">指定するタイプ.</param>
		/// <param name="_e_chara">自キャラ</param>
		/// <returns></returns>
		public int GetTalkCount(eTalkType _e_talk, Character.Enum _e_chara)
		{
			if(null == TalkInfoTable){
				// -1 signals any lookup failure: no table, a character beyond the table, a null
				// entry, or an unhandled type such as Num.
				return -1;
			}

			int chara = (int)_e_chara;
			if(TalkInfoTable.Count <= chara){
				return -1;
			}

			var info = TalkInfoTable[ chara ];
			if(info == null){
				return -1;
			}

			switch(_e_talk)
			{
				case eTalkType.Student:
				return info.ToStudentNum;
				case eTalkType.Teacher:
				return info.ToTeacherNum;
			}
			return -1;
		}

		/// <summary>
		/// 会話用テキストキーを得る
		/// </summary>
		/// <param name="_e_talk"></param>
		/// <param name="_e_chara"></param>
		/// <param name="_index">1〜5等の指定か</param>
		/// <returns></returns>
		public static string GenTextString(eTalkType _e_talk, Character.Enum _e_chara, int _index)
		{
			int chara = (int)_e_chara;

			StringBuilder gnb = new StringBuilder();
			gnb.Append(_e_talk.ToString());
			gnb.Append("_");
			// Student, character 3, index 1 gives "Student_c03_01". D2 only pads, so 100 gives
			// "c100".
			gnb.AppendFormat("c{0:D2}_{1:D2}", chara, _index);

			return gnb.ToString();
		}

		/// <summary>
		/// テキストリソースを得る
		/// </summary>
		/// <param name="_e_res_chara"></param>
		/// <returns></returns>
		public static string GenResTextHeaderString(Character.Enum _e_res_chara)
		{
			// Character 5 gives "Res_c05_".
			return string.Format("Res_c{0:D2}_", (int)_e_res_chara);
		}

	}
}
