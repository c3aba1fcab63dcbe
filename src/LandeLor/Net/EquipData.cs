/*
 * Models owned equipment received from the server and links each item to its per-level master
 * data. NetOwnEquipData keeps the identity, owner, equip and wear users and the current version.
 * It answers stat, material and grade queries from a cached EquipLvData, falling back to 0, false,
 * -1 or 1 when none is loaded. Setting version clears that cache, and the weapon, dress, accessory
 * and wing subclasses then reload it from their own database table, both on construction and after
 * each version change. CopyTo shares the cached level data reference instead of reloading it.
 */
using System.Collections.Generic;

namespace LandeLor.Net
{

	using LandeLor.Game.Common;
	
	public class NetOwnEquipData : IBaseData, IOwnData, IVersionUpData, IRankData, IParameterData, ISortableData, IFilterableData
	{
		/// <summary>
		/// Flag values combine by bitwise OR, e.g. Equip | Wear is 3, while SizeNG sits apart at
		/// bit 28.
		/// </summary>
		[System.FlagsAttribute] public enum EquipState
		{
			None		= 0,
			Equip		= 1 << 0,
			Wear		= 1 << 1,
			SizeNG		= 1 << 28,
		}

		public enum VersionUpState
		{
			NotSubject,
			MaxLv,
			FillUp,
			Short,
		}

		private int m_version;

		/// <summary>
		/// -1 marks an unset master ID; each constructor replaces it.
		/// </summary>
		private int m_id = -1;

		private long m_dataID = -1;

		/// <summary>
		/// Starts unequipped and unworn, since -1 in equipUserID and wearUserID is what IsEquip and
		/// IsWear read as nobody. The version stays 0 here, so the subclass constructors load level
		/// data for version 0 until version is assigned.
		/// </summary>
		public NetOwnEquipData(long dataID, int ownerID, int id)
		{
			m_id = id;
			m_dataID = dataID;
			isNew = false;
			this.ownerID = ownerID;
			equipUserID = -1;
			wearUserID = -1;
		}

		/// <summary>
		/// Copies through CopyTo, which leaves isSizeNG, versionUpState and isOnlyWear at their
		/// defaults and shares the source's level data object.
		/// </summary>
		public NetOwnEquipData(NetOwnEquipData src)
		{
			src.CopyTo(this);
		}

		public int id
		{
			get
			{
				return m_id;
			}
		}

		public string name
		{
			get
			{
				return m_equipLvData != null ? m_equipLvData.name : string.Empty;
			}
		}

		public long dataID
		{
			get
			{
				return m_dataID;
			}
		}

		/// <summary>
		/// Equipment reports no acquisition date, so sorting by get ties every item at 0.
		/// </summary>
		public long getDate
		{
			get
			{
				return 0;
			}
		}

		public bool isNew
		{
			get;set;
		}

		/// <summary>
		/// Assignment goes through the virtual UpdateVersion, so subclasses reload level data for
		/// the new version. On a bare NetOwnEquipData the data stays null and the getters return
		/// their fallbacks.
		/// </summary>
		public int version
		{
			get
			{
				return m_version;
			}
			set
			{
				UpdateVersion(value);
			}
		}

		public int maxVersion
		{
			get
			{
				return m_equipLvData != null ? m_equipLvData.maxVersion : 0;
			}
		}

		public bool isMaxVersion
		{
			get
			{
				return m_equipLvData != null ? m_equipLvData.isMaxVersion : false;
			}
		}

		public int nextVersionMaterialsNum
		{
			get
			{
				return m_equipLvData != null ? m_equipLvData.nextVersionMaterialsNum : 0;
			}
		}

		public bool isGradeUp
		{
			get
			{
				return m_equipLvData != null ? m_equipLvData.isGradeUp : false;
			}
		}

		/// <summary>
		/// リミットブレイク先装備マスタID
		/// </summary>
		public int gradeUpEquipID
		{
			get
			{
				return m_equipLvData != null ? m_equipLvData.gradeUpEquipID : -1;
			}
		}

		/// <summary>
		/// リミットブレイク先装備Lv
		/// </summary>
		public int gradeUpEquipVersion
		{
			// Falls back to 1 rather than 0 when no level data is loaded.
			get { return m_equipLvData != null ? m_equipLvData.gradeUpEquipVersion : 1; }
		}

