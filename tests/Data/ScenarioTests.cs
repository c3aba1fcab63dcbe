using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Servers;
using LandeLor.Start;
using UnityEngine;
using Xunit;

namespace LandeLor.Tests.Data
{
	/// <summary>
	/// The day scenario (event script): an event bundle loaded by GameAssetManager into DyEventScheduler, whose script
	/// (DbEventScript records) becomes sections of commands made by reflection.
	/// </summary>
	public class ScenarioTests : GameTest
	{
		/// <summary>
		/// The bundle path below, event/shortevent/62000100_ch0000, is built from this ID.
		/// </summary>
		const int EVENT_ID = 62000100;

		/// <summary>
		/// Loads the event bundle as DyEventScheduler's load does for one event (a script slot, then the bundle with
		/// LoadedData as the loaded callback); the rest of the load wants the Day scene.
		/// </summary>
		DyEventScheduler LoadEvent()
		{
			DyEventScheduler es = new GameObject("DyEventScheduler").AddComponent<DyEventScheduler>();
			es.Setting(new DyGroupSetting.GroupState { Place = DyConst.ePlace.NONE }, null, true);
			// m_scriptData is private. One element is added so the loaded script has a slot, and
			// CreateInstance with true allows the element's non-public constructor.
			FieldInfo slots = typeof(DyEventScheduler).GetField("m_scriptData", BindingFlags.Instance | BindingFlags.NonPublic);
			((IList)slots.GetValue(es)).Add(System.Activator.CreateInstance(slots.FieldType.GetGenericArguments()[0], true));
			MethodInfo loaded = typeof(DyEventScheduler).GetMethod("LoadedData", BindingFlags.Instance | BindingFlags.NonPublic);
			GameAssetManager assets = GameAssetManager.Instance;
			// LoadedData is private and yields an IEnumerator, so it is invoked by reflection and
			// its result is cast.
			assets.loadedCallback = objs => (IEnumerator)loaded.Invoke(es, new object[] { objs });
			assets.Load(GameAssetManager.FileType.EventShortEvent, EVENT_ID);
			RunUntil(() => !assets.isLoading, 30f, "the event bundle");
			return es;
		}

		[Fact]
		public void EventScriptBecomesSectionsOfCommands()
		{
			using (FileServer files = new FileServer())
			{
				// Commands before the first Section form the unnamed section "", so
				// IsExistSectionInMainScript("") holds. The asserts expect A, with only gauge
				// moves, to be immediate, and B, with a wait, not to be.
				byte[] script = TestArt.Script(
					"MoveGauge", "2",
					"Section", "A", "MoveGauge", "1.5", "MoveGauge", "-0.5",
					"Section", "B", "WaitSecond", "1");
				byte[] message = Encoding.UTF8.GetBytes("msg_000\tおはよう\n");
				files.Put("event/shortevent/62000100_ch0000", FileServer.Bundle(("script.bytes", script), ("message.bytes", message)));
				GameWorld.Start();
				DyEventScheduler es = LoadEvent();

				Assert.True(es.IsExistSectionInMainScript(""));
				Assert.True(es.IsExistSectionInMainScript("B"));
				Assert.False(es.IsExistSectionInMainScript("C"));
				Assert.True(es.IsImmediateSectionInMainScript("A"));
				Assert.False(es.IsImmediateSectionInMainScript("B"));
				List<float> gauge = new List<float>();
				es.GaugeCallback = gauge.Add;
				es.ImmediateExecuteInMainScript("A");
				// Only A's two moves are reported, in order. The 2 from the unnamed section is
				// not.
				Assert.Equal(new[] { 1.5f, -0.5f }, gauge);
				// message.bytes is key, tab, text. The entry is read back under the sheet
				// "event00".
				Assert.Equal("おはよう", Singleton<MessageManager>.Instance.GetMessage("event00", "msg_000"));
			}
		}
	}
}
