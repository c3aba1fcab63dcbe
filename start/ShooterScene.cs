using System;
using System.Collections.Generic;
using System.Reflection;
using LandeLor.Core;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Game.Sh;
using UnityEngine;
using UnityEngine.UI;

namespace LandeLor.Start
{
	/// <summary>
	/// The "shooter" scene (the shooting battle) as its scene file holds it: the in-game root, the cameras, the Sh
	/// controllers and managers that the battle's code reaches as scene singletons (time, cut scenes, UI, enemies,
	/// mission events, players, background, effects, bullets, drop items, lock-on marks, speech bubbles, special shots,
	/// screen capture, result menu), the menu canvas (TransitionManager) the result screens open on, and ShScene holding
	/// its parts. The 3D parts and the art are blank placeholders; the cut scenes are blank one-second scenes.
	/// </summary>
	public static class ShooterScene
	{
		const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>How deep the UI's parts are built (parts of parts ... down to their images).</summary>
		const int UI_DEPTH = 5;

		/// <summary>The players a battle has at most (sortie members with the supporter).</summary>
		const int MEMBER_MAX = 5;

		/// <summary>The name of the in-game root.</summary>
		const string IN_GAME = "InGame";

		/// <summary>The names of the battle demo's boards (ShUIDemo.DemoID order).</summary>
		static readonly string[] s_demoNames = { "battle_start", "battle_count", "boss_appear", "stage_clear", "game_over" };

		/// <summary>The weapon of each process (WeaponProcID order): handgun and sniper rifle shoot plainly.</summary>
		static readonly Type[] s_weaponTypes =
		{
			typeof(ShPlayerWeapon_Default), typeof(ShPlayerWeapon_Default), typeof(ShPlayerWeapon_AssultRifle), typeof(ShPlayerWeapon_Missile),
			typeof(ShPlayerWeapon_PiercingLaser), typeof(ShPlayerWeapon_MultiMissile),
		};

		/// <summary>
		/// Builds the scene; returns its ShScene. The managers that others reach while they wake (time, cameras, mission
		/// events, cut scenes, UI) come first; ShScene, which sets the battle up from them, last.
		/// </summary>
		public static ShScene Build()
		{
			GameWorld.Start();
			RegisterBattleUI();
			SetOverrides();

			new GameObject(IN_GAME);
			Prefab.Create<ShTimeBehaviour>("TimeBehaviour");
			Prefab.Create<ShCameraManager>("CameraManager");
			Prefab.Create<ShScreenCapture>("ScreenCapture");
			Prefab.Create<TransitionManager>("TransitionManager");
			Prefab.Create<ShMissionEventController>("MissionEventController");
			Prefab.Create<ShCutSceneController>("CutSceneController");
			Prefab.Create<ShUIController>("UIController", UI_DEPTH);
			Prefab.Create<ShUIFormationController>("UIFormationController", UI_DEPTH);
			Prefab.Create<ShUIFukidashiController>("UIFukidashiController", UI_DEPTH);
			Prefab.Create<ShUILockOnController>("UILockOnController", UI_DEPTH);
			Prefab.Create<ShFxController>("FxController");
			Prefab.Create<ShBulletManager>("BulletManager");
			Prefab.Create<ShDropItemController>("DropItemController");
			Prefab.Create<ShPlayerSpShotController>("PlayerSpShotController");
			Prefab.Create<ShEnemyController>("EnemyController");
			Prefab.Create<ShPlayerController>("PlayerController");
			Prefab.Create<ShBgController>("BgController");
			Prefab.Create<ShResultMenuController>("ResultMenuController");
			return Prefab.Create<ShScene>("ShScene");
		}

