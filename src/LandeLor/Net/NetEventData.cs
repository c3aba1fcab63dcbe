/*
 * Holds one event's reward item, period and active-event fields. IsOpen compares the current Unix
 * time against the period on every read, and CopyTo overwrites another instance's fields with
 * these.
 */
namespace LandeLor.Net
{
	public class NetEventData
	{
		public int eventID = -1;
		public int getItemID = -1;
		public int getItemQuantity = 0;
		public long beginDate;
		public long endDate;

		public bool IsOpen
		{
			get
			{
				long _time = LanbeTix.Utility.GetCurrentUnixTime();
				bool _isIn = LanbeTix.Utility.IsWithinPeriod(_time, beginDate, endDate);
				return _isIn;
			}
		}

		public bool isActiveEvent = false;
		public int EventPageTransition = 0;

		public int activeEventItemID = -1;
		public int activeEventItemQuantity = 0;

		public int guestCharacterQuantity = 0;

		/// <summary>
		/// guestCharacterQuantity is not copied, so the target keeps its own value for that field.
		/// </summary>
		public void CopyTo( NetEventData _to )
		{
			_to.eventID		= eventID;
			_to.getItemID	= getItemID;
			_to.getItemQuantity	= getItemQuantity;
			_to.beginDate	= beginDate;
			_to.endDate		= endDate;
			_to.isActiveEvent	= isActiveEvent;
			_to.EventPageTransition	= EventPageTransition;

			_to.activeEventItemID	= activeEventItemID;
			_to.activeEventItemQuantity = activeEventItemQuantity;
		}
	}
}
