/*
 * End button that marks its CommuSingleScene as finished by setting IsFinish.
 */
namespace LandeLor.Game.Dy {
	public class CommuSingleEndButton : ActiveButtonBase {
		protected override void CallbackDecide()
		{
			CommuSingleScene ui = m_scene as CommuSingleScene;
			ui.IsFinish = true;
		}
	}
}