		/// <summary>The serialized parts of the scene's objects that the defaults of Prefab do not make as the scene holds them.</summary>
		static void SetOverrides()
		{
			// ShScene's parts: the scene's controllers and its in-game root (the world a cut scene hides); its tutorial and
			// its sound effects' list are its own.
			Prefab.overrides["ShScene.playerController"] = owner => InScene<ShPlayerController>(owner, "playerController");
			Prefab.overrides["ShScene.bgControler"] = owner => InScene<ShBgController>(owner, "bgControler");
			Prefab.overrides["ShScene.resultMenuController"] = owner => InScene<ShResultMenuController>(owner, "resultMenuController");
			Prefab.overrides["ShScene.inGameObject"] = owner => InGameRoot(owner);
			Prefab.overrides["ShCutSceneController.m_inGameRoot"] = owner => InGameRoot(owner);
			// The result menu hides the battle's character camera while the formation shows its own.
			Prefab.overrides["ShResultMenuController.m_shCharaCamera"] = owner =>
			{
				ShCameraManager cameras = UnityEngine.Object.FindObjectOfType<ShCameraManager>();
				return cameras != null ? cameras.characterCamara : GameWorld.Part<Camera>(owner, "m_shCharaCamera");
			};

			// The characters' camera: behind and above the girls, looking down the field (towards -z, where the enemies come
			// from), so that a touch on the screen meets the ground in front of them.
			Prefab.overrides["ShCameraManager.character"] = owner =>
			{
				Camera camera = GameWorld.Part<Camera>(owner, "character");
				camera.transform.localPosition = new Vector3(0f, 5f, 6f);
				camera.transform.localRotation = Quaternion.LookRotation(new Vector3(0f, -5f, -9f));
				return camera;
			};

			// The menu canvas, as the Day scene has it.
			Prefab.overrides["TransitionManager.m_canvas"] = owner => GameWorld.Part<Canvas>(owner, "Canvas");
			Prefab.overrides["TransitionManager.m_back"] = owner => GameWorld.Part<Transform>(owner.Find("Canvas"), "Back").gameObject;
			Prefab.overrides["TransitionManager.m_front"] = owner => GameWorld.Part<Transform>(owner.Find("Canvas"), "Front").gameObject;

			// Cut scenes: the common scenes (CommonSceneID), the boss attacks (BossAttackId), the special shots (SpShSceneID),
			// each a blank one-second scene; the camera with its single and double views; the two line backgrounds.
			Prefab.overrides["ShCutSceneController.m_cutSceneDataTable"] = owner => CutScenes("common", 8);
			Prefab.overrides["ShCutSceneController.m_bossAttackDataTable"] = owner => CutScenes("bsat", 9);
			Prefab.overrides["ShCutSceneController.m_spshDataTable"] = owner => CutScenes("spsh", 6);
			Prefab.overrides["ShCutSceneController.exModelObjects"] = owner => Parts(owner, "ex_model", 2);
			Prefab.overrides["ShCutSceneController.m_lineBgTable"] = owner => LineBackgrounds(owner);
			Prefab.overrides["ShCutSceneController.m_lineBgTextureTable"] = owner => new Texture[] { new Texture2D(1, 1) };
			Prefab.overrides["ShCutSceneCamera.m_divRoot"] = owner => Parts(owner, "div", 2);
			Prefab.overrides["ShCutSceneCamera.m_cameraInfoTable"] = owner => CutSceneCameras(owner);

			// UI: a group for each GroupID, a gauge for each member, the wave counter's digits, the loading screen, the
			// front layer (on the main canvas), the pause button (an image with its button), the faders (on an image).
			Prefab.overrides["ShUIController.m_groupList"] = owner => Parts(owner, "group", Enum.GetValues(typeof(ShUIController.GroupID)).Length);
			Prefab.overrides["ShUIController.m_charaGauges"] = owner => Parts<ShUICharaGauge>(owner, "chara_gauge", MEMBER_MAX);
			Prefab.overrides["ShUIController.m_waveCounter"] = owner => WaveCounter(owner);
			Prefab.overrides["ShUIController.m_loadingPrefab"] = owner => LoadingPrefab();
			Prefab.overrides["ShUIController.m_tformUIFront"] = owner => GameWorld.Part<RectTransform>(owner.Find("m_canvasMain"), "front");
			Prefab.overrides["ShUIController.m_pauseButton"] = owner => UIPart<ShUIPauseButton>(owner, "pause_button", typeof(Image), typeof(UnityEngine.UI.Button));
			Prefab.overrides["ShUIController.m_fader"] = owner => UIPart<LanbeTix.uGUI.UGUIFader>(owner, "fader", typeof(Image));
			Prefab.overrides["ShCutSceneController.m_fader"] = owner => UIPart<LanbeTix.uGUI.UGUIFader>(owner, "fader", typeof(Image));
			Prefab.overrides["ShUISpGauge.m_aura"] = owner => UIPart<Image>(owner, "aura", typeof(Animator));
			Prefab.overrides["ShUIDefenceGauge.m_iconTable"] = owner => new[]
			{
				new ShUIDefenceGauge.IconInfo { m_enduranceRate = 66 },
				new ShUIDefenceGauge.IconInfo { m_enduranceRate = 33 },
				new ShUIDefenceGauge.IconInfo { m_enduranceRate = 0 },
			};
			// The defence gauge's icon image: its icons are the battle texture bundle's sprites (pg_hp_tower_icon1..3), which
			// the blank texture bundle doesn't hold; the gauge goes without it, as ShUIDefenceGauge.SetupIcon allows.
			Prefab.overrides["ShUIDefenceGauge.m_icon"] = owner => null;
			Prefab.overrides["ShUIFukidashiController.m_fukidashiObjectTable"] = owner => Parts<ShUIFukidashiObject>(owner, "fukidashi", MEMBER_MAX);
			Prefab.overrides["ShUICutSceneController.m_CaptionTable"] = owner => Parts<ShUICutSceneCaption>(owner, "caption", 2);
			// The formation panel: a button for each front place (a player's button with her gauge), the places of both lines,
			// the range where a touch fires (the whole screen), the formation button on its image.
			Prefab.overrides["ShUIFormationController.buttonGroupTform"] = owner => FormationButtons(owner);
			Prefab.overrides["ShUIFormationController.buttonPositionTforms"] = owner => Transforms(owner, "button_position", Enum.GetValues(typeof(PlayerFormId)).Length - 1);
			Prefab.overrides["ShUIFormationController.inputRangeTform"] = owner => InputRange(owner);
			Prefab.overrides["ShUIFormationController.m_formButton"] = owner => UIPart<ShUIFormationButton>(owner, "form_button", typeof(Image));
			// The pools: the enemies' life gauges and damage numbers, the avoid bonus scores, the lock-on marks, the drop
			// items (a model for each DropItemType), the enemies' bullets (a pool for each EnemyBulletType).
			Prefab.overrides["ShUIController.m_enemyLifePool"] = owner => PoolOf<ShUIEnemyLifePool, ShUIEnemyLife>(32, true);
			Prefab.overrides["ShUIController.m_enemyDamagePool"] = owner => PoolOf<ShUIEnemyDamagePool, ShUIEnemyDamage>(32, true);
			// A damage number's scale by its DamageEfficiency (each shown at its size).
			Prefab.overrides["ShUIEnemyDamage.m_scaleTable"] = owner => new float[] { 1f, 1f, 1f, 1f, 1f, 1f };
			Prefab.overrides["ShUIController.m_avoidBonusPool"] = owner => PoolOf<ShUIScoreBonusPool, ShUIScoreBonus>(MEMBER_MAX, true);
			Prefab.overrides["ShUILockOnController.m_pool"] = owner => PoolOf<ShUILockOnController.ShUILockOnObjectPool, ShUILockOn>(16, true, typeof(Animator));
			Prefab.overrides["ShDropItemController.pool"] = owner => PoolOf<ShDropItemPool, ShDropItemObject>(32, false);
			Prefab.overrides["ShDropItemObject.itemObjects"] = owner => Parts(owner, "item", Enum.GetValues(typeof(DropItemType)).Length - 1);
			Prefab.overrides["ShBulletManager.enemyPools"] = owner => EnemyBulletPools();
			// The laser pointer that a touch shows: its materials (PointerType order: Normal, Reload) and its touch marker
			// (an image with the animator that plays its start).
			Prefab.overrides["ShPlayerLaserPointer.m_pointerMaterials"] = owner => new[] { new Material(Shader.Find("Standard")) { name = "pointer_normal" }, new Material(Shader.Find("Standard")) { name = "pointer_reload" } };
			Prefab.overrides["ShPlayerLaserPointer.m_touchMarker"] = owner =>
			{
				Image marker = UIPart<Image>(owner, "touch_marker", typeof(Animator));
				marker.sprite = Sprites(1)[0];
				return marker;
			};
			BlankArt();

			// Players: the formation's places, the weapon of each process id, the tuning.
			Prefab.overrides["ShPlayerController.m_config"] = owner => PlayerConfig();
			Prefab.overrides["ShPlayerController.m_playerPrefab"] = owner => PlayerPrefab();
			Prefab.overrides["ShPlayerController.m_weaponPrefabs"] = owner => Array.ConvertAll(s_weaponTypes, type => (ShPlayerWeapon)Prefab.Build(type, type.Name, 2));
			Prefab.overrides["ShPlayerFormManager.formationTformList"] = owner => FormationPlaces(owner);

			// Enemies: the field where they live (the camera's range), where they take damage (the screen), where bullets
			// rebound, the school's defence line; the warp points.
			Prefab.overrides["ShEnemyController.warpPointDataTform"] = owner => WarpPoints(owner);
			Prefab.overrides["ShEnemyController.effectiveArea"] = owner => Area(owner, "effective_area", new Vector3(0f, 0f, -10f), new Vector3(30f, 10f, 40f));
			Prefab.overrides["ShEnemyController.damageArea"] = owner => Area(owner, "damage_area", new Vector3(0f, 0f, -8f), new Vector3(14f, 10f, 16f));
			Prefab.overrides["ShEnemyController.reflectionArea"] = owner => Area(owner, "reflection_area", new Vector3(0f, 0f, -8f), new Vector3(14f, 10f, 16f));
			Prefab.overrides["ShEnemyController.defenceLineCollisionTable"] = owner => new[] { Area(owner, "defence_line", Vector3.zero, new Vector3(14f, 10f, 0.5f)) };

			// Effects: a blank particle effect for each FxID.
			Prefab.overrides["ShFxController.prefabs"] = owner => Effects(Enum.GetValues(typeof(FxID)).Length - 1);
			// The hits on enemies (a hit of each DamageEfficiency, the invalid hits), the players' hurts (EnemyBulletEffect).
			Prefab.overrides["ShFxController.m_hitCommonFxPrefabTable"] = owner => Effects(Enum.GetValues(typeof(DamageEfficiency)).Length);
			Prefab.overrides["ShFxController.m_invalidHitFxPrefabTable"] = owner => Effects(2);
			Prefab.overrides["ShFxController.m_playerDamagedFxPrefabTable"] = owner => Effects(Enum.GetValues(typeof(EnemyBulletEffect)).Length - 1);
		}

