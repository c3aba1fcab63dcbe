using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using LandeLor.Core;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Net;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace LandeLor.Start
{
	/// <summary>
	/// The game's resident objects as the GameManager prefab holds them, built in code: GameManager with its prefabs,
	/// the master Database and the managers that live beside them (sound, touch, net, messages, textures), and the
	/// UI prefabs that UIAssetManager loads from Resources "layout/{bundle}/{Type}".
	/// </summary>
	public static class GameWorld
	{
		/// <summary>How deep a UI prefab's parts are built (parts of parts ... down to their texts and images).</summary>
		const int UI_DEPTH = 6;

		/// <summary>
		/// The menus that a screen's prefab opens with it (by the screen's class): Home its footer menu (the CommonMenu
		/// prefab of type None; the menus' footer is CommonMenu2), the screens that play a movie the movie pane, ...
		/// </summary>
		static readonly Dictionary<string, UIAssetManager.Type> s_additionalMenus = new Dictionary<string, UIAssetManager.Type>
		{
			{ "HomeScene", UIAssetManager.Type.None },
			{ "Opening", UIAssetManager.Type.CmnMovie },
			{ "Entrance", UIAssetManager.Type.CmnMovie },
			{ "Walking", UIAssetManager.Type.CmnMovie },
			{ "WalkingMenu", UIAssetManager.Type.CmnMovie },
			{ "MenuMenu", UIAssetManager.Type.MemberComment },
			{ "SalaryConfirm", UIAssetManager.Type.SalaryDetail },
		};

		/// <summary>Builds the GameManager prefab and starts it through GameManager.Create, as a scene does.</summary>
		public static GameManager Start()
		{
			if (GameManager.Instance != null)
			{
				// (Kept from the scene before, as DontDestroyOnLoad keeps it.)
				return GameManager.Instance;
			}
			Prefab.overrides["GameManager.popupPrefab"] = owner => Prefab.Build<PopupWindow>("PopupWindow").gameObject;
			Prefab.overrides["SoundController.mixer"] = owner => AudioMixer.Create("GameMixer", "Master", "Master/BGM", "Master/SE", "Master/SE/SEInner", "Master/Voice");
			Prefab.overrides["CmnTips.m_uiTipsImageList"] = owner => Prefab.List<LoadImageIcon>(owner, "tips_image", 4);
			Prefab.overrides["CmnTips.m_btnList"] = owner => Prefab.List<CmnTipsBtnParts>(owner, "tips_btn", 2);
			Prefab.overrides["CommonMenu.m_newList"] = owner => Prefab.List<CommonMenuNew>(owner, "new", 10);
			Prefab.overrides["CommonMenu.m_loading"] = owner => new CommonMenuLoading[]
			{
				LoadingPart(owner, CommonMenuLoading.Type.TsumTsum),
				LoadingPart(owner, CommonMenuLoading.Type.Loading),
			};
			Prefab.overrides["CommonMenu.m_fader"] = owner => Part<UGUIFaderRawImageEx>(owner, "fader", typeof(LanbeTix.Gfx.RawImageEx));
			Prefab.overrides["CommonMenuGroupButton.m_baseImage"] = owner => Prefab.List<LanbeTix.Gfx.RawImageEx>(owner, "base", 3).ToArray();
			Prefab.overrides["CommonMenuGroupButton.m_charaImage"] = owner => Prefab.List<LoadImageIcon>(owner, "chara", DyGroupSetting.GroupState.MEMBER_MAX).ToArray();
			Prefab.overrides["TrmsLstView.m_btnList"] = owner => Numbered(Prefab.List<TrmsLstViewBtnParts>(owner, "btn", 7), "m_Index");
			Prefab.overrides["TransitionRoot.m_additionalMenus"] = owner =>
			{
				UIAssetManager.Type additional;
				return s_additionalMenus.TryGetValue(owner.GetComponent<TransitionRoot>().GetType().Name, out additional) ? new List<UIAssetManager.Type> { additional } : null;
			};
			RegisterAllUI();
			GameManager prefab = Prefab.Build<GameManager>("GameManagerPrefab");
			GameObject go = prefab.gameObject;
			go.AddComponent<ResumeTimeoutWatcher>();
			go.AddComponent<NetController>();
			go.AddComponent<MessageLoader>();
			go.AddComponent<GameAssetManager>();
			go.AddComponent<MenuTouchManager>();
			go.AddComponent<TextureLoader>();
			go.AddComponent<UITouchManager>();
			go.AddComponent<CharacterLoader>();
			Prefab.Wire(go.AddComponent<Database>(), 2);
			Prefab.Wire(go.AddComponent<SoundController>(), 1);
			Prefab.Wire(go.AddComponent<GameSound>(), 1);
			GameManager.Create(go);
			return GameManager.Instance;
		}

		/// <summary>
		/// Builds the Day scene as its scene file holds it: DyScene (3D canvas, 3D UI camera), the transition canvas
		/// (TransitionManager with its back and front nodes), the home's managers (players with the object they copy for
		/// each girl, talk with its scheduler and
		/// speech bubbles, camera, effects, event items, school, sound, exile) and the footer menus (CommonMenu,
		/// FlowerMenu). The 3D parts are empty placeholders.
		/// </summary>
		public static DyScene BuildDay()
		{
			Prefab.overrides["DyScene.m_3DUICamera"] = owner => Part<Camera>(owner, "3DUICamera", typeof(DyCameraCopy));
			Prefab.overrides["TransitionManager.m_canvas"] = owner => Part<Canvas>(owner, "Canvas");
			Prefab.overrides["TransitionManager.m_back"] = owner => Part<Transform>(owner.Find("Canvas"), "Back").gameObject;
			Prefab.overrides["TransitionManager.m_front"] = owner => Part<Transform>(owner.Find("Canvas"), "Front").gameObject;
			Prefab.overrides["DyTalkManager.m_fukidashiObj"] = owner => Part<DyFukidashiManager>(owner, "Fukidashi").gameObject;
			Prefab.overrides["DySchoolManager.m_cameraFilter"] = owner => Part<DyCameraFilter>(owner, "CameraFilter", typeof(RawImage));
			Prefab.overrides["DyEventScheduler.m_cameraAnimator"] = owner =>
			{
				// The camera motion (its null-node copy with the "ch" and "effect" nodes), shown only while a motion plays.
				Animator motion = Part<Animator>(owner, "CameraMotion", typeof(DyCameraNullCopy));
				Part<Transform>(motion.transform, "ch");
				Part<Transform>(motion.transform, "effect");
				motion.gameObject.SetActive(false);
				return motion;
			};
			Prefab.overrides["DyEventScheduler.m_cameraNullCopy"] = owner => owner.Find("CameraMotion").GetComponent<DyCameraNullCopy>();
			Prefab.overrides["DyFxManager.m_prefabList"] = owner =>
			{
				// One particle effect prefab for each effect type.
				DyFxParticleObject[] list = new DyFxParticleObject[Enum.GetValues(typeof(DyFxManager.eType)).Length];
				for (int i = 0; i < list.Length; i++)
				{
					GameObject fx = Engine.NewPrefab(((DyFxManager.eType)i).ToString());
					fx.AddComponent<ParticleSystem>();
					list[i] = fx.AddComponent<DyFxParticleObject>();
				}
				return list;
			};
			Prefab.overrides["DyPlayerManager.m_modelRoot"] = owner =>
			{
				// The player object the manager copies for each girl: DyPlayer on a model controller.
				GameObject go = Engine.NewPrefab("PlayerObject");
				go.AddComponent<PlayerModelController>();
				Prefab.Wire(go.AddComponent<DyPlayerHit>(), 2);
				Prefab.Wire(go.AddComponent<DyPlayer>(), 2);
				go.transform.Find("m_shadowProjecter").gameObject.AddComponent<Projector>();
				return go;
			};
			DyScene scene = Prefab.Create<DyScene>("DyScene");
			Prefab.Create<TransitionManager>("TransitionManager");
			Prefab.Create<DyPlayerManager>("PlayerManager");
			Instantiate<DyTalkManager>(typeof(DyEventScheduler));
			Instantiate<DyCameraControl>(typeof(Camera), typeof(DyCameraShake));
			Instantiate<DyFxManager>(typeof(DyFxTouch));
			Prefab.Create<DyEventItemManager>("EventItemManager");
			Prefab.Create<DySchoolManager>("SchoolManager");
			Prefab.Create<DySoundManager>("SoundManager");
			Prefab.Create<DyTalkExile>("TalkExile");
			Prefab.overrides["FlowerMenu.m_hanabiraObj"] = owner => Parts(owner, "hanabira", 8);
			Prefab.overrides["FlowerMenu.m_circleObj"] = owner => Parts(owner, "circle", 8);
			Prefab.overrides["FlowerMenu.m_panelParent"] = owner => Part<DyBillboard>(owner, "panel_parent").gameObject;
			Prefab.Create<FlowerMenu>("FlowerMenu");
			return scene;
		}

		/// <summary>Numbers the parts 1, 2, ... in the serialized int field (a button's index in its list).</summary>
		static List<T> Numbered<T>(List<T> parts, string field) where T : Component
		{
			FieldInfo f = typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			for (int i = 0; i < parts.Count; i++)
			{
				f.SetValue(parts[i], i + 1);
			}
			return parts;
		}

		/// <summary>Count placeholder children of the owner (the parts of a 3D model).</summary>
		static GameObject[] Parts(Transform owner, string name, int count)
		{
			GameObject[] parts = new GameObject[count];
			for (int i = 0; i < count; i++)
			{
				parts[i] = Part<Transform>(owner, name + "_" + i).gameObject;
			}
			return parts;
		}

		/// <summary>The home footer's loading curtain of the type (its view named after the type).</summary>
		static CommonMenuLoading LoadingPart(Transform owner, CommonMenuLoading.Type type)
		{
			CommonMenuLoading loading = Part<CommonMenuLoading>(owner, "loading_" + type);
			typeof(CommonMenuLoading).GetField("m_type", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(loading, type);
			typeof(CommonMenuLoading).GetField("m_absName", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(loading, "loading_" + type);
			return loading;
		}

		/// <summary>A child of the owner with the component (and the other components given).</summary>
		public static T Part<T>(Transform owner, string name, params Type[] others) where T : Component
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(owner, false);
			foreach (Type other in others)
			{
				go.AddComponent(other);
			}
			return go.GetComponent<T>() ?? go.AddComponent<T>();
		}

		/// <summary>Instantiates a prefab of T whose object also holds the given components (added before T is wired).</summary>
		static T Instantiate<T>(params Type[] others) where T : Component
		{
			GameObject go = Engine.NewPrefab(typeof(T).Name);
			foreach (Type other in others)
			{
				Prefab.Wire(go.AddComponent(other), 2);
			}
			T c = go.AddComponent<T>();
			Prefab.Wire(c, 3);
			return UnityEngine.Object.Instantiate(c);
		}

		/// <summary>Registers the prefab of every UI type whose script class is known (see RegisterUI).</summary>
		public static void RegisterAllUI()
		{
			foreach (UIAssetManager.Type type in Enum.GetValues(typeof(UIAssetManager.Type)))
			{
				Type component = UIClass(type, false);
				if (component != null)
				{
					RegisterUI(type, component);
				}
			}
		}

		/// <summary>
		/// Makes a UI prefab loadable by UIAssetManager: built from the component class of the same name as the type
		/// (or the one given), with a blank layout.
		/// </summary>
		public static GameObject RegisterUI(UIAssetManager.Type type, Type component = null)
		{
			component = component ?? UIClass(type, true);
			GameObject prefab;
			if (typeof(LanbeTix.Gfx.ILayoutUGUIPaste).IsAssignableFrom(component) || typeof(TransitionRoot).IsAssignableFrom(component))
			{
				prefab = BuildLayoutPrefab(type.ToString(), component, type);
			}
			else
			{
				prefab = Prefab.Build(component, type.ToString(), UI_DEPTH).gameObject;
			}
			Resources.Register(UIAssetManager.GetPrefabPath(type), prefab);
			return prefab;
		}

		/// <summary>Scripts that look up views in another prefab's layout (the list that arranges the prefab's items).</summary>
		static readonly Dictionary<UIAssetManager.Type, Type> s_layoutUsers = new Dictionary<UIAssetManager.Type, Type>
		{
			{ UIAssetManager.Type.CommonMenuGroupButton, typeof(CommonMenuGroupButtonManager) },
		};

		/// <summary>
		/// A layout prefab: the script on a root that holds the LayoutUGUIRuntime (a screen also names its transition and
		/// holds its menu view, the view class the screen's code casts m_menuView to).
		/// </summary>
		static GameObject BuildLayoutPrefab(string name, Type component, UIAssetManager.Type type)
		{
			GameObject go = Engine.NewPrefab(name);
			go.AddComponent<RectTransform>();
			go.AddComponent<LanbeTix.Gfx.LayoutUGUIRuntime>();
			Component c = go.AddComponent(component);
			TransitionRoot root = c as TransitionRoot;
			if (root != null)
			{
				root.transitionName = type;
			}
			if (c is MenuBase)
			{
				Type view = BlankLayout.CastTargetOf(component, typeof(UIObject));
				if (view != null)
				{
					Component v = go.AddComponent(view);
					typeof(MenuBase).GetField("m_menuView", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(c, v);
					Prefab.Wire(v, UI_DEPTH);
				}
			}
			Prefab.Wire(c, UI_DEPTH);
			Type user;
			if (s_layoutUsers.TryGetValue(type, out user))
			{
				BlankLayout.Fill(go.GetComponent<LanbeTix.Gfx.LayoutUGUIRuntime>(), BlankLayout.NamesOf(user));
			}
			Prefab.FillLayouts(go);
			return go;
		}

		/// <summary>The script of a UI type's prefab: the game's class of the same name (a few are named otherwise).</summary>
		static Type UIClass(UIAssetManager.Type type, bool required)
		{
			switch (type)
			{
			case UIAssetManager.Type.Tips:
				return typeof(CmnTips);
			case UIAssetManager.Type.CmnFriendItem:
				return typeof(ComFriendItem);
			case UIAssetManager.Type.CmnFriendshipItem:
				return typeof(CmnCharaFriendshipItem);
			case UIAssetManager.Type.Fukidashi:
				return typeof(DyFukidashi);
			case UIAssetManager.Type.Home:
				return typeof(HomeScene);
			case UIAssetManager.Type.Back:
				return typeof(MenuBG);
			case UIAssetManager.Type.LoginBonusCount:
				return typeof(LoginBonus);
			case UIAssetManager.Type.None:
				return typeof(CommonMenu);
			case UIAssetManager.Type.FlowerPanel:
				return typeof(FlowerMenuPanel);
			}
			string name = type.ToString();
			Type found = name.StartsWith("Background") ? typeof(MenuBGAnimIn) : UIClass(name);
			if (found == null && (name.EndsWith("S") || name.EndsWith("L")))
			{
				// Small and large variants of one list item (CmnCharaListItemS / L).
				found = UIClass(name.Substring(0, name.Length - 1));
			}
			if (found == null && required)
			{
				throw new ArgumentException("no script class for UI type " + type);
			}
			return found;
		}

		static Dictionary<string, Type> s_components;

		/// <summary>The game's component class of the name (the one in LandeLor.Game.Dy where several have it).</summary>
		static Type UIClass(string name)
		{
			if (s_components == null)
			{
				Dictionary<string, Type> components = new Dictionary<string, Type>();
				foreach (Type t in typeof(GameManager).Assembly.GetTypes())
				{
					if (typeof(Component).IsAssignableFrom(t) && (!components.ContainsKey(t.Name) || t.Namespace == "LandeLor.Game.Dy"))
					{
						components[t.Name] = t;
					}
				}
				s_components = components;
			}
			Type found;
			return s_components.TryGetValue(name, out found) ? found : null;
		}

		/// <summary>
		/// Presses a button of the open system popup (index as PopupWindow.ButtonIndex: 0 the left of two, 1 the right or
		/// only one), as its PopupWindowButton does; the blank layout carries no button art to touch.
		/// </summary>
		public static void PressPopupButton(int index)
		{
			PopupWindow popup = GameManager.Instance.systemPopup;
			typeof(PopupWindow).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(popup, new object[] { index });
		}
	}
}
