/*
 * Fetches the quest list. The request has no parameters. Each reply row becomes a QuestData: the
 * type is mapped from its string by DyUtility, and the event ID, campaign string, start and end
 * times, banner path, and new and unlocked flags are read in turn. A non-empty campaign string is
 * also parsed into the row's campaignList. retQuestList is only assigned on a full reply.
 */
using System.Collections.Generic;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LanbeTix;

namespace LandeLor.Net
{
	public class NetBattleGetQuest : NetBase
	{
		public NetBattleGetQuest() : base( "battle/getQuest" )
		{}

		// 戻り値として受け取るクエストデータ
		public List<QuestData> retQuestList { get; private set; }

		/// <summary>
		/// 解析
		/// </summary>
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			if ( onlyCommonResponse ) { return true; }	// if( ExceptionFail )の場合は上記処理で削除されています。

			Dictionary<object, object> dics = NextResultArray();

			// The capacity is set to the row count, because exactly one QuestData is added per
			// row.
			retQuestList = new List<QuestData>(dics.Count);

			for ( int i = 0; i < dics.Count; ++i )
			{
				Dictionary<object, object> dic = GetArrayElement( dics, i );
				QuestData questData = new QuestData();

				// クエストの判別（イベントクエストとかボスクエストとか）
				questData.questType = DyUtility.GetQuestTypeEnum( GetElementValue<string>( dic, 0 ) );

				// イベント番号
				questData.eventID = (int)GetElementValue<long>( dic, 1 );

				// キャンペーン 
				questData.campaigns = GetElementValue<string>( dic, 2 );

				// 開始日時
				questData.startDate = GetElementValue<long>( dic, 3 );

				// 終了日時
				questData.endDate = GetElementValue<long>( dic, 4 );

				// バナー画像
				questData.imgPath = GetElementValue<string>( dic, 5 );

				// キャンペーン情報
				if( !questData.campaigns.Equals( string.Empty ) )
				{
					// Runs only for a non-empty campaign string. It fills the campaignList that
					// each QuestData creates when constructed.
					CampaignData.Analyze( questData.campaigns, questData.campaignList );
				}

				// Flags use a default of 0, and only a value of 1 gives true, so a missing column
				// leaves the quest neither new nor unlocked.
				questData.NewFlag =  1 == GetElementValue<long>( dic, 6, 0L );
				questData.UnlockedFlag =  1 == GetElementValue<long>( dic, 7, 0L );

				retQuestList.Add( questData );
			}

			return true;
		}

		/// <summary>
		/// Fields start as the Illegal type and empty strings, so a default QuestData has no null
		/// strings and no valid quest type.
		/// </summary>
		public class QuestData
		{
			
			// クエストの内容
			public DyConst.QuestType questType = DyConst.QuestType.Illegal;

			// イベント番号
			public int eventID;

			// キャンペーン
			public string campaigns = string.Empty;
			public long startDate;
			public long endDate;
			public string imgPath = string.Empty;
			
			public int RankingType;
			
			// キャンペーン情報
			public List<CampaignData> campaignList = new List<CampaignData>();
			
			public bool NewFlag;
			public bool UnlockedFlag;
		}
	}
}
