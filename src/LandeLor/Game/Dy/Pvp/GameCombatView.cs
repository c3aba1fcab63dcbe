/*
 * Shows a PvP combat banner with stat-effect icons. InitializeFromLayout finds the effect slot
 * layouts and builds three tables of UV rectangles from the texture UV manager. Play puts those
 * rectangles on the serialized images, shows the effect slots named in a list and starts the
 * in/out animation. An up and a down effect of the same stat share one slot, and the direction
 * picks one of two line textures. InitializeFromLayout must run before Play, and callers poll
 * IsPlaying after Play until it returns false.
 */
using LanbeTix;
using LanbeTix.Gfx;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace LandeLor.Game.Dy.Pvp
{
	public class GameCombatView : UIObject
	{
		//-------------------------------------------------------------

		[SerializeField]
		private RawImageEx			m_uiCombatImage = null;

		/// <summary>
		/// Icon images indexed by effect kind, the same index as m_combatEffectLayout; each one's
		/// uvRect comes from m_effectUVs.
		/// </summary>
		[SerializeField]
		private List<RawImageEx>	m_uiEffectImageList = null;

		/// <summary>
		/// Line images indexed by kind; only kinds below this list's count get a line.
		/// </summary>
		[SerializeField]
		private List<RawImageEx>	m_uiEffectLineList = null;

		/// <summary>
		/// Particle images indexed by kind; only kinds below this list's count are switched on.
		/// </summary>
		[SerializeField]
		private List<RawImageEx>	m_uiEffectParticleList = null;


		//-------------------------------------------------------------
		// エフェクトレイアウトリスト.
		private List<AbsoluteLayout>	m_combatEffectLayout = null;

		// 戦闘UVテーブル.
		private Rect[]					m_combatUVs = null;
		// エフェクトUVテーブル.
		private Rect[]					m_effectUVs = null;
		// エフェクト・ラインデータ.
		private Rect[]					m_effectLineUVs = null;

		// 演出終了確認用レイアウト.
		private AbsoluteLayout			mPlayingCheckLayout = null;
		
		// エフェクトレイアウトテーブル.
		private static string[] cCOMBAT_EFFECT_LAYOUT_TBL =
		{
			"root_1_combat_st_01",
			"root_1_combat_st_02",
			"root_1_combat_st_03",
			"root_1_combat_st_04",
			"root_1_combat_st_05",
			"root_1_combat_st_06",
		};

		// エフェクトイメージテーブル.
		private static string[] cCOMBAT_EFFECT_IMAGE_TBL =
		{
			"encounter_st_01_a",
			"encounter_st_01_b",
			"encounter_st_02_a",
			"encounter_st_02_b",
			"encounter_st_03_a",
			"encounter_st_03_b",
			"encounter_st_04_a",
			"encounter_st_04_b",
			"encounter_st_05",
			"encounter_st_06",
		};
		
		// コンバットエフェクトテーブル.
		private static string[] EFF_TEX_TBL = 
		{
			"attack_txt_base_03_a",
			"attack_txt_base_03_b",
		};

		// 演出中？.
		private bool isPlaying
		{
			get;
			set;
		}

		/// <summary>
		/// レイアウトより初期化
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			// Play animates this inherited root layout and takes its element 0 to check when
			// playback ends.
			m_animInOutAbs = layout.FindViewByExId("root_1_combat_layout_root") as AbsoluteLayout;
			
			// エフェクトベース.
			if(m_combatEffectLayout == null)
			{
				// エフェクトイメージベース.
				m_combatEffectLayout = new List<AbsoluteLayout>();
			}

			// One slot per CombatEffectKind value, looked up by position in the table, so the
			// table order must follow the enum order; entries are appended to any already in the
			// list.
			for(int num = 0; num < Enum.GetNames(typeof(PvpConst.CombatEffectKind)).Length; num++)
			{
				m_combatEffectLayout.Add(layout.FindViewByExId(cCOMBAT_EFFECT_LAYOUT_TBL[num]) as AbsoluteLayout);
			}

			StringBuilder strb = new StringBuilder(30);

			// One rectangle per CombatType, with 1-based two-digit names: index 0 looks up
			// "encounter_txt_01" and index 11 looks up "encounter_txt_12".
			m_combatUVs = new Rect[Enum.GetNames(typeof(PvpConst.CombatType)).Length];
			string format = "encounter_txt_{0:D2}";
			for(int num = 0; num < m_combatUVs.Length; num++)
			{
				strb.Clear();
				strb.AppendFormat(format, num + 1);
				TexUVData data = uvMan.GetUVData(strb.ToString());

				if(data != null)
				{
					m_combatUVs[num] = LayoutUGUIUtility.MakeUnityUVRect(data);
				}
				else
				{
					// A missing UV entry is stored as an empty rect instead of failing
					// initialization.
					m_combatUVs[num] = new Rect(0f, 0f, 0f, 0f);
				}
			}
			
			// Indexed by CombatEffectType value, so cCOMBAT_EFFECT_IMAGE_TBL must list its names
			// in that enum's order.
			m_effectUVs = new Rect[Enum.GetNames(typeof(PvpConst.CombatEffectType)).Length];
			for(int num = 0; num < m_effectUVs.Length; num++)
			{
				strb.Clear();
				strb.AppendFormat(cCOMBAT_EFFECT_IMAGE_TBL[num]);
				TexUVData data = uvMan.GetUVData(strb.ToString());
				
				if(data != null)
				{
					m_effectUVs[num] = LayoutUGUIUtility.MakeUnityUVRect(data);
				}
				else
				{
					m_effectUVs[num] = new Rect(0f, 0f, 0f, 0f);
				}
			}
			
			// Index 0 is the line texture for an up effect and index 1 for a down effect.
			m_effectLineUVs = new Rect[2];
			for(int num = 0; num < m_effectLineUVs.Length; num++)
			{
				TexUVData data = uvMan.GetUVData(EFF_TEX_TBL[num].ToString());
				
				if(data != null)
				{
					m_effectLineUVs[num] = LayoutUGUIUtility.MakeUnityUVRect(data);
				}
				else
				{
					m_effectLineUVs[num] = new Rect(0f, 0f, 0f, 0f);
				}
			}

			return(true);
		}
		
		// コンバットエフェクト表示初期化.
		private void SetCombatEffectInit()
		{
			// Hides every slot, line and particle so nothing from an earlier Play stays visible;
			// icons are hidden through their slot layout.
			for(int count = 0; count < m_combatEffectLayout.Count; count++)
			{
				m_combatEffectLayout[count].enabled = false;
			}
			
			for(int count = 0; count < m_uiEffectLineList.Count; count++)
			{
				m_uiEffectLineList[count].enabled = false;
			}
			
			for(int count = 0; count < m_uiEffectParticleList.Count; count++)
			{
				m_uiEffectParticleList[count].enabled = false;
			}
		}
		
		// コンバットエフェクト表示逐次処理.
		private void SetCombatEffectInner(int _kind, PvpConst.CombatEffectType _type, bool isUp)
		{
			// A negative kind marks an effect type that has no slot.
			if(_kind < 0)
			{
				return;
			}
			
			int uvType = (isUp)? 0 : 1;
			int Num = (int)_type;
			
			if(_kind < m_uiEffectLineList.Count)
			{
				m_uiEffectLineList[_kind].uvRect = m_effectLineUVs[uvType];
				// ラインON.
				m_uiEffectLineList[_kind].enabled = true;
			}
			if(_kind < m_uiEffectParticleList.Count)
			{
				// パーティクルON.
				m_uiEffectParticleList[_kind].enabled = true;
			}
			// The icon uses the rect for the exact type, so AttackUp and AttackDown share a slot
			// but show different art. For example, DefenseDown gives kind Defense with isUp false,
			// so the line gets m_effectLineUVs[1] and the icon gets m_effectUVs[(int)DefenseDown].
			m_uiEffectImageList[_kind].uvRect = m_effectUVs[Num];
			// イメージON.
			m_combatEffectLayout[_kind].enabled = true;
		}
		
		// コンバットエフェクト表示.
		private void SetCombatEffect(List<PvpConst.CombatEffectType> _list)
		{
			// The reset runs before the null and empty checks, so an empty list still clears
			// earlier effects.
			SetCombatEffectInit();

			if(_list == null)
			{
				return;
			}

			if(_list.Count <= 0)
			{
				return;
			}

			for(int count = 0; count < _list.Count; count++)
			{
				// Types with no case keep -1 and are skipped by SetCombatEffectInner.
				int kinds = -1;
				bool isUP = true;
				switch(_list[count])
				{
				case PvpConst.CombatEffectType.AttackUp:
					kinds = (int)PvpConst.CombatEffectKind.Attack;
					isUP = true;
					break;
					
				case PvpConst.CombatEffectType.AttackDown:
					kinds = (int)PvpConst.CombatEffectKind.Attack;
					isUP = false;
					break;
				
				case PvpConst.CombatEffectType.DefenseUp:
					kinds = (int)PvpConst.CombatEffectKind.Defense;
					isUP = true;
					break;
					
				case PvpConst.CombatEffectType.DefenseDown:
					kinds = (int)PvpConst.CombatEffectKind.Defense;
					isUP = false;
					break;
				
				case PvpConst.CombatEffectType.EvasionUp:
					kinds = (int)PvpConst.CombatEffectKind.Evasion;
					isUP = true;
					break;

				case PvpConst.CombatEffectType.EvasionDown:
					kinds = (int)PvpConst.CombatEffectKind.Evasion;
					isUP = false;
					break;
				
				case PvpConst.CombatEffectType.PrecisionUp:
					kinds = (int)PvpConst.CombatEffectKind.Precision;
					isUP = true;
					break;

				case PvpConst.CombatEffectType.PrecisionDown:
					kinds = (int)PvpConst.CombatEffectKind.Precision;
					isUP = false;
					break;
				
				case PvpConst.CombatEffectType.AttackBigUp:
					kinds = (int)PvpConst.CombatEffectKind.AttackBig;
					isUP = true;
					break;

				case PvpConst.CombatEffectType.DefenseBigDown:
					kinds = (int)PvpConst.CombatEffectKind.DefenseBig;
					isUP = false;
					break;
				}

				// If two types map to the same kind, the later one overwrites that slot's
				// rectangles.
				SetCombatEffectInner(kinds, _list[count], isUP);
			}
		}
		
		/// <summary>
		/// 演出中か.
		/// </summary>
		public bool IsPlaying()
		{
			// Returns true only while the flag is set and the check layout is still animating; the
			// first false result clears both, so later calls skip the layout.
			if(isPlaying)
			{
				if(mPlayingCheckLayout.IsPlaying())
				{
					return(true);
				}
				
				isPlaying = false;
				mPlayingCheckLayout = null;
			}
			
			return(false);
		}
		
		/// <summary>
		/// 演出再生.
		/// </summary>
		public void Play(int _combatID, List<PvpConst.CombatEffectType> _list)
		{
			if(null != m_uiCombatImage)
			{
				// _combatID indexes m_combatUVs by CombatType position.
				m_uiCombatImage.uvRect = m_combatUVs[_combatID];
			}
			
			// エフェクト表示.
			SetCombatEffect(_list);
			
			// 演出状態.
			mPlayingCheckLayout = m_animInOutAbs[0] as AbsoluteLayout;
			// The flag is set after the animation starts, so the next IsPlaying call polls the new
			// playback.
			m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_HIDE_LABEL, ANIM_ST_SHOW_LABEL);
			isPlaying = true;
		}
		
		/// <summary>
		/// 強制終了.
		/// </summary>
		public void ForceStop()
		{
			// Uses the show label for both arguments and leaves isPlaying set; IsPlaying clears it
			// once the check layout stops.
			m_animInOutAbs.StartAllAnimGoStop(ANIM_ST_SHOW_LABEL, ANIM_ST_SHOW_LABEL);
		}
	}
}
