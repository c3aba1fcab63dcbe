/*
 * Loads motion rows from a packed byte buffer into a list. GetMotionData finds a row by motion_id
 * with a linear scan that returns the first match or null. GetMotionNum reports 0 before any load,
 * while GetMotionData expects the list to exist.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LandeLor.Game.Common
{
	/// <summary>モーションデータベース.</summary>
	public class MotionDatabase : ScriptableObject
	{
		public List<DbMotion> motionDatabase;

		/// <summary>モーションデータベースの読み込み.</summary>
		/// <param name="bytes"></param>
		/// <param name="fileInfo"></param>
		public void LoadMotionDatabase(byte[] bytes, DbPackFileInfo fileInfo)
		{
			if (fileInfo == null)
			{
				return;
			}

			this.motionDatabase = new List<DbMotion>();

			int readPos = fileInfo.offset;
            while (readPos < fileInfo.end)
			{
                DbMotion param = new DbMotion();
				param.Make(bytes, ref readPos);
				this.motionDatabase.Add(param);
			}
		}

		/// <summary>モーションデータの取得.</summary>
		/// <param name="_motionID">モーションID.</param>
		public DbMotion GetMotionData(int _motionID)
		{
			for (int i = 0; i < motionDatabase.Count; i ++ )
            {
                if (_motionID == motionDatabase[i].motion_id)
                {
					return motionDatabase[i];
                }
            }

			return null;
		}

		/// <summary>モーションの数取得.</summary>
		public int GetMotionNum()
		{
			// Treats a table that has not been loaded as empty.
			if (motionDatabase == null)
			{
				return 0;
			}

			return motionDatabase.Count;
		}
	}
}
