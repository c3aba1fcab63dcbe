/*
 * Holds one character's training state as parsed from the training/getTraining response by
 * NetTrainingGetTraining: the crystal counts, the trainings on offer and a history of past
 * results. The four storage totals are not stored. Each is recomputed on every read by summing the
 * matching field over historyList, so it always reflects the list's current contents.
 */
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;

namespace LandeLor.Net
{
	public class NetCharacterTrainingData
	{
		/// <summary>
		/// Stays -1 until NetTrainingGetTraining fills it from the first element of the character
		/// entry.
		/// </summary>
		public int					characerID = -1;
		public int					haveCrystalNum = 0;
		public int					haveCrystalMaxNum = 0;
		public List<NetTrainingData>		trainingList = new List<NetTrainingData>();
		public List<NetTrainingHistoryData>	historyList = new List<NetTrainingHistoryData>();

		public NetCharacterTrainingData()
		{
		}

		/// <summary>
		/// Sums gainedPoser across all history entries, and an empty history yields 0. For example,
		/// entries with 3, 5 and 2 give 10. The three totals below work the same way on their own
		/// fields.
		/// </summary>
		public int storagePower {
			get {
				int val = 0;
				for( int cnt = 0; cnt < historyList.Count; ++cnt ){
					NetTrainingHistoryData history = historyList[cnt];
					val += history.gainedPoser;
				}
				return val;
			}
		}

		public int storagePhysical {
			get {
				int val = 0;
				for( int cnt = 0; cnt < historyList.Count; ++cnt ){
					NetTrainingHistoryData history = historyList[cnt];
					val += history.gainedPhysical;
				}
				return val;
			}
		}

		public int storageMental {
			get {
				int val = 0;
				for( int cnt = 0; cnt < historyList.Count; ++cnt ){
					NetTrainingHistoryData history = historyList[cnt];
					val += history.gainedMental;
				}
				return val;
			}
		}

		public int storageGirlPower {
			get {
				int val = 0;
				for( int cnt = 0; cnt < historyList.Count; ++cnt ){
					NetTrainingHistoryData history = historyList[cnt];
					val += history.gainedGirlPower;
				}
				return val;
			}
		}
	}
}
