using System;
using System.Collections.Generic;
using System.Reflection;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Servers;
using LandeLor.Start;
using LandeLor.Tests.Data;
using LandeLor.Tests.Quests;
using UnityEngine;
using UnityEngine.UI;

namespace LandeLor.Tests.Menus
{
	/// <summary>
	/// Base of the day-menu tests: the account of HomeTest with girl 1 and 2 in the master DB, logged in to Home;
	/// the test then opens its menu through the footer's buttons and answers popups as the user would. The girls
	/// attend school only once Home has settled (so the school's talk groups need no 3D models of them).
	/// </summary>
	public abstract class MenuTest : QuestTest
	{
		const int SYSTEM = 0;
		const int EVENT_SETTING = 2;

		/// <summary>The master DB the file server gives at login (a test may add packs before Login).</summary>
		protected readonly DbFile m_db = new DbFile();

		/// <summary>Whether the girls attend school (closet/getCharacterConditionList).</summary>
		bool m_attending;

		/// <summary>How many requests were sent before the part under test.</summary>
		int m_mark;

		static MenuTest()
		{
			// The equipment and clothes lists' item places (a page of 8).
			Prefab.overrides["EqpChngView.m_attachEquipList"] = owner => UIParts(owner, "equip", 8);
			Prefab.overrides["ClthChngView.m_attachEquipList"] = owner => UIParts(owner, "equip", 8);
			// The girls' list's new marks: one under each of its buttons (equipment, clothes, crystals).
			Prefab.overrides["StdChrSelView.m_attachNewMark"] = owner => new List<Transform>
			{
				UIPart(UIPart(owner, "closet1"), "new"), UIPart(UIPart(owner, "closet2"), "new"), UIPart(UIPart(owner, "jewel"), "new"),
			};
		}

		protected MenuTest()
		{
			// HomeTest's system settings and normal talk, and two girls (DbCharacter, as in MasterDbTests).
			m_db.Pack(SYSTEM);
			for (int i = 0; i < 22; i++)
			{
				m_db.String(i == 8 ? TERMS_URL : "http://example.test/page" + i);
			}
			m_db.Pack(EVENT_SETTING).Int(NORMAL_TALK, 0, int.MaxValue, 0, (int)DyConst.eTime.MORNING, (int)DyConst.ePlace.CLASS_ROOM, 2, 0)
				.String("").String("").String("学代").String("").String("").String("").Int(0, 0, 0);
			m_db.Pack(DbFile.CHARACTER);
			foreach ((int id, string name) in new[] { (1, "真白 あかり"), (2, "黒川 みお") })
			{
				m_db.Int(id).String(name).Int(1).Int(1, 100, 300).Ints(18, 0).Int(7).Ints(4, 0).Ints(5, 0);
			}
			// The girls' weapon (as PvpTest has it).
			m_db.Pack(DbFile.WEAPON).Int(100001).String("Blaster").Short(2).Ints(4, 0).Byte(0xff, 1, 0, 0).Short(0, 0)
				.Ints(21, 0).Short(0).Ints(3, 0).Int(0, 0, 4).Ints(18, 0).Int(50).Ints(12, 0);
			for (int i = 0; i <= 5; i++)
			{
				// The girls' own file lists: nothing to install.
				m_files.Put(string.Format("system/update_list_ch{0:D4}.bytes", i), FileList());
			}
			GameWorld.RegisterUI(UIAssetManager.Type.TrainingCharacterSelect, typeof(TrainigCharacterSelect));
			GameWorld.RegisterUI(UIAssetManager.Type.CmnClotheListRemoveItem, typeof(CmnListRemoveItem));
			GameWorld.RegisterUI(UIAssetManager.Type.MenuModelCamera, typeof(Camera));
		}

		/// <summary>
		/// The account owns the girls (closet/getCharacterList: id, level 10 × id, weapon 100001, equipment levels 1, no
		/// skills), they are neutral to each other (closet/getCharacterRelation) and attend school once Home has
		/// settled (closet/getCharacterConditionList).
		/// </summary>
		protected void ServeCharacters(params int[] ids)
		{
			m_server.On("closet/getCharacterRelation", r => new object[] { Array.ConvertAll(ids, id => (object)new object[]
			{
				(long)id, Array.ConvertAll(ids, to => (object)new object[] { (long)to, 0L, 0L, 0L }),
			}) });
			m_server.On("closet/getCharacterList", r => new object[] { Array.ConvertAll(ids, id => (object)new object[]
			{
				(long)id, 10L * id, 0L, 100001L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 1L, 1L, 1L, 1L, 0L, 0L, 0L, 0L, new object[0], 0L, 0L, 1L, 1L,
			}) });
			m_server.On("closet/getCharacterConditionList", r => new object[]
			{
				Array.ConvertAll(ids, id => (object)new object[] { (long)id, 0L, 0L, (long)(m_attending ? DyConst.AttendanceType.Career : DyConst.AttendanceType.Absence), new object[0], 0L, 0L }),
				new object[0],
			});
		}

		/// <summary>The girls' crystal slots (closet/getCharacterCrystals): 2 crystal slots, 1 skill slot, no crystals.</summary>
		protected void ServeNoCrystals()
		{
			m_server.On("closet/getCharacterCrystals", r => new object[] { 2L, 1L, 0L, 0L, 0L, 0L, new object[0] });
		}

