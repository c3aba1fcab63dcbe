namespace LanbeTix.Synchronous
{
	/// <summary>Events whose schedule the client keeps in step with the server, by event id.</summary>
	public enum eScheduleEvent
	{
		ScheduleEvent_1121 = 1121,
	}
}
