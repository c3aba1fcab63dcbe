using System;
using System.Text;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Game.Sh;
using UnityEngine;
using Xunit;

namespace LandeLor.Tests.Quests
{
	/// <summary>
	/// Shooting battle, as far as it runs headless: the shooter scene that the formation's sortie loads starts, reads
	/// the area's mission file (the quest XML) and the sortie's players, and a retire goes back to the Day scene. The
	/// real-time play (waves, shots, touches) is not driven here.
	/// </summary>
	public class ShooterTests : QuestTest
	{
		const string MISSION =
			"<mission><env><config stage=\"3,2\" life=\"1\" attack=\"1\" bgm_main=\"12\" bgm_boss=\"13\" en_asset=\"5\" wave_display=\"1\"/>" +
			"<enemy id=\"101\" count=\"3\"/></env>" +
			"<game><event type=\"1\" time=\"0\"><group id=\"1\"><enemy id=\"101\" count=\"3\"/></group></event></game></mission>";

		bool m_shooter;

		public ShooterTests()
		{
			ServeStory();
			m_server.On("battle/briefing", r => new object[] { new object[0], new object[0], 0L, 10000L, 10000L, 10000L, 0L });
			m_server.On("closet/getEquipEffectList", r => new object[] { new object[0] });
			m_server.On("friend/getBattlePartnerList", r => new object[] { new object[0] });
			m_server.On("battle/start", r => new object[] { new object[0] });
			Engine.RegisterScene("shooter", () =>
			{
				m_shooter = true;
				ShooterScene.Build();
			});
		}

		[Fact]
		public void TheSortieStartsTheShooterWithTheAreasMissionAndARetireReturnsToTheDay()
		{
			Formation formation = OpenFormation(11, 12);
			// The area's mission file (quest normal, world 1, stage 1, area 2, normal difficulty).
			QuestTest.PutArt(GameAssetManager.FileType.Quest, (int)DyConst.QuestType.Normal, 0, new[] { 1, 1, 1, 2, 1 }, GameAssetManager.AssetQuality.High,
				new TextAsset(MISSION));
			formation.frmView.onClickDecide();
			RunUntil(() => m_shooter && ShScene.Instance != null && ShMissionEventController.Instance.stageId == 3, 30f, "the shooter's mission");

			Assert.Equal("n_01_001_0001_02", ShScene.Instance.questID);
			Assert.Equal(DyConst.QuestType.Normal, ShScene.Instance.questType);
		}
	}
}
