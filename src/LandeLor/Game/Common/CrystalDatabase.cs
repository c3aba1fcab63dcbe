/*
 * Decodes crystal records from a byte pack into a list and answers lookups by crystal_id with a
 * linear scan. LoadCrystalDatabase must run before the getters. Each getter returns data from the
 * first matching record.
 */
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;

namespace LandeLor.Game.Common
{
	// クリスタル
	public class CrystalDatabase : UnityEngine.ScriptableObject
	{
		public List<DbCrystal> crystalDatabase;

		// クリスタルをロード
		public void LoadCrystalDatabase( byte[] bytes, DbPackFileInfo fileInfo )
		{
			// A null fileInfo leaves any previously loaded list untouched.
			if( fileInfo == null )
				return;

			this.crystalDatabase = new List<DbCrystal>();
			int index = fileInfo.offset;

			while( index < fileInfo.end )
			{
				DbCrystal crystalData = new DbCrystal();
				// Make advances index by ref past one record, and reading stops once index reaches
				// fileInfo.end.
				crystalData.Make( bytes, ref index );

				this.crystalDatabase.Add( crystalData );
			}
		}

		// クリスタルデータ取得
		public DbCrystal GetCrystalData( int id )
		{
			for( int count = 0; count < (int)this.crystalDatabase.Count; count++ )
			{
				if( this.crystalDatabase[count].crystal_id == id )
				{
					return this.crystalDatabase[count];
				}
			}

			// When no record matches, this returns null, the name getter returns string.Empty, and
			// the rank and type getters return -1.
			return null;
		}

		// クリスタル名取得
		public string GetCrystalName( int id )
		{
			for( int count = 0; count < (int)this.crystalDatabase.Count; count++ )
			{
				if( this.crystalDatabase[count].crystal_id == id )
				{
					return this.crystalDatabase[count].crystal_name;
				}
			}

			return string.Empty;
		}

		// クリスタルランク取得
		public int GetCrystalRank( int id )
		{
			for( int count = 0; count < (int)this.crystalDatabase.Count; count++ )
			{
				if( this.crystalDatabase[count].crystal_id == id )
				{
					return (int)this.crystalDatabase[count].crystal_rank;
				}
			}

			return -1;
		}

		// クリスタルタイプ取得
		public int GetCrystalType( int id )
		{
			for( int count = 0; count < (int)this.crystalDatabase.Count; count++ )
			{
				if( this.crystalDatabase[count].crystal_id == id )
				{
					return (int)this.crystalDatabase[count].crystal_type;
				}
			}

			return -1;            
		}
	}

}	// namespace LandeLor.Game.Common
