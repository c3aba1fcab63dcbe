/*
 * Carries one event's ID and three event-specific integer values. Clear resets all four to 0, so
 * the same object can be reused for another event.
 */
namespace LandeLor.Game.Common
{
	/// <summary>参加.</summary>
	public class JoinOpenEventData
	{
		/// <summary>参加.</summary>
		public JoinOpenEventData() { }

		/// <summary>イベントID.</summary>
		public int EventID { get; set; }

		/// <summary>報酬などの個数.</summary>
		public int EvnetOptValue1 { get; set; }

		/// <summary>毎イベント用意されたデータ.</summary>
		public int EvnetOptValue2 { get; set; }

		/// <summary>毎イベント用意されたデータ.</summary>
		public int EvnetOptValue3 { get; set; }

		/// <summary>クリア.</summary>
		public void Clear()
		{
			EventID = 0;
			EvnetOptValue1 = 0;
			EvnetOptValue2 = 0;
			EvnetOptValue3 = 0;
		}
	}
}
