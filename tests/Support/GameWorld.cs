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

namespace LandeLor.Tests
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

		/// <summary>Builds the GameManager prefab and starts it through GameManager.Create, as a scene does.</summary>
		public static GameManager Start()
		{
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
			// Home opens its footer menu with it: the CommonMenu prefab of type None (the menus' footer is CommonMenu2).
			Prefab.overrides["TransitionRoot.m_additionalMenus"] = owner => owner.GetComponent<HomeScene>() != null ? new List<UIAssetManager.Type> { UIAssetManager.Type.None } : null;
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
			Prefab.Wire(go.AddComponent<Database>(), 2);
			Prefab.Wire(go.AddComponent<SoundController>(), 1);
			Prefab.Wire(go.AddComponent<GameSound>(), 1);
			GameManager.Create(go);
			return GameManager.Instance;
		}

		/// <summary>
		/// Builds the Day scene as its scene file holds it: DyScene (3D canvas, 3D UI camera), the transition canvas
		/// (TransitionManager with its back and front nodes), the home's managers (players, talk with its scheduler and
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

		/// <summary>
		/// Puts assets that are not text (a ScriptableObject, a prefab...) where GameAssetManager finds a loaded bundle,
		/// as if the bundle of the file type and index had been downloaded: the engine stand-in's AssetBundle carries only
		/// text assets, so such a bundle cannot come from the file server.
		/// </summary>
		public static void PutLoadedBundle(GameAssetManager.FileType type, int index, params UnityEngine.Object[] assets)
		{
			PutLoadedBundle(type, index, 0, assets);
		}

		/// <summary>As PutLoadedBundle, for a file type with a sub index (e.g. a place's texture variant).</summary>
		public static void PutLoadedBundle(GameAssetManager.FileType type, int index, int subIndex, params UnityEngine.Object[] assets)
		{
			PutArt(type, index, subIndex, null, GameAssetManager.AssetQuality.High, assets);
		}

		/// <summary>As PutLoadedBundle, at the path that all of GameAssetManager's path arguments make (art of a quality).</summary>
		public static void PutArt(GameAssetManager.FileType type, int main, int sub, int[] args, GameAssetManager.AssetQuality quality, params UnityEngine.Object[] assets)
		{
			GameAssetManager manager = GameAssetManager.Instance;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
			Type infoType = typeof(GameAssetManager).GetNestedType("AssetCacheInfo", BindingFlags.NonPublic);
			object info = Activator.CreateInstance(infoType);
			string path = manager.GetPath(type, main, sub, args, quality);
			infoType.GetField("assetObjects", flags).SetValue(info, assets);
			System.IO.MemoryStream zip = new System.IO.MemoryStream();
			new System.IO.Compression.ZipArchive(zip, System.IO.Compression.ZipArchiveMode.Create, true).Dispose();
			infoType.GetField("assetBundle", flags).SetValue(info, AssetBundle.LoadFromMemory(zip.ToArray()));
			infoType.GetField("assetName", flags).SetValue(info, path);
			System.Collections.IDictionary cache = (System.Collections.IDictionary)typeof(GameAssetManager).GetField("mAssetCacheDic", flags).GetValue(manager);
			cache[path.GetHashCode()] = info;
		}

		/// <summary>Text assets (name, bytes) as a bundle holds them.</summary>
		static UnityEngine.Object[] TextAssets(params (string name, byte[] bytes)[] files)
		{
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			using (System.IO.Compression.ZipArchive zip = new System.IO.Compression.ZipArchive(ms, System.IO.Compression.ZipArchiveMode.Create, true))
			{
				foreach ((string name, byte[] bytes) in files)
				{
					using (System.IO.Stream entry = zip.CreateEntry(name + ".bytes").Open())
					{
						entry.Write(bytes, 0, bytes.Length);
					}
				}
			}
			return AssetBundle.LoadFromMemory(ms.ToArray()).LoadAllAssets();
		}

		/// <summary>The Day scene's menu settings (bundles that hold ScriptableObjects): the school's and the footer's fade.</summary>
		public static void PutMenuSettings()
		{
			PutSchoolSetting();
			PutFadeSetting();
		}

		/// <summary>The school's place in the 3D scene: an empty placeholder model and no textures (bundles bg_school_mesh / tex).</summary>
		public static void PutPlace(DyConst.ePlace place, DyConst.ePlaceTexture texture = DyConst.ePlaceTexture.NORMAL)
		{
			PutLoadedBundle(GameAssetManager.FileType.BG_School_Mesh, (int)place, Engine.NewPrefab("place_" + place));
			PutLoadedBundle(GameAssetManager.FileType.BG_School_Tex, (int)place, (int)texture);
		}

		/// <summary>
		/// A normal talk's event bundle (event/normaltalk/ID_ch0000) as if downloaded: a script that waits an hour (as a
		/// talk waits for the player; an empty one would end at once and move the school's time on), no messages, and
		/// the event's positions at the place (a "pos" model with a Camera set and a Point root).
		/// </summary>
		public static void PutNormalTalk(int eventID, DyConst.ePlace place)
		{
			PutEvent(GameAssetManager.FileType.EventNormalTalk, eventID, place, "WaitSecond", "3600");
		}

		/// <summary>An event bundle of the file type (event/folder/ID_ch0000) with the script's actions, as PutNormalTalk.</summary>
		public static void PutEvent(GameAssetManager.FileType type, int eventID, DyConst.ePlace place, params string[] script)
		{
			UnityEngine.Object[] texts = TextAssets(("script", Script(script)), ("message", new byte[0]));
			GameObject pos = Engine.NewPrefab("pos" + place);
			Transform camera = Part<Transform>(pos.transform, "Camera");
			Part<DyCameraSetting>(camera, "camera_00");
			Part<Transform>(pos.transform, "Point");
			PutLoadedBundle(type, eventID, 0, texts[0], texts[1], pos);
		}

		/// <summary>An event script: each action name and parameter as an int16 byte length and UTF-16 text.</summary>
		public static byte[] Script(params string[] actionParameter)
		{
			List<byte> bytes = new List<byte>();
			foreach (string s in actionParameter)
			{
				byte[] b = Encoding.Unicode.GetBytes(s);
				bytes.Add((byte)b.Length);
				bytes.Add((byte)(b.Length >> 8));
				bytes.AddRange(b);
			}
			return bytes.ToArray();
		}

		/// <summary>The school's menu setting (bundle menu_setting/bg_school): no camera filter for any place, blank filter art.</summary>
		public static void PutSchoolSetting()
		{
			DySchoolSetting setting = ScriptableObject.CreateInstance<DySchoolSetting>();
			string[] places = Enum.GetNames(typeof(DyConst.ePlace));
			setting.cameraFilterTable = new DyCameraFilter.Type[places.Length];
			setting.cameraFilterTexture = new Texture[DyCameraFilter.TYPE_COUNT];
			for (int i = 0; i < setting.cameraFilterTexture.Length; i++)
			{
				setting.cameraFilterTexture[i] = new Texture2D(1, 1);
			}
			setting.placeName = new List<string>(places);
			PutLoadedBundle(GameAssetManager.FileType.MenuSetting, (int)DyConst.eMenuAssetBundleIndex.bg_school, setting);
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

		/// <summary>The home footer's fade setting (bundle menu_setting 7): no event art, so the plain curtain.</summary>
		public static void PutFadeSetting()
		{
			CommonMenuFadeTextureSetting setting = ScriptableObject.CreateInstance<CommonMenuFadeTextureSetting>();
			setting.table = new CommonMenuFadeTextureSetting.Data[0];
			PutLoadedBundle(GameAssetManager.FileType.MenuSetting, 7, setting);
		}

		/// <summary>A child of the owner with the component (and the other components given).</summary>
		static T Part<T>(Transform owner, string name, params Type[] others) where T : Component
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

		/// <summary>Writes a message sheet (label TAB text per line) where MessageLoader reads it from Resources.</summary>
		public static void WriteMessageSheet(GameTest test, string sheet, params string[] lines)
		{
			test.WriteResourceText("Message/message_" + sheet + "_jp_00000000", ".txt", string.Join("\n", lines));
		}
	}
}
