using System;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Servers;
using UnityEngine;
using Xunit;

namespace LandeLor.Tests.Social
{
	/// <summary>
	/// Options: the BGM slider keeps its level in the preferences; the age item opens the age window and the chosen age
	/// is registered (user/registBirth) and shown on the item.
	/// </summary>
	public class ConfigTests : ScreenTest
	{
		[Fact]
		public void AgeChosenInTheWindowIsRegisteredAndShown()
		{
			Config config = Open<Config>(UIAssetManager.Type.Config);
			CnfgView view = config.GetComponent<CnfgView>();
			m_server.On("user/registBirth", r => new object[0]);

			// The level 3f is stored as the int 3 under the BGM preference key.
			view.onCallbackChangeVolumeBGM(3f);
			view.ageItem.onClickAge();
			ShopMCConfirmAge window = null;
			// The assignment inside the condition keeps the found window. The click waits until
			// the window is visible and no longer transitioning.
			RunUntil(() => (window = UnityEngine.Object.FindObjectOfType<ShopMCConfirmAge>()) != null && window.isVisible && !window.isTransition, 30f, "the age window");
			window.OnClick_Age(2);
			GameServer.Request regist = WaitRequest("user/registBirth");
			// The request goes out before the item shows the new age, so each is waited for
			// separately.
			RunUntil(() => view.ageItem.AgeType == 2, 30f, "the age shown");

			Assert.Equal(2L, Convert.ToInt64(regist.parameters[0]));
			Assert.Equal(3, PlayerPrefs.GetInt("GameSettings.Sound-BgmLevel", -1));
		}
	}
}
