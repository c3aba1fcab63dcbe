using LandeLor.Game.Common;
using LandeLor.Game.Dy;

namespace LandeLor.Tests.Start
{
	/// <summary>
	/// Base of the tests that go to Home: an account (nickname Akari) whose school has one normal talk in the morning
	/// (the shipped master DB's event 10000100 in the classroom, with the placeholder talk and classroom), and the
	/// shipped replies to the school's group reset and to the home gate (no salary, no login bonus, no event).
	/// </summary>
	public abstract class HomeTest : StartTest
	{
		/// <summary>The terms of use page (in the master DB's system settings).</summary>
		protected const string TERMS_URL = "http://example.test/terms";

		/// <summary>The normal talk of the morning.</summary>
		protected const int NORMAL_TALK = 10000100;

		protected HomeTest()
		{
			ServeAccount("Akari");
		}

		/// <summary>Starts the app, logs in and waits for Home.</summary>
		protected void OpenHome()
		{
			SaveAccount("login-9", 9);
			Title title = OpenTitle();
			title.GetComponent<TtlView>().OnClick_Start();
			RunUntil(() => TransitionRoot.crnt != null && TransitionRoot.crnt.transitionName == UIAssetManager.Type.Home && TransitionRoot.IsFinishChangeTransition(), 30f, "Home");
		}

		/// <summary>Opens a screen from Home as the footer menu does and waits for its entry to end.</summary>
		protected T OpenFromHome<T>(UIAssetManager.Type type) where T : TransitionRoot
		{
			DyScene.Instance.MenuTransition(type, true, null);
			RunUntil(() => TransitionRoot.crnt != null && TransitionRoot.crnt.transitionName == type && TransitionRoot.IsFinishChangeTransition(), 30f, type.ToString());
			return (T)TransitionRoot.crnt;
		}
	}
}
