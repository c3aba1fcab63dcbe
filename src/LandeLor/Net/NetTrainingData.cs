/*
 * Describes one training option for a character. The server supplies the ID, level, new flag and
 * costume. Setting id caches the matching DbTraining from Database.Instance.training, and the
 * cost, skill and per-level stat properties read from that cached row. When no row is cached they
 * fall back to 0, -1 or an empty string.
 */
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;

namespace LandeLor.Net
{
	public class NetTrainingData
	{
		public int level;
		public bool isNew;

		public int costumeID		= -1;
		public int costumeVersion	= 1;

		private int					m_id;
		private DbTraining			m_dbData;

		public NetTrainingData()
		{
		}

		/// <summary>
		/// The setter fetches the row only when nothing is cached or the cached row has a different
		/// training_id, so assigning the same ID again skips the lookup. If the lookup yields null,
		/// the next assignment tries again.
		/// </summary>
		public int id{
			get{ return this.m_id; }
			set{
				if( ( this.m_dbData == null ) || ( this.m_dbData != null && this.m_dbData.training_id != value ) ) {
					this.m_dbData	= Database.Instance.training.GetTrainingData( value );
				}
				this.m_id		= value;
			}
		}

		public int trainingCost {
			get { return(this.m_dbData != null) ? this.m_dbData.cost : 0; }
		}

		public int skillID{
			get{
				if( this.m_dbData != null ){
					return this.m_dbData.skill_id;
				}
				return -1;
			}
		}

		public string skillName{
			get{
				if( this.m_dbData != null ){
					// The name comes through skillID, so it matches the cached row's skill_id.
					return DyUtility.GetSkillName( this.skillID, false );
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// The per-level arrays are indexed by level minus one, so level 3 reads element 2. A level
		/// of 0, or one that runs past the array length, returns 0 instead of throwing. The four
		/// gain properties below follow the same rule.
		/// </summary>
		public int skillProb{
			get{
				if( this.m_dbData != null ){
					int index = this.level - 1;
					if( 0 <= index && index < this.m_dbData.emission.Length ){
						return this.m_dbData.emission[index];
					}
				}
				return 0;
			}
		}

		public int gainePower{
			get{
				if( this.m_dbData != null ){
					int index = this.level - 1;
					if( 0 <= index && index < this.m_dbData.power.Length ){
						return this.m_dbData.power[index];
					}
				}
				return 0;
			}
		}
	
		public int gainePhysical{
			get{
				if( this.m_dbData != null ){
					int index = this.level - 1;
					if( 0 <= index && index < this.m_dbData.physical.Length ){
						return this.m_dbData.physical[index];
					}
				}
				return 0;
			}
		}

		public int gaineMental{
			get{
				if( this.m_dbData != null ){
					int index = this.level - 1;
					if( 0 <= index && index < this.m_dbData.mental.Length ){
						return this.m_dbData.mental[index];
					}
				}
				return 0;
			}
		}

		public int gaineGirlPower{
			get{
				if( this.m_dbData != null ){
					int index = this.level - 1;
					if( 0 <= index && index < this.m_dbData.girl_power.Length ){
						return this.m_dbData.girl_power[index];
					}
				}
				return 0;
			}
		}
	}
}