		/// <summary>
		/// The art of the battle's scripts (LandeLor.Game.Sh) as blank as it can be: a blank sprite for a sprite, a set of
		/// them for a list (the digits and question mark of a number), an image with a blank sprite for an image, a row of
		/// such images for a list of them (the digits of a number).
		/// </summary>
		static void BlankArt()
		{
			foreach (Type t in typeof(ShScene).Assembly.GetTypes())
			{
				if (t.Namespace != "LandeLor.Game.Sh" || !typeof(Component).IsAssignableFrom(t))
				{
					continue;
				}
				foreach (FieldInfo f in t.GetFields(FIELDS | BindingFlags.DeclaredOnly))
				{
					string key = t.Name + "." + f.Name;
					string name = f.Name;
					if (Prefab.overrides.ContainsKey(key))
					{
						continue;
					}
					if (f.FieldType == typeof(Sprite))
					{
						Prefab.overrides[key] = owner => Sprites(1)[0];
					}
					else if (f.FieldType == typeof(Sprite[]))
					{
						Prefab.overrides[key] = owner => Sprites(11);
					}
					else if (f.FieldType == typeof(Image))
					{
						Prefab.overrides[key] = owner => SpriteImage(owner, name);
					}
					else if (f.FieldType == typeof(Image[]))
					{
						Prefab.overrides[key] = owner =>
						{
							Image[] images = new Image[8];
							for (int i = 0; i < images.Length; i++)
							{
								images[i] = SpriteImage(owner, name + "_" + i);
							}
							return images;
						};
					}
				}
			}
		}

