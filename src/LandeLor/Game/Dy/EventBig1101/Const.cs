/*
 * Holds fixed identifiers for this event: the member limit, the quest event and stage ids, and the
 * message bank name and sheet. It also maps server event types onto the local result enum.
 */
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1101
{
	public static class Const
	{
		public const int ActivityMemberMax = 5;

		public const int NabeguRemSelectReqNo = 6;

		public const int NormalQuestEventID = 1101;
		public const string NormalQuestStageID = "B_01_001_N_1101";
		public const string MSG_BANK_NAME = "big_event_1101";
		public const MessageLoader.eSheet MSG_BANK_SHEET = MessageLoader.eSheet.big_event_1101;


		public enum eResultType
		{
			Trump,
			Flower,
			TeaParty,
			Guidance,
		}

		/// <summary>
		/// Each of the four server types maps to the result of the same name, and any other value
		/// falls back to Trump.
		/// </summary>
		public static eResultType ToMenuEnum( this Net.NetCampusExecute.EventType _netStand )
		{
			switch ( _netStand )
			{
			case Net.NetCampusExecute.EventType.Trump:
				return eResultType.Trump;
			case Net.NetCampusExecute.EventType.Flower:
				return eResultType.Flower;
			case Net.NetCampusExecute.EventType.TeaParty:
				return eResultType.TeaParty;
			case Net.NetCampusExecute.EventType.Guidance:
				return eResultType.Guidance;
			}
			return eResultType.Trump;
		}
	}
}
