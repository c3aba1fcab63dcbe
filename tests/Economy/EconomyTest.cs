using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Tests.Quests;

namespace LandeLor.Tests.Economy
{
	/// <summary>
	/// Base of the economy screen tests (shop, paid currency, missions, gacha): an account at Home (QuestTest), whose
	/// user/status carries the given paid and free MC.
	/// </summary>
	public abstract class EconomyTest : QuestTest
	{
		/// <summary>Serves user/status with the account's paid and free MC (the rest as StartTest serves it).</summary>
		protected void ServeStatus(long payMC, long freeMC)
		{
			// Only the first two values, paid and free MC, change per test. The tutorial phase
			// stays END so the account lands at Home.
			m_server.On("user/status", r => new object[] { payMC, freeMC, 0L, 0L, 0L, 0L, 0L, 0L, 0L, (long)UserData.TutorialPhase.END, 3L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, "", 9L, -1L, -1L, "", "Akari", "", 0L, 0L, 0L });
		}
	}
}
