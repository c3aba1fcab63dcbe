/*
 * Fetches relation values between characters and spreads them into per-character lookup lists in
 * the database. AnalyzeResult builds a RelationData for each character, containing MindData
 * entries sorted by target ID. ApplyDatabase then sizes every known character's friendly_,
 * opposition_ and relation_ lists so that a target ID can be used directly as an index. The
 * MindData and RelationData nested classes exist only to carry parsed values between these two
 * steps.
 */
using System.Collections.Generic;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;

namespace LandeLor.Net
{
	/// <summary>
	/// キャラクターの親密度情報を取得するコネクト.
	/// </summary>
	public class NetClosetGetCharacterRelation : NetBase
	{
		public NetClosetGetCharacterRelation() : base( "closet/getCharacterRelation" )
		{
			// Stays null until a full response has been parsed.
			retRelationList = null;
		}

		/// <summary>
		/// 関係値リスト.
		/// </summary>
		public List<RelationData> retRelationList{ get; private set; }


		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();

			if (onlyCommonResponse) return true;

			// 関係値リストの取得.
			Dictionary<object, object> relationList = NextResultArray();
			retRelationList = new List<RelationData>( relationList.Count );
			for( int i = 0; i < relationList.Count; ++i)
			{
				// 関係値情報の格納
				Dictionary<object, object> relation = GetArrayElement( relationList, i );
				RelationData rd = new RelationData();
				rd.characterID = (int)GetElementValue<long>( relation, 0 );

				// 関係値情報リストの取得.
				Dictionary<object, object> mindList = GetArrayElement( relation, 1 );
				rd.mindList = new List<MindData>( mindList.Count );
				// After this loop the entries are sorted ascending by toCharacterID.
				for( int mindIndex = 0; mindIndex < mindList.Count; ++mindIndex )
				{
					Dictionary<object,object> mind = GetArrayElement( mindList, mindIndex );
					MindData md = new MindData();
					md.toCharacterID = (int)GetElementValue<long>( mind, 0 );
					// Friendly and opposition arrive scaled by 100, e.g. 4550 becomes 45.5f.
					md.friendly = GetElementValue<long>( mind, 1 ) / 100.0f;
					md.opposition = GetElementValue<long>( mind, 2 ) / 100.0f;
					md.relation = (DyConst.CharacterRelation)GetElementValue<long>( mind, 3 );
					rd.mindList.Add( md );
				}

				// ソート.
				rd.mindList.Sort( ( x, y ) => { return x.toCharacterID - y.toCharacterID; } );

				// 格納.
				retRelationList.Add( rd );
			}

			// 格納した情報をアプリ用にデータベースに反映してあげる
			ApplyDatabase();

			// The database has already been updated at this point, because ApplyDatabase runs
			// before the return.
			return true;
		}

		////////////////////////////////////////////////////////////

		private void ApplyDatabase()
		{
			CharacterDatabase charaDB = SingletonBehaviour<Database>.Instance.chara;

			// The list length is taken from the first entry only: the largest of its own ID and
			// its targets' IDs, plus one. For example, ID 3 with targets 1, 2 and 5 gives 6 slots,
			// indexed 0–5.
			int relationCount = 0;
			for( int i = 0; i < retRelationList.Count; ++i )
			{
				RelationData rd = retRelationList[i];

				if( i == 0 )
				{
					relationCount = rd.characterID;
					for( int j = 0; j < rd.mindList.Count; ++j )
					{
						if( relationCount < rd.mindList[j].toCharacterID )
						{
							relationCount = rd.mindList[j].toCharacterID;
						}
					}
					// データの長さを1つ伸ばすことでindexとして利用可に
					++relationCount;
				}

				// Entries for characters missing from the database are skipped, and the database
				// is left unchanged for them.
				CharacterData charaData = charaDB.GetData_( rd.characterID );
				if( charaData != null )
				{
					// 親衛隊本人なので、同じ親衛隊の情報をすべて個別格納
					charaData.friendly_.Clear();
					charaData.opposition_.Clear();
					charaData.relation_.Clear();
					// Every slot starts as 0, 0 and Normal, so targets not in the list, including
					// the character itself, keep these defaults.
					for( int j = 0; j < relationCount; ++j )
					{
						charaData.friendly_.Add( 0.0f );
						charaData.opposition_.Add( 0.0f );
						charaData.relation_.Add( DyConst.CharacterRelation.Normal );
					}
					// meはいないので作ってあげる必要ある
					for( int j = 0; j < rd.mindList.Count; ++j )
					{
						MindData md = rd.mindList[j];
						// The target ID itself is the index, so the list lengths above must exceed
						// every ID that appears.
						charaData.friendly_[md.toCharacterID] = md.friendly;
						charaData.opposition_[md.toCharacterID] = md.opposition;
						charaData.relation_[md.toCharacterID] = md.relation;
					}
				}
			}
		}



		////////////////////////////////////////////////////////////
		// Subclass

		/// <summary>
		/// 個別の親衛隊情報
		/// </summary>
		public class MindData
		{
			/// <summary>
			/// 対象キャラのID
			/// </summary>
			public int toCharacterID;
			/// <summary>
			/// 友人力
			/// </summary>
			public float friendly;
			/// <summary>
			/// 敵対力
			/// </summary>
			public float opposition;
			/// <summary>
			/// ステータス
			/// </summary>
			public DyConst.CharacterRelation relation;
		}

		/// <summary>
		/// 相手キャラ全員の情報
		/// </summary>
		public class RelationData
		{
			/// <summary>
			/// キャラクターのID
			/// </summary>
			public int characterID;
			/// <summary>
			/// 個別情報リスト
			/// </summary>
			public List<MindData> mindList;
			/// <summary>
			/// ステータス
			/// </summary>
			public DyConst.CharacterState state;
		}
	}
}
