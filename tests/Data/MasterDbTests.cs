using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Servers;
using LandeLor.Start;
using Xunit;

namespace LandeLor.Tests.Data
{
	/// <summary>Master DB load: the database bundle from the file server read by DbLoader into Database's tables.</summary>
	public class MasterDbTests : GameTest
	{
		/// <summary>A DB with a level-growth table (lv1 rate 0, lv2 rate 0.5), one character and one weapon.</summary>
		static byte[] MakeDb()
		{
			DbFile db = new DbFile();
			db.Pack(DbFile.LEVEL_GROW).Int(1);
			// Each level-growth row is an id followed by 21 values, all written as strings.
			for (int i = 0; i < 21; i++)
			{
				db.String("0");
			}
			db.Int(2);
			for (int i = 0; i < 21; i++)
			{
				db.String("0.5");
			}
			// DbCharacter: id, name, disc type, rate/min/max of hp, attack, defense, evasion, reload, precision, fov,
			// skill, initial weapon/costume/accessory/wing, bust, cloth, shot response, position, personality.
			db.Pack(DbFile.CHARACTER).Int(1).String("真白 あかり").Int(1).Int(1, 100, 300).Ints(18, 0).Int(7).Ints(4, 0).Ints(5, 0);
			// DbWeapon: id, name, group, type, type index, proc, bullet, fire SE, hit, lock-on, SP SE, SP program,
			// SP cut, 7x3 values, SP ratio, 3 criticals, attribute, skill, rarity, 6x3 status, 13 more.
			db.Pack(DbFile.WEAPON).Int(100001).String("Blaster").Short(2).Ints(4, 0).Byte(0xff, 1, 0, 0).Short(0, 0)
				.Ints(21, 0).Short(0).Ints(3, 0).Int(0, 0, 4).Ints(18, 0).Int(50).Ints(12, 0);
			return db.ToBytes();
		}

		[Fact]
		public void DownloadedDatabaseFillsTheTables()
		{
			using (FileServer files = new FileServer())
			{
				// Served under the path GetPath gives the Database type with index 0.
				files.Put("database/database_00000000", FileServer.Bundle(("database_00000000.bytes", MakeDb())));
				GameWorld.Start();
				Singleton<DbLoader>.Instance.BeginDownload();
				RunUntil(() => Singleton<DbLoader>.Instance.IsLoaded, 30f, "the master DB");

				Assert.True(Singleton<DbLoader>.Instance.IsValid);
				DbCharacter chara = Database.Instance.chara.GetDbData(0);
				Assert.Equal("真白 あかり", chara.character_name);
				Assert.Equal(7, chara.skill_id);
				// With an hp minimum of 100, a maximum of 300 and a level-2 rate of 0.5, this
				// gives 100 + 200 * 0.5 = 200.
				Assert.Equal(200f, Database.Instance.chara.GetLvData(0, 2).hp);
				DbWeapon weapon = Database.Instance.weapon.GetDbData(100001);
				Assert.Equal("Blaster", weapon.weapon_name);
				// The fire SE byte 0xff is read as a signed byte, -1.
				Assert.Equal((sbyte)-1, weapon.fireSE);
				// Rarity is the third of Int(0, 0, 4); max_lv is the 50 written after the 6x3
				// statuses.
				Assert.Equal(4, weapon.rarity);
				Assert.Equal(50, weapon.max_lv);
			}
		}

		[Theory]
		[InlineData(new byte[] { 0, 0 }, "")]
		[InlineData(new byte[] { 4, 0, 0x42, 0x30, 0x44, 0x30 }, "あい")]
		public void StringsAreAByteLengthAndUtf16(byte[] bytes, string text)
		{
			int pos = 0;
			Assert.Equal(text, DbLoader.GetString(bytes, ref pos));
			// The two length bytes are read too, so an empty string still advances pos by 2.
			Assert.Equal(bytes.Length, pos);
		}

		[Fact]
		public void FloatsAreReadFromTheirText()
		{
			// Length 8 bytes is four UTF-16 characters, "-1.5". The empty string that follows
			// reads as 0.
			byte[] bytes = { 8, 0, (byte)'-', 0, (byte)'1', 0, (byte)'.', 0, (byte)'5', 0, 0, 0 };
			int pos = 0;
			Assert.Equal(-1.5f, DbLoader.GetFloat(bytes, ref pos));
			Assert.Equal(0f, DbLoader.GetFloat(bytes, ref pos));
		}
	}
}
