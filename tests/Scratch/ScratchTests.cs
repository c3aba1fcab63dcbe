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
		[Fact]
		public void Home()
		{
			SaveAccount("login-9", 9);
			ServeAccount("Akari");
			m_server.On("event/getEvent", r => new object[] { new object[0], new object[0], new object[0] });
			m_server.On("school/getSchoolStatus", r => new object[] { 1L, 0L, new object[0], new object[0], new object[0] });
			m_server.On("school/getEvent", r => new object[] { 0L, "", 0L, 0L, 0L, new object[0] });
			m_server.On("bonus/loginBonusExist", r => new object[] { 0L, 0L, 0L, 0L, new object[0], new object[0] });
			m_server.On("bonus/campaignLoginBonusExist", r => new object[] { new object[0] });
			m_server.On("event/getEventList", r => new object[] { new object[0] });
			m_server.On("mission/updateMission", r => new object[0]);
			var db = new LandeLor.Tests.Data.DbFile();
			db.Pack(2).Int(10000100, 0, int.MaxValue, 0, 0, 0, 2, 0).String("").String("").String("学代").String("").String("").String("").Int(0, 0, 0);
			m_files.Put("database/database_00000000", LandeLor.Tests.Data.FileServer.Bundle(("database_00000000", db.ToBytes())));
			Title title = OpenTitle();
			title.GetComponent<TtlView>().OnClick_Start();
			try { RunUntil(() => TransitionRoot.crnt != null && TransitionRoot.crnt.transitionName == UIAssetManager.Type.Home, 20, "home"); }
			finally { o.WriteLine(LogText()); o.WriteLine("crnt=" + TransitionRoot.crnt?.name);
			foreach (var g in DyScene.Instance.GroupSetting.GroupList) o.WriteLine("group ev=" + g.EventID + " grp=" + g.EventGroup + " place=" + g.Place + " members=" + string.Join(",", g.Member) + " normal=" + g.IsNormalTalk);
			o.WriteLine("sel=" + DyScene.Instance.SelectGroup + " time=" + Database.Instance.school.currentTime); }
		}
	}
}
