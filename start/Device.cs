using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace LandeLor.Start
{
	/// <summary>
	/// The device's screen and fingers as typed commands, one a line (the engine stand-in draws nothing and has no touch
	/// screen): screen, press NAME [ARG...], type [#N] TEXT, page MESSAGE, touch X Y, drag X1 Y1 X2 Y2 SECONDS, wait SECONDS,
	/// quit. A press calls the handler that a button part of the open window, the open menu, the footer menu or the scene's
	/// own scripts would call (their methods named OnClick... or OnCallback..., on them or on the views and parts shown
	/// inside them), or presses a button part (AnimButtonBaseEx) by its class, unless a touch there would be refused; on a
	/// scene that draws with OnGUI (Debug, the samples) it presses the button of that label.
	/// </summary>
	public sealed class Device
	{
		readonly TextWriter m_out;
		readonly Action<float> m_run;

		/// <summary>The device writes to the output and runs the game's frames for a time with run (seconds).</summary>
		public Device(TextWriter output, Action<float> run)
		{
			m_out = output;
			m_run = run;
		}

		/// <summary>Whether quit was typed.</summary>
		public bool quit { get; private set; }

		/// <summary>Runs one typed command.</summary>
		public void Command(string line)
		{
			string[] words = Words(line);
			if (words.Length == 0)
			{
				return;
			}
			string[] args = words.Skip(1).ToArray();
			try
			{
				switch (words[0])
				{
				case "screen":
					Screen();
					break;
				case "press":
					// A missing argument, including a missing name for press, throws
					// IndexOutOfRangeException, which is answered below as missing arguments.
					Press(args[0], args.Skip(1).ToArray());
					break;
				case "type":
					// #N is a field number only when text follows it; "type #2" alone types "#2".
					if (args.Length > 1 && args[0].StartsWith("#"))
					{
						// A field number that is not a number throws FormatException (mistyped
						// argument).
						Type(string.Join(" ", args.Skip(1)), int.Parse(args[0].Substring(1)));
					}
					else
					{
						Type(string.Join(" ", args), 0);
					}
					break;
				case "page":
					Page(string.Join(" ", args));
					break;
				case "touch":
					Touch(Number(args[0]), Number(args[1]));
					break;
				case "drag":
					Drag(Number(args[0]), Number(args[1]), Number(args[2]), Number(args[3]), Number(args[4]));
					break;
				case "wait":
					m_run(Number(args[0]));
					break;
				case "quit":
					quit = true;
					break;
				default:
					m_out.WriteLine("unknown command: " + words[0] + " (screen, press, type, page, touch, drag, wait, quit)");
					break;
				}
			}
			catch (IndexOutOfRangeException)
			{
				m_out.WriteLine("missing arguments: " + line);
			}
			catch (FormatException)
			{
				m_out.WriteLine("mistyped argument: " + line);
			}
		}

		/// <summary>The words of a line; "double quotes" hold a word with spaces.</summary>
		static string[] Words(string line)
		{
			List<string> words = new List<string>();
			// Split on quotes, the odd parts are the quoted words. `type #2 "a b"` gives type, #2
			// and a b; an unclosed quote takes the rest of the line.
			string[] parts = line.Trim().Split('"');
			for (int i = 0; i < parts.Length; i++)
			{
				if (i % 2 == 1)
				{
					words.Add(parts[i]);
				}
				else
				{
					words.AddRange(parts[i].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
				}
			}
			return words.ToArray();
		}

		static float Number(string s)
		{
			return float.Parse(s, CultureInfo.InvariantCulture);
		}

		/// <summary>What the screen shows now, each part with its texts and handlers.</summary>
		public void Screen()
		{
			m_out.WriteLine("scene: " + Engine.activeScene);
			if (GUI.shownTexts.Count > 0)
			{
				m_out.WriteLine("gui: " + string.Join(" | ", GUI.shownTexts.Select(t => t.Replace("\n", " "))));
			}
			WebViewObject web = WebView();
			if (web != null)
			{
				m_out.WriteLine("web view: " + web.url + (web.GetVisibility() ? " (shown)" : " (hidden)"));
			}
			if (Application.lastOpenedURL != null)
			{
				m_out.WriteLine("opened URL: " + Application.lastOpenedURL);
			}
			if (TutorialManager.IsValid)
			{
				// (The tutorial's step names the button its arrow points at; its message waits for a touch.)
				TutorialMessage message = UnityEngine.Object.FindObjectOfType<TutorialMessage>();
				Text shown = message != null && message.IsOpen ? message.GetComponentInChildren<Text>() : null;
				// The tutorial's step is read from its private field m_step.
				m_out.WriteLine("tutorial: " + typeof(TutorialManager).GetField("m_step", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(TutorialManager.Instance)
					+ (shown != null ? " | message: " + shown.text.Replace("\n", " ") : ""));
			}
			LandeLor.Game.Sh.ShPlayerController players = UnityEngine.Object.FindObjectOfType<LandeLor.Game.Sh.ShPlayerController>();
			if (players != null)
			{
				// (The battle's girls, each at her place of the formation, where the characters' camera shows her: in the
				// formation change a drag from one girl to another's place swaps them.)
				Camera camera = LanbeTix.SingletonBehaviour<LandeLor.Game.Sh.ShCameraManager>.Instance.characterCamara;
				List<string> girls = new List<string>();
				players.ForEachLivingPlayer(p =>
				{
					Vector3 at = camera.WorldToScreenPoint(p.transform.position);
					girls.Add(p.characterId + " " + p.postFormId + " at " + Mathf.RoundToInt(at.x) + "," + Mathf.RoundToInt(at.y));
				});
				m_out.WriteLine("girls: " + string.Join(", ", girls));
			}
			// One count runs across all parts, matching how PressRow numbers the rows.
			int row = 0;
			foreach (KeyValuePair<string, GameObject> part in Parts())
			{
				Component main = MainComponent(part.Value);
				TransitionRoot root = main as TransitionRoot;
				m_out.WriteLine(part.Key + ": " + (root != null ? root.transitionName + " " : part.Key == "script" ? part.Value.name + " " : "") + "(" + main.GetType().FullName + ")");
				List<string> texts = Texts(part.Value);
				PopupWindow popup = main as PopupWindow;
				if (popup != null)
				{
					texts.InsertRange(0, new[] { popup.titleText, popup.bodyText, popup.bodySubText }.Where(t => !string.IsNullOrEmpty(t)));
				}
				if (texts.Count > 0)
				{
					m_out.WriteLine("  texts: " + string.Join(" | ", texts));
				}
				List<string> handlers = Handlers(part.Value).Select(Signature).Distinct().ToList();
				if (handlers.Count > 0)
				{
					m_out.WriteLine("  buttons: " + string.Join(", ", handlers));
				}
				// Several parts of one class print as "Class 0-2", giving the indexes press takes.
				List<string> buttonParts = ButtonParts(part.Value).GroupBy(b => b.GetType().Name).Select(g => g.Count() > 1 ? g.Key + " 0-" + (g.Count() - 1) : g.Key).ToList();
				if (buttonParts.Count > 0)
				{
					m_out.WriteLine("  parts: " + string.Join(", ", buttonParts));
				}
				List<string> drops = Shown(part.Value).SelectMany(g => g.GetComponents<DragDropBox>()).Where(d => d.enabled)
					.Select(d => d.transform.parent.name + " " + At(d.transform)).ToList();
				if (drops.Count > 0)
				{
					m_out.WriteLine("  drop places: " + string.Join(", ", drops));
				}
				ScreenRows(part.Value, ref row);
			}
		}

		/// <summary>Where the object is on the screen: "at X,Y", the middle of its rect in screen pixels (as its canvas's camera sees it).</summary>
		static string At(Transform t)
		{
			if (!(t is RectTransform))
			{
				return "";
			}
			Vector2 middle = Middle(t);
			return "at " + Mathf.RoundToInt(middle.x) + "," + Mathf.RoundToInt(middle.y);
		}

		/// <summary>The middle of the object's rect in screen pixels (as its canvas's camera sees it); the screen's middle for an object with no rect.</summary>
		static Vector2 Middle(Transform t)
		{
			RectTransform rt = t as RectTransform;
			if (rt == null)
			{
				return new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height) * 0.5f;
			}
			Vector3[] corners = new Vector3[4];
			rt.GetWorldCorners(corners);
			Canvas canvas = rt.GetComponentInParent<Canvas>();
			// An overlay canvas needs no camera, and RectTransformUtility takes null for it.
			Camera camera = canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay ? canvas.rootCanvas.worldCamera : null;
			// corners[0] is the bottom left and corners[2] the top right; their average is the
			// middle.
			return (RectTransformUtility.WorldToScreenPoint(camera, corners[0]) + RectTransformUtility.WorldToScreenPoint(camera, corners[2])) * 0.5f;
		}

		/// <summary>
		/// Prints the lists of the part that show rows, each row with its script, texts and handlers, numbered on from row
		/// (#1 the screen's first row).
		/// </summary>
		void ScreenRows(GameObject part, ref int row)
		{
			foreach (KeyValuePair<string, List<GameObject>> list in Lists(part).Where(l => l.Value.Count > 0))
			{
				m_out.WriteLine("  list " + list.Key + ": " + list.Value.Count + " row(s)");
				foreach (GameObject item in list.Value)
				{
					row++;
					List<string> texts = Texts(item);
					List<string> handlers = Handlers(item).Select(Signature).Distinct().ToList();
					Component script = item.GetComponents<MonoBehaviour>().FirstOrDefault(c => !(c is LanbeTix.Gfx.LayoutUGUIRuntime)) ?? MainComponent(item);
					m_out.WriteLine("    #" + row + " (" + script.GetType().Name + ")"
						+ (texts.Count > 0 ? " texts: " + string.Join(" | ", texts) : "")
						+ (handlers.Count > 0 ? " buttons: " + string.Join(", ", handlers) : ""));
				}
			}
		}

		/// <summary>
		/// The lists of a part (its scrolls: UnlimitedScroll, UnuniformUnlimitedScroll, LayoutUGUIScrollSupport), each by
		/// the name of its ScrollRect, with the rows it shows (its items that are shown, from the top left).
		/// </summary>
		static List<KeyValuePair<string, List<GameObject>>> Lists(GameObject part)
		{
			List<KeyValuePair<string, List<GameObject>>> lists = new List<KeyValuePair<string, List<GameObject>>>();
			foreach (Component scroll in part.GetComponentsInChildren<Component>())
			{
				Transform content;
				if (scroll is UnlimitedScroll || scroll is UnuniformUnlimitedScroll)
				{
					content = scroll.transform;
				}
				else if (scroll is LanbeTix.Gfx.LayoutUGUIScrollSupport)
				{
					ScrollRect rect = scroll.GetComponentInParent<ScrollRect>();
					// A LayoutUGUIScrollSupport's rows are the content of its ScrollRect, or its
					// own children if it has none.
					content = rect != null && rect.content != null ? rect.content : scroll.transform;
				}
				else
				{
					continue;
				}
				List<GameObject> rows = new List<GameObject>();
				for (int i = 0; i < content.childCount; i++)
				{
					if (content.GetChild(i).gameObject.activeInHierarchy)
					{
						rows.Add(content.GetChild(i).gameObject);
					}
				}
				// The top row comes first (higher y), then rows go left to right, by the rows'
				// anchored positions.
				rows = rows.OrderBy(r => -Position(r).y).ThenBy(r => Position(r).x).ToList();
				ScrollRect frame = scroll.GetComponentInParent<ScrollRect>();
				lists.Add(new KeyValuePair<string, List<GameObject>>(frame != null ? frame.name : scroll.name, rows));
			}
			return lists;
		}

		static Vector2 Position(GameObject row)
		{
			RectTransform rt = row.transform as RectTransform;
			return rt != null ? rt.anchoredPosition : Vector2.zero;
		}

		/// <summary>Presses the handler of the name (taking the arguments) of the screen's row #N, as the row's button would.</summary>
		void PressRow(string number, string name, string[] args)
		{
			int n;
			// Rows are collected in the order Screen numbers them (parts, then lists), so #N is
			// the row Screen printed as long as the screen is unchanged.
			List<KeyValuePair<string, GameObject>> rows = Parts().SelectMany(part => Lists(part.Value).SelectMany(list => list.Value)
				.Select(row => new KeyValuePair<string, GameObject>(part.Key, row))).ToList();
			// Rows count from 1; "#0" or a number past the last row gets the message.
			if (!int.TryParse(number.TrimStart('#'), out n) || n < 1 || n > rows.Count)
			{
				m_out.WriteLine("no row " + number + " on the screen (" + rows.Count + " row(s))");
				return;
			}
			foreach (KeyValuePair<Component, MethodInfo> handler in Handlers(rows[n - 1].Value))
			{
				if (handler.Value.Name == name && Typed(handler.Value) == args.Length)
				{
					Call(rows[n - 1].Key, "row " + number, handler, args);
					return;
				}
			}
			m_out.WriteLine("no button " + name + " with " + args.Length + " argument(s) on row " + number);
		}

		/// <summary>
		/// The parts of the screen that take presses, the first first: the open windows (once they stand open), the open
		/// menu and the footer (once the menu has changed), then the scene's own scripts.
		/// </summary>
		static List<KeyValuePair<string, GameObject>> Parts()
		{
			List<KeyValuePair<string, GameObject>> parts = new List<KeyValuePair<string, GameObject>>();
			GameManager game = GameManager.Instance;
			// The system popup comes first and takes a press before anything under it.
			if (game != null && game.systemPopup != null && game.systemPopup.visible)
			{
				parts.Add(new KeyValuePair<string, GameObject>("popup", game.systemPopup.gameObject));
			}
			WindowManager windows = WindowManager.Instance;
			// A window still in its transition takes no press.
			if (windows != null && windows.currentWindow != null && !windows.currentWindow.isTransition)
			{
				parts.Add(new KeyValuePair<string, GameObject>("window", windows.currentWindow.gameObject));
			}
			TransitionRoot menu = TransitionRoot.crnt;
			if (menu == null)
			{
				return WithScene(parts);
			}
			TransitionRoot footer = DyScene.Instance != null ? DyScene.Instance.CommonMenu : null;
			// Child menus go from the last to the first. The footer is left for after the menu.
			for (int i = menu.childMenus.Count - 1; i >= 0; i--)
			{
				TransitionRoot child = menu.childMenus[i];
				if (child != null && child != footer && child.gameObject.activeInHierarchy && !child.IsExecTransition && IsShown(child))
				{
					parts.Add(new KeyValuePair<string, GameObject>("window", child.gameObject));
				}
			}
			// While the menu changes, the menu and footer are left out, but the scene's scripts
			// are still added.
			if (!TransitionRoot.IsFinishChangeTransition())
			{
				// (The menu takes no touch while it changes.)
				return WithScene(parts);
			}
			parts.Add(new KeyValuePair<string, GameObject>("menu", menu.gameObject));
			if (footer != null && footer.gameObject.activeInHierarchy)
			{
				parts.Add(new KeyValuePair<string, GameObject>("footer", footer.gameObject));
			}
			return WithScene(parts);
		}

		/// <summary>
		/// Whether a child menu is shown: one opened as a child (IsVisible), or one that the menu's prefab opens with it
		/// (its additional menus, always there) once a view of its layout has played its way in and stands at the in-label
		/// (ViewBase.ANIMLABEL_IN_END): the movie pane once it has come in, SalaryDetail not until it is opened.
		/// </summary>
		static bool IsShown(TransitionRoot child)
		{
			return child.IsVisible || child.GetComponentsInChildren<LanbeTix.Gfx.LayoutUGUIRuntime>().Any(r => r.Layout != null && StandsIn(r.Layout.Root));
		}

		static bool StandsIn(LanbeTix.Gfx.ViewBase view)
		{
			LanbeTix.Gfx.ViewFrameAnimation anim = view.FrameAnimation;
			LanbeTix.Gfx.ViewFrameAnimation.Label label;
			// The current frame is AnimCount / FrameSec, rounded. With FrameSec 1/30 and AnimCount
			// 0.1 it is frame 3, which is matched against the IN_END label's frame.
			if (anim != null && !anim.IsPlaying && anim.LabelDic.TryGetValue(LanbeTix.Gfx.ViewBase.ANIMLABEL_IN_END, out label) && Mathf.RoundToInt(anim.AnimCount / anim.FrameSec) == label.FrameIdx)
			{
				return true;
			}
			LanbeTix.Gfx.AbsoluteLayout layout = view as LanbeTix.Gfx.AbsoluteLayout;
			for (int i = 0; layout != null && i < layout.viewCount; i++)
			{
				if (StandsIn(layout[i]))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Adds the scene's own scripts that take presses: each root object of the scene (not a screen or a window, not one
		/// kept from the scenes before) whose shown scripts have handlers or button parts.
		/// </summary>
		static List<KeyValuePair<string, GameObject>> WithScene(List<KeyValuePair<string, GameObject>> parts)
		{
			foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
			{
				// A scene root with neither handlers nor button parts is not listed.
				if (root.activeInHierarchy && root.GetComponent<TransitionRoot>() == null && root.GetComponent<WindowBase>() == null && (Handlers(root).Any() || ButtonParts(root).Any()))
				{
					parts.Add(new KeyValuePair<string, GameObject>("script", root));
				}
			}
			return parts;
		}

		/// <summary>The part's script: its TransitionRoot (a screen) or its first script of the game.</summary>
		static Component MainComponent(GameObject go)
		{
			TransitionRoot root = go.GetComponent<TransitionRoot>();
			if (root != null)
			{
				return root;
			}
			foreach (Component c in go.GetComponents<Component>())
			{
				// Returns the first script from the game's assembly, skipping the layout runtime.
				// An object with none gives its Transform.
				if (c is MonoBehaviour && !(c is LanbeTix.Gfx.LayoutUGUIRuntime) && c.GetType().Assembly == typeof(GameManager).Assembly)
				{
					return c;
				}
			}
			return go.transform;
		}

		/// <summary>The texts the part shows (its active and enabled Text components, its InputField components).</summary>
		static List<string> Texts(GameObject go)
		{
			List<string> texts = new List<string>();
			HashSet<GameObject> shown = new HashSet<GameObject>(Shown(go));
			foreach (Text text in go.GetComponentsInChildren<Text>().Where(t => t.enabled && shown.Contains(t.gameObject)))
			{
				// Text inside an input field is left out, since the field itself is listed as
				// [text].
				if (!string.IsNullOrEmpty(text.text) && text.GetComponentInParent<InputField>() == null)
				{
					texts.Add(text.text.Replace("\n", " "));
				}
			}
			foreach (InputField field in Fields(go))
			{
				texts.Add("[" + field.text + "]");
			}
			return texts;
		}

		/// <summary>The text fields shown in the part, in the order of the hierarchy.</summary>
		static InputField[] Fields(GameObject go)
		{
			HashSet<GameObject> shown = new HashSet<GameObject>(Shown(go));
			return go.GetComponentsInChildren<InputField>().Where(f => shown.Contains(f.gameObject)).ToArray();
		}

		/// <summary>
		/// The handlers of the part's buttons, sliders and toggles: the methods named OnClick... or OnCallback... of its
		/// scripts and of the views and parts shown inside it, the innermost first (they lie on top); on one object the
		/// views' first (their parts call them; a screen's own are what its view calls on). A button's hit target
		/// (ButtonBaseEx) only passes its touch to its button.
		/// </summary>
		static IEnumerable<KeyValuePair<Component, MethodInfo>> Handlers(GameObject go)
		{
			foreach (GameObject shown in Shown(go))
			{
				// false sorts before true, so on one object a TransitionRoot's handlers come after
				// the others'.
				foreach (Component c in shown.GetComponents<Component>().OrderBy(c => c is TransitionRoot))
				{
					if (!(c is MonoBehaviour) || c.GetType().Assembly != typeof(GameManager).Assembly || c is ButtonBaseEx)
					{
						continue;
					}
					foreach (MethodInfo m in HandlersOf(c.GetType()))
					{
						yield return new KeyValuePair<Component, MethodInfo>(c, m);
					}
				}
			}
		}

		static readonly Dictionary<System.Type, List<MethodInfo>> s_handlers = new Dictionary<System.Type, List<MethodInfo>>();

		/// <summary>
		/// The script's methods named OnClick... or OnCallback... that a part can call (void, arguments that can be typed), and
		/// those that its touch's events call with the pointer's event data (OnPointerDown_UseSp(BaseEventData)).
		/// </summary>
		static List<MethodInfo> HandlersOf(System.Type type)
		{
			List<MethodInfo> handlers;
			if (!s_handlers.TryGetValue(type, out handlers))
			{
				handlers = new List<MethodInfo>();
				for (System.Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						// OnPointer methods and BaseEventData parameters count only with an
						// underscore in the name. OnPointerDown_UseSp(BaseEventData) is taken;
						// OnPointerDown(BaseEventData) is not.
						if ((m.Name.StartsWith("OnClick") || m.Name.StartsWith("OnCallback") || m.Name.StartsWith("OnPointer")) && m.ReturnType == typeof(void)
							&& m.GetParameters().All(p => Convertible(p.ParameterType) || (p.ParameterType == typeof(BaseEventData) && m.Name.Contains("_"))) && (!m.Name.StartsWith("OnPointer") || m.Name.Contains("_")))
						{
							handlers.Add(m);
						}
					}
				}
				s_handlers[type] = handlers;
			}
			return handlers;
		}

		/// <summary>
		/// The object and the active objects inside it, the innermost first and of siblings the last (drawn on top) first;
		/// another screen inside it (an object with its own TransitionRoot) is not part of it, nor is a popup that is not
		/// open (a PopupBase until it appears: a team's character status window), nor are a popup's windows of the other
		/// types (PopupWindow.Open shows the frame of its window type), nor is a layout whose views the game has all hidden
		/// (DyUtility.SetEnableChildView(..., false): the object stays active).
		/// </summary>
		static IEnumerable<GameObject> Shown(GameObject go)
		{
			LanbeTix.Gfx.LayoutUGUIRuntime runtime = go.GetComponent<LanbeTix.Gfx.LayoutUGUIRuntime>();
			LanbeTix.Gfx.AbsoluteLayout root = runtime != null && runtime.Layout != null ? runtime.Layout.Root : null;
			// A layout whose views are all disabled shows nothing, not even the object itself. A
			// layout with no views counts as shown.
			if (root != null && root.viewCount > 0 && Enumerable.Range(0, root.viewCount).All(i => !root[i].enabled))
			{
				yield break;
			}
			PopupWindow popup = go.GetComponent<PopupWindow>();
			// Siblings go from the last (drawn on top) to the first. go comes after its children,
			// so the innermost object comes first.
			for (int i = go.transform.childCount - 1; i >= 0; i--)
			{
				GameObject child = go.transform.GetChild(i).gameObject;
				if (child.activeSelf && child.GetComponent<TransitionRoot>() == null && (child.GetComponent<PopupWindow>() == null || child.GetComponent<PopupWindow>().visible)
					&& (child.GetComponent<PopupBase>() == null || child.GetComponent<PopupBase>().isVisible)
					&& (popup == null || !child.name.StartsWith("swtbl_pop_type_pop_") || child.name == string.Format("swtbl_pop_type_pop_{0:D2}", (int)popup.windowType + 1)))
				{
					foreach (GameObject inner in Shown(child))
					{
						yield return inner;
					}
				}
			}
			yield return go;
		}

		/// <summary>
		/// The button parts (AnimButtonBaseEx: a touch's state change decides, as CallbackDecide) shown in the part, in the
		/// order of the hierarchy; `press CLASS [N]` presses the Nth of that class (from 0). A part whose images are all
		/// turned off is not drawn, and takes no touch.
		/// </summary>
		static List<AnimButtonBaseEx> ButtonParts(GameObject go)
		{
			List<AnimButtonBaseEx> buttons = Shown(go).SelectMany(g => g.GetComponents<AnimButtonBaseEx>())
				.Where(b => b.enabled && (b.GetComponentsInChildren<Graphic>().Length == 0 || b.GetComponentsInChildren<Graphic>().Any(g => g.enabled))).ToList();
			// Shown lists the innermost and last sibling first. Reversed, the parts come in
			// hierarchy order, which `press CLASS N` counts.
			buttons.Reverse();
			return buttons;
		}

		static string Signature(KeyValuePair<Component, MethodInfo> handler)
		{
			ParameterInfo[] ps = handler.Value.GetParameters();
			return ps.Length == 0 ? handler.Value.Name : handler.Value.Name + "(" + string.Join(", ", ps.Select(p => p.ParameterType.Name + " " + p.Name)) + ")";
		}

		static bool Convertible(System.Type type)
		{
			return type == typeof(string) || type == typeof(bool) || type.IsEnum || type == typeof(int) || type == typeof(long) || type == typeof(float);
		}

		/// <summary>The typed argument as the parameter's type; a number may also be named by a member of an enum of the script.</summary>
		static object Convert(string s, System.Type type, System.Type script)
		{
			// An int or long argument that is not a number is looked up as a member name of the
			// script's nested enums, including its base classes'. With no match, ChangeType below
			// throws FormatException.
			if ((type == typeof(int) || type == typeof(long)) && !long.TryParse(s, out _))
			{
				for (System.Type t = script; t != null; t = t.BaseType)
				{
					foreach (System.Type nested in t.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic))
					{
						if (nested.IsEnum && Enum.GetNames(nested).Contains(s))
						{
							return System.Convert.ChangeType(Enum.Parse(nested, s), type);
						}
					}
				}
			}
			if (type == typeof(string))
			{
				return s;
			}
			if (type == typeof(bool))
			{
				// Only "1" and "true" (any case) are true; any other word is false, not an error.
				return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
			}
			if (type.IsEnum)
			{
				// A name that is none of the enum's is answered as any mistyped argument is (FormatException).
				object member;
				return Enum.TryParse(type, s, true, out member) ? member : throw new FormatException();
			}
			// Invariant culture, so "0.5" parses whatever the machine's locale.
			return System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
		}

		/// <summary>Presses the button whose handler has the name (and takes the arguments), or the OnGUI button of the label.</summary>
		public void Press(string name, string[] args)
		{
			// "#N" with no handler name goes on to the other searches.
			if (name.StartsWith("#") && args.Length > 0)
			{
				PressRow(name, args[0], args.Skip(1).ToArray());
				return;
			}
			foreach (KeyValuePair<string, GameObject> part in Parts())
			{
				foreach (KeyValuePair<Component, MethodInfo> handler in Handlers(part.Value))
				{
					if (handler.Value.Name == name && Typed(handler.Value) == args.Length)
					{
						Call(part.Key, part.Key, handler, args);
						return;
					}
				}
			}
			int index = 0;
			// A class name takes either no argument or one index (default 0). A non-number
			// argument skips this search.
			if (args.Length == 0 || (args.Length == 1 && int.TryParse(args[0], out index)))
			{
				foreach (KeyValuePair<string, GameObject> part in Parts())
				{
					List<AnimButtonBaseEx> buttons = ButtonParts(part.Value).Where(b => b.GetType().Name == name).ToList();
					// The index counts within one part, not across parts. The first part that has
					// that many buttons wins.
					if (index < buttons.Count)
					{
						string refused = Refused(part.Key, buttons[index]);
						if (refused != null)
						{
							m_out.WriteLine("refused " + name + " " + index + " on " + part.Key + ": " + refused);
							return;
						}
						m_out.WriteLine("pressed " + name + " " + index + " on " + part.Key);
						PressPart(buttons[index]);
						return;
					}
				}
			}
			foreach (KeyValuePair<string, GameObject> part in Parts())
			{
				foreach (KeyValuePair<Component, MethodInfo> handler in Handlers(part.Value))
				{
					// (A script of the scene whose one handler its object's touch calls, as ShUIFormationButton's OnClick.)
					if (handler.Key.GetType().Name == name && HandlersOf(handler.Key.GetType()).Count == 1 && Typed(handler.Value) == args.Length)
					{
						Call(part.Key, part.Key, handler, args);
						return;
					}
				}
			}
			// An OnGUI label is matched against the whole typed line, with the label's newlines
			// read as spaces.
			string label = string.Join(" ", new[] { name }.Concat(args));
			string shown = GUI.shownTexts.FirstOrDefault(t => t.Replace("\n", " ") == label);
			if (shown != null)
			{
				GUI.QueueClick(shown);
				m_out.WriteLine("pressed " + label);
				// The queued click is taken in the next frame.
				m_run(0f);
				return;
			}
			m_out.WriteLine("no button " + name + " with " + args.Length + " argument(s) on the screen");
		}

		/// <summary>
		/// A touch on a button part, down and up, as the button manager passes it (On, Decide); the part decides (its
		/// CallbackDecide) when its state has come back from Off to OffIdle, a few frames on.
		/// </summary>
		void PressPart(AnimButtonBaseEx button)
		{
			// On and Decide are called as the button manager would call them. CallbackDecide comes
			// only when the state returns to OffIdle, so frames must be run.
			button.On();
			button.Decide();
			bool left = false;
			// At most 30 frames; the loop also ends if the button is destroyed.
			for (int i = 0; i < 30 && button; i++)
			{
				m_run(0f);
				// The state must leave OffIdle and come back before the wait ends.
				if (button.currentState != AnimButtonBaseEx.State.OffIdle)
				{
					left = true;
				}
				else if (left)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Calls the handler with the typed arguments (where it is, "on" what) as its button would, unless a touch there is
		/// refused (Refused). A handler's button is its button part (PartOf), whose TutorialButton tells the tutorial of the
		/// press (TutorialButton.OnChangeState). On the scene's own scripts, which read the fingers themselves (the battle's
		/// buttons), finger 0 is on the screen at the object while the handler runs, as a tap's is; a handler that takes the
		/// pointer's event data gets that finger's.
		/// </summary>
		void Call(string part, string on, KeyValuePair<Component, MethodInfo> handler, string[] args)
		{
			string name = handler.Value.Name;
			AnimButtonBaseEx button = PartOf(handler);
			string refused = Refused(part, button);
			if (refused != null)
			{
				m_out.WriteLine("refused " + name + " on " + on + " (" + handler.Key.GetType().Name + "): " + refused);
				return;
			}
			Vector2 at = Middle(handler.Key.transform);
			ParameterInfo[] ps = handler.Value.GetParameters();
			object[] values = new object[ps.Length];
			// typed counts the typed arguments only. Typed has already matched args.Length to
			// them, so args[typed++] stays in range.
			for (int i = 0, typed = 0; i < ps.Length; i++)
			{
				// The event data is finger 0 at the object's middle, the same finger the scene's
				// scripts see.
				values[i] = ps[i].ParameterType == typeof(BaseEventData)
					? new PointerEventData(EventSystem.current) { pointerId = 0, position = at }
					: Convert(args[typed++], ps[i].ParameterType, handler.Key.GetType());
			}
			m_out.WriteLine("pressed " + name + " on " + on + " (" + handler.Key.GetType().Name + ")");
			bool finger = part == "script";
			if (finger)
			{
				// The finger goes down a frame before the handler runs, so scripts that read Input
				// see it on the screen.
				Input.SetTouches(new UnityEngine.Touch { fingerId = 0, position = at, phase = TouchPhase.Began, tapCount = 1 });
				m_run(0f);
			}
			try
			{
				handler.Value.Invoke(handler.Key, values);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			if (finger)
			{
				Input.SetTouches(new UnityEngine.Touch { fingerId = 0, position = at, phase = TouchPhase.Ended, tapCount = 1 });
				m_run(0f);
				// No finger is left on the screen for later frames.
				Input.SetTouches();
			}
			// The tutorial hears of the press only after the handler has run.
			if (button != null && button.GetComponent<TutorialButton>() != null && TutorialManager.IsValid)
			{
				TutorialManager.Instance.TouchButton();
			}
		}

		/// <summary>How many of the handler's arguments are typed (the pointer's event data is not).</summary>
		static int Typed(MethodInfo handler)
		{
			return handler.GetParameters().Count(p => p.ParameterType != typeof(BaseEventData));
		}

		/// <summary>
		/// Why a touch on the button would be refused, or null: while the tutorial's message shows it covers the screen (a
		/// touch goes on); a button of a window, the menu or the footer takes a touch only on a touch layer that
		/// MenuTouchManager has on (the tutorial leaves on only the layer to which a step's TutorialButton raises its button)
		/// and while its touch is on (its hit target's NotifyButton, which a view switches off). A handler without a button
		/// part is a button on the standard layer (MenuDefines.Layer.List).
		/// </summary>
		static string Refused(string part, AnimButtonBaseEx button)
		{
			// The tutorial's message is checked first; it refuses even the scene's scripts and the
			// popup.
			if (TutorialManager.IsValid && TutorialManager.Instance.IsDisplayMessage)
			{
				return "the tutorial's message covers the screen (a touch goes on)";
			}
			// The scene's scripts and the system popup are not gated by any touch layer.
			if (part == "script" || part == "popup" || !MenuTouchManager.HasInstance)
			{
				return null;
			}
			MenuTouchManager touch = MenuTouchManager.Instance;
			int layer = button != null ? button.touchLayer : (int)MenuDefines.Layer.List;
			// The layer's bit must be set in both flags. Layer 3 needs bit 8 in both
			// touchMasterFlags and touchFlags.
			if ((touch.touchMasterFlags & touch.touchFlags & (1 << layer)) == 0)
			{
				return "its touch layer " + layer + " is switched off";
			}
			if (button != null && button.notifyButton != null && !button.notifyButton.enableTouch)
			{
				return "the button is switched off";
			}
			return null;
		}

		/// <summary>
		/// The button part that calls the handler: a part of the handler's script (its m_root) whose kind (m_partsType)
		/// names the handler (OnClick_OK: the part of kind OK), or null.
		/// </summary>
		static AnimButtonBaseEx PartOf(KeyValuePair<Component, MethodInfo> handler)
		{
			foreach (AnimButtonBaseEx button in handler.Key.GetComponentsInChildren<AnimButtonBaseEx>())
			{
				FieldInfo root = button.GetType().GetField("m_root", BindingFlags.Instance | BindingFlags.NonPublic);
				FieldInfo kind = button.GetType().GetField("m_partsType", BindingFlags.Instance | BindingFlags.NonPublic);
				// The kind's text makes the name: kind OK matches OnClick_OK. m_root must be the
				// handler's own component.
				if (root != null && kind != null && root.GetValue(button) == (object)handler.Key && "OnClick_" + kind.GetValue(button) == handler.Value.Name)
				{
					return button;
				}
			}
			return null;
		}

		/// <summary>
		/// Types the text into a text field of the open window (its field number (from 1) if given, else its first empty field
		/// or its first) and ends the edit (onEndEdit, as the keyboard's done does), or into an OnGUI text field (the same way).
		/// </summary>
		public void Type(string text, int number)
		{
			foreach (KeyValuePair<string, GameObject> part in Parts())
			{
				InputField[] fields = Fields(part.Value);
				if (fields.Length == 0)
				{
					continue;
				}
				// A number picks field N (from 1). Otherwise the first empty field is used, or
				// else the first field.
				InputField field = number > 0 ? fields.ElementAtOrDefault(number - 1) : fields.FirstOrDefault(f => string.IsNullOrEmpty(f.text)) ?? fields[0];
				// Null only when the number is past the last field.
				if (field == null)
				{
					m_out.WriteLine("no text field #" + number + " on " + part.Key);
					return;
				}
				field.text = text;
				field.onEndEdit.Invoke(field.text);
				m_out.WriteLine("typed into " + part.Key + " (" + field.name + ")");
				// Only the first part that has fields is typed into.
				return;
			}
			IList<string> guiFields = GUI.shownFields;
			// With no empty OnGUI field (IndexOf gives -1), the first one, #1, is used.
			int index = number > 0 ? number - 1 : Math.Max(0, guiFields.IndexOf(""));
			GUI.QueueText(index, text);
			m_out.WriteLine("typed into the GUI's text field #" + (index + 1));
			m_run(0f);
		}

		/// <summary>A message from the page the web view shows (what the page's script sends, e.g. "close"), to the game's callback.</summary>
		public void Page(string message)
		{
			WebViewObject web = WebView();
			if (web == null || !web.GetVisibility())
			{
				m_out.WriteLine("no page is shown");
				return;
			}
			m_out.WriteLine("page " + web.url + " sent " + message);
			web.CallFromJS(message);
		}

		/// <summary>
		/// The web view object that holds a page (of several, the one shown first): GameManager keeps one of its own for its
		/// notices beside the one that a scene makes.
		/// </summary>
		static WebViewObject WebView()
		{
			WebViewObject[] webs = UnityEngine.Object.FindObjectsOfType<WebViewObject>().Where(w => w.url != null).ToArray();
			// Of the web views with a url, a shown one is preferred.
			return webs.FirstOrDefault(w => w.GetVisibility()) ?? webs.FirstOrDefault();
		}

		/// <summary>A finger down and up at a point (screen pixels from the bottom left).</summary>
		public void Touch(float x, float y)
		{
			Finger(new Vector2(x, y), new Vector2(x, y), 0f);
		}

		/// <summary>A finger that moves from one point to another over the seconds.</summary>
		public void Drag(float x1, float y1, float x2, float y2, float seconds)
		{
			Finger(new Vector2(x1, y1), new Vector2(x2, y2), seconds);
		}

		/// <summary>Puts a finger down at from, moves it to to over the seconds a frame at a time, and lifts it.</summary>
		void Finger(Vector2 from, Vector2 to, float seconds)
		{
			Vector2 at = from;
			Input.SetTouches(new UnityEngine.Touch { fingerId = 0, position = from, phase = TouchPhase.Began, tapCount = 1 });
			// The mouse is set too, so code reading either the touch or the mouse sees the press.
			Input.SetMousePosition(from);
			Input.SetMouseButton(0, true);
			m_run(0f);
			// There is at least one move frame: 0.5 s at a frameTime of 1/30 s is 15 moves. 0 s
			// makes a touch with no move.
			int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / Engine.frameTime));
			for (int i = 1; i <= frames && seconds > 0f; i++)
			{
				// i / frames reaches 1 on the last move, so the finger ends exactly at to.
				Vector2 next = Vector2.Lerp(from, to, (float)i / frames);
				Input.SetTouches(new UnityEngine.Touch { fingerId = 0, position = next, deltaPosition = next - at, deltaTime = Engine.frameTime, tapCount = 1, phase = TouchPhase.Moved });
				Input.SetMousePosition(next);
				at = next;
				m_run(0f);
			}
			Input.SetTouches(new UnityEngine.Touch { fingerId = 0, position = to, tapCount = 1, phase = TouchPhase.Ended });
			Input.SetMouseButton(0, false);
			m_run(0f);
			// Cleared so later frames see no finger.
			Input.SetTouches();
		}
	}
}
