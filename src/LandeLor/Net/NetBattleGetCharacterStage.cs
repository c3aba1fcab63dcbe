/*
 * Fetches the characters whose story stages can be unlocked. The request has no parameters.
 * AnalyzeResult turns each reply row into a CharacterStage holding the ID, event number, campaign
 * string, new flag and unlocked flag, and collects them in retCharaStageList. retCharaStageList is
 * not assigned when only the common response arrives, so it stays null or keeps the previous
 * result. BATTLE_OUT_PERIOD returns true from IsExceptionFail without the base check.
 */
using System.Collections.Generic;
using LandeLor.Game;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Net;

namespace LandeLor.Net
{
	/// <summary>
	/// ストーリーステージ開放対象キャラ取得
	/// </summary>
	public class NetBattleGetCharacterStage : NetBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetBattleGetCharacterStage() : base( "battle/getCharacterStage" ) { }

		/// <summary>
		/// ストーリーステージ開放対象キャラの一覧
		/// </summary>
		public List<CharacterStage> retCharaStageList { get; private set; }

		//============================================================
		// 通信開始

		/// <summary>
		/// 通信を始める
		/// </summary>
		protected override void DoRequest()
		{
			// 送信
			base.DoRequest();
		}

		//============================================================
		// 解析

		/// <summary>
		/// 解析
		/// </summary>
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			if ( onlyCommonResponse ) { return true; }	// if( ExceptionFail )の場合は上記処理で削除されています。

			// キャラリストの取得
			Dictionary<object, object> dics = NextResultArray();

			// Each full analysis creates a new list, so rows from an earlier call are not mixed
			// in.
			retCharaStageList = new List<CharacterStage>();

			for ( int i = 0; i < dics.Count; i++ )
			{
				Dictionary<object, object> dic = GetArrayElement( dics, i );
				CharacterStage chara = new CharacterStage();

				// キャラのID
				chara.CharaID = (int)GetElementValue( dic, 0, 0L );
				// Every column is read with a default, 0 for numbers and an empty string for
				// campaigns, so a missing field does not stop the row from being added.
				chara.EventNo = (int)GetElementValue( dic, 1, 0L );
				chara.Campaigns = GetElementValue( dic, 2, string.Empty );
				// A flag is true only when the value is exactly 1. Zero, any other number, or a
				// missing value all give false.
				chara.NewFlag = 1 == GetElementValue( dic, 3, 0L );
				chara.UnlockedFlag = 1 == GetElementValue( dic, 4, 0L );

				retCharaStageList.Add( chara );
			}

			return true;
		}

		/// <summary>
		/// returnCodeそれぞれで対応した処理を記述する.
		/// </summary>
		protected override bool IsExceptionFail()
		{
			switch ( NetState.returnCode )
			{
				// Only this code is handled here. Every other code falls through to the base
				// check.
				case NetConst.ReturnCode.BATTLE_OUT_PERIOD:
					// 無視
					return true;
			}
			return base.IsExceptionFail();
		}

		/// <summary>
		/// 受信データクラス
		/// </summary>
		public class CharacterStage
		{
			/// <summary>
			/// A plain data holder whose properties are filled one by one by AnalyzeResult.
			/// </summary>
			public CharacterStage() { }

			// キャラクターID
			public int CharaID { get; set; }

			// ストーリーイベント №
			public int EventNo { get; set; }

			// キャンペーン
			public string Campaigns { get; set; }

			// 新規フラグ
			public bool NewFlag { get; set; }

			// 開放フラグ
			public bool UnlockedFlag { get; set; }

		}


	}
}
