/*
 * Derives a costume's per-version stats, skill, training ID, next-grade item ID and material lists
 * from the dress tables in Database.Instance. UpdateVersion stores the version through the base
 * class, caches the costume row and computes seven stats with LevelGrowDatabase.CalcLvValue. It
 * then rebuilds the grade-up and version-up material lists. The getters read that cached state.
 */
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;

namespace LandeLor.Game.Common
{
	// 装備制服のバージョンデータ
	[System.Serializable]
	public class DressLvData : EquipLvData
	{
		/// <summary>
		/// Cached costume row. While it is null, maxVersion, skillID, trainingID and rarity read 0
		/// and isGradeUp reads false.
		/// </summary>
		DbCostume m_dbBase;
		int m_nextGradeEquipID = -1;

		// プロパティ

		// 最大バージョン
		override public int maxVersion
		{
			get
			{
				return (m_dbBase != null)? m_dbBase.max_lv: 0;
			}
		}

		// グレードアップを行うか
		override public bool isGradeUp
		{
			get
			{
				// True only at the maximum version of a costume with a grade group. gradeUpEquipID
				// can still be -1 here when no next-grade row exists.
				return isMaxVersion && m_dbBase != null && 0 < m_dbBase.grade_group_id;
			}
		}

		// グレードアップ先の装備ID
		override public int gradeUpEquipID
		{
			get
			{
				return m_nextGradeEquipID;
			}
		}

		// スキルID
		override public int skillID
		{
			get
			{
				return (m_dbBase != null)? m_dbBase.skill_id: 0;
			}
		}

		// スキルレベル
		override public int skillLv
		{
			get
			{
				// The skill level follows the costume version one-to-one: version 4 gives skill
				// level 4.
				return version;
			}
		}

		// 訓練場訓練ID
		override public int trainingID
		{
			get
			{
				return (m_dbBase != null)? m_dbBase.training_id: 0;			
			}
		}

		// レアリティ
		override public int rarity
		{
			get
			{
				return (m_dbBase != null)? m_dbBase.rarity: 0;			
			}
		}

		// インスタンス

		// コンストラクタ
		public DressLvData( int id, int lv )
			: base( id, lv )
		{
		}

		// 操作

		// バージョンデータの更新
		override public void UpdateVersion( int version )
		{
			// A repeated version returns early and keeps the cached row, stats and materials.
			if( version == m_version ) return;

			// バージョン設定
			base.UpdateVersion( version );

			// Only defense and evasion are zeroed before the lookup, so they read 0 when no
			// costume row exists for id.
			m_defense		= 0.0f;
			m_evasion		= 0.0f;
			m_nextGradeEquipID = -1;

			// 現在のバージョンをもとにステータスを計算
			ClearMaterials();

			// データベースを参照
			m_dbBase = Database.Instance.dress.GetDbData( id );
			if( m_dbBase != null )
			{
				// ステータスを計算
				m_hp		= LevelGrowDatabase.CalcLvValue( m_version, m_dbBase.rate_hp,		m_dbBase.max_hp,		m_dbBase.min_hp );
				m_attack	= LevelGrowDatabase.CalcLvValue( m_version, m_dbBase.rate_attack,	m_dbBase.max_attack,	m_dbBase.min_attack );
				m_defense	= LevelGrowDatabase.CalcLvValue( m_version, m_dbBase.rate_defense,	m_dbBase.max_defense,	m_dbBase.min_defense );
				m_evasion	= LevelGrowDatabase.CalcLvValue( m_version, m_dbBase.rate_evasion,	m_dbBase.max_evasion,	m_dbBase.min_evasion );
				m_reload	= LevelGrowDatabase.CalcLvValue( m_version, m_dbBase.rate_reload,	m_dbBase.max_reload,	m_dbBase.min_reload );
				m_precision	= LevelGrowDatabase.CalcLvValue( m_version, m_dbBase.rate_precision,m_dbBase.max_precision,	m_dbBase.min_precision );
				m_fov		= LevelGrowDatabase.CalcLvValue( m_version, m_dbBase.rate_fov,		m_dbBase.max_fov,		m_dbBase.min_fov );

				// グレードアップ有
				if( 0 < m_dbBase.grade_group_id )
				{
					int groupID = m_dbBase.grade_group_id;
					// grade_lv plus one within the same grade_group_id selects the next costume,
					// for example grade 1 leads to grade 2.
					int nextGrade = m_dbBase.grade_lv + 1;
					DbCostume dbNext = Database.Instance.dress.GetDbDataByGrade( groupID, nextGrade );
					if( dbNext != null )
					{
						m_nextGradeEquipID = dbNext.costume_id;
						// The costume_id is rebuilt as a Dress-type item ID from its item index.
						// The grade-up materials are then read at version 0 under that ID.
						m_nextGradeEquipID = DyConst.GetItemID( DyConst.ItemType.Dress, DyConst.GetItemIndex( m_nextGradeEquipID ) );

						// グレードアップ用素材一覧取得
						DbVersionUpCostume dbMaterial = Database.Instance.dress.GetVersionUpData(m_nextGradeEquipID, 0);
						if( dbMaterial != null )
						{
							// The arrays are paired by index: material_id[i] needs num_material[i]
							// units.
							for( int i = 0; i < dbMaterial.material_id.Length; ++i )
							{
								int materialID = dbMaterial.material_id[i];
								int num = dbMaterial.num_material[i];
								AddGradeUpMaterial( materialID, num );
							}
						}
					}
				}
			}

			// バージョンUP用素材一覧取得
			DbVersionUpCostume dbVersionUp = Database.Instance.dress.GetVersionUpData( id, m_version );
			if( dbVersionUp != null )
			{
				for( int i = 0; i < dbVersionUp.material_id.Length; ++i )
				{
					int materialID = dbVersionUp.material_id[i];
					int num = dbVersionUp.num_material[i];
					AddVersionUpMaterial( materialID, num );
				}
			}
		}
	}
}	// namespace LandeLor.Game.Common
