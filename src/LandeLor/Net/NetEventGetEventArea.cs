/*
 * Fetches the areas of one event into retAreaList, each with its period, bonus text, bonus end
 * time and clear count. The request sends only the event ID given to the constructor, and the
 * response is one array of per-area arrays.
 */
using System.Collections.Generic;

namespace LandeLor.Net
{
	/// <summary>
	/// 指定されたイベントのエリア数と現在達成数を取得する
	/// </summary>
	public class NetEventGetEventArea : NetBase
	{
		public class EvAreaData
		{
			public int AreaNo = 0;
			public long startDate = 0;	// エリア期間（開始）
			public long endDate = 0;	//                  （終了）
			public string campaigns = string.Empty; // start_date ～ end_date　ボーナス情報
			public long completeNum = 0;			// エリアクリアした数
			public long endBonusTime = -1;          // Bonus終了時間
		}
		// パラメータ
		// ======================
		public NetEventGetEventArea( int _event_id ) : base( "event/getEventArea" ) { m_event_id = _event_id; }

		private int m_event_id = -1;
		// ======================

		// 結果
		// ======================
		/// <summary>
		/// データ
		/// </summary>
		public List<EvAreaData> retAreaList { get; private set; }
		// ======================

		protected override void DoRequest()
		{
			AddParam(m_event_id);

			base.DoRequest();
		}

		//解析
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();

			if (onlyCommonResponse) return true;

			var _res = NextResultArray();
			// When the array is null, retAreaList is not assigned and keeps its previous value.
			if( null != _res ) {
				retAreaList	= new List<EvAreaData>( _res.Count );
				for( int i=0; i < _res.Count; ++i )
				{
					var _data				= GetArrayElement(_res, i);
					NetEventGetEventArea.EvAreaData item	= new NetEventGetEventArea.EvAreaData();
					// The response order is area number, campaign text, start, end, bonus end
					// time, clear count, which differs from the field declaration order.
					item.AreaNo				= (int)GetElementValue<long>(_data, 0);
					item.campaigns			= GetElementValue<string>( _data, 1 );
					item.startDate			= GetElementValue<long>( _data, 2 );
					item.endDate			= GetElementValue<long>( _data, 3 );
					item.endBonusTime       = GetElementValue<long>( _data, 4 );
					item.completeNum		= GetElementValue<long>( _data, 5 );

					retAreaList.Add(item);
				}
			}

			return true;
		}
	}
}
