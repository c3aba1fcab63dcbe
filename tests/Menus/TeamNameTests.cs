using System;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using Xunit;

namespace LandeLor.Tests.Menus
{
	/// <summary>
	/// Team edit: the team formation's edit opens FormationEdit, whose team name popup takes the name typed into its
	/// field; back at the formation, leaving it registers the team under its new name (formation/registTeam).
	/// </summary>
	public class TeamNameTests : MenuTest
	{
		[Fact]
		public void ATypedTeamNameIsRegisteredOnLeaving()
		{
			OpenHome();
			ServeGirls(1, 2);
			// Teams 0 and 1 (the team number is its index).
			m_server.On("formation/getTeamList", r => new object[] { new object[]
			{
				new object[] { 0L, 2L, -1L, -1L, 1L, 2L, -1L, "team", 0L, 0L, 0L, 0L, 0L, 0L, 0L },
				new object[] { 1L, 2L, -1L, -1L, 2L, 1L, -1L, "second", 0L, 0L, 0L, 0L, 0L, 0L, 0L },
			}, new object[0], new object[0] });
			m_server.On("formation/registTeam", r => new object[0]);
			System.IO.StringWriter output = new System.IO.StringWriter();
			// The device runs the engine for "wait" commands, as in StudentTests.
			LandeLor.Start.Device device = new LandeLor.Start.Device(output, seconds => UnityEngine.Engine.Run(Math.Max(1, (int)(seconds / UnityEngine.Engine.frameTime))));
			DyScene.Instance.CommonMenu.OnClick_PlayableButton((int)CommonMenu.ePlayableButton.FORMATION);
			WaitScreen<StrategySelect>(UIAssetManager.Type.StrategySelect).OnClick_Formation();
			Formation formation = WaitScreen<FormationSwitcher>(UIAssetManager.Type.Formation2).GetComponent<Formation>();

			formation.frmView.OnClick_TeamEdit();
			FormationEdit edit = WaitScreen<FormationEdit>(UIAssetManager.Type.FormationEditTop);
			// Each popup needs a wait to open before the next command can reach it.
			device.Command("press OnClick_ChangeTeamName");
			device.Command("wait 2");
			device.Command("type Sakura");
			device.Command("press OnClick_Decide");
			device.Command("wait 2");
			device.Command("press OnClick_Close");
			formation = WaitScreen<FormationSwitcher>(UIAssetManager.Type.Formation2).GetComponent<Formation>();
			formation.OnClick_BackFormation();
			// Leaving registers every team, one request each: two teams give two requests.
			RunUntil(() => Sent("formation/registTeam").Count == 2, 30f, "the teams' registration");

			// The typed text went into the popup's input field.
			Assert.Contains("typed into menu (input_field)", output.ToString());
			// The first registration is team 0, the edited one; its name is parameter 3.
			object[] team = Sent("formation/registTeam")[0].parameters;
			Assert.Equal(0L, Convert.ToInt64(team[0]));
			Assert.Equal("Sakura", team[3]);
			AssertNoErrors();
		}
	}
}
