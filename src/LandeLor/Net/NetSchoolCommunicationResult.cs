/*
 * Sends one character ID to the school communication result endpoint; the response has no parsing
 * of its own.
 */
using LandeLor.Game.Common;

namespace LandeLor.Net
{
	public class NetSchoolCommunicationResult : NetBase
	{
		public NetSchoolCommunicationResult(int charaID)
			: base("school/communicationResult")
		{
			this.reqCharacterID = charaID;
		}

		public int reqCharacterID { private get; set; }

		protected override void DoRequest()
		{
			this.AddParam(this.reqCharacterID);
			base.DoRequest();
		}
	}
}
