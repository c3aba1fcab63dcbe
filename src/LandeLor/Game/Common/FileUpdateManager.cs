/*
 * Tracks which downloadable files are installed at which version, and downloads outdated ones from
 * the file server into local storage. CSV update lists are read by LoadFileInfoInner: first the
 * base list through LoadFileInfo, then per-type lists in Install. Each row is merged into a
 * dictionary keyed by the stable hash of its base name, or kept as a wildcard prefix rule.
 * Installed versions persist in a binary table of 8-byte hash/version slots, one per entry at its
 * position; SaveToStorage rewrites the whole table and UpdateVersionInner patches one version.
 * Coroutines poll m_isLoading, IsExecuting and IsFailedInstall to run loading before installing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LanbeTix;

namespace LandeLor.Game.Common
{
	public class FileUpdateManager : MonoBehaviour
	{
		/// <summary>
		/// Members become list file names through ToString, so ch0005 requests
		/// "update_list_ch0005.bytes"; renaming a member changes the file that is fetched.
		/// </summary>
		public enum InstallType
		{
			full,								// フルスキャン
			start,								// 最初に絶対必要なもの
			/// <summary>
			/// GetInstallCharacter relies on ch0002 through ch0019 staying consecutive.
			/// </summary>
			ch0002,
			ch0003,
			ch0004,
			ch0005,
			ch0006,
			ch0007,
			ch0008,
			ch0009,
			ch0010,
			ch0011,
			ch0012,
			ch0013,
			ch0014,
			ch0015,
			ch0016,
			ch0017,
			ch0018,
			ch0019,
		}

		private class FileInfo
		{
			public FileInfo( string bName, string rName, int ver, bool install, int position )
			{
				this.baseName   = bName;
				this.realName   = rName;
				this.newVersion = ver;
				this.isInstall  = install;
				this.position   = position;
				// -1 marks a file as not installed, so any required version of 0 or more counts as
				// needing an update.
				this.crntVersion = -1;
			}

			public string baseName		{get; set;}	// 素の名前
			public string realName		{get; set;}	// 正規の名前
			public int newVersion		{get; set;}	// 要求のバージョン
			public int crntVersion		{get; set;}	// 現在のバージョン
			/// <summary>
			/// Slot index in the stored version table; the slot's bytes start at position times 8.
			/// </summary>
			public int position			{get; set;}	// リスト上の位置
			public bool isInstall		{get; set;}	// インストールフラグ

			public void SetName( string name )
			{
				this.baseName = this.realName = name;
			}

			/// <summary>
			/// For example, a current version of 3 and a required version of 5 need an update.
			/// </summary>
			public bool IsNeedUpdate		// バージョンチェック用
			{
				get{ return this.crntVersion < this.newVersion; }
			}

			public bool IsNeedInstall		// フラグ込みのインストール判定
			{
				get{ return this.IsNeedUpdate && this.isInstall; }
			}

			public void UpdateVersion()
			{
				this.crntVersion = this.newVersion;
			}

			public void ResetVersion()
			{
				this.crntVersion = -1;
			}

			/// <summary>
			/// Keeps the higher required version and leaves the current version and position alone,
			/// taking the names and install flag from the newer row.
			/// </summary>
			public void Combine( FileInfo newInfo )
			{
				this.baseName   = newInfo.baseName;
				this.realName   = newInfo.realName;
				this.newVersion = Mathf.Max( this.newVersion, newInfo.newVersion );
				this.isInstall  = newInfo.isInstall;
			}
		}

		// ファイル更新情報を格納するCSVのファイル名
		private const string BASE_FILEINFO_BASENAME = "update_list_base";
		/// <summary>
		/// D8 pads the version to eight digits, so 42 gives "update_list_base_00000042.bytes".
		/// </summary>
		private const string BASE_FILEINFO_NAME  = "update_list_base_{0:D8}.bytes";
		private const string OTHER_FILEINFO_NAME = "update_list_{0}.bytes";
		// 更新履歴を格納するファイル名
		private const string STORAGE_NAME 		 = "save_update_list";
		private const string PREF_BASE_VERSION   = "update_list_base_version";
		// CSVで各データを格納する列
		private const int COL_BASE_NAME = 0;
		private const int COL_REAL_NAME = 2;
		private const int COL_VERSION   = 3;
		private const int COL_INSTALL   = 4;
		// ストレージへ書き込むデータの最小単位（ハッシュ値+バージョン）
		private const int TABLE_BYTE_SIZE = 8;
		// WWWを使ったファイルの更新処理が終了しない場合に停止するまでの時間
		private const float WWW_TIME_OUT = 40f;

		// データ格納用のリスト
		private Dictionary<int, FileInfo> m_dicFileInfo = new Dictionary<int, FileInfo>(2048);
		private List<FileInfo> m_listWildCardInfo = new List<FileInfo>(64);
		// ファイルロード管理
		private bool m_isLoading;
		/// <summary>
		/// Storage path where the downloaded list is saved; null when the list was read from
		/// storage.
		/// </summary>
		private string m_originName;
		private string m_originKey;

		public bool IsExecuting { get; private set; }

		/// <summary>
		/// Checked only once before the download loop starts, so pausing cannot stop a download
		/// that is already running.
		/// </summary>
		public bool IsPause
		{private get; set; }

		public float InstallProgress { get; private set; }
		public int   InstallTotalCount { get; private set; }
		public int   InstallProgressCount { get; private set; }
		public string CurrentInstallFileName { get; private set; }
		public bool  IsFailedInstall { get; private set; }

		public static InstallType GetInstallCharacter(int chara)
		{
			// Character 2 maps to ch0002 and character 5 to ch0005; numbers outside 2 to 19 give
			// values with no named member.
			return InstallType.ch0002 + (chara - 2);
		}

		void Start()
		{
			this.CurrentInstallFileName = string.Empty;
		}

		// ファイル情報を読み込む
		public void LoadFileInfo( long version = 0 )
		{
			this.IsExecuting = true;

			this.ResetFileInfo();

			string fileName = string.Format(BASE_FILEINFO_NAME, version);
			// Returns -1 when nothing has been saved, which makes the base list need an update.
			int crntVersion = PlayerPrefs.GetInt(PREF_BASE_VERSION, -1);
			var info =new FileInfo(BASE_FILEINFO_BASENAME, fileName, (int)version, false, 0);
			info.crntVersion = crntVersion;
			// The base list entry is added before the list loads. This lets CoroutineLoad see one
			// entry and read the stored table, and lets GetRealFileName find the versioned name.
			// For example, a saved version of 41 and a request for 42 fetch the list from the
			// server.
			int hash = info.baseName.GetStableHashCode();
			m_dicFileInfo.Add(hash, info);

			this.LoadFileInfoInner(BASE_FILEINFO_BASENAME);

			// The version is saved to PlayerPrefs only after the list has loaded without failure.
			base.StartCoroutine(this.CoroutineLoadFileInfo((int)version));
		}

		private IEnumerator CoroutineLoadFileInfo(int version)
		{
			while (m_isLoading) yield return null;

			if (!this.IsFailedInstall) {
				PlayerPrefs.SetInt(PREF_BASE_VERSION, version);
				PlayerPrefs.Save();
			}
			this.IsExecuting = false;
		}

		private void LoadFileInfoInner( string fileName )
		{
			m_isLoading = true;
			this.IsFailedInstall = false;
			this.CurrentInstallFileName = fileName;

			string realName;
			// The returned flag is true when the entry needs an update, and that forces a server
			// read.
			bool useStorage = this.GetRealFileName(fileName, out realName);
			realName = "system/" + realName;

			m_originKey = fileName;
			// The local copy uses the unversioned name, while the server path uses the real name.
			m_originName = MakeStorageFullPath("system/" + fileName);

			string path = m_originName;
			if( !LanbeTix.Utility.ExistStorageFile( path ) || useStorage ) {
				// ストレージに存在していない場合は初期DLファイルから読む
				path = AppEnv.GetFileServerPath( realName );
			}
			else {
				// ストレージから読み込んだので更新用の情報は必要ない
				m_originName = null;
			}

			LanbeTix.Singleton<LanbeTix.FileLoader>.Instance.Load(
				path,
				this.LoadSuccessCallback,
				this.LoadFailedCallback
			);
		}

		private bool LoadSuccessCallback(LanbeTix.FileResultObject fro)
		{
			base.StartCoroutine(this.CoroutineLoad(fro));
			return true;
		}

		private bool LoadFailedCallback(LanbeTix.FileResultObject fro)
		{
			this.IsFailedInstall = true;
			m_isLoading = false;
			return true;
		}

		private IEnumerator CoroutineLoad(LanbeTix.FileResultObject fro)
		{
			// Measured before any rows are merged, so it is true only when the dictionary holds at
			// most the base entry.
			bool isFirst = m_dicFileInfo.Count <= 1;

			ArrayList arrayFile = LanbeTix.CSV.CsvReader.LoadCsvFromBytes( fro.bytes );
			int listCount = arrayFile.Count;

			// Row 0 is the CSV header and is skipped. New entries later take the dictionary count
			// as their position.
			for (int i = 1; i < listCount; i++)
			{
				ArrayList arrayCols = (ArrayList)arrayFile[i];
				FileInfo info = new FileInfo
				(
					(string)arrayCols[COL_BASE_NAME],
					(string)arrayCols[COL_REAL_NAME],
					int.Parse((string)arrayCols[COL_VERSION]),
					(int.Parse((string)arrayCols[COL_INSTALL]) == 1),
					i-1)
				;
				// A '*' makes the row a prefix rule: the asterisks are stripped from both names,
				// and the rule is resolved later in GetRealFileName instead of being stored in the
				// dictionary.
				if( info.baseName.Contains( "*" ) ) {
					info.baseName = info.baseName.Replace("*", string.Empty);
					info.realName = info.realName.Replace("*", string.Empty);
					m_listWildCardInfo.Add(info);
				} else {
					int hash = info.baseName.GetStableHashCode();
                    FileInfo oldInfo;
                    if (m_dicFileInfo.TryGetValue(hash, out oldInfo))
                    {
                        // A name seen again merges into its existing entry, so its slot and
                        // installed version are kept.
                        oldInfo.Combine( info );
                    }
					else {
						info.position = m_dicFileInfo.Count;
						m_dicFileInfo.Add(hash, info);
					}
				}
				// Yields every 200 rows to spread parsing over frames.
				if (i % 200 == 0) yield return null;
			}
			yield return null;

			string storagePath = this.MakeStorageFullPath(STORAGE_NAME);
			if( isFirst && LanbeTix.Utility.ExistStorageFile( storagePath ) )
			{
				byte[] bytes = LanbeTix.Utility.LoadFromStorage( storagePath );

				int offset = 0;
				// Reads 8-byte records. A hash missing from the lists gets a placeholder with null
				// names, so its version survives the next table rewrite.
				while( offset < bytes.Length )
				{
					int hash    = LanbeTix.Utility.GetValueInt32( bytes, ref offset );
					int version = LanbeTix.Utility.GetValueInt32( bytes, ref offset );

					FileInfo info;
					if( m_dicFileInfo.TryGetValue(hash, out info) ) {
						info.crntVersion = version;
					}
					else {
						info = new FileInfo(null, null, 0, false, m_dicFileInfo.Count);
						info.crntVersion = version;
						m_dicFileInfo.Add(hash, info);
					}
				}
				yield return null;
			}

			// The table is rewritten after every list load so that slots exist for entries added
			// from the CSV.
			this.SaveToStorage(storagePath);
			yield return null;

			if( m_originName != null ) {
				// After a server fetch the list is stored locally and marked current, so later
				// runs read the local copy until the version rises.
				LanbeTix.Utility.SaveToStorage(m_originName, fro.bytes, true);
				this.UpdateVersion(m_originKey);
			}

			// Waits for FileLoader to go idle before releasing this result.
			while(LanbeTix.Singleton<LanbeTix.FileLoader>.Instance.isLoading)
				yield return null;

			LanbeTix.Singleton<LanbeTix.FileLoader>.Instance.Unload(fro.path);

			this.CurrentInstallFileName = string.Empty;
			// Clearing the flag releases the loops waiting in CoroutineLoadFileInfo and
			// CoroutinePrepareInstall.
			m_isLoading = false;
		}

		private void SaveToStorage(string storagePath)
		{
			// Sized at entry count times 8. Each entry writes its 4-byte hash and then its 4-byte
			// version in BitConverter byte order at its position, so position 3 fills bytes 24 to
			// 31.
			byte[] bytes = new byte[TABLE_BYTE_SIZE * m_dicFileInfo.Count];
			int pos;

			foreach( KeyValuePair<int,FileInfo> pair in m_dicFileInfo )
			{
				pos = pair.Value.position * TABLE_BYTE_SIZE;
				{
					byte[] hashBytes = System.BitConverter.GetBytes(pair.Key);
					for( int i=0; i<hashBytes.Length; ++i )
						bytes[pos + i] = hashBytes[i];					
					pos += hashBytes.Length;
                    hashBytes = System.BitConverter.GetBytes(pair.Value.crntVersion);
                    for (int i = 0; i < hashBytes.Length; ++i)
                        bytes[pos + i] = hashBytes[i];
				}
			}
			LanbeTix.Utility.SaveToStorage( storagePath, bytes, true);
		}

		private void InitInstall()
		{
			this.InstallProgress		= 0;
			// -1 means the count is not known yet; a failed list fetch sets it to 0.
			this.InstallTotalCount		= -1;
			this.InstallProgressCount	= 0;
			this.IsFailedInstall		= false;
		}
		public void Install( InstallType type )
		{
			this.Install( new InstallType[]{type} );
		}
		public void Install( InstallType[] type )
		{
			base.StartCoroutine( this.CoroutinePrepareInstall(type) );
		}
		public void InstallCharacter(int chara)
		{
			this.Install(FileUpdateManager.GetInstallCharacter(chara));
		}

		private IEnumerator CoroutinePrepareInstall( InstallType[] type )
		{
			this.IsExecuting = true;

			this.InitInstall();

			// Lists load one after another, and a failed fetch ends the call before any file is
			// downloaded.
			for ( int i = 0; i < type.Length; i++ ) {
				string fileName = string.Format(OTHER_FILEINFO_NAME, type[i].ToString());
				this.LoadFileInfoInner(fileName);

				while (m_isLoading) yield return null;

				if (this.IsFailedInstall) {
					this.InstallTotalCount = 0;
					this.IsExecuting = false;
					yield break; // サーバからの取得に失敗した
				}
			}
			yield return base.StartCoroutine( this.CoroutineInstall() );
		}

		public void Install( List<string> fileList )
		{
			base.StartCoroutine( this.CoroutinePrepareInstall(fileList) );
		}

		private IEnumerator CoroutinePrepareInstall(List<string> fileList)
		{
			this.IsExecuting = true;
			this.InitInstall();

			bool isAdd = false;
			for (int i = 0; i < fileList.Count; i++) {
				int hash = fileList[i].GetStableHashCode();
				FileInfo info;
				if( m_dicFileInfo.TryGetValue(hash, out info) ) {
					info.isInstall = true;
					// Placeholders created from the stored table get their names here.
					if (info.baseName == null)
					{
						info.SetName( fileList[i] );
					}
				} else {
					// An unknown file is added with a required version of 0, so it installs only
					// while its current version is -1.
					info = new FileInfo(fileList[i], fileList[i], 0, true, m_dicFileInfo.Count);
					m_dicFileInfo.Add(hash, info);
					isAdd = true;
				}
			}

			// The table is rewritten so the new slot exists before UpdateVersionInner seeks into
			// it.
			if (isAdd) {
				this.SaveToStorage( this.MakeStorageFullPath(STORAGE_NAME) );
			}

			yield return base.StartCoroutine( this.CoroutineInstall() );
		}

		private IEnumerator CoroutineInstall()
		{
			List<FileInfo> list = new List<FileInfo>(m_dicFileInfo.Count);
			foreach( KeyValuePair<int,FileInfo> pair in m_dicFileInfo ) {
				if ( pair.Value.IsNeedInstall ) {
					list.Add( pair.Value );
				}
			}
			this.InstallTotalCount = list.Count;

			while(IsPause) yield return null;

			// With no files the loop is skipped, and the progress is set to 1 afterwards.
			float oneProgress = 1.0f / (float) list.Count;
			int		fileIndex	= 0;
			while( fileIndex < list.Count )
			{
				this.InstallProgressCount = fileIndex;

				FileInfo info = list[fileIndex];
				string   serverPath = AppEnv.GetFileServerPath(info.realName);
				this.CurrentInstallFileName = info.baseName;

				WWW www = new WWW(serverPath);
				float startProgress = this.InstallProgress;
				float lastProgress = 0f;
				float startTime = LanbeTix.TimeWrapper.realtimeSinceStartup;
				bool isTimeout = false;
				while ( !www.isDone )
				{
					if (lastProgress < www.progress) {
						lastProgress = www.progress;
					}
					// With 4 files each one is worth 0.25, so the second file at 0.6 progress
					// reports 0.25 + 0.15 = 0.4. lastProgress keeps the value from moving
					// backwards.
					this.InstallProgress = startProgress + oneProgress * lastProgress;

					float wait = LanbeTix.TimeWrapper.realtimeSinceStartup - startTime;
					// The timeout counts from the request start, so the whole download must finish
					// within WWW_TIME_OUT seconds.
					if (wait > WWW_TIME_OUT) {
						isTimeout = true;
						break;
					}
					yield return null;
				}
				this.InstallProgress = startProgress + oneProgress;

				if( isTimeout ) {
					this.IsFailedInstall = true;
				}
				else if (www.error == null)
				{
					// The file is saved under its base name, not its real name. Its version is
					// recorded right away, so files already done stay installed if a later one
					// fails.
					string storagePath = MakeStorageFullPath(info.baseName);
					LanbeTix.Utility.SaveToStorage(storagePath, www.bytes, true);

					this.UpdateVersion(info.baseName);
				}
				else {
					this.IsFailedInstall = true;
				}

				www.Dispose();

				// A failure clears the install flag on this file and on every file after it, then
				// stops the loop.
				if ( this.IsFailedInstall ) {
					while ( fileIndex < list.Count ) {
						info = list[fileIndex];
						info.isInstall = false;
						fileIndex++;
					}
					break;
				}
				fileIndex++;
			}

			if (!this.IsFailedInstall) {
				// The full table is rewritten only when something was due for install.
				if ( this.InstallTotalCount > 0 ) {
					this.SaveToStorage( this.MakeStorageFullPath(STORAGE_NAME) );
				}
				this.InstallProgress = 1.0f;
				this.InstallProgressCount = this.InstallTotalCount;
				this.CurrentInstallFileName = string.Empty;
			}
			// Cleared on failure as well, so callers should check IsFailedInstall.
			this.IsExecuting = false;
		}

		public bool GetRealFileName(string baseName, out string realName)
		{
			FileInfo info = null;
			// Placeholders with a null base name are skipped here and checked against the wildcard
			// rules.
			if (m_dicFileInfo != null && m_dicFileInfo.TryGetValue( baseName.GetStableHashCode(), out info ) && info.baseName != null)
			{
				realName = info.realName;
				return info.IsNeedUpdate;
			}

			for (int i = 0; i < m_listWildCardInfo.Count; i++)
			{
				FileInfo wildTmpData = m_listWildCardInfo[i];
				// The first matching prefix in list order wins. Replace swaps every occurrence of
				// the prefix, so base "a" with real "b" turns "a/x" into "b/x".
				if ( baseName.StartsWith( wildTmpData.baseName ) )
				{
					realName = baseName.Replace( wildTmpData.baseName, wildTmpData.realName );
					
					// realNameが正規のファイル名なので格納しておく
					wildTmpData = new FileInfo(baseName, realName, wildTmpData.newVersion, false, m_dicFileInfo.Count);
					
					// A matched placeholder is merged so it keeps its slot and stored version. A
					// new entry is added to memory only and reaches the table at the next
					// SaveToStorage.
					if (info != null)
					{
						info.Combine( wildTmpData );
						wildTmpData = info;
					}
					else
					{
						m_dicFileInfo.Add( baseName.GetStableHashCode(), wildTmpData );
					}

					return wildTmpData.IsNeedUpdate;
				}
			}

			// A name that matches nothing is used unchanged and never needs an update.
			realName = baseName;
			return false;
		}

		public void UpdateVersion( string fileName )
		{
			if (m_dicFileInfo.Count <= 0) return;

			FileInfo info;

			if( m_dicFileInfo.TryGetValue( fileName.GetStableHashCode(), out info ) ) {
				info.UpdateVersion();
				this.UpdateVersionInner( info );
			}
		}

		private void UpdateVersionInner( FileInfo info )
		{
			string storagePath = MakeStorageFullPath(STORAGE_NAME);
			LanbeTix.Utility.UpdateToStorage(storagePath, (fs)=>{
				// Seeks to position times 8 plus 4 and overwrites only the version, so position 3
				// writes bytes 28 to 31. The slot must already exist in the table.
				fs.Seek((long)((info.position * TABLE_BYTE_SIZE) + sizeof(int)), SeekOrigin.Begin);
				byte[] hashBytes = System.BitConverter.GetBytes(info.crntVersion);
				fs.Write(hashBytes, 0, hashBytes.Length);
			});

		}

		/// <summary>
		/// Clears only the in-memory tables and the saved base-list version; stored files and the
		/// version table stay on disk.
		/// </summary>
		public void ResetVersion()
		{
			this.ResetFileInfo();
			if (PlayerPrefs.HasKey(PREF_BASE_VERSION))
				PlayerPrefs.DeleteKey(PREF_BASE_VERSION);
		}

		private void ResetFileInfo()
		{
			m_dicFileInfo.Clear();
			m_listWildCardInfo.Clear();
		}

		public void DeleteStorage(List<string> fileList)
		{
			base.StartCoroutine( this.CoroutineDeleteStorage(fileList) );
		}
		private IEnumerator CoroutineDeleteStorage(List<string> fileList)
		{
			this.IsExecuting = true;

			// Files absent from storage are skipped. Deleted ones are set back to version -1 with
			// the install flag off, and their slot is updated.
			for (int i = 0; i < fileList.Count; i++) {
				string path = MakeStorageFullPath(fileList[i]);
				if ( !LanbeTix.Utility.ExistStorageFile( path ) ) {
					continue;
				}

				LanbeTix.Utility.DeleteFromStorage( path );
				yield return null;

				FileInfo info;
				if ( m_dicFileInfo.TryGetValue( fileList[i].GetStableHashCode(), out info ) ) {
					info.ResetVersion();
					info.isInstall = false;
					this.UpdateVersionInner(info);
				}
			}

			this.IsExecuting = false;
		}

		private string MakeStorageFullPath(string filename)
		{
			string path = AppEnv.GetStoragePath(filename);
			return path;
		}

	}
}
