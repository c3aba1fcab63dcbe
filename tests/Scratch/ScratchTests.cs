using System.Linq;
using LanbeTix;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Tests.Start;
using LandeLor.Tests.Data;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace LandeLor.Tests.Scratch
{
	public class ScratchTests : StartTest
	{
		readonly ITestOutputHelper o;
		public ScratchTests(ITestOutputHelper o) { this.o = o; }
		static int CoCount(MonoBehaviour mb) { var f = typeof(MonoBehaviour).GetField("m_coroutines", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance); return ((System.Collections.ICollection)f.GetValue(mb)).Count; }
		[Fact]
		public void Home()
		{
			DbFile db = new DbFile();
			db.Pack(2).Int(10000100, 0, int.MaxValue, 0, 0, 0, 2, 0).String("").String("").String("学代").String("").String("").String("").Int(0, 0, 0);
			m_files.Put("database/database_00000000", FileServer.Bundle(("database_00000000", db.ToBytes())));
			ServeAccount("Akari");
			m_server.On("event/getEvent", r => new object[] { new object[0], new object[0], new object[0] });
			m_server.On("school/getEvent", r => new object[] { 0L, "", 0L, 0L, 0L, new object[0] });
			m_server.On("bonus/campaignLoginBonusExist", r => new object[] { new object[0] });
			m_server.On("event/getEventList", r => new object[] { new object[0] });
			m_server.On("mission/updateMission", r => new object[0]);
			m_server.On("school/getSchoolStatus", r => new object[] { 1L, 0L, new object[0], new object[0], new object[0] });
			m_server.On("bonus/loginBonusExist", r => new object[] { 0L, 0L, 0L, 3L, new object[0], new object[0] });
			SaveAccount("login-9", 9);
			Title title = OpenTitle();
			GameWorld.PutPlace(DyConst.ePlace.CLASS_ROOM);
			GameWorld.PutNormalTalk(10000100, DyConst.ePlace.CLASS_ROOM);
			title.GetComponent<TtlView>().OnClick_Start();
			var objs = (System.Collections.Generic.List<GameObject>)typeof(Engine).GetField("s_gameObjects", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Static).GetValue(null);
			for (int f = 0; f < 3000; f++)
			{
				Engine.Tick();
				System.Threading.Thread.Sleep(1);
				if (TransitionRoot.crnt != null && TransitionRoot.crnt is HomeScene && f % 5 == 0 && f < 700) o.WriteLine("f" + f + " homeco=" + CoCount(TransitionRoot.crnt) + " dyco=" + CoCount(DyScene.Instance) + " cg=" + DyScene.Instance.IsChangeGroup + " active=" + TransitionRoot.crnt.gameObject.activeInHierarchy + " trans=" + TransitionRoot.crnt.IsTransition + " fade=" + DyScene.Instance.CommonMenu?.IsFading);
				if (f % 100 == 0 || objs.Count > 200000)
				{
					o.WriteLine("frame " + f + " objs=" + objs.Count + " mem=" + System.GC.GetTotalMemory(false) / 1000000 + " crnt=" + (object.ReferenceEquals(TransitionRoot.crnt, null) ? "null" : TransitionRoot.crnt.GetType().Name + "/" + TransitionRoot.crnt.transitionName + " alive=" + (TransitionRoot.crnt != null) + " ready=" + TransitionRoot.crnt.IsReady + " trans=" + TransitionRoot.crnt.IsTransition));
					if (objs.Count > 200000 || System.GC.GetTotalMemory(false) > 3000000000L)
					{
						foreach (var g in objs.GroupBy(x => x.name).OrderByDescending(x => x.Count()).Take(10)) o.WriteLine(g.Key + " " + g.Count());
						break;
					}
				}
			}
			o.WriteLine(LogText());
			o.WriteLine("finish=" + TransitionRoot.IsFinishChangeTransition() + " changeGroup=" + DyScene.Instance.IsChangeGroup + " commonMenu=" + (DyScene.Instance.CommonMenu != null) + " fading=" + DyScene.Instance.CommonMenu.IsFading + " flower=" + DyScene.Instance.FlowerMenu.IsLoading + " script=" + DyScene.Instance.TalkManager.IsLoadingScript() + " gam=" + GameAssetManager.Instance.isLoading + " finishing=" + DyScene.Instance.TalkManager.Scheduler.IsFinishing + " dyco=" + CoCount(DyScene.Instance) + " homeco=" + CoCount(TransitionRoot.crnt) + " tmco=" + CoCount(DyScene.Instance.TalkManager) + " schco=" + CoCount(DyScene.Instance.TalkManager.Scheduler) + " files=" + string.Join(",", m_files.requests));
		}
	}
}