		public int nextGradeMaterialsNum
		{
			get
			{
				return m_equipLvData != null ? m_equipLvData.nextGradeMaterialsNum : 0;
			}
		}

		/// <summary>
		/// Returns -1 with quantity 0 when no level data is loaded; otherwise both the result and
		/// the quantity come from EquipLvData for the given index.
		/// </summary>
		public int GetVersionUpMaterial(int index, out int quantity)
		{
			if ( m_equipLvData != null )
			{
				return m_equipLvData.GetVersionUpMaterial(index, out quantity);
			}
			quantity = 0;
			return -1;
		}

		public int GetGradeUpMaterial(int index, out int quantity)
		{
			if ( m_equipLvData != null )
			{
				return m_equipLvData.GetGradeUpMaterial(index, out quantity);
			}
			quantity = 0;
			return -1;
		}

		/// <summary>
		/// 奇抜度
		/// </summary>
		public int rank
		{
			get
			{
				return m_equipLvData != null ? m_equipLvData.rank : 0;
			}
		}

		/// <summary>
		/// レア度
		/// </summary>
		public int rarity
		{
			get
			{
				return m_equipLvData != null ? m_equipLvData.rarity : 0;
			}
		}

		public float hp
		{
			get
			{
				return m_equipLvData != null ? m_equipLvData.hp : 0;
			}
		}

		public float attack
		{
			get
			{
				return m_equipLvData != null ? m_equipLvData.attack : 0;
			}
		}

		public float attackNear
		{
			get
			{
				return m_equipLvData != null ? m_equipLvData.attackNear : 0;
			}
		}

		public float attackFar
		{
			get
			{
				return m_equipLvData != null ? m_equipLvData.attackFar : 0;
			}
		}

		public float defense
		{
			get
			{
				return m_equipLvData != null ? m_equipLvData.defense : 0;
			}
		}

		public float evasion
		{
			get
			{
				return m_equipLvData != null ? m_equipLvData.evasion : 0;
			}
		}

		public float reload
		{
			get
			{
				return m_equipLvData != null ? m_equipLvData.reload : 0;
			}
		}

		public float precision
		{
			get
			{
				return m_equipLvData != null ? m_equipLvData.precision : 0;
			}
		}

		public float fov
		{
			get
			{
				return m_equipLvData != null ? m_equipLvData.fov : 0;
			}
		}

		int ISortableData.id { get { return id; } }
		/// <summary>
		/// The version number serves as the level sort key.
		/// </summary>
		int ISortableData.level { get { return version; } }
		float ISortableData.hp { get { return hp; } }
		float ISortableData.attack { get { return attack; } }
		float ISortableData.defense { get { return defense; } }
		float ISortableData.evasion { get { return evasion; } }
		float ISortableData.reload { get { return reload; } }
		float ISortableData.precision { get { return precision; } }
		float ISortableData.fov { get { return fov; } }
		int ISortableData.friendship { get { return 0; } }
		int ISortableData.rarity { get { return rarity; } }
		/// <summary>
		/// Sorting and filtering use rank 0 here, even though the public rank property reads the
		/// master value.
		/// </summary>
		int ISortableData.rank { get { return 0; } }
		long ISortableData.get { get { return getDate; } }
		int IFilterableData.rarity { get { return rarity; } }
		int IFilterableData.rank { get { return 0; } }
				
		public int ownerID { get; private set; }

		public int equipUserID { get; set; }

		public int wearUserID { get; set; }

		public bool isSizeNG { get; set; }

		public VersionUpState versionUpState
		{
			get;set;
		}

		public bool isOnlyWear
		{
			get;set;
		}

		public EquipLvData equipLvData
		{
			get
			{
				return m_equipLvData;
			}
		}

		public int skillID
		{
			get
			{
				return m_equipLvData != null ? m_equipLvData.skillID : 0;
			}
		}

		public int trainingID
		{
			get
			{
				return m_equipLvData != null ? m_equipLvData.trainingID : 0;
			}
		}

		/// <summary>
		/// Only clears the cache. An override must reload it after calling this, because every
		/// getter falls back once the cache is null.
		/// </summary>
		public virtual void UpdateVersion(int version)
		{
			m_version = version;
			m_equipLvData = null;
		}