		/// <summary>The scene's object of the type (one built as a part of the owner when the scene has none).</summary>
		static T InScene<T>(Transform owner, string name) where T : Component
		{
			T found = UnityEngine.Object.FindObjectOfType<T>();
			if (found != null)
			{
				return found;
			}
			found = GameWorld.Part<T>(owner, name);
			Prefab.Wire(found, 2);
			return found;
		}

		/// <summary>The scene's in-game root (a part of the owner when the scene has none).</summary>
		static GameObject InGameRoot(Transform owner)
		{
			GameObject root = GameObject.Find(IN_GAME);
			return root != null ? root : GameWorld.Part<Transform>(owner, IN_GAME).gameObject;
		}

		/// <summary>Registers the battle's UI prefabs (bundle "battle"): the battle demo (ShUIDemo) with its boards.</summary>
		static void RegisterBattleUI()
		{
			GameObject demo = GameWorld.RegisterUI(UIAssetManager.Type.BattleDemo, typeof(ShUIDemo));
			typeof(ShUIDemo).GetField("m_viewIdList", FIELDS).SetValue(demo.GetComponent<ShUIDemo>(), new List<string>(s_demoNames));
			System.Text.StringBuilder layout = new System.Text.StringBuilder("abs blank_root\n");
			List<string> uvs = new List<string>();
			foreach (string board in s_demoNames)
			{
				layout.Append("\tabs ").Append(board).Append("\n\t\tabs ").Append(board).Append("_anim\n");
			}
			foreach (string number in new[] { "num_wave", "num_wave_max_" })
			{
				foreach (string digit in new[] { "1", "10", "01" })
				{
					// (Under the battle count board.)
					layout.Insert(layout.ToString().IndexOf("\t\tabs battle_count_anim\n") + "\t\tabs battle_count_anim\n".Length,
						"\t\tabs " + number + digit + "\n\t\t\timg " + number + digit + "_img\n");
				}
			}
			for (int i = 0; i <= 10; i++)
			{
				uvs.Add("mv2_txt_num" + i);
			}
			LanbeTix.Gfx.LayoutUGUIRuntime runtime = demo.GetComponent<LanbeTix.Gfx.LayoutUGUIRuntime>();
			typeof(LanbeTix.Gfx.LayoutUGUIRuntime).GetField("m_layoutData", FIELDS).SetValue(runtime, new TextAsset(layout.ToString()));
			typeof(LanbeTix.Gfx.LayoutUGUIRuntime).GetField("m_uvListData", FIELDS).SetValue(runtime, new TextAsset[] { new TextAsset(BlankLayout.UVListText(uvs)) });
		}

