using System;
using System.Reflection;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Servers;
using LandeLor.Tests.Data;
using LandeLor.Tests.Start;

namespace LandeLor.Tests.Quests
{
	/// <summary>
	/// Base of the quest, battle and shop screen tests: an account that logs in to Home (HomeTest), then the screen
	/// under test opened as the user opens it.
	/// </summary>
	public abstract class QuestTest : HomeTest
	{
		/// <summary>The quest list: one normal story chapter and one character quest chapter; no event quests.</summary>
		protected void ServeQuests()
		{
			m_server.On("battle/getQuest", r => new object[] { new object[]
			{
				new object[] { "N", 1L, "", 0L, 0L, "", 0L, 1L },
				new object[] { "C", 2L, "", 0L, 0L, "", 0L, 1L },
			} });
			m_server.On("event/getEventQuest", r => new object[] { new object[0], new object[0] });
		}

		/// <summary>
		/// The account's girls (ids, level 10, no equipment, no skills), all present and well, in team 1 (the first girl
		/// leads at the centre): closet/getCharacterList, closet/getCharacterConditionList, formation/getTeamList.
		/// </summary>
		protected void ServeGirls(params long[] ids)
		{
			m_server.On("closet/getCharacterList", r => Array.ConvertAll(new object[] { 0 }, x => (object)Array.ConvertAll(ids, id => (object)new object[]
			{
				id, 10L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, new object[0], 0L, 0L, 0L, 0L,
			})));
			m_server.On("closet/getCharacterConditionList", r => new object[] { Array.ConvertAll(ids, id => (object)new object[]
			{
				id, (long)DyConst.Condition.Normal, 0L, (long)DyConst.AttendanceType.Career, new object[0], 0L, 0L, 0L,
			}), new object[0] });
			long[] team = { -1, -1, -1, -1, -1 };
			for (int i = 0; i < ids.Length && i < 5; i++)
			{
				team[(2 + i) % 5] = ids[i];
			}
			m_server.On("formation/getTeamList", r => new object[] { new object[]
			{
				new object[] { 1L, 2L, team[0], team[1], team[2], team[3], team[4], "team", 0L, 0L, 0L, 0L, 0L, 0L, 0L },
			}, new object[0], new object[0] });
		}

		/// <summary>
		/// The way to a sortie of the story's area: the story, a briefing (AP 10000 of 10000), no equipment effects, no
		/// battle partners, and battle/start.
		/// </summary>
		protected void ServeSortie()
		{
			ServeStory();
			m_server.On("battle/briefing", r => new object[] { new object[0], new object[0], 0L, 10000L, 10000L, 10000L, 0L });
			m_server.On("closet/getEquipEffectList", r => new object[] { new object[0] });
			m_server.On("friend/getBattlePartnerList", r => new object[] { new object[0] });
			m_server.On("battle/start", r => new object[] { new object[0] });
		}

		/// <summary>The story's first world, stage 1 with two areas (the first cleared), for the way to the formation.</summary>
		protected void ServeStory()
		{
			ServeQuests();
			m_server.On("battle/getWorld", r => new object[] { 0L, new object[] { new object[] { 1L, 1L } } });
			m_server.On("battle/getStage", r => new object[] { new object[] { Stage(1, Area(1, true, 5001), Area(2, false)) } });
		}

		/// <summary>The story's area that OpenFormation goes to.</summary>
		protected int m_area = 2;

		/// <summary>The story's row that OpenFormation chooses in the quest select.</summary>
		protected int m_quest = 1;

		/// <summary>
		/// Logs in and goes to the formation of the story's area (quest select, world 1, stage 1, area m_area) with the girls
		/// (they join after the login, whose first load would fetch their art).
		/// </summary>
		protected Formation OpenFormation(params long[] girls)
		{
			QuestSelect quests = OpenQuestSelect();
			ServeGirls(girls);
			Call(quests.GetComponent<QstSelView>(), "OnClick_Quest", (int)DyConst.QuestType.Normal, m_quest);
			StgSelView view = WaitScreen<StageSelect>(UIAssetManager.Type.StageSelect).GetComponent<StgSelView>();
			view.OnClick_World(1);
			RunUntil(() => view.currentMode == StgSelConst.Mode.StageSelect && !view.isRebuilding && !view.isPlayTransition, 30f, "the stages");
			view.OnClick_Stage(1);
			RunUntil(() => !view.isOpenOrCloseArea, 30f, "the areas");
			view.OnClick_Area(m_area);
			return WaitScreen<FormationSwitcher>(UIAssetManager.Type.Formation).GetComponent<Formation>();
		}

		/// <summary>Logs in and opens the quest select as Home's START does.</summary>
		protected QuestSelect OpenQuestSelect()
		{
			OpenHome();
			// The footer's START.
			DyScene.Instance.CommonMenu.OnClick_HomeOnlyButton(0);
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
			// Closed, or closed and opening again (the next popup, which the game opens in the frame the last one closes).
			RunUntil(() => !popup.visible || update.GetValue(popup) is Delegate o && o.Method.Name == "Update_Open", 30f, what + " to close");
			return popup;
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
			GameAssetManager gam = GameAssetManager.Instance;
			string assets = gam != null ? "\nasset loading: " + gam.isLoading + " " + GameAssetManager.assetPath : "";
			TransitionRoot crnt = TransitionRoot.crnt;
			string screen = "\nscreen: " + (crnt == null ? "none" : crnt.transitionName + " (next " + crnt.nextTransition + ", in transition " + crnt.IsTransition + ")");
			return base.LogText() + assets + screen + "\ncoroutines:\n" + Coroutines();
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
