/*
 * Prepares a normal mission sortie. DoRequest sends the area ID and a 1/0 full-throttle flag.
 * AnalyzeResult fills the shared SortieData in Database.Instance.school and per-character fields
 * in Database.Instance.chara. The reply is read in a fixed order: the character array, the
 * drop-ratio bonus array, then five scalar values. The character array is parsed last so each
 * character can receive the full-throttle value read among the scalars. IsExceptionFail returns
 * true for three battle return codes without the base check.
 */
using System.Collections.Generic;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LanbeTix;

namespace LandeLor.Net
{
	/// <summary>
	/// 通常ミッションブリーフィング通信
	/// </summary>
	public class NetBattleBriefing : NetBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetBattleBriefing() : this( string.Empty, false ) { }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetBattleBriefing( string _areaID ) : this( _areaID, false ) { }

		/// <summary>
		/// This is the full constructor. The shorter ones pass an empty area ID and false.
		/// </summary>
		public NetBattleBriefing( string _areaID, bool _isFullThrottle ) : base( "battle/briefing" )
		{
			reqAreaID = _areaID;
			reqIsFullThrottle = _isFullThrottle;
		}

		/// <summary>
		/// 開始するエリアのIDをセットします
		/// </summary>
		public string reqAreaID { get; set; }

		/// <summary>
		/// 狂四化するかどうか
		/// </summary>
		public bool reqIsFullThrottle { get; set; }

		/// <summary>
		/// クライアントに返却される狂四化Coefの値
		/// </summary>
		public int retFullThrottleValue { get; private set; }

		/// <summary>
		/// Converts the fixed-point value, where 10000 means 1.0, so 15000 becomes 1.5f and the
		/// default 10000 becomes 1.0f.
		/// </summary>
		public float retFullThrottleCoef { get { return retFullThrottleValue / 10000.0f; } }

		//============================================================
		// 通信開始

		/// <summary>
		/// 通信を始める
		/// </summary>
		protected override void DoRequest()
		{
			// 引数の設定
			AddParam( reqAreaID );
			// The flag is sent as 1 for true and 0 for false.
			AddParam( reqIsFullThrottle ? 1 : 0 );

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

			//============================================================
			// キャラクター

			// 戦闘に出るキャラクター一覧の解析
			Dictionary<object, object> dics = NextResultArray();

			// sortieData is changed in place, so every holder of this SortieData sees the new
			// values.
			SchoolDatabase schoolDatabase = Database.Instance.school;
			SortieData data = schoolDatabase.sortieData;

			//============================================================
			// ドロップ率上昇設定

			// 初期化
			data.bestConditionBonusList = null;

			// 最高コンディション時のドロップ率上昇設定
			Dictionary<object, object> dropItemRatios = NextResultArray();

			// When the reply has no bonus array, the list stays null from the reset above.
			// Otherwise it is rebuilt from scratch, so entries from an earlier briefing do not
			// remain.
			if ( dropItemRatios != null )
			{
				data.bestConditionBonusList = new Dictionary<int, SortieData.BestConditionBonus>();
				for ( int i = 0; i < dropItemRatios.Count; i++ )
				{
					//配列を切り分ける
					Dictionary<object, object> dropItemSet = GetArrayElement( dropItemRatios, i );

					//切り分けた配列からパラメーター取得
					SortieData.BestConditionBonus param = new SortieData.BestConditionBonus();
					// The star count is the dictionary key, so two rows with the same star count
					// make Add throw.
					int starNum = (int)GetElementValue<long>( dropItemSet, 0 );
					param.ItemDropRatio = (int)GetElementValue<long>( dropItemSet, 1 );

					//リストに追加する
					data.bestConditionBonusList.Add(starNum, param);
				}
			}

			//ＨＰ割合による獲得ＥＰ増加率
			data.spaConditionEPUpRatePer = (int)NextResultValue<long>( 0 );

			// クライアントに返却される狂四化Coefの値
			retFullThrottleValue = (int)NextResultValue<long>( 10000L );
			// The same value is kept in SortieData and later copied to each character's status.
			data.netFullPowerCoefValue = retFullThrottleValue;

			// These values default to 10000 when absent, the same neutral default as the
			// full-throttle value.
			data.netFullPowerDropNumValue = (int)NextResultValue<long>( 10000L );
			data.netFullPowerRichBoxValue = (int)NextResultValue<long>( 10000L );

			// このエリアでリッチボックスが固定で開く数
			data.fixRichBoxCount = (int)NextResultValue<long>( 0L );

			// The character rows were read at the start but are applied only now, after
			// retFullThrottleValue is known.
			CharacterDatabase database = Database.Instance.chara;

			for ( int i = 0; i < dics.Count; i++ )
			{
				Dictionary<object, object> dic = GetArrayElement( dics, i );

				int id = (int)GetElementValue<long>( dic, 0 );
				// IDs not found in the character database are skipped, so unknown characters in
				// the reply are ignored.
				CharacterData chara = database.GetData_( id );
				if ( null == chara ) { continue; }

				// コンディションレベル
				chara.condition = (DyConst.Condition)GetElementValue<long>( dic, 1 );

				// コンディション戻り終了時間
				chara.conditionRecoveryTime = GetElementValue<long>( dic, 2 );
				// A positive value is shifted by adding NetState.serverTime, so 600 with a server
				// time of 1000000 becomes 1000600. Zero or negative values are left as they are.
				if ( 0 < chara.conditionRecoveryTime ) { chara.conditionRecoveryTime += NetState.serverTime; }

				// 出撃タイプ
				chara.attendance = (DyConst.AttendanceType)GetElementValue<long>( dic, 3 );

				// キャラクターの状態
				chara.state = (DyConst.CharacterState)GetElementValue<long>( dic, 4 );

				// 狂四化Coefの値
				chara.status.netFullPowerCoef = retFullThrottleValue;

				// アラウサルCoefの値
				chara.status.netArousalCoef = (int)GetElementValue<long>( dic, 5 );

				//------------------------------------------------------------
				// イベントコンディション

				// イベントコンディション
				chara.eventCondition = (DyConst.EventCondition)GetElementValue<long>( dic, 6 );

				// イベントコンディション戻り終了時間
				chara.eventConditionRecoveryTime = 0L;
				// The event recovery time is reset to 0 on every briefing. It takes the already
				// shifted condition recovery time only when the event condition is not Normal.
				if ( chara.eventCondition != DyConst.EventCondition.Normal )
				{
					chara.eventConditionRecoveryTime = chara.conditionRecoveryTime;
				}
			}

			return true;
		}

		/// <summary>
		/// returnCodeそれぞれで対応した処理を記述する.
		/// </summary>
		/// <returns></returns>
		protected override bool IsExceptionFail()
		{
			// The three battle codes below return true without the base check. All other codes go
			// to base.IsExceptionFail.
			switch ( NetState.returnCode )
			{
				// 戦闘開始コンディションチェックエラー
				case NetConst.ReturnCode.BATTLE_CONDITION_DOWN:
				// 開催期間外
				case NetConst.ReturnCode.BATTLE_OUT_PERIOD:
				// 戦闘開始不可
				case NetConst.ReturnCode.BATTLE_START_NG:
					return true;
			}
			return base.IsExceptionFail();
		}
	}
}
