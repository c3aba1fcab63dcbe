/*
 * Tests that ShMissionEventController.Setup reads a mission XML into stage settings, wave count,
 * boss and enemy allocation. The XML is given either as plain text or as the binary form the file
 * server's encoder makes with a fixed four-byte key. ShooterWorld.Start first builds the scene
 * objects that Setup reaches, and only then is the controller instance taken.
 */
using System.Collections.Generic;
using System.Text;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Sh;
using LandeLor.Servers;
using Xunit;

namespace LandeLor.Tests.Data
{
	/// <summary>The shooter's mission file (XML, plain or obfuscated) read by ShMissionEventController.Setup.</summary>
	public class ShooterMissionTests : GameTest
	{
		/// <summary>
		/// From the asserts: stage "3,2" gives stageId 3 and stageGimmickId 2, and demo_mid gives
		/// intermediateDemoId. wave_display 1 gives RightQuestion, defence_mode 1 gives true, and
		/// boss_demo_end 0 gives false. Two of the three events have type 1, and totalWaves is 2.
		/// </summary>
		const string MISSION =
			"<mission>\n" +
			" <env>\n" +
			"  <config stage=\"3,2\" life=\"1.5\" attack=\"2\" bgm_main=\"12\" bgm_boss=\"13\" en_asset=\"5\" wave_display=\"1\"" +
			" defence_mode=\"1\" school_endurance=\"500\" boss_demo_end=\"0\" demo_mid=\"4\"/>\n" +
			"  <enemy id=\"101\" count=\"3\"/>\n" +
			"  <enemy id=\"10001\" count=\"1\"/>\n" +
			" </env>\n" +
			" <game>\n" +
			"  <event type=\"1\" time=\"0\"><group id=\"1\"><enemy id=\"101\" count=\"3\"/></group></event>\n" +
			"  <event type=\"0\" time=\"2\" action=\"1\"/>\n" +
			"  <event type=\"1\" time=\"5\"><group id=\"2\"><enemy id=\"10001\"/></group></event>\n" +
			" </game>\n" +
			"</mission>\n";

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void MissionFileSetsUpWavesBossAndStage(bool isBin)
		{
			ShooterWorld.Start();
			byte[] bytes = Encoding.UTF8.GetBytes(MISSION);
			if (isBin)
			{
				// For the binary case the encoded bytes are passed with isBin true, so Setup has
				// to decode them first.
				bytes = FileServer.Obfuscate(bytes, new byte[] { 0xa5, 0x01, 0x7f, 0xc3 });
			}
			ShMissionEventController mission = ShMissionEventController.Instance;
			mission.Setup(bytes, isBin);

			Assert.Equal(2, mission.totalWaves);
			Assert.Equal(3, mission.stageId);
			Assert.Equal(2, mission.stageGimmickId);
			Assert.Equal(4, mission.intermediateDemoId);
			Assert.Equal(12, mission.mainBgmId);
			Assert.Equal(5, mission.enemyAssetId);
			Assert.Equal(ShMissionEventGenerator.WaveDisplayType.RightQuestion, mission.waveDisplayType);
			Assert.True(mission.isDefenceMode);
			Assert.Equal(500, mission.schoolEndurance);
			Assert.False(mission.existBossDemoEnd);
			Assert.True(mission.existBoss);
			// Enemy 10001 is read as the boss.
			Assert.Equal(10001, mission.bossId);
			List<int> alloc = new List<int>();
			// Each entry is packed as id * 10 + count, so 101 with 3 gives 1013 and 10001 with 1
			// gives 100011, in env order.
			mission.ForEachAllocData(a => alloc.Add(a.id * 10 + a.count));
			Assert.Equal(new[] { 1013, 100011 }, alloc);
		}
	}
}