		/// <summary>Blank cut scenes (ShCutSceneController.CutSceneData) named prefix_00 ...</summary>
		static Array CutScenes(string prefix, int count)
		{
			Type dataType = typeof(ShCutSceneController).GetNestedType("CutSceneData", BindingFlags.NonPublic);
			Array table = Array.CreateInstance(dataType, count);
			for (int i = 0; i < count; i++)
			{
				string name = string.Format("scene_{0}_{1:D2}", prefix, i);
				object data = Activator.CreateInstance(dataType, true);
				dataType.GetField("m_name", FIELDS).SetValue(data, name);
				dataType.GetField("m_scenePrefab", FIELDS).SetValue(data, CutScenePrefab(name));
				// The event script: one fade to clear at the start (a script needs an event at frame 0 or later).
				TextAsset script = new TextAsset("0,fade,1,0\n");
				script.name = "script_" + name;
				dataType.GetField("m_eventScript", FIELDS).SetValue(data, script);
				table.SetValue(data, i);
			}
			return table;
		}

		/// <summary>
		/// A blank cut scene: its animator (a one-second "Take 001" that reports its frames to the controller through
		/// AppStateMachineBehaviour), the characters' nodes ch/ch_0..ch_9 and the enemies' node.
		/// </summary>
		static GameObject CutScenePrefab(string name)
		{
			GameObject scene = Engine.NewPrefab(name);
			Animator animator = scene.AddComponent<Animator>();
			animator.runtimeAnimatorController = RuntimeAnimatorController.Create(name, new AnimationClip[0], ScriptableObject.CreateInstance<AppStateMachineBehaviour>());
			Transform ch = GameWorld.Part<Transform>(scene.transform, "ch");
			for (int i = 0; i < 10; i++)
			{
				GameWorld.Part<Transform>(ch, "ch_" + i);
			}
			GameWorld.Part<Transform>(GameWorld.Part<Transform>(scene.transform, "enemy"), "enemy_0");
			return scene;
		}

		/// <summary>The cut scene camera's views: single, double upper, double lower (ShCutSceneCamera.CameraInfo).</summary>
		static Array CutSceneCameras(Transform owner)
		{
			Type infoType = typeof(ShCutSceneCamera).GetNestedType("CameraInfo", BindingFlags.NonPublic);
			string[] names = { "single", "double_upper", "double_lower" };
			Array table = Array.CreateInstance(infoType, names.Length);
			for (int i = 0; i < names.Length; i++)
			{
				object info = Activator.CreateInstance(infoType, true);
				Transform receiver = GameWorld.Part<Transform>(owner, names[i]);
				infoType.GetField("name", FIELDS).SetValue(info, names[i]);
				infoType.GetField("receiverTform", FIELDS).SetValue(info, receiver);
				infoType.GetField("camera", FIELDS).SetValue(info, GameWorld.Part<Camera>(receiver, "camera"));
				table.SetValue(info, i);
			}
			return table;
		}

