using System;
using System.Reflection;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Tests.Data;
using LandeLor.Tests.Start;
using UnityEngine;
using UnityEngine.UI;

namespace LandeLor.Tests.Quests
{
	/// <summary>
	/// Base of the quest, battle and shop screen tests: an account that logs in to Home (a morning normal talk, no
	/// salary, no login bonus), then the screen under test opened as the user opens it.
	/// </summary>
	public abstract class QuestTest : StartTest
	{
		/// <summary>The master DB pack of the school event settings (DbLoader's PACK_ID.EVENT_SETTING).</summary>
		const int EVENT_SETTING = 2;

		protected QuestTest()
		{
			DbFile db = new DbFile();
			db.Pack(EVENT_SETTING).Int(10000100, 0, int.MaxValue, 0, (int)DyConst.eTime.MORNING, (int)DyConst.ePlace.CLASS_ROOM, 2, 0)
				.String("").String("").String("学代").String("").String("").String("").Int(0, 0, 0);
			m_files.Put("database/database_00000000", FileServer.Bundle(("database_00000000", db.ToBytes())));
			ServeAccount("Akari");
			m_server.On("event/getEvent", r => new object[] { new object[0], new object[0], new object[0] });
			m_server.On("school/getEvent", r => new object[] { 0L, "", 0L, 0L, 0L, new object[0] });
			m_server.On("school/getSchoolStatus", r => new object[] { 1L, 0L, new object[0], new object[0], new object[0] });
			m_server.On("bonus/loginBonusExist", r => new object[] { 0L, 0L, 0L, 3L, new object[0], new object[0] });
			m_server.On("bonus/campaignLoginBonusExist", r => new object[] { new object[0] });
			m_server.On("event/getEventList", r => new object[] { new object[0] });
			m_server.On("mission/updateMission", r => new object[0]);
		}

		/// <summary>The quest list: one normal story chapter and one character quest chapter; no event quests.</summary>
		protected void ServeQuests()
		{
			m_server.On("battle/getQuest", r => new object[] { new object[]
			{
				new object[] { "N", 1L, "", 0L, 0L, "", 0L, 1L },
				new object[] { "C", 2L, "", 0L, 0L, "", 0L, 1L },
			} });
			m_server.On("event/getEventQuest", r => new object[] { new object[0], new object[0] });
			ListOf<QstSelView>("m_scroll");
		}

		/// <summary>Logs in and opens the quest select as Home's START does.</summary>
		protected QuestSelect OpenQuestSelect()
		{
			OpenHome();
			DyScene.Instance.MenuTransition(UIAssetManager.Type.QuestSelect);
			return WaitScreen<QuestSelect>(UIAssetManager.Type.QuestSelect);
		}

		/// <summary>
		/// An area of battle/getStage: index, cleared, unlocked, rank, high score, best time, reward flags, cut scenes
		/// (none), reward lists (clear reward: the item), new, unlock level, type, difficulty value, unlock EP.
		/// </summary>
		protected static object[] Area(long index, bool cleared, long rewardItem = 0)
		{
			object[] rewards = rewardItem > 0 ? new object[] { new object[] { rewardItem, 1L } } : new object[0];
			return new object[] { index, cleared ? 1L : 0L, 1L, 0L, 0L, 0L, 0L, 0L, 0L, -1L, -1L, rewards, new object[0], new object[0], new object[0], new object[0], 0L, 1L, 0L, 1L, 0L };
		}

		/// <summary>A stage of battle/getStage with the areas on the normal difficulty.</summary>
		protected static object[] Stage(long index, params object[] areas)
		{
			return new object[] { index, new object[] { new object[] { "N", "", areas, 0L, 0L } } };
		}

		/// <summary>
		/// The view's list as its prefab holds it: the scroll (UnuniformUnlimitedScroll) on the content of a ScrollRect,
		/// reporting its items to the view's OnUpdateItem (the persistent call the prefab sets), with the item prefab of
		/// each item id where the item has a UI type. Call before the app starts (GameWorld builds the UI).
		/// </summary>
		protected static void ListOf<TView>(string field, params (int id, UIAssetManager.Type asset)[] items) where TView : Component
		{
			ListOf<TView, UnuniformUnlimitedScroll>(field, items);
		}

