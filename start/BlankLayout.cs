using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using System.Text.RegularExpressions;
using LanbeTix.Gfx;
using UnityEngine;

namespace LandeLor.Start
{
	/// <summary>
	/// Blank placeholder art for a screen's layout: a layout (LanbeTix.Gfx.Layout text) that holds, as flat views under
	/// the root, every view ex-id that the code of the screen's scripts asks for, and a UV list (TexUVList text) holding
	/// the same names as 1x1 rectangles. The names are the string literals of the scripts' methods (read from their IL),
	/// a format such as "sw_pop_{0:D2}" standing for its first numbers. A view is an `abs` unless the code casts what it
	/// finds under the name to another view class (`as ImageView` → img, TextView → text, ImageButton → btn,
	/// ScrollView → scroll). Objects already under the root (the parts a prefab holds) get views of their names too.
	/// </summary>
	public static class BlankLayout
	{
		static readonly Dictionary<short, OpCode> s_opCodes = new Dictionary<short, OpCode>();
		static readonly Dictionary<Type, Dictionary<string, string>> s_views = new Dictionary<Type, Dictionary<string, string>>();
		/// <summary>
		/// A name is an identifier with optional one-digit placeholders {N}, {N:D} or {N:Dk}.
		/// Literals with spaces or other punctuation make no view.
		/// </summary>
		static readonly Regex s_name = new Regex(@"^[A-Za-z_][A-Za-z0-9_]*(\{[0-9](:[dD][0-9]?)?\}[A-Za-z0-9_]*)*$");
		static readonly Regex s_placeholder = new Regex(@"\{([0-9])(:[dD][0-9]?)?\}");

		/// <summary>Parts a prefab holds beside its layout, on no view ("Script.m_field"): the game's hiding of the views leaves them running.</summary>
		public static readonly HashSet<string> besideLayout = new HashSet<string>();

		static BlankLayout()
		{
			foreach (FieldInfo f in typeof(OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static))
			{
				OpCode op = (OpCode)f.GetValue(null);
				s_opCodes[op.Value] = op;
			}
		}

		/// <summary>
		/// Layout text: a root abs holding a view for each object under the root (nested as the objects are, so the parts a
		/// prefab holds sit on views) and then one view of the kind given (abs, img, btn, text, scroll) for each name; a
		/// name "parent/child" is a view under its parent view (code that looks a view up under another).
		/// </summary>
		public static string LayoutText(Transform root, IDictionary<string, string> views)
		{
			StringBuilder sb = new StringBuilder("abs blank_root\n");
			HashSet<string> top = new HashSet<string>();
			Dictionary<string, List<KeyValuePair<string, string>>> nested = new Dictionary<string, List<KeyValuePair<string, string>>>();
			foreach (KeyValuePair<string, string> view in views)
			{
				int slash = view.Key.IndexOf('/');
				if (slash > 0)
				{
					string parent = view.Key.Substring(0, slash);
					if (!nested.ContainsKey(parent))
					{
						nested[parent] = new List<KeyValuePair<string, string>>();
					}
					nested[parent].Add(new KeyValuePair<string, string>(view.Key.Substring(slash + 1), view.Value));
				}
			}
			if (root != null)
			{
				for (int i = 0; i < root.childCount; i++)
				{
					// A child named "Script.child" in besideLayout, for a script on the root, is
					// left out along with the views nested under it.
					if (Array.Exists(root.GetComponents<MonoBehaviour>(), script => besideLayout.Contains(script.GetType().Name + "." + root.GetChild(i).name)))
					{
						continue;
					}
					top.Add(root.GetChild(i).name);
					Mirror(root.GetChild(i), 1, sb);
					Children(nested, root.GetChild(i).name, sb);
				}
			}
			foreach (KeyValuePair<string, string> view in views)
			{
				// A name already written for an object under the root is not written again.
				if (view.Key.IndexOf('/') < 0 && top.Add(view.Key))
				{
					sb.Append('\t').Append(view.Value).Append(' ').Append(view.Key).Append('\n');
					Children(nested, view.Key, sb);
				}
			}
			return sb.ToString();
		}

		/// <summary>The "parent/child" views named under the parent's view.</summary>
		static void Children(Dictionary<string, List<KeyValuePair<string, string>>> nested, string parent, StringBuilder sb)
		{
			List<KeyValuePair<string, string>> children;
			if (nested.TryGetValue(parent, out children))
			{
				foreach (KeyValuePair<string, string> child in children)
				{
					// Only one level of nesting: for "a/b/c", the view b/c is written under a.
					sb.Append("\t\t").Append(child.Value).Append(' ').Append(child.Key).Append('\n');
				}
			}
		}

