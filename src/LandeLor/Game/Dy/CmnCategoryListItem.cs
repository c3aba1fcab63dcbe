/*
 * Shows one category tab whose image is cut from a shared texture by the UV rect of its catType,
 * and reports taps as the category's integer value. InitializeFromLayout must run first: it builds
 * one UV rect per enum value from CATEGORY_TEX_NAME through the TexUVListManager, and
 * UpdateDisplay then applies that rect to every listed image. Each CmnCategoryListItemBtnParts
 * forwards its decide transition to its root item's OnClick, which calls onClick with
 * (int)catType. SetSelect and SetEnableTouch push one state to all buttons at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// カテゴリリストのアイテム.
	/// </summary>
	public class CmnCategoryListItem : UIObject
	{
		/// <summary>
		/// カテゴリの種類.
		/// </summary>
		public enum CategoryType
		{
			/// <summary>
			/// The integer values are what onClick receives, so AllCostume reports -1 and Sword
			/// reports 8; every value needs an entry in CATEGORY_TEX_NAME because
			/// InitializeFromLayout looks each one up.
			/// </summary>
			AllCostume = -1,
			AllWeapon = 0,
			Revolver = 1,
			Automatic = 2,
			AssaultRifle = 3,
			SniperRifle = 4,
			Laser = 5,
			HeavyGun = 6,
			Funnel = 7,
			Sword = 8,
		}
		
		/// <summary>
		/// カテゴリ別テクスチャ名.
		/// </summary>
		private static Dictionary<CategoryType,string> CATEGORY_TEX_NAME = new Dictionary<CategoryType,string>()
		{
			{CategoryType.AllCostume,		"item_page_off_10"},
			{CategoryType.AllWeapon,		"item_page_off_00"},
			{CategoryType.Revolver,			"item_page_off_01"},
			{CategoryType.Automatic,		"item_page_off_02"},
			{CategoryType.AssaultRifle,		"item_page_off_03"},
			{CategoryType.SniperRifle,		"item_page_off_04"},
			{CategoryType.Laser,			"item_page_off_05"},
			{CategoryType.HeavyGun,			"item_page_off_06"},
			{CategoryType.Funnel,			"item_page_off_07"},
			{CategoryType.Sword,			"item_page_off_08"},
		};

		/// <summary>
		/// カテゴリの種類.
		/// </summary>
		public CategoryType	catType = CategoryType.AllCostume;
		
		/// <summary>
		/// UIイメージのリスト.
		/// </summary>
		[SerializeField] private List<RawImageEx>	m_uiImageList = null;
		
		/// <summary>
		/// ボタンのリスト.
		/// </summary>
		[SerializeField] private List<CmnCategoryListItemBtnParts>	m_btnList = null;
		
		/// <summary>
		/// カテゴリ別UV.
		/// </summary>
		private Dictionary<CategoryType,Rect>	m_catTexDic = null;

		/// <summary>
		/// 押下コールバック.
		/// </summary>
		public Action<int>	onClick { get; set; }

		/// <summary>
		/// レイアウトを設定してUVテーブルからUVデータを構築する.
		/// </summary>
		/// <param name="layout">Layout.</param>
		/// <param name="uvMan">UV manager.</param>
		public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
		{
			base.InitializeFromLayout( layout, uvMan );
			
			// Walks every enum name and parses it back, so each member gets exactly one Rect; a
			// texture name missing from the UV table yields a zero Rect rather than no entry, so
			// the lookup in UpdateDisplay still finds a key.
			string[] keys = Enum.GetNames( typeof(CategoryType) );
			m_catTexDic = new Dictionary<CategoryType, Rect>(keys.Length );
			for( var i = 0; i < keys.Length; i++ )
			{
				CategoryType catType = (CategoryType)Enum.Parse( typeof(CategoryType), keys[i] );

				TexUVData uv = uvMan.GetUVData( CATEGORY_TEX_NAME[catType] );
				if ( uv != null ) m_catTexDic.Add( catType, LayoutUGUIUtility.MakeUnityUVRect( uv ) );
				else m_catTexDic.Add( catType, new Rect(0, 0, 0, 0 ) );
			}
			
			return true;
		}
		
		/// <summary>
		/// 選択状態を設定.
		/// </summary>
		/// <param name="_isSelect"></param>
		public void SetSelect( bool _isSelect )
		{
			if ( m_btnList != null )
			{
				for( var i = 0; i < m_btnList.Count; i++ )
				{
					// Selected puts every button in the decided idle state, deselected puts every
					// button in the off idle state.
					if ( _isSelect ) m_btnList[i].ForceDecideIdle();
					else  m_btnList[i].ForceOffIdle();
				}
			}
		}

		/// <summary>
		/// タッチボタンの有効無効を設定します.
		/// </summary>
		/// <param name="isEnable"></param>
		public void SetEnableTouch( bool isEnable )
		{
			if ( m_btnList != null )
			{
				for( var i = 0; i < m_btnList.Count; i++ )
				{
					m_btnList[i].SetEnableTouch( isEnable );
				}
			}
		}
		
		/// <summary>
		/// 表示を更新.
		/// </summary>
		public void UpdateDisplay()
		{
			if ( m_uiImageList != null )
			{
				for( var i = 0; i < m_uiImageList.Count; i++ )
				{
					RawImageEx uiImage = m_uiImageList[i];
					// Needs InitializeFromLayout to have built m_catTexDic; all images get the
					// same rect, the one for the current catType.
					Rect uv = m_catTexDic[catType];
					uiImage.uvRect = uv;
				}
			}
		}

		/// <summary>
		/// 押下時の呼び出し.
		/// </summary>
		public void OnClick()
		{
			if ( onClick != null ) onClick( (int)catType );
		}
	}
	
	/// <summary>
	/// ボタンパーツ.
	/// </summary>
	public class CmnCategoryListItemBtnParts : AnimButtonBaseEx
	{
		/// <summary>
		/// ルートのコンポーネント.
		/// </summary>
		[SerializeField] private CmnCategoryListItem	m_root = null;
		
		/// <summary>
		/// 状態変化時のコールバック.
		/// </summary>
		/// <param name="preState">Pre state.</param>
		/// <param name="nextState">Next state.</param>
		protected override void CallbackChangeState( AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState )
		{
			base.CallbackChangeState( preState, nextState );
			
			// Only the Off to OffIdle transition counts as a tap; other state changes get only the
			// base handling.
			if ( preState == State.Off && nextState == State.OffIdle )
			{
				CallbackDecide();
			}
		}
		
		/// <summary>
		/// 決定時のコールバック.
		/// </summary>
		private void CallbackDecide()
		{
			if ( m_root == null ) return;
			
			m_root.OnClick();
		}
	}
}
