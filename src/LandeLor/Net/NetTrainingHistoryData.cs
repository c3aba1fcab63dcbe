/*
 * A plain record of one past training outcome, filled by NetTrainingGetTraining. gainedSkillID
 * defaults to -1 and the other fields to 0.
 */
using UnityEngine;
using LanbeTix;

namespace LandeLor.Net
{
	public class NetTrainingHistoryData
	{
		public int					trainingID = 0;
		public int					gainedSkillID = -1;
		public int					gainedPoser = 0;
		public int					gainedPhysical = 0;
		public int					gainedMental = 0;
		public int					gainedGirlPower = 0;
		public int					gainedSkillProp = 0;

		public NetTrainingHistoryData()
		{
		}
	}
}
