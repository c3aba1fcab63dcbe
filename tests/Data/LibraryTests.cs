/*
 * Tests three library pieces: DyUtility.ParseJson, UserData's save and load through one preference
 * key, and GameAssetManager.GetPath. The JSON test shows which value kinds survive parsing. The
 * UserData tests cover a round trip through PlayerPrefs, hand-written preference strings, and an
 * empty login. The path theory fixes one expected path for each mix of file type, index, subindex,
 * args and quality.
 */
using System.Collections.Generic;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using UnityEngine;
using Xunit;

namespace LandeLor.Tests.Data
{
	/// <summary>JSON (DyUtility.ParseJson), the local save (UserData.Save/Load) and the asset path rules.</summary>
	public class LibraryTests : GameTest
	{
		[Fact]
		public void JsonBecomesADictionaryOfItsSupportedValues()
		{
			Dictionary<string, object> json = DyUtility.ParseJson("{\"id\":3,\"name\":\"Akari\",\"rate\":1.5,\"list\":[1,2]}");

			// Whole numbers come back as int and numbers with a point as float; the array is
			// dropped rather than stored.
			Assert.Equal(3, json["id"]);
			Assert.Equal("Akari", json["name"]);
			Assert.Equal(1.5f, json["rate"]);
			Assert.False(json.ContainsKey("list"));
		}

		[Fact]
		public void SavedUserComesBackAfterARestart()
		{
			UserData user = ScriptableObject.CreateInstance<UserData>();
			user.loginID = "login-1";
			user.encryptedLoginID = "ZW5j";
			user.customerID = 12345;
			user.Save();
			// Reload runs the saved values through PlayerPrefs before a fresh instance loads them.
			PlayerPrefs.Reload();

			UserData loaded = ScriptableObject.CreateInstance<UserData>();
			loaded.Load();
			Assert.Equal("login-1", loaded.loginID);
			Assert.Equal("ZW5j", loaded.encryptedLoginID);
			Assert.Equal(12345L, loaded.customerID);
		}

		/// <summary>
		/// The saved form is "login - encrypted", optionally followed by " - customer". Four parts
		/// load as empty values and customer 0. With nothing saved, Load still replaces the old
		/// login with an empty string.
		/// </summary>
		[Theory]
		[InlineData(null, "", "", 0L)]
		[InlineData("a - b", "a", "b", 0L)]
		[InlineData("a - b - 9", "a", "b", 9L)]
		[InlineData("a - b - c - d", "", "", 0L)]
		public void SavedUserStringIsLoginEncryptedAndCustomer(string saved, string login, string encrypted, long customer)
		{
			if (saved != null)
			{
				LanbeTix.Platform.InitializePreference("majigirl");
				LanbeTix.Platform.SavePreference("UserInfo_Pro", saved);
			}
			UserData user = ScriptableObject.CreateInstance<UserData>();
			user.loginID = "old";
			user.Load();

			Assert.Equal(login, user.loginID);
			Assert.Equal(encrypted, user.encryptedLoginID);
			Assert.Equal(customer, user.customerID);
		}

		[Fact]
		public void UserWithoutLoginIsNotSaved()
		{
			UserData user = ScriptableObject.CreateInstance<UserData>();
			user.loginID = string.Empty;
			user.Save();

			// An empty loginID leaves the UserInfo_Pro key unwritten.
			Assert.False(PlayerPrefs.HasKey("UserInfo_Pro"));
		}

		/// <summary>
		/// Quality 0 takes the h folder and 1 the l folder. Only the mesh path at quality 0 gets
		/// the _m_4 suffix from its args. Quest index 0 uses n/nh with a fifth arg, and index 4
		/// uses e. Numbers are zero-padded to four or eight digits.
		/// </summary>
		[Theory]
		[InlineData(GameAssetManager.FileType.BG_Battle, 12, 0, null, 0, "bg_battle/0012")]
		[InlineData(GameAssetManager.FileType.CharaHead, 3, 7, null, 1, "chara/l/hd/ch0003_h0007")]
		[InlineData(GameAssetManager.FileType.CharaCostumeMesh, 3, 2, new[] { 1, 4 }, 0, "chara/h/csm/ch0003_c0002_m_4")]
		[InlineData(GameAssetManager.FileType.CharaCostumeMesh, 3, 2, new[] { 1, 4 }, 1, "chara/l/csm/ch0003_c0002")]
		[InlineData(GameAssetManager.FileType.EventShortEvent, 1234, -1, null, 0, "event/shortevent/00001234")]
		[InlineData(GameAssetManager.FileType.EventMeeting, 1234, 5, null, 0, "event/meeting/00001234_ch0005")]
		[InlineData(GameAssetManager.FileType.Quest, 0, 0, new[] { 1, 2, 3, 4, 2 }, 0, "quest/n/nh_01_002_0003_04")]
		[InlineData(GameAssetManager.FileType.Quest, 4, 0, new[] { 1, 2, 3, 4 }, 0, "quest/e/e_01_002_0003_04")]
		[InlineData(GameAssetManager.FileType.Message, 3, 0, null, 0, "message/message_day_event_jp_00000000")]
		[InlineData(GameAssetManager.FileType.Database, 0, 0, null, 0, "database/database_00000000")]
		public void AssetPathsFollowTheirTypeRules(GameAssetManager.FileType type, int index, int subindex, int[] args, int quality, string path)
		{
			GameAssetManager assets = new GameObject("GameAssetManager").AddComponent<GameAssetManager>();

			// GetPath is called on a fresh component with nothing loaded.
			Assert.Equal(path, assets.GetPath(type, index, subindex, args, (GameAssetManager.AssetQuality)quality));
		}
	}
}
