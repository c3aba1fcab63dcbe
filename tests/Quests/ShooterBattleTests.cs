using System;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Game.Sh;
using LandeLor.Start;
using UnityEngine;
using Xunit;

namespace LandeLor.Tests.Quests
{
	/// <summary>
	/// The shooting battle from the formation's sortie: the shooter scene built whole, on the shipped master DB (the girls,
	/// the handgun 100001 and its bullet, the battle's settings, enemy 101), its art the file server's placeholders (the
	/// girls, their weapon with its bullets, the enemy asset, the background). The girls clear the area, which the result
	/// reports; from the result's formation they sortie again, and retiring leads back to the Day scene.
	/// </summary>
	public class ShooterBattleTests : QuestTest
	{
		const int WEAPON = 100001;

		public ShooterBattleTests()
		{
			ServeSortie();
			// Registers the real scenes instead of a stub.
			Scenes.Register();
			// The clear's report: player exp 120 of level 3, the clear reward item 5001; girl 1 gains 40 exp.
			m_server.On("battle/result", r => new object[]
			{
				50L, 120L, 3L, 0L, "N_01_001_N_0001_03", 5L, 15L, 0L, 1L, 0L, new object[] { new object[] { 1L, 40L, 140L, 10L, 0L } },
				new object[] { new object[] { 5001L, 1L, 1L } }, new object[0], new object[0], new object[0], 10L, 20L, 0L, 0L, new object[0],
			});
			// The girls know each other.
			m_server.On("closet/getCharacterRelation", r => new object[] { new object[]
			{ new object[] { 1L, new object[] { new object[] { 2L, 0L, 0L, 0L } } }, new object[] { 2L, new object[] { new object[] { 1L, 0L, 0L, 0L } } } } });
		}

		/// <summary>Goes to the formation with girls 1 and 2 carrying the handgun (at its first level) and sorties.</summary>
		void Sortie()
		{
			Formation formation = OpenFormation(1, 2);
			foreach (int id in new[] { 1, 2 })
			{
				// Set in the database after the formation loads, since ServeGirls serves the girls
				// with no equipment.
				Database.Instance.chara.GetData_(id).status.equipWeaponID = WEAPON;
				Database.Instance.chara.GetData_(id).status.equipWeaponLv = 1;
			}
			// Decides the team, which starts the battle.
			formation.frmView.onClickDecide();
		}

		[Fact]
		public void TheSortieClearsTheBattleAndAfterARestartRetiringLeadsBackToDay()
		{
			Sortie();
			RunUntil(() => ShScene.Instance != null && ShScene.Instance.inGame, 60f, "the battle");
			// The back girl shoots the enemy down: the area is cleared and reported. (The result's buttons take a touch once
			// its views have played, when the menus' touch layer is on again.)
			RunUntil(() => !ShScene.Instance.inGame, 60f, "the clear");
			// Bit 1 (the value 2) of the touch flags.
			Func<bool> touchable = () => (MenuTouchManager.Instance.touchFlags & (1 << 1)) != 0;
			Result result = WaitScreen<Result>(UIAssetManager.Type.Result);
			// The result takes a touch only after the score has shown and its demo has ended.
			RunUntil(() => result.GetComponent<ResUsrView>().score > 0 && !result.GetComponent<ResUsrView>().isPlayingDemo && touchable(), 30f, "the result");
			Assert.Equal((long)Net.NetConst.ResultType.Win, Convert.ToInt64(Sent("battle/result")[0].parameters[1]));
			AssertNoErrors();

			// Once more from the result's formation; then retire from the pause menu.
			result.GetComponent<ResUsrView>().OnClick_Next();
			RunUntil(touchable, 30f, "the girls' results");
			// Restarting the quest returns to the formation.
			result.GetComponent<ResChrView>().OnClick_Execute(ResChrViewBtnParts.ExecuteType.RestartQuest);
			WaitScreen<FormationSwitcher>(UIAssetManager.Type.Formation).GetComponent<Formation>().frmView.onClickDecide();
			RunUntil(() => ShScene.Instance.inGame, 60f, "the second battle");
			Engine.Run(60);
			ShUIPauseButton pause = ShUIController.Instance.pauseButton;
			// Opens the pause menu; the 5 frames after it precede the retire.
			pause.OnClickWithoutTouch();
			Engine.Run(5);
			pause.OnClick_Retire();
			// Button 1 confirms the retire.
			Press(1, "the retire popup");
			RunUntil(() => Engine.activeScene == "Day" && DyScene.Instance != null && TransitionRoot.crnt != null && TransitionRoot.IsFinishChangeTransition(), 60f, "Day");
			AssertNoErrors();
		}

