/*
 * Loads every character's training state from training/getTraining into retCharaTrainingList. Each
 * character entry is a five-element array: character ID, crystal count, crystal maximum, a list of
 * training entries and a list of history entries. Training entries become NetTrainingData, whose
 * id setter looks up the DbTraining row as a side effect. History entries become
 * NetTrainingHistoryData, which NetCharacterTrainingData later sums for its storage totals.
 */
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;

namespace LandeLor.Net
{
	public class NetTrainingGetTraining : NetBase
	{
		public NetTrainingGetTraining() : base( "training/getTraining" )
		{
		}
		public List<NetCharacterTrainingData> retCharaTrainingList { get; private set; }

		protected override bool AnalyzeResult() 
		{
			base.AnalyzeResult();

			// retCharaTrainingList remains null when the response carries only the common part.
			if( onlyCommonResponse ){
				return true;
			}

			Dictionary<object, object> aryCharaTrainingList = NextResultArray();

			this.retCharaTrainingList = new List<NetCharacterTrainingData>( aryCharaTrainingList.Count );

			for( int i = 0; i < aryCharaTrainingList.Count; ++ i ) {
				Dictionary<object, object> aryCharacterData = GetArrayElement( aryCharaTrainingList, i );

				NetCharacterTrainingData characterTrainingData = new NetCharacterTrainingData();
				characterTrainingData.characerID = (int)GetElementValue<long>( aryCharacterData, 0 );

				characterTrainingData.haveCrystalNum	 = (int)GetElementValue<long>( aryCharacterData, 1 );
				characterTrainingData.haveCrystalMaxNum	 = (int)GetElementValue<long>( aryCharacterData, 2 );

				Dictionary<object, object> aryTrainingList = GetArrayElement( aryCharacterData, 3 );
				// This replaces the empty list built by the NetCharacterTrainingData constructor
				// with one sized to the entry count.
				characterTrainingData.trainingList = new List<NetTrainingData>( aryTrainingList.Count );
				for( int index = 0; index < aryTrainingList.Count; ++ index ) {
					Dictionary<object, object> aryTrainingData = GetArrayElement( aryTrainingList, index );
					NetTrainingData trainingData = new NetTrainingData();
					// Assigning id triggers the database lookup in NetTrainingData, so level and
					// the other fields are set after a row is already cached. The level-based
					// getters then read that row.
					trainingData.id =  (int)GetElementValue<long>( aryTrainingData, 0 );
					trainingData.level = (int)GetElementValue<long>( aryTrainingData, 1 );
					// Any positive flag marks the training as new.
					trainingData.isNew = (0 < (int)GetElementValue<long>( aryTrainingData, 2 ));
					trainingData.costumeID		= (int)GetElementValue<long>( aryTrainingData, 3 );
					trainingData.costumeVersion	= (int)GetElementValue<long>( aryTrainingData, 4 );
					characterTrainingData.trainingList.Add( trainingData );
				}

				Dictionary<object, object> aryHistoryList = GetArrayElement( aryCharacterData, 4 );
				characterTrainingData.historyList = new List<NetTrainingHistoryData>( aryHistoryList.Count );
				for( int index = 0; index < aryHistoryList.Count; ++ index ) {
					Dictionary<object, object> aryHistoryData = GetArrayElement( aryHistoryList, index );
					NetTrainingHistoryData historyData = new NetTrainingHistoryData();
					historyData.trainingID = (int)GetElementValue<long>( aryHistoryData, 0 );
					// Fields 1 to 4 are the power, physical, mental and girl power gains. The
					// skill ID and skill value follow at positions 5 and 6.
					historyData.gainedPoser = (int)GetElementValue<long>( aryHistoryData, 1 );
					historyData.gainedPhysical = (int)GetElementValue<long>( aryHistoryData, 2 );
					historyData.gainedMental = (int)GetElementValue<long>( aryHistoryData, 3 );
					historyData.gainedGirlPower = (int)GetElementValue<long>( aryHistoryData, 4 );
					historyData.gainedSkillID = (int)GetElementValue<long>( aryHistoryData, 5 );
					historyData.gainedSkillProp = (int)GetElementValue<long>( aryHistoryData, 6 );
					characterTrainingData.historyList.Add( historyData );
				}

				this.retCharaTrainingList.Add( characterTrainingData );
			}

			return true;
		}
	}
}
