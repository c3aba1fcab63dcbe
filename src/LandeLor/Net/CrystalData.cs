/*
 * Holds one owned crystal as received from the server. The data ID and acquisition time are fixed
 * at construction, and public fields hold the slot, equip flags, master IDs and stat boosts. The
 * stat properties and the sorting and filtering members read those boost fields directly, so
 * changing a boost field changes what sorts and filters see. Only the rank sort key consults the
 * master database, and it caches the row it looked up.
 */
namespace LandeLor.Net
{

	using LandeLor.Game.Common;

	public class NetCrystalData : IOwnData, IParameterData, ISortableData, IFilterableData
	{
		private long m_dataID;
		private long m_getDate;

		public NetCrystalData(long dataID,long getDate)
		{
			m_dataID = dataID;
			m_getDate = getDate;
		}

		public long dataID
		{
			get
			{
				return m_dataID;
			}
		}

		public int ID
		{
			get
			{
				return crystalID;
			}
		}

		public long getDate
		{
			get
			{
				return m_getDate;
			}
		}

		public bool isNew
		{
			get;set;
		}

		public int position; // スロット位置

		public bool isEquip; // 現在装着状態

		public bool isServerEquip; // サーバー上の装着状態

		/// <summary>
		/// Defaults to -1. ID and the rank lookup both read this field, so it has to be set before
		/// either gives a real master value.
		/// </summary>
		public int crystalID=-1; // クリスタルのマスターデータID(名称、レア度はここから引っ張ってくる)

		public int skillID; // クリスタルから得られるスキルのマスターデータID

		public float boostHP; // HP上昇値

		public float boostDefense; // 防御力上昇値

		public float boostAttack; // 攻撃力上昇値

		public float boostEvasion; // 回避上昇値

		public float boostReload; // リロード短縮値

		public float boostPrecision; // 命中率上昇値

		public float boostFOV; // 視野上昇値

		public float hp
		{
			get
			{
				return boostHP;
			}
		}

		public float attack
		{
			get
			{
				return boostAttack;
			}
		}

		/// <summary>
		/// Crystals have a single attack value, so near and far attack both return boostAttack.
		/// </summary>
		public float attackNear
		{
			get
			{
				return attack;
			}
		}

		public float attackFar
		{
			get
			{
				return attack;
			}
		}

		public float defense
		{
			get
			{
				return boostDefense;
			}
		}

		public float evasion
		{
			get
			{
				return boostEvasion;
			}
		}

		public float reload
		{
			get
			{
				return boostReload;
			}
		}

		public float precision
		{
			get
			{
				return boostPrecision;
			}
		}

		public float fov
		{
			get
			{
				return boostFOV;
			}
		}
		
		/// <summary>
		/// Crystals supply no id, level, friendship or rarity for sorting, so these report 0 and
		/// every crystal ties on those keys.
		/// </summary>
		int ISortableData.id { get { return 0; } }
		int ISortableData.level { get { return 0; } }
		float ISortableData.hp { get { return hp; } }
		float ISortableData.attack { get { return attack; } }
		float ISortableData.defense { get { return defense; } }
		float ISortableData.evasion { get { return evasion; } }
		float ISortableData.reload { get { return reload; } }
		float ISortableData.precision { get { return precision; } }
		float ISortableData.fov{get { return fov; } }
		int ISortableData.friendship { get { return 0; } }
		int ISortableData.rarity { get { return 0; } }
		int ISortableData.rank
		{
			get
			{
				// Refetches the master row when none is cached or when crystalID has changed since
				// the row was cached, so reassigning crystalID keeps the rank consistent.
				if ( m_db == null || (m_db != null && m_db.crystal_id != crystalID) )
				{
					m_db = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.crystal.GetCrystalData(crystalID);
				}
				if ( m_db != null )
				{
					// Negated, so a master rank of 3 reports -3; when the lookup yields no row the
					// key is 0.
					return -m_db.crystal_rank;
				}
				return 0;
			}
		}
		long ISortableData.get { get { return getDate; } }
		int IFilterableData.rarity { get { return 0; } }
		int IFilterableData.rank { get { return 0; } }
		DbCrystal m_db = null;
	}
}
