/*
 * Holds a wallpaper_id and a wallpaper_name, which Make reads in that order from one shared byte
 * cursor. Plain get/set properties expose them.
 */
using UnityEngine;
namespace LandeLor.Game.Common
{
	[System.Serializable]
	public class DbWallpaper
	{
		public int wallpaper_id
		{
			get
			{
				return this.m_wallpaper_id;
			}
			set
			{
				this.m_wallpaper_id = value;
			}
		}
		public string wallpaper_name
		{
			get
			{
				return this.m_wallpaper_name;
			}
			set
			{
				this.m_wallpaper_name = value;
			}
		}
		/// <summary>
		/// The int is read before the string; swapping the two calls would misread both fields.
		/// </summary>
		public void Make(byte[] bytes, ref int current)
		{
			this.m_wallpaper_id = DbLoader.GetInt(bytes, ref current);
			this.m_wallpaper_name = DbLoader.GetString(bytes, ref current);
		}
		[SerializeField]
		private int m_wallpaper_id;
		[SerializeField]
		private string m_wallpaper_name;
	}
}
