/*
 * Shows one character's name, level and five stats (HP, attack, defense, evasion, precision) as a
 * menu item. Assigning charaStatus copies the character's net totals into the current-value
 * properties. UpdateDisplay then writes the name, the level text and each StatusParamVar's current
 * and next pair to the UI, and shows or hides the name frame. The next values come from the
 * character's totals in Sortie mode, or from the add* properties otherwise. InitializeFromLayout
 * fills the name-frame views, and Co_Restart brings the item back to its default state before
 * refreshing.
 */
using LanbeTix;
using LanbeTix.Gfx;
using System.Collections;
using System.Collections.Generic;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using UIParts = LandeLor.Game.Menu.UIParts;
using UnityEngine;
using UnityEngine.UI;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 各キャラの能力値アイテムクラス。
	/// </summary>
	/// <remarks>
	/// もともとはCmnPanelCharaStatus。キャラを編成する時に使用する。もろもろ整理してパネル以外からもつかえるようになった！
	/// </remarks>
    public class CmnCharaStatusItem : UIObject
    {
    	/// <summary>
    	/// アイテムが現状リストで使われているのか、出撃キャラ枠で使われているのかでの処理を切り替える。
    	/// </summary>
        public enum UseType
        {
            /// <summary>
            /// Next values are taken from the add* properties.
            /// </summary>
            Normal,
            /// <summary>
            /// Next values are taken from the character's total stats whenever a character is set.
            /// </summary>
            Sortie,
        }

		// 画面周りのUI系が　何　な　の　かを集結。
		[SerializeField]
		private Text m_uiName = null;
		[SerializeField]
		private	Text m_uiLevel = null;

		// 能力の数値
		[SerializeField]
		private List<StatusParamVar>		m_uiParamList = null;

		// キャラ名枠。（画像（背景画像と帯画像）のほうはテキストに応じてレイアウトエディタで拡張する。名前表示をオフにした時はキャラ名枠画像は全て非表示にする。）
		private ViewBase[]					m_nameViewList;

		// 現在画面に表示されているキャラ。
		// データ未設定はそもそも現在設定されているキャラはいないという意味。面倒だから委譲でやる。
		private CharacterStatusData			m_charaStatus;

		/// <summary>
		/// UpdateDisplay applies this to all three name-frame views, and Co_Restart sets it back to
		/// true.
		/// </summary>
		public bool isVisibleName = true;
		/// <summary>
		/// UpdateDisplay copies this into the enableVariation of every StatusParamVar.
		/// </summary>
		public bool isVisibleNextValues = true;
		public CmnCharaStatusItem.UseType useType;

		/// <summary>
		/// Finds the three name-frame views by their layout IDs; isVisibleName toggles exactly
		/// these views. It returns true whatever the base call returned.
		/// </summary>
		public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
		{
			base.InitializeFromLayout(layout, uvMan);

			// キャラ名関連のビュー取得。
			this.m_nameViewList = new ViewBase[3];
			this.m_nameViewList[ 0 ] = layout.FindViewByExId( "root_1_chara_prm_txt_name" );
			this.m_nameViewList[ 1 ] = layout.FindViewByExId( "root_1_chara_prm_txt_lv" );
			this.m_nameViewList[ 2 ] = layout.FindViewByExId( "root_1_chara_prm_base" );

			return true;
		}

		public override IEnumerator Co_Restart()
		{
			// This is paired with the SubRefreshCount call at the end, so the whole restart falls
			// between the two counter calls.
			AddRefreshCount();

			// 全てのパラメータを初期化する。
			for( int i = 0; i < m_uiParamList.Count; i++ )
			{
				StatusParamVar param = m_uiParamList[i];
				// Each parameter is yielded on, so it finishes initializing before the next one
				// starts.
				yield return StartCoroutine(param.Co_Initialize());
			}

			// 初期状態にする。
			this.useType = UseType.Normal;
			this.isVisibleName = true;
			this.isVisibleNextValues = true;
			// Assigning null through the property also zeroes all five current values before
			// UpdateDisplay runs.
			this.charaStatus = null;

			// 更新して表示を反映させる。
			this.UpdateDisplay();

			SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			// 全てのパラメータを破棄する。
			for( int i = 0; i < m_uiParamList.Count; i++ )
			{
				StatusParamVar param = m_uiParamList[i];
				yield return StartCoroutine(param.Co_Clear());
			}

			SubRefreshCount();
		}

		// キャラのステータスを設定する。nullに設定すればキャラそのものを削除可能。（このキャラを破棄した時にいる場合はnullにしてください）
		public CharacterStatusData charaStatus
		{
			get{ return this.m_charaStatus; }
			set{
				// The setter does not refresh the display, so callers must call UpdateDisplay
				// afterwards. Each net total is cast to int.
				m_charaStatus = value;

				if( this.m_charaStatus != null )
				{
					this.hp      = (int)this.m_charaStatus.netTotalHP;
					this.attack  = (int)this.m_charaStatus.netTotalAttack;
					this.defense = (int)this.m_charaStatus.netTotalDefense;
					this.evasion = (int)this.m_charaStatus.netTotalEvasion;
					this.precision = (int)this.m_charaStatus.netTotalPrecision;
				}
				else
				{
					// With no character, all five current values drop to 0. The add* values are
					// left alone; Reset is what clears those.
					int temp = 0;
					this.precision = temp;
					this.evasion = temp;
					this.defense = temp;
					this.attack = temp;
					this.hp = temp;
				}
			}
		}

		public int charaID{
			get{
				if(this.charaStatus != null)
				{
					return this.charaStatus.characterID;
				}
				// -1 stands for "no character".
				return -1;
			}
		}

		public int charaLv{
			get{
				if( this.charaStatus != null )
				{
					return this.charaStatus.characterLv;
				}
				return 0;
			}
		}

		public string charaName{
			get{
				if(this.charaStatus != null)
				{
					// Looks up the full name through the Database by charaID, not from the status
					// object.
					return Database.Instance.chara.GetFullName(this.charaID);
				}
				return string.Empty;
			}
		}

		public string charaLvText{
			get{
				if( this.charaStatus != null )
				{
					// The message-table format receives the level as its only argument.
					string fmt = MessageManager.Instance.GetMessage( "common", "level_number" );
					return string.Format( fmt, this.charaLv );
				}
				return string.Empty;
			}
		}

        /// <summary>現在値HP。</summary>
		public int hp { get; set; }
        /// <summary>現在値攻撃力。</summary>
		public int attack { get; set; }
        /// <summary>現在値防御力。</summary>
		public int defense { get; set; }
        /// <summary>現在値回避力。</summary>
		public int evasion { get; set; }
        /// <summary>現在値命中力。</summary>
		public int precision { get; set; }
        
        /// <summary>次の値HP。</summary>
		public int nextHp { get { return ( this.useType == UseType.Sortie && this.charaStatus != null ) ? (int)this.charaStatus.totalHP : this.addHp; } }
        /// <summary>次の値攻撃力。</summary>
		public int nextAttack { get { return ( this.useType == UseType.Sortie && this.charaStatus != null ) ? (int)this.charaStatus.totalAttack : this.addAttack; } }
        /// <summary>次の値防御力。</summary>
		public int nextDefense { get { return ( this.useType == UseType.Sortie && this.charaStatus != null ) ? (int)this.charaStatus.totalDefense : this.addDefense; } }
        /// <summary>次の値回避力。</summary>
		public int nextEvasion { get { return ( this.useType == UseType.Sortie && this.charaStatus != null ) ? (int)this.charaStatus.totalEvasion : this.addEvasion; } }
        /// <summary>次の値命中力。</summary>
		public int nextPrecision { get { return ( this.useType == UseType.Sortie && this.charaStatus != null ) ? (int)this.charaStatus.totalPrecision : this.addPrecision; } }
        
        /// <summary>加算値HP。</summary>
		public int addHp { get; set; }
        /// <summary>加算値攻撃力。</summary>
		public int addAttack { get; set; }
        /// <summary>加算値防御力。</summary>
		public int addDefense { get; set; }
        /// <summary>加算値回避力。</summary>
		public int addEvasion { get; set; }
        /// <summary>加算値命中力。</summary>
		public int addPrecision { get; set; }

		public void UpdateDisplay()
		{
			// 名前表示。
			if( this.m_uiName != null )
			{
				this.m_uiName.text = this.charaName;
			}

			// レベル表示。
			if( this.m_uiLevel != null )
			{
				this.m_uiLevel.text = this.charaLvText;
			}

			// 各能力をアイテムに適用する。
			if( this.m_uiParamList != null )
			{
				for( int i = 0; i < this.m_uiParamList.Count; i++ )
				{
					StatusParamVar param = this.m_uiParamList[i];

					// A parameter whose mode matches none of the five cases gets SetNumber(0, 0).
					int val = 0;
					int nextVal = 0;
					switch( param.mode )
					{
						// Example in Normal mode with hp 1200 and addHp 1350: nextHp falls back to
						// addHp, so SetNumber(1200, 1350).
						case StatusParam.Param.HP:			val = this.hp;		nextVal = this.nextHp;		break;
						case StatusParam.Param.Attack:		val = this.attack;	nextVal = this.nextAttack;	break;
						case StatusParam.Param.Defense:		val = this.defense;	nextVal = this.nextDefense;	break;
						case StatusParam.Param.Evasion:		val = this.evasion;	nextVal = this.nextEvasion;	break;
						case StatusParam.Param.Precision:	val = this.precision;	nextVal = this.nextPrecision;	break;
					}
					// This must be set before SetNumber so that the next-value display follows the
					// flag.
					param.enableVariation = this.isVisibleNextValues;
					param.SetNumber( val, nextVal );
				}
			}

			// キャラ名表示/非表示。
			if( this.m_nameViewList != null )
			{
				for( int i = 0; i < this.m_nameViewList.Length; i++ )
				{
					this.m_nameViewList[i].enabled = this.isVisibleName;
				}
			}
		}

		/// <summary>
		/// Clears the character, which zeroes the current values through the setter, and clears the
		/// add values. It leaves useType and the visibility flags unchanged and does not refresh
		/// the display.
		/// </summary>
		public void Reset()
		{
			this.charaStatus = null;
			this.addHp = 0;
			this.addAttack = 0;
			this.addDefense = 0;
			this.addEvasion = 0;
			this.addPrecision = 0;
		}
	}
}
