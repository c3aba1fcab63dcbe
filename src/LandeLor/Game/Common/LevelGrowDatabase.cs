/*
 * Loads per-level growth rows from a packed byte buffer and turns them into stat values. Row N-1
 * holds the coefficients for level N, and each row's rate array is indexed by a rate number. A
 * stat is the min plus the rate times the span from min to max, floored. The static overloads
 * reach the loaded instance through Database.Instance.levelGrow.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LandeLor.Game.Common
{
	/// <summary>レベルごとの成長データ.</summary>
	public class LevelGrowDatabase : ScriptableObject
	{
		public List<DbLevelGrow> levelGrowDatabase;

		/// <summary>データベースの読み込み.</summary>
		/// <param name="bytes"></param>
		/// <param name="fileInfo"></param>
		public void LoadDatabase(byte[] bytes, DbPackFileInfo fileInfo)
		{
			if (fileInfo == null)
			{
				return;
			}

			// データベースの作成.
			this.levelGrowDatabase = new List<DbLevelGrow>();

			// データベースファイルの読み込み.
			int readPos = fileInfo.offset;
			while (readPos < fileInfo.end)
			{
				DbLevelGrow param = new DbLevelGrow();
				param.Make(bytes, ref readPos);

				this.levelGrowDatabase.Add(param);
			}
		}

		/// <summary>LV成長率.</summary>
		/// <param name="lv"></param>
		/// <param name="rateNo"></param>
		/// <returns></returns>
		public float GetGrowCoefficient(int lv, int rateNo)
		{
			if (this.levelGrowDatabase != null)
			{
				// Level 1 reads row 0. A level or rate number outside the table gives 0, which
				// makes CalcLvValue_ return floor(min).
				int index = lv - 1;
				if (0 <= index && index < this.levelGrowDatabase.Count)
				{
					DbLevelGrow param = this.levelGrowDatabase[index];
					if (0 <= rateNo && rateNo < param.rate.Length)
					{
						return param.rate[rateNo];
					}
				}
			}

			return 0.0f;
		}

		/// <summary>LV成長値の計算.</summary>
		/// <param name="lv"></param>
		/// <param name="rateNo"></param>
		/// <param name="max"></param>
		/// <param name="min"></param>
		/// <returns></returns>
		public static float CalcLvValue(int lv, int rateNo, float max, float min)
		{
			// Requires the Database singleton to exist and its levelGrow table to be loaded.
			return Database.Instance.levelGrow.CalcLvValue_(lv, rateNo, max, min);
		}

		public static int CalcLvValue(int lv, int rateNo, int max, int min)
		{
			return Database.Instance.levelGrow.CalcLvValue_(lv, rateNo, max, min);
		}

		/// <summary>LV成長値の計算.</summary>
		/// <param name="lv"></param>
		/// <param name="rateNo"></param>
		/// <param name="max"></param>
		/// <param name="min"></param>
		/// <returns></returns>
		public float CalcLvValue_(int lv, int rateNo, float max, float min)
		{
			float rate = GetGrowCoefficient(lv, rateNo);
			// Example: max 100, min 20 and rate 0.33 give 80 × 0.33 + 20 = 46.4, which is floored
			// to 46.
			return Mathf.Floor((max - min) * rate + min);   // 少数切り捨て.
		}

		public int CalcLvValue_(int lv, int rateNo, int max, int min)
		{
			// Computes in float and casts the already floored result back to int.
			int val = (int)CalcLvValue_(lv, rateNo, (float)max, (float)min);
			return val;
		}
	}
}
