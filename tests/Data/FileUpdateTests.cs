/*
 * Tests FileUpdateManager against a local FileServer: it fetches CSV file lists, maps base names
 * to their real versioned names, and installs listed files into persistent storage. Each test
 * makes a manager on a new GameObject and puts lists and payloads on the server. It then runs
 * frames with RunUntil until IsExecuting goes false. The base list is loaded by LoadFileInfo with
 * a version number, and the start list by Install. The tests check GetRealFileName's result and
 * out name, the install counters and failure flag, and the files written under
 * persistentDataPath/storage.
 */
using System.IO;
using System.Text;
using LandeLor.Game.Common;
using LandeLor.Servers;
using UnityEngine;
using Xunit;

namespace LandeLor.Tests.Data
{
	/// <summary>Client-data update: FileUpdateManager reads the file lists (CSV) and installs what is newer.</summary>
	public class FileUpdateTests : GameTest
	{
		/// <summary>
		/// Every list starts with this header; each row then gives base name, hash, real name,
		/// version and install flag in that order.
		/// </summary>
		const string HEADER = "base,hash,real,version,install\n";
		readonly FileServer m_files = new FileServer();

		FileUpdateManager NewManager()
		{
			return new GameObject("FileUpdateManager").AddComponent<FileUpdateManager>();
		}

		void LoadList(FileUpdateManager manager, long version, string rows)
		{
			// The version is padded to eight digits, so version 7 is served as
			// update_list_base_00000007.bytes. HEADER is always prepended, so an empty rows string
			// still makes a list holding just the header.
			m_files.Put(string.Format("system/update_list_base_{0:D8}.bytes", version), Encoding.UTF8.GetBytes(HEADER + rows));
			manager.LoadFileInfo(version);
			// LoadFileInfo runs over several frames, so callers can read results only after this
			// wait.
			RunUntil(() => !manager.IsExecuting, 30f, "the base file list");
		}

		static string Stored(string name)
		{
			// Installed files are read back by their base name, not by their real name.
			return File.ReadAllText(Path.Combine(Application.persistentDataPath, "storage", name));
		}

		[Fact]
		public void InstallDownloadsTheListedFilesIntoStorage()
		{
			// Only bgm_01 has install flag 1, and its real name differs from its base name. The
			// se_01 row has 0, which is why InstallTotalCount is 1.
			m_files.Put("system/update_list_start.bytes", Encoding.UTF8.GetBytes(HEADER + "sound/bgm_01,0,sound/bgm_01_v2,2,1\nsound/se_01,0,sound/se_01,1,0\n"));
			m_files.Put("sound/bgm_01_v2", Encoding.UTF8.GetBytes("bgm v2"));
			FileUpdateManager manager = NewManager();
			LoadList(manager, 7, "");
			manager.Install(FileUpdateManager.InstallType.start);
			RunUntil(() => !manager.IsExecuting, 30f, "the install");

			Assert.False(manager.IsFailedInstall);
			Assert.Equal(1, manager.InstallTotalCount);
			Assert.Equal(1f, manager.InstallProgress);
			// The payload served under the real name bgm_01_v2 is stored under the base name
			// bgm_01.
			Assert.Equal("bgm v2", Stored("sound/bgm_01"));
			string real;
			Assert.False(manager.GetRealFileName("sound/bgm_01", out real));
			Assert.Equal("sound/bgm_01_v2", real);
		}

		[Fact]
		public void VersionsInStorageOutliveARestart()
		{
			FileUpdateManager manager = NewManager();
			LoadList(manager, 7, "database/database_00000000,0,database/database_00000000_v5,5,0\n");
			// Recording the row's version in storage is what lets the restarted manager answer
			// false for this file.
			manager.UpdateVersion("database/database_00000000");
			Object.DestroyImmediate(manager.gameObject);

			FileUpdateManager restarted = NewManager();
			// LoadFileInfo is called directly, so nothing new is put on the server. The Single
			// assertion shows the version 7 list was requested only once, so the restarted manager
			// got it from storage.
			restarted.LoadFileInfo(7);
			RunUntil(() => !restarted.IsExecuting, 30f, "the stored base list");
			string real;
			Assert.False(restarted.GetRealFileName("database/database_00000000", out real));
			Assert.Single(m_files.requests.FindAll(p => p.StartsWith("files/system/update_list_base")));

			// Version 8 raises the row to v6, which is above the stored v5, so GetRealFileName
			// turns true.
			LoadList(restarted, 8, "database/database_00000000,0,database/database_00000000_v6,6,0\n");
			Assert.True(restarted.GetRealFileName("database/database_00000000", out real));
			Assert.Equal("database/database_00000000_v6", real);
		}

		[Fact]
		public void AListThatFailedToDownloadIsFetchedOnTheNextLoad()
		{
			FileUpdateManager manager = NewManager();
			LoadList(manager, 7, "database/database_00000000,0,database/database_00000000_v5,5,0\n");
			// Version 8's list is not on the server yet: the load fails.
			manager.LoadFileInfo(8);
			RunUntil(() => !manager.IsExecuting, 30f, "the missing base list");
			// A failed list load sets the same failure flag that a failed install sets.
			Assert.True(manager.IsFailedInstall);

			LoadList(manager, 8, "database/database_00000000,0,database/database_00000000_v6,6,0\n");
			// A later successful load clears the flag, and version 8's list is fetched rather than
			// skipped.
			Assert.False(manager.IsFailedInstall);
			string real;
			Assert.True(manager.GetRealFileName("database/database_00000000", out real));
			Assert.Equal("database/database_00000000_v6", real);
		}

		[Theory]
		[InlineData("texture/icon_0001", true, "texture/v3/icon_0001")]
		[InlineData("texture/other", false, "texture/other")]
		public void WildcardRowsNameAWholeFolder(string name, bool update, string expected)
		{
			FileUpdateManager manager = NewManager();
			// A trailing * in both names maps a whole prefix. texture/icon_0001 matches and
			// becomes texture/v3/icon_0001 with true. texture/other does not match, so it comes
			// back unchanged with false.
			LoadList(manager, 7, "texture/icon*,0,texture/v3/icon*,3,0\n");
			string real;
			Assert.Equal(update, manager.GetRealFileName(name, out real));
			Assert.Equal(expected, real);
		}

		[Fact]
		public void MissingFileFailsTheInstall()
		{
			// bgm_09 is listed for install but never put on the server, so its download fails.
			m_files.Put("system/update_list_start.bytes", Encoding.UTF8.GetBytes(HEADER + "sound/bgm_09,0,sound/bgm_09,1,1\n"));
			FileUpdateManager manager = NewManager();
			LoadList(manager, 7, "");
			manager.Install(FileUpdateManager.InstallType.start);
			RunUntil(() => !manager.IsExecuting, 30f, "the install");

			Assert.True(manager.IsFailedInstall);
			// The failed download leaves no file behind in storage.
			Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "storage", "sound/bgm_09")));
		}

		public override void Dispose()
		{
			m_files.Dispose();
			base.Dispose();
		}
	}
}
