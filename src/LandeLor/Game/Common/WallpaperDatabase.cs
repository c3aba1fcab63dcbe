/*
 * Loads wallpaper records from a packed byte range into a new list, reading until each record's
 * Make moves the pointer to fileInfo.end, and finds a record by wallpaper_id.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// wallpaper.gdb
	/// </summary>
	public class WallpaperDatabase : ScriptableObject
	{
		/// <summary>
		/// 壁紙データベース
		/// </summary>
		public List<DbWallpaper> wallpaperDatabase = null;

		/// <summary>
		/// 壁紙Dbの読み込み
		/// </summary>
		public void LoadWallpaperDatabase(byte[] bytes, DbPackFileInfo fileInfo)
		{
			if (fileInfo == null) return;

			this.wallpaperDatabase = new List<DbWallpaper>();

			int pntr = fileInfo.offset;
			while (pntr < fileInfo.end)
			{
				var data = new DbWallpaper();
				data.Make(bytes, ref pntr);
				this.wallpaperDatabase.Add(data);
			}
		}

		/// <summary>
		/// 壁紙Dbの取得
		/// </summary>
		public DbWallpaper GetWallpaperData( int _wallpaperID )
		{
			// Linear search for the first matching ID; returns null when it is absent.
			for (int i = 0; i < this.wallpaperDatabase.Count; ++i)
			{
				if ( _wallpaperID == this.wallpaperDatabase[i].wallpaper_id )
				{
					return this.wallpaperDatabase[i];
				}
			}

			return null;
		}
	}
}