		public void CopyTo( NetOwnEquipData dest )
		{
			dest.m_id				= m_id;
			dest.m_version			= m_version;
			dest.m_dataID			= m_dataID;
			dest.isNew				= this.isNew;
			dest.ownerID			= this.ownerID;
			dest.equipUserID		= this.equipUserID;
			dest.wearUserID			= this.wearUserID;
			// Assigns the same EquipLvData instance, so the source and the destination share it
			// until either one's version changes.
			dest.m_equipLvData		= this.m_equipLvData;
		}

		public bool IsSizeNG()
		{
			return isSizeNG;
		}

		public bool IsEquip()
		{
			// -1, set by the constructor, means no character has this item equipped.
			return equipUserID != -1;
		}

		public bool IsWear()
		{
			return wearUserID != -1;
		}
		
		protected EquipLvData m_equipLvData;
	}

	/// <summary>
	/// 武器所持ネット用データ
	/// </summary>
	public class NetWeaponOwnData : NetOwnEquipData
	{
		public NetWeaponOwnData(long dataID, int ownerID, int id) : base(dataID, ownerID, id)
		{
			TryUpdateLvData();
		}

		/// <summary>
		/// 攻撃タイプ(遠距離・近距離)
		/// </summary>
		public WeaponType weaponType
		{
			get
			{
				if ( m_equipLvData != null )
				{
					return (m_equipLvData as WeaponLvData).weaponType;
				}
				// Off is returned when no level data is loaded.
				return WeaponType.Off;
			}
		}

		public override void UpdateVersion(int version)
		{
			base.UpdateVersion(version);
			TryUpdateLvData();
		}

		private void TryUpdateLvData()
		{
			// After base.UpdateVersion clears the cache this always reloads, and in the
			// constructor it loads version 0. The version comparison only decides anything when
			// data is already cached.
			if ( m_equipLvData == null || (m_equipLvData != null && m_equipLvData.version != version) )
			{
				m_equipLvData = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.weapon.GetLvData(id, version);
			}
		}

		public void CopyTo( NetWeaponOwnData dest )
		{
			base.CopyTo(dest);
		}
	}
	
	/// <summary>
	/// ドレス所持ネット用データ
	/// </summary>
	public class NetDressOwnData : NetOwnEquipData
	{
		public NetDressOwnData(long dataID, int ownerID, int id) : base(dataID, ownerID, id)
		{
			TryUpdateLvData();
		}
		
		public override void UpdateVersion(int version)
		{
			base.UpdateVersion(version);
			TryUpdateLvData();
		}
		
		private void TryUpdateLvData()
		{
			if ( m_equipLvData == null || (m_equipLvData != null && m_equipLvData.version != version) )
			{
				// Follows the same reload rule as the weapon class but reads the dress table.
				m_equipLvData = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.dress.GetLvData(id, version);
			}
		}

		public void CopyTo( NetDressOwnData dest )
		{
			base.CopyTo(dest);
		}
	}
	
	/// <summary>
	/// アクセサリー所持ネット用データ
	/// </summary>
	public class NetAccessoryOwnData : NetOwnEquipData
	{
		public NetAccessoryOwnData(long dataID, int ownerID, int id) : base(dataID, ownerID, id)
		{
			TryUpdateLvData();
		}
		
		public override void UpdateVersion(int version)
		{
			base.UpdateVersion(version);
			TryUpdateLvData();
		}

		private void TryUpdateLvData()
		{
			if ( m_equipLvData == null || ( m_equipLvData != null && m_equipLvData.version != version) )
			{
				m_equipLvData = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.accessory.GetLvData(id, version);
			}
		}

		public void CopyTo( NetAccessoryOwnData dest )
		{
			base.CopyTo(dest);
		}
	}
	
	/// <summary>
	/// ウィング所持ネット用データ
	/// </summary>
	public class NetWingOwnData : NetOwnEquipData
	{
		public NetWingOwnData(long dataID, int ownerID, int id) : base(dataID, ownerID, id)
		{
			TryUpdateLvData();
		}

		public override void UpdateVersion(int version)
		{
			base.UpdateVersion(version);
			TryUpdateLvData();
		}

		private void TryUpdateLvData()
		{
			if ( m_equipLvData == null || (m_equipLvData != null && m_equipLvData.version != version) )
			{
				m_equipLvData = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.wing.GetLvData(id, version);
			}
		}

		public void CopyTo( NetWingOwnData dest )
		{
			base.CopyTo(dest);
			dest.m_equipLvData		= this.m_equipLvData;
		}
	}
}