		/// <summary>The view's list as its prefab holds it, with a scroll of the type (UnlimitedScroll or UnuniformUnlimitedScroll).</summary>
		protected static void ListOf<TView, TScroll>(string field, params (int id, UIAssetManager.Type asset)[] items) where TView : Component where TScroll : Component
		{
			Prefab.overrides[typeof(TView).Name + "." + field] = owner =>
			{
				GameObject frame = new GameObject(field, typeof(RectTransform));
				frame.transform.SetParent(owner, false);
				ScrollRect rect = frame.AddComponent<ScrollRect>();
				GameObject content = new GameObject("content", typeof(RectTransform));
				content.transform.SetParent(frame.transform, false);
				content.AddComponent<LayoutElement>();
				TScroll scroll = content.AddComponent<TScroll>();
				rect.content = (RectTransform)content.transform;
				System.Collections.Generic.List<ScrollItemData> bases = (System.Collections.Generic.List<ScrollItemData>)typeof(TScroll)
					.GetField("m_itemBaseList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(scroll);
				foreach ((int id, UIAssetManager.Type asset) item in items)
				{
					bases.Add(new ScrollItemData { id = item.id, assetID = item.asset, itemNum = 4 });
				}
				if (typeof(TView).GetMethod("OnUpdateItem", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null)
				{
					object onUpdate = typeof(TScroll).GetField("onUpdateItem").GetValue(scroll);
					typeof(UnityEngine.Events.UnityEventBase).GetMethod("AddPersistentCall", BindingFlags.Instance | BindingFlags.NonPublic)
						.Invoke(onUpdate, new object[] { owner.GetComponent<TView>(), "OnUpdateItem" });
				}
				return scroll;
			};
		}

		/// <summary>A list area of the view as its prefab holds it: a LayoutUGUIScrollSupport on a ScrollRect with its content.</summary>
		protected static void ScrollSupportOf<TView>(string field) where TView : Component
		{
			Prefab.overrides[typeof(TView).Name + "." + field] = owner =>
			{
				GameObject frame = new GameObject(field, typeof(RectTransform));
				frame.transform.SetParent(owner, false);
				ScrollRect rect = frame.AddComponent<ScrollRect>();
				GameObject content = new GameObject("content", typeof(RectTransform));
				content.transform.SetParent(frame.transform, false);
				rect.content = (RectTransform)content.transform;
				return frame.AddComponent<LanbeTix.Gfx.LayoutUGUIScrollSupport>();
			};
		}

		/// <summary>Calls a private method of the object (a view's callback that its pressed button or item calls).</summary>
		protected static object Call(object target, string method, params object[] args)
		{
			return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
		}

		/// <summary>Waits for the system popup to stand open, presses its button (0: left or only, 1: right) and waits until it closed.</summary>
		protected PopupWindow Press(int button, string what = "a popup")
		{
			PopupWindow popup = GameManager.Instance.systemPopup;
			FieldInfo update = typeof(PopupWindow).GetField("mUpdate", BindingFlags.Instance | BindingFlags.NonPublic);
			RunUntil(() => popup.visible && update.GetValue(popup) is Delegate d && d.Method.Name == "Update_Stay", 30f, what);
			Call(popup, "OnClick", button);
			RunUntil(() => !popup.visible, 30f, what + " to close");
			return popup;
		}

		/// <summary>Logs in and waits until Home has come in.</summary>
		protected void OpenHome()
		{
			SaveAccount("login-9", 9);
			Title title = OpenTitle();
			title.GetComponent<TtlView>().OnClick_Start();
			RunUntil(() => TransitionRoot.crnt != null && TransitionRoot.crnt.transitionName == UIAssetManager.Type.Home
				&& TransitionRoot.IsFinishChangeTransition(), 30f, "Home");
		}

		/// <summary>Waits until the screen is the current one and its entry has finished.</summary>
		protected T WaitScreen<T>(UIAssetManager.Type type) where T : TransitionRoot
		{
			RunUntil(() => TransitionRoot.crnt != null && TransitionRoot.crnt.transitionName == type && TransitionRoot.IsFinishChangeTransition()
				&& !TransitionRoot.crnt.IsExecTransition, 30f, type.ToString());
			return (T)TransitionRoot.crnt;
		}

		/// <summary>What the game logged, and where its coroutines wait (the innermost routine of each, with its state).</summary>
		protected override string LogText()
		{
			return base.LogText() + "\ncoroutines:\n" + Coroutines();
		}

		static string Coroutines()
		{
			const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public;
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			System.Collections.IEnumerable behaviours = (System.Collections.IEnumerable)typeof(UnityEngine.Engine).GetField("s_behaviours", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
			foreach (UnityEngine.MonoBehaviour mb in behaviours)
			{
				System.Collections.IEnumerable list = (System.Collections.IEnumerable)typeof(UnityEngine.MonoBehaviour).GetField("m_coroutines", flags).GetValue(mb);
				foreach (object co in list)
				{
					System.Collections.IEnumerable stack = (System.Collections.IEnumerable)co.GetType().GetField("m_stack", flags).GetValue(co);
					System.Collections.Generic.List<string> frames = new System.Collections.Generic.List<string>();
					foreach (object e in stack)
					{
						System.Reflection.FieldInfo state = e.GetType().GetField("<>1__state", flags);
						frames.Add(e.GetType().Name + (state != null ? "@" + state.GetValue(e) : ""));
					}
					sb.Append("  ").Append(mb.GetType().Name).Append(": ").Append(string.Join(" < ", frames)).Append('\n');
				}
			}
			return sb.ToString();
		}

		/// <summary>The requests of the action, in order.</summary>
		protected System.Collections.Generic.List<GameServer.Request> Sent(string action)
		{
			return m_server.requests.FindAll(r => r.action == action);
		}

		/// <summary>The actions sent after the first n requests.</summary>
		protected string ActionsSince(int n)
		{
			return string.Join(",", m_server.requests.GetRange(n, m_server.requests.Count - n).ConvertAll(r => r.action));
		}
	}
}
