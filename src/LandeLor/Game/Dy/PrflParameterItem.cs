/*
 * Shows a character's level, full name and five stats, all read from one CharacterStatusData. When
 * statusData is unset, each property falls back to -1 for the ID, empty text, or 0 for a stat.
 * UpdateDisplay writes the values only into the labels and StatusParam widgets that are wired.
 * Each StatusParam selects its stat through its own mode, so the list can hold any subset of stats
 * in any order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class PrflParameterItem : UIObject
	{
		[SerializeField]
		private Text m_characterLevel;
		[SerializeField]
		private Text m_characterName;
		[SerializeField]
		private List<StatusParam> m_paramList;

		/// <summary>
		/// Adds nothing beyond the base setup and always reports success.
		/// </summary>
		public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
		{
			base.InitializeFromLayout( layout, uvMan );
			return true;
		}
				
		// キャラステータス取得
		public CharacterStatusData statusData { get; set; }

		// キャラID
		public int charaID { get { return ( this.statusData != null ) ? this.statusData.characterID : -1; } }

		// キャラ名
		public string charaName {
			get {
				// The name lookup also needs the Database singleton; if the singleton does not
				// exist, the name is empty instead of the lookup failing.
				return ( this.statusData != null && SingletonBehaviour<Database>.Instance != null )
							? SingletonBehaviour<Database>.Instance.chara.GetFullName( this.charaID )
							: string.Empty;
			}
		}

		// キャラレベルテキスト
		public string charaLevelText {
			get {
				return ( this.statusData != null ) ? DyUtility.GetLevelText( this.statusData.characterLv ) : string.Empty;
			}
		}

		// HP
		public int hp {
			// Each net total is cast to int before it is handed to the digit widgets.
			get { return ( this.statusData != null ) ? (int)this.statusData.netTotalHP : 0; }
		}

		// 攻撃
		public int attack {
			get { return ( this.statusData != null ) ? (int)this.statusData.netTotalAttack : 0; }
		}

		// 防御
		public int defense {
			get { return ( this.statusData != null ) ? (int)this.statusData.netTotalDefense : 0; }
		}

		// 回避
		public int evasion {
			get { return ( this.statusData != null ) ? (int)this.statusData.netTotalEvasion : 0; }
		}

		// 精度
		public int precision {
			get { return ( this.statusData != null ) ? (int)this.statusData.netTotalPrecision : 0; }
		}

		public void UpdateDisplay()
		{
			// レベルの設定
			if( this.m_characterLevel != null ) {
				this.m_characterLevel.text = this.charaLevelText;
			}

			// 名前の設定
			if( this.m_characterName != null ) {
				this.m_characterName.text = this.charaName;
			}

			// パラメータの設定
			if( this.m_paramList != null ) {
				for( int i = 0; i < this.m_paramList.Count; i++ ) {
					StatusParam param = this.m_paramList[i];
					// Widgets whose mode is not one of these five are left unchanged.
					switch( param.mode ) {
						case StatusParam.Param.HP:
							param.SetNumber( this.hp );
							break;
						case StatusParam.Param.Attack:
							param.SetNumber( this.attack );
							break;
						case StatusParam.Param.Defense:
							param.SetNumber( this.defense );
							break;
						case StatusParam.Param.Evasion:
							param.SetNumber( this.evasion );
							break;
						case StatusParam.Param.Precision:
							param.SetNumber( this.precision );
							break;
					}
				}
			}
		}
	}
}
