/*
 * Two ShTimer variants that differ only in the clock they read: scaled non-paused time for
 * ShDemoTimer, unscaled non-paused time for ShDemoTimerWithoutScale.
 */
namespace LandeLor.Game.Sh
{
	public class ShDemoTimer : ShTimer
	{
		public ShDemoTimer() : base() { }
		public ShDemoTimer(float time) : base(time) { }

		protected override float GetTime()
		{
			return ShTimeBehaviour.timeScaledNonPaused;
		}
	}

	public class ShDemoTimerWithoutScale : ShTimer
	{
		public ShDemoTimerWithoutScale() : base() { }
		public ShDemoTimerWithoutScale(float time) : base(time) { }

		protected override float GetTime()
		{
			return ShTimeBehaviour.timeNonPaused;
		}
	}
}
