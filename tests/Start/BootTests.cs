/*
 * Checks that the boot scene, built on a fresh game world, loads the system message sheet, readies
 * the popup, indicator and tips, and then hands over to the Day scene.
 */
using LanbeTix;
using LandeLor.Game;
using LandeLor.Start;
using UnityEngine;
using Xunit;

namespace LandeLor.Tests.Start
{
	/// <summary>Boot: the boot scene loads the system messages and common UI, then opens the Day scene.</summary>
	public class BootTests : GameTest
	{
		[Fact]
		public void BootSceneOpensTheDayScene()
		{
			TestArt.WriteMessageSheet(this, "system", "title\tLandeLor");
			bool dayLoaded = false;
			Engine.RegisterScene("Boot", () =>
			{
				GameWorld.Start();
				new GameObject("BootScene").AddComponent<BootScene>();
			});
			// Day only raises a flag, so the test sees nothing of it but its load.
			Engine.RegisterScene("Day", () => dayLoaded = true);
			Engine.LoadScene("Boot");
			RunUntil(() => dayLoaded, 30f, "the Day scene");

			Assert.Equal("LandeLor", Singleton<MessageManager>.Instance.GetMessage("system", "title"));
			Assert.False(GameManager.Instance.systemPopup.IsSetupping);
			Assert.True(GameManager.Instance.isReadyIndicator);
			Assert.True(GameManager.Instance.isReadyTips);
			// Ready yet switched off once Day is reached.
			Assert.False(GameManager.Instance.indicator.isEnabled);
			Assert.False(GameManager.Instance.tips.isEnabled);
			AssertNoErrors();
		}
	}
}