		/// <summary>Logs in and waits for Home to settle; the menus' prefabs are then made ready (see PrepareMenus).</summary>
		protected void Login()
		{
			m_files.Put("database/database_00000000", FileServer.Bundle(("database_00000000.bytes", m_db.ToBytes())));
			OpenHomeMenus();
			RunUntil(() => !DyScene.Instance.IsChangeGroup, 30f, "the school's group");
			m_attending = true;
			PrepareMenus();
			Mark();
		}

		/// <summary>
		/// What the menus' prefabs hold beyond their scripts' fields: the views a screen takes from its own object, the
		/// ScrollRect around each list (whose item updates go to the view's OnUpdateItem).
		/// </summary>
		static void PrepareMenus()
		{
			AddViews(UIAssetManager.Type.CrystalChange, typeof(CryChngView), typeof(CryChngSkillPopup));
			foreach (UIAssetManager.Type type in Enum.GetValues(typeof(UIAssetManager.Type)))
			{
				GameObject prefab = Resources.Load<GameObject>(UIAssetManager.GetPrefabPath(type));
				if (prefab != null)
				{
					PutScrollsInScrollRects(prefab);
				}
			}
		}

		/// <summary>Adds views to a screen's prefab (scripts its code takes by GetComponent), with their layout views.</summary>
		static void AddViews(UIAssetManager.Type type, params Type[] views)
		{
			GameObject prefab = Resources.Load<GameObject>(UIAssetManager.GetPrefabPath(type));
			foreach (Type view in views)
			{
				if (prefab.GetComponent(view) == null)
				{
					Prefab.Wire(prefab.AddComponent(view), 6);
				}
			}
			BlankLayout.Fill(prefab.GetComponent<LanbeTix.Gfx.LayoutUGUIRuntime>());
			Prefab.FillLayouts(prefab);
		}

		/// <summary>A list part sits in a ScrollRect (its holder) whose content it is; its item updates go to the view.</summary>
		static void PutScrollsInScrollRects(GameObject prefab)
		{
			if (prefab.GetComponent<DragDropBox>() != null)
			{
				// A uGUI part (its script takes its RectTransform).
				prefab.AddComponent<RectTransform>();
			}
			List<Component> parts = new List<Component>();
			parts.AddRange(prefab.GetComponentsInChildren<UnlimitedScroll>(true));
			parts.AddRange(prefab.GetComponentsInChildren<UnuniformUnlimitedScroll>(true));
			parts.AddRange(prefab.GetComponentsInChildren<ScrollFocus>(true));
			foreach (Component part in parts)
			{
				bool inScroll = false;
				for (Transform t = part.transform; t != null; t = t.parent)
				{
					inScroll |= t.GetComponent<ScrollRect>() != null;
				}
				if (inScroll || part.transform.parent == null)
				{
					continue;
				}
				part.transform.parent.gameObject.AddComponent<ScrollRect>().content = (RectTransform)part.transform;
				if (part.GetComponent<LayoutElement>() == null)
				{
					part.gameObject.AddComponent<LayoutElement>();
				}
				FieldInfo onUpdate = part.GetType().GetField("onUpdateItem");
				for (Transform t = part.transform.parent; onUpdate != null && t != null; t = t.parent)
				{
					foreach (Component view in t.GetComponents<Component>())
					{
						if (view != null && view.GetType().GetMethod("OnUpdateItem") != null)
						{
							typeof(UnityEngine.Events.UnityEventBase).GetMethod("AddPersistentCall", BindingFlags.Instance | BindingFlags.NonPublic)
								.Invoke(onUpdate.GetValue(part), new object[] { view, "OnUpdateItem" });
							onUpdate = null;
							break;
						}
					}
				}
			}
		}

		/// <summary>Count uGUI child objects of the owner.</summary>
		static List<RectTransform> UIParts(Transform owner, string name, int count)
		{
			List<RectTransform> parts = new List<RectTransform>();
			for (int i = 0; i < count; i++)
			{
				parts.Add((RectTransform)UIPart(owner, name + "_" + i));
			}
			return parts;
		}

		/// <summary>A uGUI child object of the owner.</summary>
		static Transform UIPart(Transform owner, string name)
		{
			GameObject go = new GameObject(name, typeof(RectTransform));
			go.transform.SetParent(owner, false);
			return go.transform;
		}

		/// <summary>Logs in and opens the girls' list as the footer's STUDENT button does (the Student root hands over to it).</summary>
		protected StudentCharacterSelect OpenStudentList()
		{
			Login();
			DyScene.Instance.CommonMenu.OnClick_PlayableButton((int)CommonMenu.ePlayableButton.STUDENT);
			return WaitScreen<StudentCharacterSelect>(UIAssetManager.Type.StudentCharacterSelect);
		}

		/// <summary>Starts counting the actions sent from here.</summary>
		protected void Mark()
		{
			m_mark = m_server.requests.Count;
		}

		/// <summary>The actions sent since the last Mark.</summary>
		protected string Since()
		{
			return string.Join(",", m_server.requests.GetRange(m_mark, m_server.requests.Count - m_mark).ConvertAll(r => r.action));
		}

		/// <summary>The parameters of the last request of the action, as numbers.</summary>
		protected long[] Params(string action)
		{
			return Array.ConvertAll(m_server.requests.FindLast(r => r.action == action).parameters, Convert.ToInt64);
		}
	}
}
