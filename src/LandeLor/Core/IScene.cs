/*
 * Scene contract made of five update hooks: enter, fade-in, main, fade-out and leave.
 */
namespace LandeLor.Core
{
	public interface IScene
	{
		void UpdateEnter();
		void UpdateEnterFadeIn();
		void UpdateMain();
		void UpdateLeaveFadeOut();
		void UpdateLeave();
	}
}
