/*
 * Holds one user's entry in an event ranking, with -1 IDs and zero rank, score and points until
 * filled in.
 */
namespace LandeLor.Net
{
	public class NetEventRankingUserData
	{
		public int userID = -1;
		public string userName = string.Empty;
		public int charaID = -1;
		public int titleID = -1;
		public int classID = -1;
		public int rank = 0;
		public int score = 0;
		public int getpoint=0;
		public int rankingGroupID=0;
        public string rankingGroupName = string.Empty;
	}
}