		/// <summary>
		/// The story's area 3 is a defence mission whose enemy reaches the school's defence line: the battle is lost and the
		/// continue popup opens; refusing it (no, then retire) reports the lost battle and leads back to the Day scene.
		/// </summary>
		[Fact]
		public void ALostBattleOffersToContinueAndRefusingReportsTheDefeat()
		{
			// The stage gains area 3; m_area must be set before Sortie so that OpenFormation goes
			// there.
			m_server.On("battle/getStage", r => new object[] { new object[] { Stage(1, Area(1, true, 5001), Area(2, false), Area(3, false)) } });
			m_area = 3;
			Sortie();
			RunUntil(() => ShScene.Instance != null && ShScene.Instance.inGame, 60f, "the battle");
			// Button 0 refuses the continue; the next popup confirms the retire with its button 0.
			Press(0, "the continue popup");
			Press(0, "the retire confirmation");
			RunUntil(() => Engine.activeScene == "Day" && DyScene.Instance != null && TransitionRoot.crnt != null && TransitionRoot.IsFinishChangeTransition(), 60f, "Day");
			Assert.Equal((long)Net.NetConst.ResultType.Defeat, Convert.ToInt64(Sent("battle/result")[0].parameters[1]));
			AssertNoErrors();
		}

		/// <summary>
		/// The story's area 4 holds twelve enemies. With the girls' special gauges full, a tap on a gauge plays that girl's
		/// special shot (its cut scene, then the shot), which brings down the enemies it hits, and the area is cleared.
		/// </summary>
		[Fact]
		public void ATapOnAFullGaugeFiresTheSpecialShotThatClearsTheArea()
		{
			m_server.On("battle/getStage", r => new object[] { new object[] { Stage(1, Area(1, true, 5001), Area(2, false), Area(3, false), Area(4, false)) } });
			m_area = 4;
			Sortie();
			RunUntil(() => ShScene.Instance != null && ShScene.Instance.inGame, 60f, "the battle");
			// Fills each living girl's special gauge so that the tap fires.
			ShPlayerController.Instance.ForEachLivingPlayer(p => p.AddSpSkill(ShPlayerStatus.MAX_SPSKILL));
			// The device waits by running frames: seconds / frameTime, truncated and at least 1.
			// With a frame time of 1/60 s, 0.5 s runs 30 frames.
			Device device = new Device(new System.IO.StringWriter(), seconds => Engine.Run(Mathf.Max(1, (int)(seconds / Engine.frameTime))));
			device.Command("press OnPointerDown_UseSp");
			device.Command("press OnPointerUp_UseSp");
			// Either the special shot is still playing, or at least one girl still has one to
			// fire.
			Assert.True(ShPlayerController.Instance.spSkillPlaying || !ShPlayerController.Instance.isEmptySpShotPlayers);
			WaitScreen<Result>(UIAssetManager.Type.Result);
			Assert.Equal((long)Net.NetConst.ResultType.Win, Convert.ToInt64(Sent("battle/result")[0].parameters[1]));
			AssertNoErrors();
		}

		/// <summary>
		/// Right after the sortie, before the battle's gauges show, a tap on a special gauge finds none: the formation
		/// panel's gauges are hidden with the panel.
		/// </summary>
		[Fact]
		public void ATapOnASpecialGaugeBeforeTheBattleShowsThrowsNothing()
		{
			Sortie();
			// Waits for the formation controller only, not inGame, so the tap lands before the
			// battle's gauges show.
			RunUntil(() => ShScene.Instance != null && ShUIFormationController.HasInstance, 60f, "the battle's scene");
			Device device = new Device(new System.IO.StringWriter(), seconds => Engine.Run(Mathf.Max(1, (int)(seconds / Engine.frameTime))));
			device.Command("press OnPointerDown_UseSp");
			device.Command("press OnPointerUp_UseSp");
			AssertNoErrors();
		}

		/// <summary>
		/// In battle the finger aims the girl the user controls (the centre girl): a finger drawn across the screen fires
		/// her handgun (its magazine empties as she fires) where it points, and a touch elsewhere turns her aim there.
		/// </summary>
		[Fact]
		public void AFingerInBattleAimsAndFiresTheControlledGirl()
		{
			Sortie();
			ShPlayer girl = null;
			// The controlled girl is captured inside the wait, once the battle has started.
			RunUntil(() => ShScene.Instance != null && ShScene.Instance.inGame && (girl = ShPlayerController.Instance.GetControlablePlayer()) != null, 60f, "the battle");
			Device device = new Device(new System.IO.StringWriter(), seconds => Engine.Run(Mathf.Max(1, (int)(seconds / Engine.frameTime))));

			device.Command("drag 320 300 960 300 1");
			// A magazine below its maximum shows that she fired.
			Assert.True(girl.weapon.remainBulletCount < girl.weapon.maxBulletCount);
			Vector3 right = girl.fireTarget;
			device.Command("touch 320 300");
			// The drag ended at x 960; the touch at x 320 has to move her aim away from that
			// point.
			Assert.NotEqual(right.x, girl.fireTarget.x);
			AssertNoErrors();
		}
	}
}
