using System;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace LandeLor.Tests.Start
{
	/// <summary>
	/// Tutorial: an account still in the tutorial gets the TutorialManager after the login (its messages and UI
	/// loaded), the home gate skips the login bonus, and Home holds the tutorial's first home event.
	/// (The event itself puts a 3D character on stage, which is past what runs headless.)
	/// </summary>
	public class TutorialTests : HomeTest
	{
		[Fact]
		public void ATutorialAccountStartsTheTutorialAtHome()
		{
			// Index 9 puts the account in TutorialPhase.ST instead of StartTest's END.
			m_server.On("user/status", r => new object[] { 0L, 0L, 0L, 0L, 10L, 0L, 0L, 0L, 0L, (long)UserData.TutorialPhase.ST, 1L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, "", 9L, -1L, -1L, "", "Akari", "", 0L, 0L, 0L });
			PutSheet("tutorial", "battle_0000\tLet's go");

			OpenHome();

			Assert.True(TutorialManager.IsValid);
			Assert.True(TutorialManager.Instance.IsLoaded);
			Assert.Equal(65001000, DyScene.Instance.SelectGroupState.EventID);
			// Actions() is a single comma-joined string, so this checks for a substring.
			Assert.DoesNotContain("bonus/loginBonusExist", Actions());
			// The login phase must end with these calls and nothing after them.
			Assert.EndsWith("user/status,event/getEventList,mission/updateMission", Actions());
		}

		/// <summary>
		/// The tutorial switches the menus' touch layer off at Home (it raises only its step's button); the battle's scene
		/// has its own touch manager, so that its Result takes touches, and back at Home the tutorial switches it off again.
		/// </summary>
		[Fact]
		public void TheTutorialBattlesSceneTakesTheMenusTouches()
		{
			m_server.On("user/status", r => new object[] { 0L, 0L, 0L, 0L, 10L, 0L, 0L, 0L, 0L, (long)UserData.TutorialPhase.HM1, 1L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, "", 9L, -1L, -1L, "", "Akari", "", 0L, 0L, 0L });
			PutSheet("tutorial", "battle_0000\tLet's go");
			Engine.RegisterScene("shooter", () => ShooterScene.Build());
			// This tests the List layer's bit, 1 << (int)Layer.List, in touchMasterFlags.
			Func<bool> takesTouches = () => (MenuTouchManager.Instance.touchMasterFlags & (1 << (int)MenuDefines.Layer.List)) != 0;
			OpenHome();
			Assert.False(takesTouches());

			DyScene.Instance.GotoShooter();
			RunUntil(() => Engine.activeScene == "shooter", 30f, "the shooter scene");
			Assert.True(takesTouches());

			SceneManager.LoadScene("Day");
			// Loading Day is not enough: the wait also lasts until the tutorial has switched the
			// bit off again.
			RunUntil(() => Engine.activeScene == "Day" && DyScene.Instance != null && !takesTouches(), 30f, "Home");
		}
	}
}
