/*
 * Loads training records and expert-training records from packed byte ranges into two lists and
 * looks them up by training_id. Each loader starts a fresh list and reads records until the read
 * pointer, advanced by each record's Make, reaches fileInfo.end.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// training.gdb
	/// </summary>
	public class TrainingDatabase : ScriptableObject
	{
		/// <summary>
		/// 訓練データベース
		/// </summary>
		public List<DbTraining> trainingDatabase = null;

		/// <summary>
		/// 訓練エキスパートデータベース
		/// </summary>
		public List<DbTrainingExpert> expertDatabase = null;

		/// <summary>
		/// 訓練Dbの読み込み
		/// </summary>
		public void LoadTrainingDatabase(byte[] bytes, DbPackFileInfo fileInfo)
		{
			// A null fileInfo returns early and leaves the current list as it was.
			if (fileInfo == null) return;

			this.trainingDatabase = new List<DbTraining>();

			int pntr = fileInfo.offset;
			while (pntr < fileInfo.end)
			{
				var data = new DbTraining();
				data.Make(bytes, ref pntr);
				this.trainingDatabase.Add(data);
			}
		}

		/// <summary>
		/// 訓練エキスパートDbの読み込み
		/// </summary>
		public void LoadExpertDatabase(byte[] bytes, DbPackFileInfo fileInfo)
		{
			if (fileInfo == null) return;

			this.expertDatabase = new List<DbTrainingExpert>();

			int pntr = fileInfo.offset;
			while (pntr < fileInfo.end)
			{
				var data = new DbTrainingExpert();
				data.Make(bytes, ref pntr);
				this.expertDatabase.Add(data);
			}
		}

		/// <summary>
		/// 訓練Dbの取得
		/// </summary>
		public DbTraining GetTrainingData(int id)
		{
			// Linear search that returns the first record with the ID, or null when none matches;
			// GetTrainingExpertData works the same way on the expert list.
			for (int i = 0; i < this.trainingDatabase.Count; ++i)
			{
				if (this.trainingDatabase[i].training_id == id)
				{
					return this.trainingDatabase[i];
				}
			}

			return null;
		}

		/// <summary>
		/// 訓練エキスパートDbの取得
		/// </summary>
		public DbTrainingExpert GetTrainingExpertData(int id)
		{
			for (int i = 0; i < this.expertDatabase.Count; ++i)
			{
				if (this.expertDatabase[i].training_id == id)
				{
					return this.expertDatabase[i];
				}
			}

			return null;
		}
	}
}
