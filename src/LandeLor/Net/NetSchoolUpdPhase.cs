/*
 * Sends how many phases to advance; the parameterless constructor asks for 1, and the value can be
 * set but not read from outside.
 */
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Net
{
	public class NetSchoolUpdPhase : NetBase
	{
		public NetSchoolUpdPhase(int addPhase)
			: base("school/updPhase")
		{
			this.reqAddPhase = addPhase;
		}

		public NetSchoolUpdPhase()
			: this(1)
		{
		}

		public int reqAddPhase
		{
			private get;
			set;
		}

		protected override void DoRequest()
		{
			this.AddParam(this.reqAddPhase);
			base.DoRequest();
		}
	}
}