		/// <summary>The special shots' line backgrounds (a mesh with a scrolling texture), one for each play.</summary>
		static GameObject[] LineBackgrounds(Transform owner)
		{
			GameObject[] lines = new GameObject[2];
			for (int i = 0; i < lines.Length; i++)
			{
				lines[i] = GameWorld.Part<Transform>(owner, "line_bg_" + i).gameObject;
				GameWorld.Part<ShTexScroller>(lines[i].transform, "mesh", typeof(MeshRenderer));
				lines[i].SetActive(false);
			}
			return lines;
		}

		/// <summary>The wave counter with its Left and Right digits (two images each).</summary>
		static ShUIWaveCounter WaveCounter(Transform owner)
		{
			ShUIWaveCounter counter = UIPart<ShUIWaveCounter>(owner, "wave_counter");
			foreach (string side in new[] { "Left", "Right" })
			{
				Transform digits = GameWorld.Part<RectTransform>(counter.transform, side);
				UIPart<Image>(digits, "digit_0");
				UIPart<Image>(digits, "digit_1");
			}
			return counter;
		}

		/// <summary>
		/// The formation's places (PlayerFormId order): a front and a back line of five, left to right; the players shoot
		/// towards -z, where the enemies come from.
		/// </summary>
		static Transform[] FormationPlaces(Transform owner)
		{
			Transform[] places = new Transform[Enum.GetValues(typeof(PlayerFormId)).Length - 1];
			for (int i = 0; i < places.Length; i++)
			{
				places[i] = GameWorld.Part<Transform>(owner, ((PlayerFormId)i).ToString());
				places[i].localPosition = new Vector3((i % 5 - 2) * 1.5f, 0f, i < 5 ? 0f : 1.5f);
			}
			return places;
		}