		static void Mirror(Transform t, int depth, StringBuilder sb)
		{
			sb.Append('\t', depth).Append("abs ").Append(t.name);
			RectTransform place = t as RectTransform;
			if (place != null && place.anchoredPosition != Vector2.zero)
			{
				// A part the prefab puts in its place keeps it (the layout's y runs down).
				sb.Append(string.Format(CultureInfo.InvariantCulture, " x={0} y={1} w={2} h={3}", place.anchoredPosition.x, -place.anchoredPosition.y, place.sizeDelta.x, place.sizeDelta.y));
			}
			sb.Append('\n');
			// The objects under a nested runtime are not mirrored.
			if (t.GetComponent<LayoutUGUIRuntime>() != null)
			{
				return;
			}
			for (int i = 0; i < t.childCount; i++)
			{
				Mirror(t.GetChild(i), depth + 1, sb);
			}
		}

		/// <summary>UV list text with a 1x1 rectangle for each name.</summary>
		public static string UVListText(IEnumerable<string> names)
		{
			StringBuilder sb = new StringBuilder("texture blank 1 1\n");
			foreach (string name in names)
			{
				sb.Append(name).Append(" 0 0 1 1\n");
			}
			return sb.ToString();
		}

		/// <summary>
		/// Gives the runtime a blank layout and UV list holding the names the scripts under it ask for, and the extra names
		/// given (a "parent/child" name nests its view under the parent's).
		/// </summary>
		public static void Fill(LayoutUGUIRuntime runtime, IEnumerable<string> extraNames = null)
		{
			// Ordinal sorting keeps the text the same from run to run.
			SortedDictionary<string, string> views = new SortedDictionary<string, string>(StringComparer.Ordinal);
			List<string> configured = new List<string>();
			foreach (Component paste in Pastes(runtime.transform, runtime.transform))
			{
				foreach (KeyValuePair<string, string> view in ViewsOf(paste.GetType()))
				{
					// A later script's kind replaces only abs. Between two other kinds, the first
					// script's stays.
					if (!views.ContainsKey(view.Key) || views[view.Key] == "abs")
					{
						views[view.Key] = view.Value;
					}
				}
				configured.AddRange(SerializedNames(paste));
			}
			extraNames = extraNames == null ? configured : new List<string>(extraNames).Concat(configured);
			if (extraNames != null)
			{
				foreach (string name in extraNames)
				{
					int slash = name.IndexOf('/');
					// A missing parent gets an abs view so its nested view has a place.
					if (slash > 0 && !views.ContainsKey(name.Substring(0, slash)))
					{
						views[name.Substring(0, slash)] = "abs";
					}
					if (!views.ContainsKey(name))
					{
						views[name] = "abs";
					}
				}
			}
			// These fields are found by name. If one is missing, GetField returns null and
			// SetValue throws.
			SetField(runtime, "m_layoutData", new TextAsset(LayoutText(runtime.transform, views)));
			// The UV list holds top-level names only; a "parent/child" name gets no rectangle.
			SetField(runtime, "m_uvListData", new TextAsset[] { new TextAsset(UVListText(views.Keys.Where(name => name.IndexOf('/') < 0))) });
			// Animations go by the child part of a nested name, and AnimText drops the duplicates.
			SetField(runtime, "m_animData", new TextAsset[] { new TextAsset(AnimText(views.Keys.Select(name => name.Substring(name.IndexOf('/') + 1)))) });
		}

		/// <summary>
		/// Animation text giving each view the standard labels (ViewBase.ANIMLABEL_*), each a frame long: an animation
		/// that the code starts plays for a frame, as the art's animations take their frames.
		/// </summary>
		static string AnimText(IEnumerable<string> names)
		{
			StringBuilder sb = new StringBuilder();
			foreach (string name in names.Distinct())
			{
				// 5 is the number of labels written below.
				sb.Append("view ").Append(name).Append(" 5\n");
				string[] labels = { ViewBase.ANIMLABEL_DEFAULT, ViewBase.ANIMLABEL_IN_START, ViewBase.ANIMLABEL_IN_END, ViewBase.ANIMLABEL_OUT_START, ViewBase.ANIMLABEL_OUT_END };
				for (int frame = 0; frame < labels.Length; frame++)
				{
					// The frame is the label's place in the array: DEFAULT at 0, IN_END at 2,
					// OUT_END at 4.
					sb.Append("label ").Append(labels[frame]).Append(' ').Append(frame).Append('\n');
				}
			}
			return sb.ToString();
		}

		static void SetField(LayoutUGUIRuntime runtime, string field, object value)
		{
			typeof(LayoutUGUIRuntime).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(runtime, value);
		}

