using System;
using System.IO;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Game.Sh;
using LandeLor.Servers;
using LandeLor.Start;
using LandeLor.Tests.Data;
using UnityEngine;
using Xunit;

namespace LandeLor.Tests.Quests
{
	/// <summary>
	/// The shooting battle from the formation's sortie: the shooter scene built whole, its art the file server's
	/// placeholders (the girls, their weapon with its bullets, the enemy asset, the background). The girls clear the area,
	/// which the result reports; from the result's formation they sortie again, and retiring leads back to the Day scene.
	/// </summary>
	public class ShooterBattleTests : QuestTest
	{
		const int WEAPON = 100001;

		public ShooterBattleTests()
		{
			ServeSortie();
			Scenes.Register();
			// The shipped master DB with girls 0 to 2 (found by their place in the list), the handgun (bullet 0 of the
			// bullet list, 30 shots), the battle's settings (the defence line at z -3) and enemy 101 (life 1, kill sound 0).
			byte[] shipped = File.ReadAllBytes(Path.Combine(GameServer.shippedFolder, "files", "database", "database_00000000", "database_00000000.bytes"));
			DbFile db = new DbFile();
			for (int i = 0; i < DbFile.PACK_COUNT; i++)
			{
				db.Pack(i).Byte(shipped.AsSpan(BitConverter.ToInt32(shipped, 4 + i * 8), BitConverter.ToInt32(shipped, 8 + i * 8)).ToArray());
			}
			for (int id = 0; id < 3; id++)
			{
				db.Pack(DbFile.CHARACTER).Int(id).String("girl" + id).Int(1).Int(1, 100, 300).Int(1, 10, 30).Ints(15, 0).Int(0).Ints(4, 0).Ints(5, 0);
			}
			db.Pack(DbFile.WEAPON).Int(WEAPON).String("Blaster").Short(2).Int(1, 1, 0, 0).Byte(0xff, 1, 0, 0).Short(0, 0)
				.Ints(3, 30).Ints(3, 1000).Ints(3, 1000).Ints(3, 1000).Ints(3, 100).Ints(3, 0).Ints(3, 50).Short(0).Ints(3, 0).Int(0, 0, 4).Ints(18, 0).Int(50).Ints(12, 0);
			db.Pack(9).Int(0).String("bullet").Int(20, 1000, 100);
			db.Pack(17).Ints(10, 1000).Short(150, 0, 0).Byte(new byte[2 * 25]).Ints(44, 0).Int(-3, 0, 1000, 0, 100, 0);
			db.Pack(18).Int(101).String("enemy").Int(1, 10, 0, 0, 0, 100, 0, 0, 0, 100).Short(100, 100).Int(0).Byte(0, 0, 0, 0, 0, 0, 0, 0, 0).Int(0);
			m_files.Put("database/database_00000000", FileServer.Bundle(("database_00000000.bytes", db.ToBytes())));
			// The clear's report: player exp 120 of level 3, the clear reward item 5001; girl 1 gains 40 exp.
			m_server.On("battle/result", r => new object[]
			{
				50L, 120L, 3L, 0L, "N_01_001_N_0001_03", 5L, 15L, 0L, 1L, 0L, new object[] { new object[] { 1L, 40L, 140L, 10L, 0L } },
				new object[] { new object[] { 5001L, 1L, 1L } }, new object[0], new object[0], new object[0], 10L, 20L, 0L, 0L, new object[0],
			});
			// The girls know each other.
			m_server.On("closet/getCharacterRelation", r => new object[] { new object[]
			{ new object[] { 1L, new object[] { new object[] { 2L, 0L, 0L, 0L } } }, new object[] { 2L, new object[] { new object[] { 1L, 0L, 0L, 0L } } } } });
		}

		[Fact]
		public void TheSortieClearsTheBattleAndAfterARestartRetiringLeadsBackToDay()
		{
			Formation formation = OpenFormation(1, 2);
			// The girls carry the handgun (at its first level).
			foreach (int id in new[] { 1, 2 })
			{
				Database.Instance.chara.GetData_(id).status.equipWeaponID = WEAPON;
				Database.Instance.chara.GetData_(id).status.equipWeaponLv = 1;
			}
			formation.frmView.onClickDecide();
			RunUntil(() => ShScene.Instance != null && ShScene.Instance.inGame, 60f, "the battle");
			// The back girl shoots the enemy down: the area is cleared and reported. (The result's buttons take a touch once
			// its views have played, when the menus' touch layer is on again.)
			RunUntil(() => !ShScene.Instance.inGame, 60f, "the clear");
			Func<bool> touchable = () => (MenuTouchManager.Instance.touchFlags & (1 << 1)) != 0;
			Result result = WaitScreen<Result>(UIAssetManager.Type.Result);
			RunUntil(() => result.GetComponent<ResUsrView>().score > 0 && !result.GetComponent<ResUsrView>().isPlayingDemo && touchable(), 30f, "the result");
			Assert.Equal((long)Net.NetConst.ResultType.Win, Convert.ToInt64(Sent("battle/result")[0].parameters[1]));
			AssertNoErrors();

			// Once more from the result's formation; then retire from the pause menu.
			result.GetComponent<ResUsrView>().OnClick_Next();
			RunUntil(touchable, 30f, "the girls' results");
			result.GetComponent<ResChrView>().OnClick_Execute(ResChrViewBtnParts.ExecuteType.RestartQuest);
			WaitScreen<FormationSwitcher>(UIAssetManager.Type.Formation).GetComponent<Formation>().frmView.onClickDecide();
			RunUntil(() => ShScene.Instance.inGame, 60f, "the second battle");
			Engine.Run(60);
			ShUIPauseButton pause = ShUIController.Instance.pauseButton;
			pause.OnClickWithoutTouch();
			Engine.Run(5);
			pause.OnClick_Retire();
			Press(1, "the retire popup");
			RunUntil(() => Engine.activeScene == "Day" && DyScene.Instance != null && TransitionRoot.crnt != null && TransitionRoot.IsFinishChangeTransition(), 60f, "Day");
			AssertNoErrors();
		}
	}
}