		/// <summary>
		/// The loading screen's prefab: the "Loading" text blinking along its curve and the girls' pictures that drop in
		/// (Chara_00 ..., 2D bodies the finger can throw).
		/// </summary>
		static ShUILoading LoadingPrefab()
		{
			GameObject go = Engine.NewPrefab("ShUILoading");
			go.AddComponent<RectTransform>();
			Transform charas = GameWorld.Part<RectTransform>(go.transform, "Chara");
			for (int i = 0; i < 10; i++)
			{
				GameWorld.Part<Image>(charas, string.Format("Chara_{0:D2}", i), typeof(RectTransform), typeof(BoxCollider2D), typeof(Rigidbody2D));
			}
			ShUILoading loading = go.AddComponent<ShUILoading>();
			typeof(ShUILoading).GetField("m_loading", FIELDS).SetValue(loading, GameWorld.Part<Image>(go.transform, "loading", typeof(RectTransform)));
			typeof(ShUILoading).GetField("m_loadingAlphaCurve", FIELDS).SetValue(loading, new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.5f, 0f), new Keyframe(1f, 1f)));
			typeof(ShUILoading).GetField("m_charaNextTime", FIELDS).SetValue(loading, 0.2f);
			return loading;
		}

		/// <summary>
		/// The player prefab: ShPlayer with her hit box and blinker, her model (PlayerModelController) below; saved
		/// inactive, so that a player made for a sortie member wakes once she is set up.
		/// </summary>
		static ShPlayer PlayerPrefab()
		{
			GameObject go = Engine.NewPrefab("Player");
			go.AddComponent<BoxCollider>();
			go.AddComponent<BlinkComponent>();
			ShPlayer player = go.AddComponent<ShPlayer>();
			Prefab.Wire(player, 2);
			go.SetActive(false);
			return player;
		}

		/// <summary>A box of the field (a trigger: it only tells where things are).</summary>
		static BoxCollider Area(Transform owner, string name, Vector3 center, Vector3 size)
		{
			BoxCollider box = GameWorld.Part<BoxCollider>(owner, name);
			box.center = center;
			box.size = size;
			box.isTrigger = true;
			return box;
		}

		/// <summary>The points where warping enemies appear: four across the far field.</summary>
		static Transform WarpPoints(Transform owner)
		{
			Transform points = GameWorld.Part<Transform>(owner, "warp_points");
			for (int i = 0; i < 4; i++)
			{
				GameWorld.Part<Transform>(points, "warp_" + i).localPosition = new Vector3((i - 1.5f) * 3f, 0f, -10f);
			}
			return points;
		}

		/// <summary>The players' tuning: ShPlayerConfig's defaults with the data of each formation place.</summary>
		static ShPlayerConfig PlayerConfig()
		{
			ShPlayerConfig config = ScriptableObject.CreateInstance<ShPlayerConfig>();
			config.name = "ShPlayerConfig";
			Prefab.Wire(config, 1);
			config.formData = new FormationData[Enum.GetValues(typeof(PlayerFormId)).Length - 1];
			for (int i = 0; i < config.formData.Length; i++)
			{
				config.formData[i] = new FormationData { name = ((PlayerFormId)i).ToString() };
			}
			config.persScaleCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f));
			// The friends' combinations (1 to 3, each at a higher threat of the enemies near the centre).
			config.friendCombData = new FriendCombinationData[3];
			for (int i = 0; i < config.friendCombData.Length; i++)
			{
				config.friendCombData[i] = new FriendCombinationData
				{
					name = "comb" + (i + 1), combinationNumber = i + 1, duration = 5f, searchEnemy = true, searchWidth = 2, searchDepth = 5,
					threatLevel = 3 * (i + 1), supportDefenceRatio = 1f, centerDefenceRatio = 1f, supportEnableAttack = true,
					supportAttackRatio = 1f, supportAvoidRatio = 1f, centerEnableAvoid = true,
				};
			}
			// A friend down: how each personality (Personality) takes it.
			config.friendDownData = new FriendDownData[Enum.GetValues(typeof(Personality)).Length];
			for (int i = 0; i < config.friendDownData.Length; i++)
			{
				config.friendDownData[i] = new FriendDownData
				{
					name = ((Personality)i).ToString(), duration = 10f, avoidRatio = 1f, reloadRatio = 1f, precisionRatio = 1f, criticalRatio = 1f, enableShot = true,
				};
			}
			config.friendDownDemoMessageLabels = new[] { "friend_down" };
			return config;
		}

		/// <summary>Blank particle effects (a particle system that plays out).</summary>
		static ShFxObject[] Effects(int count)
		{
			ShFxObject[] list = new ShFxObject[count];
			for (int i = 0; i < count; i++)
			{
				GameObject fx = Engine.NewPrefab("fx_" + i);
				ParticleSystem ps = fx.AddComponent<ParticleSystem>();
				ps.loop = false;
				ps.duration = 0.1f;
				ps.startLifetime = 0.1f;
				fx.AddComponent<ParticleSystemRenderer>();
				list[i] = fx.AddComponent<ShFxParticleObject>();
			}
			return list;
		}

		/// <summary>
		/// The formation panel's buttons (a button and the player's gauge) for the five front places, in the panel's root
		/// (formUIRootTform, wired before them), which the game switches off while the panel is hidden.
		/// </summary>
		static Transform FormationButtons(Transform owner)
		{
			Transform group = GameWorld.Part<RectTransform>(owner.Find("formUIRootTform"), "button_group");
			for (int i = 0; i < 5; i++)
			{
				ShUICharaGauge gauge = UIPart<ShUICharaGauge>(group, "button_" + i);
				Prefab.Wire(gauge.gameObject.AddComponent<ShUIFormationPlayerButton>(), UI_DEPTH);
			}
			return group;
		}

		/// <summary>Where a touch fires: one range over the whole screen.</summary>
		static Transform InputRange(Transform owner)
		{
			Transform ranges = GameWorld.Part<RectTransform>(owner, "input_range");
			RectTransform range = GameWorld.Part<RectTransform>(ranges, "screen");
			range.sizeDelta = new Vector2(Screen.width, Screen.height);
			range.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
			return ranges;
		}

		/// <summary>
		/// A pool (LandeLor.Core.Pool) of count copies of a prefab of the script (a uGUI object for the UI's, with the
		/// other components given), wired as a prefab is.
		/// </summary>
		static TPool PoolOf<TPool, T>(int count, bool ui, params Type[] others) where TPool : Pool<T>, new() where T : PoolObject
		{
			GameObject go = Engine.NewPrefab(typeof(T).Name);
			if (ui)
			{
				go.AddComponent<RectTransform>();
			}
			foreach (Type other in others)
			{
				go.AddComponent(other);
			}
			T prefab = go.AddComponent<T>();
			Prefab.Wire(prefab, UI_DEPTH);
			if (!ui)
			{
				// (A 3D object hits with its box.)
				go.AddComponent<BoxCollider>();
			}
			return new TPool { prefab = prefab, capacity = count };
		}

		/// <summary>The bullet script of each EnemyBulletType (the plain enemy bullet where the type has no script of its own).</summary>
		static readonly Dictionary<EnemyBulletType, Type> s_enemyBullets = new Dictionary<EnemyBulletType, Type>
		{
			{ EnemyBulletType.Fireball, typeof(ShBulletObjectEnemy_Fireball) },
			{ EnemyBulletType.Breakable, typeof(ShBulletObjectEnemy_Breakable) },
			{ EnemyBulletType.Paralyze, typeof(ShBulletObjectEnemy_Paralyze) },
			{ EnemyBulletType.Stop, typeof(ShBulletObjectEnemy_Stop) },
			{ EnemyBulletType.Laser, typeof(ShBulletObjectEnemy_Laser) },
			{ EnemyBulletType.Fireball_Explosion, typeof(ShBulletObjectEnemy_FireballExplosion) },
			{ EnemyBulletType.Laser_Short, typeof(ShBulletObjectEnemy_Laser) },
			{ EnemyBulletType.Laser_L, typeof(ShBulletObjectEnemy_Laser) },
			{ EnemyBulletType.Namako, typeof(ShBulletObjectEnemy_Namako) },
			{ EnemyBulletType.SnowBall, typeof(ShBulletObjectEnemy_SnowBall) },
			{ EnemyBulletType.Choco, typeof(ShBulletObjectEnemy_Choco) },
			{ EnemyBulletType.ChocoWhite, typeof(ShBulletObjectEnemy_Choco) },
		};

		/// <summary>The enemies' bullet pools (EnemyBulletType order): a blank bullet (a box that hits) of each type's script.</summary>
		static List<BulletPool> EnemyBulletPools()
		{
			List<BulletPool> pools = new List<BulletPool>();
			foreach (EnemyBulletType type in Enum.GetValues(typeof(EnemyBulletType)))
			{
				Type script;
				if (!s_enemyBullets.TryGetValue(type, out script))
				{
					script = typeof(ShBulletObjectEnemy);
				}
				GameObject go = Engine.NewPrefab("bullet_" + type);
				go.AddComponent<BoxCollider>();
				ShBulletObject bullet = (ShBulletObject)go.AddComponent(script);
				Prefab.Wire(bullet, 2);
				pools.Add(new BulletPool { prefab = bullet, capacity = 32 });
			}
			return pools;
		}

		/// <summary>A uGUI child of the owner with the script (and the other components given), a game script wired.</summary>
		static T UIPart<T>(Transform owner, string name, params Type[] others) where T : Component
		{
			List<Type> components = new List<Type> { typeof(RectTransform) };
			components.AddRange(others);
			T part = GameWorld.Part<T>(owner, name, components.ToArray());
			if (typeof(T).Assembly == typeof(ShScene).Assembly)
			{
				Prefab.Wire(part, UI_DEPTH);
			}
			return part;
		}

		/// <summary>An image with a blank sprite, a child of the owner.</summary>
		static Image SpriteImage(Transform owner, string name)
		{
			Image image = UIPart<Image>(owner, name);
			image.sprite = Sprites(1)[0];
			return image;
		}

		/// <summary>Count uGUI children of the owner with the script, wired as a prefab's parts are.</summary>
		static T[] Parts<T>(Transform owner, string name, int count) where T : Component
		{
			T[] parts = new T[count];
			for (int i = 0; i < count; i++)
			{
				parts[i] = UIPart<T>(owner, name + "_" + i);
			}
			return parts;
		}

		/// <summary>Count blank sprites (of a 1x1 texture).</summary>
		static Sprite[] Sprites(int count)
		{
			Sprite[] sprites = new Sprite[count];
			for (int i = 0; i < count; i++)
			{
				sprites[i] = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
			}
			return sprites;
		}

		/// <summary>Count placeholder children of the owner.</summary>
		static GameObject[] Parts(Transform owner, string name, int count)
		{
			GameObject[] parts = new GameObject[count];
			for (int i = 0; i < count; i++)
			{
				parts[i] = GameWorld.Part<Transform>(owner, name + "_" + i).gameObject;
			}
			return parts;
		}

		/// <summary>Count placeholder child transforms of the owner.</summary>
		static Transform[] Transforms(Transform owner, string name, int count)
		{
			Transform[] parts = new Transform[count];
			for (int i = 0; i < count; i++)
			{
				parts[i] = GameWorld.Part<Transform>(owner, name + "_" + i);
			}
			return parts;
		}
	}
}
