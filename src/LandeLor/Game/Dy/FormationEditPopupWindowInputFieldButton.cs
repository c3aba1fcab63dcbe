/*
 * Tap target over the team-name input. On a move from Off to OffIdle it invokes onClick, which the
 * popup sets so that its InputField is activated.
 */
namespace LandeLor.Game.Dy
{
	public class FormationEditPopupWindowInputFieldButton : AnimButtonBaseEx
	{
		public System.Action onClick
		{
			get;
			set;
		}

		protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState)
		{
			base.CallbackChangeState(preState, nextState);
			if (preState == AnimButtonBaseEx.State.Off && nextState == AnimButtonBaseEx.State.OffIdle)
			{
				this.CallbackDecide();
			}
		}

		private void CallbackDecide()
		{
			this.onClick.Invoke();
		}
	}
}