		/// <summary>The scripts the runtime initializes (those under it, not under a nested runtime).</summary>
		static IEnumerable<Component> Pastes(Transform root, Transform t)
		{
			if (t != root && t.GetComponent<LayoutUGUIRuntime>() != null)
			{
				yield break;
			}
			foreach (ILayoutUGUIPaste paste in t.GetComponents<ILayoutUGUIPaste>())
			{
				yield return (Component)paste;
			}
			for (int i = 0; i < t.childCount; i++)
			{
				foreach (Component paste in Pastes(root, t.GetChild(i)))
				{
					yield return paste;
				}
			}
		}

		/// <summary>The view names a script's prefab gives it in serialized string fields (e.g. m_absName).</summary>
		static IEnumerable<string> SerializedNames(Component paste)
		{
			for (Type t = paste.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					string value = f.FieldType == typeof(string) ? (string)f.GetValue(paste) : null;
					if (!string.IsNullOrEmpty(value) && s_name.IsMatch(value) && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null))
					{
						foreach (string name in Expand(value))
						{
							yield return name;
						}
					}
				}
			}
		}

		/// <summary>The view/UV names a script's code names: its string literals (and its base classes' in the game).</summary>
		public static IEnumerable<string> NamesOf(Type type)
		{
			return ViewsOf(type).Keys;
		}

		/// <summary>The views a script's code names (name → layout view kind), its base classes' in the game included.</summary>
		public static Dictionary<string, string> ViewsOf(Type type)
		{
			Dictionary<string, string> views;
			// The cache is read and written under the lock. Two threads can both build a type's
			// views; the later store wins with the same result.
			lock (s_views)
			{
				if (s_views.TryGetValue(type, out views))
				{
					return views;
				}
			}
			Dictionary<string, string> literals = new Dictionary<string, string>();
			// Base classes are followed only within the script's own assembly, so engine classes
			// add no literals.
			for (Type t = type; t != null && t.Assembly == type.Assembly; t = t.BaseType)
			{
				CollectLiterals(t, literals);
			}
			views = new Dictionary<string, string>();
			foreach (KeyValuePair<string, string> literal in literals)
			{
				if (s_name.IsMatch(literal.Key))
				{
					foreach (string name in Expand(literal.Key))
					{
						views[name] = literal.Value;
					}
				}
			}
			lock (s_views)
			{
				s_views[type] = views;
			}
			return views;
		}

		static List<string> Expand(string format)
		{
			List<string> result = new List<string>();
			MatchCollection holes = s_placeholder.Matches(format);
			if (holes.Count == 0)
			{
				result.Add(format);
				return result;
			}
			int args = 0;
			foreach (Match m in holes)
			{
				// The argument count is the highest placeholder index plus one. "a{0}_{2}" takes 3
				// arguments, and the unused {1} is still counted.
				args = Math.Max(args, m.Groups[1].Value[0] - '0' + 1);
			}
			// Each placeholder gets few values so the names stay few. One argument gives 0..20 (21
			// names), two give 11 x 11 = 121, and three or more give 4 a place (64 for three).
			int count = args == 1 ? 21 : args == 2 ? 11 : 4;
			int[] index = new int[args];
			while (true)
			{
				object[] values = new object[args];
				for (int i = 0; i < args; i++)
				{
					values[i] = index[i];
				}
				result.Add(string.Format(format, values));
				int k = 0;
				// Counts like an odometer, with index[0] fastest. When the last index wraps, every
				// combination has been formatted.
				while (k < args && ++index[k] == count)
				{
					index[k++] = 0;
				}
				if (k == args)
				{
					return result;
				}
			}
		}

		/// <summary>The class (derived from baseType) that a type's code casts to most often (e.g. a screen's view), or null.</summary>
		public static Type CastTargetOf(Type type, Type baseType)
		{
			Dictionary<Type, int> counts = new Dictionary<Type, int>();
			foreach (MethodBase method in MethodsOf(type))
			{
				ReadIL(method, (op, il, pos) =>
				{
					Type target = CastTarget(method, op, il, pos);
					if (target != null && baseType.IsAssignableFrom(target) && target != baseType && !target.IsAbstract)
					{
						int n;
						counts.TryGetValue(target, out n);
						counts[target] = n + 1;
					}
				});
			}
			Type best = null;
			foreach (KeyValuePair<Type, int> pair in counts)
			{
				// Strictly greater, so of tied counts the one met first in the dictionary stays.
				if (best == null || pair.Value > counts[best])
				{
					best = pair.Key;
				}
			}
			return best;
		}

		static Type CastTarget(MethodBase method, OpCode op, byte[] il, int pos)
		{
			if (op != OpCodes.Castclass && op != OpCodes.Isinst)
			{
				return null;
			}
			try
			{
				// The generic arguments let a token naming a type parameter resolve. A token that
				// still fails counts as no cast.
				return method.Module.ResolveType(BitConverter.ToInt32(il, pos), method.DeclaringType.GetGenericArguments(), method.IsGenericMethod ? method.GetGenericArguments() : null);
			}
			catch (ArgumentException)
			{
				return null;
			}
		}

		/// <summary>The methods of a type, its lambdas and iterators (nested types) included.</summary>
		static List<MethodBase> MethodsOf(Type type)
		{
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			List<MethodBase> methods = new List<MethodBase>(type.GetMethods(all));
			methods.AddRange(type.GetConstructors(all));
			foreach (Type nested in type.GetNestedTypes(all))
			{
				methods.AddRange(MethodsOf(nested));
			}
			return methods;
		}

		/// <summary>
		/// The ldstr literals of a type's methods (lambdas and iterators included), each with the kind of view the code
		/// casts the next found view to (abs unless it casts to another view class before the next literal).
		/// </summary>
		static void CollectLiterals(Type type, Dictionary<string, string> literals)
		{
			foreach (MethodBase method in MethodsOf(type))
			{
				// last starts over in each method, so a cast never takes a literal from another
				// method.
				string last = null;
				ReadIL(method, (op, il, pos) =>
				{
					if (op == OpCodes.Ldstr)
					{
						last = method.Module.ResolveString(BitConverter.ToInt32(il, pos));
						if (!literals.ContainsKey(last))
						{
							literals[last] = "abs";
						}
						return;
					}
					Type target = CastTarget(method, op, il, pos);
					// A cast to a view class gives its kind to the latest literal and consumes it,
					// so a second cast before the next literal changes nothing.
					if (last != null && target != null && typeof(ViewBase).IsAssignableFrom(target))
					{
						string kind = Kind(target);
						// Only abs is replaced, so the first non-abs kind a literal gets, in any
						// method, stays.
						if (literals[last] == "abs")
						{
							literals[last] = kind;
						}
						last = null;
					}
				});
			}
		}

		static string Kind(Type view)
		{
			// Checked in this order, so a class assignable to several of these gets the first
			// kind.
			if (typeof(ImageButton).IsAssignableFrom(view))
			{
				return "btn";
			}
			if (typeof(ImageView).IsAssignableFrom(view))
			{
				return "img";
			}
			if (typeof(TextView).IsAssignableFrom(view))
			{
				return "text";
			}
			if (typeof(ScrollView).IsAssignableFrom(view))
			{
				return "scroll";
			}
			return "abs";
		}

		/// <summary>Calls visit for each instruction of the method's IL (the operand starts at pos).</summary>
		public static void ReadIL(MethodBase method, Action<OpCode, byte[], int> visit)
		{
			MethodBody body = method.GetMethodBody();
			// A method with no body (abstract, extern) has no IL.
			if (body == null)
			{
				return;
			}
			byte[] il = body.GetILAsByteArray();
			int pos = 0;
			while (pos < il.Length)
			{
				short value = il[pos++];
				if (value == 0xFE)
				{
					// Two-byte opcodes start with 0xFE. The cast to short keeps all 16 bits, so
					// the key equals OpCode.Value of the two-byte opcode (ceq, 0xFE01, is a
					// negative short).
					value = (short)(0xFE00 | il[pos++]);
				}
				OpCode op;
				if (!s_opCodes.TryGetValue(value, out op))
				{
					// An opcode not in the table stops the read of this method, so its remaining
					// literals and casts are not seen.
					return;
				}
				// The visit comes before pos moves past the operand, so pos is where the operand
				// starts.
				visit(op, il, pos);
				switch (op.OperandType)
				{
				case OperandType.InlineNone:
					break;
				case OperandType.ShortInlineBrTarget:
				case OperandType.ShortInlineI:
				case OperandType.ShortInlineVar:
					pos += 1;
					break;
				case OperandType.InlineVar:
					pos += 2;
					break;
				case OperandType.InlineI8:
				case OperandType.InlineR:
					pos += 8;
					break;
				case OperandType.InlineSwitch:
					// A switch operand is a 4-byte target count followed by 4 bytes per target. A
					// switch of 3 targets skips 4 + 12 = 16 bytes.
					pos += 4 + 4 * BitConverter.ToInt32(il, pos);
					break;
				default:
					// Every other operand (tokens, InlineI, InlineBrTarget, ShortInlineR) is 4
					// bytes long.
					pos += 4;
					break;
				}
			}
		}
	}
}
