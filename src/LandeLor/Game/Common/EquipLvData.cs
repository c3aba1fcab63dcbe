/*
 * Holds one equipment version's data: a version number, seven stat fields, and two tables mapping
 * material item ID to quantity, one for version-up and one for grade-up. Most descriptive
 * properties are virtual and return fixed defaults here (0, -1, false, 1) for derived classes to
 * override. Both the constructor and the version setter go through UpdateVersion. The material
 * tables are filled only through protected Add methods that merge repeated IDs, and are read back
 * by position, bounded by the two count properties. CopyTo copies stats and replaces the
 * destination's materials.
 */
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Dy;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// バージョンや素材が変わる装備のベースデータ.
	/// </summary>
	public class EquipLvData : BaseData, IVersionUpData, IRankData, IParameterData
	{
		/// <summary>バージョン.</summary>
		protected int m_version;

		/// <summary>HP.</summary>
		protected float m_hp;
		/// <summary>攻撃力.</summary>
		protected float m_attack;
		/// <summary>防御力.</summary>
		protected float m_defense;
		/// <summary>回避.</summary>
		protected float m_evasion;
		/// <summary>リロード.</summary>
		protected float m_reload;
		/// <summary>精度.</summary>
		protected float m_precision;
		/// <summary>視野角.</summary>
		protected float m_fov;

		/// <summary>レベルを上げる為に必要な素材リスト.</summary>
		private Dictionary<int, int> m_nextVersionMatDic = null;

		/// <summary>次のグレードに上げる装備を作成する為の素材リスト.</summary>
		private Dictionary<int, int> m_nextGradeMatDic = null;

		/// <summary>コンストラクタ.</summary>
		/// <param name="id">装備ID.</param>
		/// <param name="version">バージョン.</param>
		public EquipLvData(int id, int version)
			: base(id)
		{
			// Both tables are created before UpdateVersion runs, so an override of UpdateVersion
			// that runs during construction finds them ready.
			m_nextVersionMatDic = new Dictionary<int, int>();
			m_nextGradeMatDic = new Dictionary<int, int>();
			// This is a virtual call from a constructor, so a derived override runs before the
			// derived constructor's own body.
			UpdateVersion(version);
		}

		/// <summary>コピーコンストラクタ.</summary>
		/// <param name="src">複写元.</param>
		public EquipLvData(EquipLvData src)
			: base(src)
		{
			// CopyTo clears and refills the destination's tables, so these must exist before it is
			// called on this instance.
			m_nextVersionMatDic = new Dictionary<int, int>();
			m_nextGradeMatDic = new Dictionary<int, int>();
			// UpdateVersion is not called here, so version-dependent state comes from src rather
			// than being rebuilt.
			src.CopyTo(this);
		}

		//-----------------------------------------------
		// バージョン
		//-----------------------------------------------

		public int version
		{
			get { return m_version; }
			set { UpdateVersion(value); }
		}

		/// <summary>最大バージョン.</summary>
		public virtual int maxVersion { get { return 0; } }

		/// <summary>最大バージョンであるか.</summary>
		public bool isMaxVersion { get { return this.maxVersion <= this.version; } }

		/// <summary>バージョンアップに必要な素材の数.</summary>
		public int nextVersionMaterialsNum { get { return m_nextVersionMatDic.Count; } }
		/// <summary>
		/// The base defaults mean no grade-up, no target equipment (-1), and a target version of 1.
		/// </summary>
		public virtual bool isGradeUp { get { return false; } }
		public virtual int gradeUpEquipID { get { return -1; } }
		public virtual int gradeUpEquipVersion { get { return 1; } }
		public int nextGradeMaterialsNum { get { return m_nextGradeMatDic.Count; } }

		//-----------------------------------------------
		// ランク
		//-----------------------------------------------

		public int rank { get { return 0; } }

		//-----------------------------------------------
		// レアリティ
		//-----------------------------------------------

		public virtual int rarity { get { return 0; } }

		//-----------------------------------------------
		// スキル
		//-----------------------------------------------

		public virtual int skillID { get { return -1; } }
		public virtual int skillLv { get { return 0; } }
		public virtual int skillMaxLv { get { return 0; } }

		//-----------------------------------------------
		// 訓練
		//-----------------------------------------------

		public virtual int trainingID { get { return -1; } }
		public virtual int trainingLv { get { return 0; } }
		public virtual int trainingMaxLv { get { return 0; } }

		//-----------------------------------------------
		// ステータス
		//-----------------------------------------------

		public virtual float hp { get { return m_hp; } }
		public virtual float attack { get { return m_attack; } }
		public virtual float attackNear { get { return this.attack; } }
		public virtual float attackFar { get { return this.attack; } }
		public virtual float defense { get { return m_defense; } }
		public virtual float evasion { get { return m_evasion; } }
		public virtual float reload { get { return m_reload; } }
		public virtual float precision { get { return m_precision; } }
		public virtual float fov { get { return m_fov; } }

		/// <summary>必要素材のクリア.</summary>
		protected void ClearMaterials()
		{
			m_nextVersionMatDic.Clear();
			m_nextGradeMatDic.Clear();
		}

		/// <summary>バージョンアップに必要な素材の追加.</summary>
		/// <param name="matID">素材のアイテムID.</param>
		/// <param name="quantity">素材の個数.</param>
		protected void AddVersionUpMaterial(int matID, int quantity)
		{
			// A zero or negative ID or quantity is ignored, so the table only ever holds positive
			// entries.
			if (0 < matID && 0 < quantity)
			{
				if (!m_nextVersionMatDic.ContainsKey(matID))
				{
					m_nextVersionMatDic.Add(matID, 0);
				}
				// A repeated ID adds to its existing quantity. For example, Add(5, 2) then Add(5,
				// 3) leaves a single entry with ID 5 and quantity 5.
				m_nextVersionMatDic[matID] += quantity;
			}
		}

		/// <summary>グレードアップに必要な素材の追加.</summary>
		/// <param name="matID">素材のアイテムID.</param>
		/// <param name="quantity">素材の個数.</param>
		protected void AddGradeUpMaterial(int matID, int quantity)
		{
			if (0 < matID && 0 < quantity)
			{
				if (!m_nextGradeMatDic.ContainsKey(matID))
				{
					m_nextGradeMatDic.Add(matID, 0);
				}
				m_nextGradeMatDic[matID] += quantity;
			}
		}

		/// <summary>バージョンアップ素材のアイテムIDを取り出す.</summary>
		/// <param name="index"></param>
		/// <param name="quantity"></param>
		public int GetVersionUpMaterial(int index, out int quantity)
		{
			// This walks the dictionary to the index-th enumerated entry. With entries {10: 2, 11:
			// 4} enumerated in that order, index 1 returns 11 with quantity 4.
			int count = 0;
			foreach (var item in m_nextVersionMatDic)
			{
				if (count == index)
				{
					quantity = item.Value;
					return item.Key;
				}
				count++;
			}

			// A negative index, or one at or past nextVersionMaterialsNum, reaches this point and
			// returns -1 with quantity 0.
			quantity = 0;
			return -1;
		}

		/// <summary>グレードアップ素材のアイテムIDを取り出す.</summary>
		/// <param name="index"></param>
		/// <param name="quantity"></param>
		public int GetGradeUpMaterial(int index, out int quantity)
		{
			// This works the same way as GetVersionUpMaterial, but on the grade-up table and
			// bounded by nextGradeMaterialsNum.
			int count = 0;
			foreach (var item in m_nextGradeMatDic)
			{
				if (count == index)
				{
					quantity = item.Value;
					return item.Key;
				}
				count++;
			}

			quantity = 0;
			return -1;
		}

		/// <summary>バージョンの更新.</summary>
		/// <param name="version">バージョン.</param>
		public virtual void UpdateVersion(int version)
		{
			// The base class only stores the value, and does not rebuild stats or material tables.
			this.m_version = version;
		}

		/// <summary>指定インスタンスへの複製.</summary>
		/// <param name="dest">複写先.</param>
		public void CopyTo(EquipLvData dest)
		{
			// This copies the BaseData portion first, then the fields declared in this class.
			base.CopyTo(dest);

			dest.m_version = this.m_version;
			dest.m_hp = this.m_hp;
			dest.m_attack = this.m_attack;
			dest.m_defense = this.m_defense;
			dest.m_evasion = this.m_evasion;
			dest.m_reload = this.m_reload;
			dest.m_precision = this.m_precision;
			dest.m_fov = this.m_fov;

			// The Add methods sum quantities for repeated IDs, so without this clear, copying into
			// an instance that already had materials would merge the quantities instead of
			// replacing them.
			dest.ClearMaterials();

			// Refilling through the Add methods keeps dest's tables as separate dictionaries from
			// this instance's, not shared references.
			foreach (var i in this.m_nextVersionMatDic)
			{
				dest.AddVersionUpMaterial(i.Key, i.Value);
			}
			foreach (var i in this.m_nextGradeMatDic)
			{
				dest.AddGradeUpMaterial(i.Key, i.Value);
			}
		}
	}
}
