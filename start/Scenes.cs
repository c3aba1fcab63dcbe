using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LandeLor.Core;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Game.Sh;
using LandeLor.Sample;
using LandeLor.Test;
using UnityEngine;
using Button = UnityEngine.UI.Button;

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

		/// <summary>
		/// What a sample or test scene holds beside its script's wired parts, as its scene file does (given the script's
		/// object before it is put into the scene).
		/// </summary>
		static readonly Dictionary<Type, Action<GameObject>> s_sceneParts = new Dictionary<Type, Action<GameObject>>
		{
			// SampleInput's script sits on the scene's camera.
			{ typeof(SampleInput), go => go.AddComponent<Camera>() },
			{ typeof(TestPlayerWalkScene), WalkParts },
			{ typeof(TestPlayerViewer), ViewerParts },
			{ typeof(TestWeaponViewer), WeaponViewerParts },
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
					// The system message sheet, which the boot scene loads first (the error popups read it).
					MessageLoader.Instance.Request(MessageLoader.eSheet.system);
					Component prefab = Prefab.Build(sceneScript);
					Action<GameObject> parts;
					if (s_sceneParts.TryGetValue(sceneScript, out parts))
					{
						parts(prefab.gameObject);
					}
					Component c = UnityEngine.Object.Instantiate(prefab);
					c.name = sceneScript.Name;
				});
			}
		}

		/// <summary>
		/// TestPlayerWalkScene: the character loader, whose model is the player object of the Day scene (DyPlayer on a
		/// model controller), and the four points the girl walks to, under the script's points.
		/// </summary>
		static void WalkParts(GameObject go)
		{
			Prefab.overrides["TestPlayerLoader.m_modelRoot"] = owner =>
			{
				GameObject model = Engine.NewPrefab("PlayerObject");
				model.AddComponent<PlayerModelController>();
				Prefab.Wire(model.AddComponent<DyPlayerHit>(), 2);
				Prefab.Wire(model.AddComponent<DyPlayer>(), 2);
				model.transform.Find("m_shadowProjecter").gameObject.AddComponent<Projector>();
				return model;
			};
			Prefab.Create<TestPlayerLoader>("TestPlayerLoader");
			Transform points = go.transform.Find("m_points");
			Vector3[] at = { new Vector3(1f, 0f, 0f), new Vector3(1f, 0f, 1f), new Vector3(-1f, 0f, 1f), Vector3.zero };
			for (int i = 0; i < at.Length; i++)
			{
				GameWorld.Part<Transform>(points, "point_" + i).localPosition = at[i];
			}
		}

		/// <summary>
		/// TestPlayerViewer: the main camera, its two views (the character select, the main view), the costume's level (1, 2), cloth size
		/// (S, M, L), bust size (1 to 3) and body size (default, S, M, L) buttons, a part for each mode (the joint editor
		/// is the Joint mode's, shown only in that mode), the facial slider's label and the motions it plays.
		/// </summary>
		static void ViewerParts(GameObject go)
		{
			MainCamera(go);
			TestPlayerViewer viewer = go.GetComponent<TestPlayerViewer>();
			Set(viewer, "m_UIRootTable", Parts<Transform>(go.transform, "view", 2).Select(view => view.gameObject).ToArray());
			Set(viewer, "m_CosLvButtons", Parts<Button>(go.transform, "cos_lv", 2));
			Set(viewer, "m_CosClothSizeButtons", Parts<Button>(go.transform, "cos_cloth_size", 3));
			Set(viewer, "m_CosBustSizeButtons", Parts<Button>(go.transform, "cos_bust_size", 3));
			Set(viewer, "m_sizeButton", Parts<Button>(go.transform, "size", 4));
			GameObject[] modes = Parts<Transform>(go.transform, "mode", 4).Select(mode => mode.gameObject).ToArray();
			viewer.uiModeObject = modes.Concat(new[] { go.GetComponentInChildren<TestPlayerViewerJNT>(true).gameObject }).ToArray();
			// The facial slider's name label beside it; the motions of the battle's animations (ShPlayer's), which the viewer loads.
			GameWorld.Part<UnityEngine.UI.Text>(viewer.UISlider_Facial.transform.parent, "TextName");
			viewer.motionNameList = new[] { "standby", "attack", "attack_loop", "reload", "reload_loop", "avoid", "down", "avoid_back", "avoid_left", "avoid_right" };
			foreach (GameObject mode in viewer.uiModeObject)
			{
				mode.SetActive(false);
			}
		}

		/// <summary>The viewer scene's main camera, which the viewer moves (its reset, its exit).</summary>
		static void MainCamera(GameObject go)
		{
			new GameObject("Main Camera").AddComponent<Camera>();
		}

		/// <summary>The weapon viewer scene's main camera, and its input items' fields, whose end of edit sets their item's value (OnEndEdit).</summary>
		static void WeaponViewerParts(GameObject go)
		{
			MainCamera(go);
			foreach (TestUGUIInputItem item in go.GetComponentsInChildren<TestUGUIInputItem>(true))
			{
				object field = typeof(TestUGUIInputItem).GetField("m_inputField", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(item);
				Prefab.PersistentCall(((UnityEngine.UI.InputField)field).onEndEdit, item, "OnEndEdit");
			}
		}

		/// <summary>Count children of the owner with the component.</summary>
		static T[] Parts<T>(Transform owner, string name, int count) where T : Component
		{
			return Enumerable.Range(0, count).Select(i => GameWorld.Part<T>(owner, name + "_" + i)).ToArray();
		}

		/// <summary>Sets a serialized field of the script.</summary>
		static void Set(Component script, string field, object value)
		{
			script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, value);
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
