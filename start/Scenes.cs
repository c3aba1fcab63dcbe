using System;
using System.Linq;
using LandeLor.Core;
using LandeLor.Game;
using LandeLor.Game.Sh;
using LandeLor.Sample;
using LandeLor.Test;
using UnityEngine;

namespace LandeLor.Start
{
	/// <summary>
	/// The scenes that the game loads by name, built as their scene files hold them: the boot scene (the GameManager
	/// prefab and BootScene), "Day", "shooter", "Debug", and a scene for each sample and test scene script.
	/// </summary>
	public static class Scenes
	{
		/// <summary>The scene the game starts with.</summary>
		public const string BOOT = "Boot";

		/// <summary>The sample and test scenes: each holds its scene script (and the GameManager the scripts reach).</summary>
		public static readonly Type[] s_sceneScripts =
		{
			typeof(SampleInput), typeof(SampleMessage), typeof(SamplePurchase), typeof(SamplePushNotification),
			typeof(SampleUrlReqeust), typeof(SampleWebView), typeof(TestPlayerWalkScene), typeof(TestPopupWindow),
			typeof(EvnoLix.TestScene), typeof(TestShCutScene), typeof(TestPlayerViewer), typeof(TestWeaponViewer),
		};

		/// <summary>Registers every scene with the engine.</summary>
		public static void Register()
		{
			Engine.RegisterScene(BOOT, () =>
			{
				GameWorld.Start();
				new GameObject("BootScene").AddComponent<BootScene>();
			});
			Engine.RegisterScene("Day", () => GameWorld.BuildDay());
			Engine.RegisterScene("shooter", () => ShooterScene.Build());
			Engine.RegisterScene("Debug", () =>
			{
				GameWorld.Start();
				Prefab.overrides["DebugScene.m_sceneSelector"] = owner => SceneSelector();
				Prefab.Create<DebugScene>();
			});
			foreach (Type script in s_sceneScripts)
			{
				Type sceneScript = script;
				Engine.RegisterScene(script.Name, () =>
				{
					GameWorld.Start();
					Component c = UnityEngine.Object.Instantiate(Prefab.Build(sceneScript));
					c.name = sceneScript.Name;
				});
			}
		}

		/// <summary>The Debug scene's selector: a button for the boot scene and for each sample and test scene.</summary>
		static DebugSceneSelector SceneSelector()
		{
			DebugSceneSelector selector = new DebugSceneSelector { x = 5, y = 5, buttonWidth = 90, buttonHeight = 8 };
			selector.sceneList = new[] { BOOT }.Concat(s_sceneScripts.Select(script => script.Name))
				.Select(name => new DebugSceneInfo { displayName = name, sceneName = name }).ToList();
			return selector;
		}
	}
}
