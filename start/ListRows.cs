using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using UnityEngine;

namespace LandeLor.Start
{
	/// <summary>
	/// The rows a list of a view's prefab holds: the item data (ScrollItemData) of its UnlimitedScroll or
	/// UnuniformUnlimitedScroll, each kind of row the UI prefab that UIAssetManager loads for the row's script (the UI type
	/// named after it, which GameWorld registers), and the view's method the scroll reports its rows to (its OnUpdate...
	/// method of the scroll's arguments, the prefab's persistent call). A list of one kind of row takes the script that
	/// this method gets from the row (GetComponent); a list of several kinds (the view's ListItemType, by id) names its
	/// rows' scripts in s_kinds.
	/// </summary>
	public static class ListRows
	{
		/// <summary>How many lines of each kind of row a list makes (a screenful; the scroll reuses them as it moves).</summary>
		const int LINES = 4;

		/// <summary>The row scripts of the lists of several kinds of row ("View.field"), by the id of the kind.</summary>
		static readonly Dictionary<string, Type[]> s_kinds = new Dictionary<string, Type[]>
		{
			{ "ChrCmmntView.m_scroll", new[] { typeof(ChrCmmntListItem), typeof(ChrCmmntPageListItem) } },
			{ "SlryCnfrmView.m_scroll", new[] { typeof(SlryCnfrmBillItem), typeof(SlryCnfrmBillItem) } },
			{ "EnhSelView.m_closetScroll", new[] { typeof(CmnCharaListItem), typeof(CmnCategoryListItem) } },
			{ "MmbrCnfrmView.m_scroll", new[] { typeof(MmbrCnfrmMemberItem), typeof(MmbrCnfrmMemberItem) } },
			{ "QstSelView.m_scroll", new[] { typeof(CmnBannerListItem), typeof(QstSelCategoryItem) } },
			{ "MssnView.m_scroll", new[] { typeof(MssnDailyListItem), typeof(MssnFriendListItem) } },
			{ "FrndView.m_scroll", new[] { typeof(FrndListItem), typeof(FrndPageListItem) } },
			{ "CryChngCharacterParamView.m_scroll", new[] { typeof(CryChngSkillItem), typeof(CryChngSkillItem) } },
			{ "PrsntHstryWndwView.m_scroll", new[] { typeof(PrsntHstryListItem), typeof(FrndPageListItem) } },
			{ "RecordWindowView.m_scroll", new[] { typeof(FrndPageListItem), typeof(RecordListItem) } },
			{ "MedalWindowView.m_scroll", new[] { typeof(MedalListItem), typeof(FrndPageListItem) } },
			{ "ClassWindowView.m_scroll", new[] { typeof(ClassListItem), typeof(FrndPageListItem) } },
			{ "PrflView.m_scroll", new[] { typeof(PrflProfileItem), typeof(PrflProfileItem), typeof(PrflParameterItem), typeof(PrflSkillItem), typeof(PrflCharacterSkillTitleItem),
				typeof(PrflCharacterSkillItem), typeof(PrflCharacterSkillLockItem), typeof(PrflEquipmentItem), typeof(PrflMoneyItem) } },
		};

		/// <summary>
		/// The view's method that its scroll of the type in the field reports its rows to (OnUpdate... with the scroll's
		/// arguments; of several, the one named like the field: m_scrollAuto's OnUpdateItemAuto), or null.
		/// </summary>
		public static MethodInfo Listener(Type view, Type scroll, string field)
		{
			Type[] args = scroll == typeof(UnuniformUnlimitedScroll)
				? new[] { typeof(int), typeof(int), typeof(int), typeof(GameObject) }
				: new[] { typeof(int), typeof(int), typeof(GameObject) };
			List<MethodInfo> listeners = view.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.Where(m => m.Name.StartsWith("OnUpdate") && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(args)).ToList();
			MethodInfo named = listeners.FirstOrDefault(m =>
			{
				string key = m.Name.Substring("OnUpdate".Length).Replace("Item", "");
				return key.Length > 0 && field.IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0;
			});
			return named ?? listeners.FirstOrDefault();
		}

		/// <summary>The item data of the view's list in the field (none where its rows' prefabs aren't known).</summary>
		public static List<ScrollItemData> Items(Type view, string field, Type scroll)
		{
			List<ScrollItemData> items = new List<ScrollItemData>();
			Type[] kinds;
			if (!s_kinds.TryGetValue(view.Name + "." + field, out kinds))
			{
				MethodInfo listener = Listener(view, scroll, field);
				Type row = listener != null ? RowScripts(listener).FirstOrDefault() : null;
				kinds = row != null ? new[] { row } : new Type[0];
			}
			for (int id = 0; id < kinds.Length; id++)
			{
				UIAssetManager.Type asset = PrefabOf(kinds[id]);
				if (asset != UIAssetManager.Type.UNDEFINED)
				{
					items.Add(new ScrollItemData { id = id, assetID = asset, itemNum = LINES, numPerLine = 1 });
				}
			}
			return items;
		}

		/// <summary>
		/// The UI type of a row script's prefab: the type of its name (an event's row prefixed by its event, EvBig1161...,
		/// EvPic3001...; a PvP row by Pvp), or of its large or small variant (CmnCharaListItemL); UNDEFINED for none.
		/// </summary>
		static UIAssetManager.Type PrefabOf(Type row)
		{
			string prefix = "";
			string space = row.Namespace ?? "";
			if (space.Contains(".EventBig"))
			{
				prefix = "EvBig" + space.Substring(space.LastIndexOf(".EventBig") + ".EventBig".Length);
			}
			else if (space.Contains(".EventPic"))
			{
				prefix = "EvPic" + space.Substring(space.LastIndexOf(".EventPic") + ".EventPic".Length);
			}
			else if (space.EndsWith(".Pvp"))
			{
				prefix = "Pvp";
			}
			foreach (string name in new[] { prefix + row.Name, prefix + row.Name + "L", prefix + row.Name + "S" })
			{
				UIAssetManager.Type asset;
				if (Enum.TryParse(name, out asset))
				{
					return asset;
				}
			}
			return UIAssetManager.Type.UNDEFINED;
		}

		/// <summary>The row scripts a listener takes from its row (its GetComponent&lt;T&gt; calls, but the base UIObject), in order.</summary>
		static IEnumerable<Type> RowScripts(MethodInfo listener)
		{
			List<Type> rows = new List<Type>();
			BlankLayout.ReadIL(listener, (op, il, pos) =>
			{
				if (op != OpCodes.Call && op != OpCodes.Callvirt)
				{
					return;
				}
				MethodBase called = listener.Module.ResolveMethod(BitConverter.ToInt32(il, pos));
				if (called.Name == "GetComponent" && called.IsGenericMethod)
				{
					Type row = called.GetGenericArguments()[0];
					if (row != typeof(UIObject) && !rows.Contains(row))
					{
						rows.Add(row);
					}
				}
			});
			return rows;
		}
	}
}
