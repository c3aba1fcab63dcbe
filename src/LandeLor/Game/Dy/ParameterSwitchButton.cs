/*
 * A button that cycles through a list of parameter display modes, shows the label for the current
 * mode and reports the new mode when pressed. Initialization caches nine UV rects from
 * "common_chara_pack" for the keys btn_kirikae_txt_00 to btn_kirikae_txt_08, and starts with a
 * list of all modes 0 to 8. Each press, recognized as the change from Off to OffIdle, advances the
 * index and wraps it to 0, updates the image and calls onClick. SetupParameterList replaces the
 * list and goes back to its first entry.
 */
using System;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Gfx;
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// パラメータ切替ボタン.
	/// </summary>
	public class ParameterSwitchButton : AnimButtonBaseEx
	{
		#region Editor参照用

			[SerializeField]
			private RawImageEx		m_uiImage;

		#endregion
		#region メンバ変数
		private UnityEngine.Rect[]		m_uvRects;
		private int						m_parameterIndex;
		private List<DyConst.ParamDispMode>
										m_parameterList;
		#endregion
		#region プロパティ
		public Action<DyConst.ParamDispMode>
										onClick		{	get;	set;	}
		#endregion

		#region メンバ関数
		public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
		{
			base.InitializeFromLayout( layout, uvMan );

			TexUVList uvList = uvMan.GetTexUVList( "common_chara_pack" );
			System.Text.StringBuilder uvKey = new System.Text.StringBuilder( "btn_kirikae_txt_{0:D2}".Length + 8 );

			// The rects are indexed by a mode's integer value, not by its position in the list, so
			// ReplaceTex expects mode values from 0 to 8.
			m_uvRects = new UnityEngine.Rect[9];

			// UVKEY生成
			for( int i = 0; i < m_uvRects.Length; i++ )
			{
				uvKey.Clear();
				uvKey.AppendFormat( "btn_kirikae_txt_{0:D2}", i );

				TexUVData data = null;
				if( uvList != null )
				{
					data = uvList.GetUVData( uvKey.ToString() );
				}

				if( data != null )
				{
					m_uvRects[i] = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect( data );
				}
				else
				{
					// A missing UV list or key gives a zero-size rect, so that mode draws nothing.
					m_uvRects[i] = new UnityEngine.Rect( 0.0f, 0.0f, 0.0f, 0.0f );
				}
			}

			// 初期化最大値で初期化する
			m_parameterIndex = 0;
			m_parameterList	= new List<DyConst.ParamDispMode>();
			for( int i = 0; i < 9; ++i )
			{
				m_parameterList.Add( (DyConst.ParamDispMode)i );
			}

			ReplaceTex();

			return true;
		}
		protected override void CallbackChangeState( State preState, State nextState )
		{
			base.CallbackChangeState( preState, nextState );

			if( (preState == State.Off) && (nextState == State.OffIdle ) )
			{
				CallbackDecide();
			}
		}
		private void CallbackDecide()
		{
			// For example, with the eight-entry list from SetupCharaParameterList, index 7
			// advances to 8 and wraps to 0.
			m_parameterIndex++;
			if( m_parameterList.Count <= m_parameterIndex )
			{
				m_parameterIndex = 0;
			}

			ReplaceTex();

			if( onClick != null )
			{
				onClick( currentParam );
			}
		}

		/// <summary>
		/// 今のパラメータを取得.
		/// </summary>
		public DyConst.ParamDispMode currentParam
		{
			get{ return m_parameterList[m_parameterIndex]; }
		}
		/// <summary>
		/// キャラ画面向けのパラメータ一覧.
		/// </summary>
		public void SetupCharaParameterList()
		{
			SetupParameterList( new DyConst.ParamDispMode[]{
				DyConst.ParamDispMode.Condition,
				DyConst.ParamDispMode.WeaponCategory,
				DyConst.ParamDispMode.Start,
				DyConst.ParamDispMode.HP,
				DyConst.ParamDispMode.Attack,
				DyConst.ParamDispMode.Defense,
				DyConst.ParamDispMode.Evasion,
				DyConst.ParamDispMode.Precision
			} );
		}
		/// <summary>
		/// パラメータ一覧を設定する.
		/// </summary>
		public void SetupParameterList( DyConst.ParamDispMode[] _paramList )
		{
			m_parameterIndex	= 0;

			m_parameterList.Clear();
			// The caller's array is copied into the list, so changing the array later does not
			// change the button.
			m_parameterList.AddRange( _paramList );

			ReplaceTex();
		}

		/// <summary>
		/// 画像を差し替える.
		/// </summary>
		private void ReplaceTex()
		{
			if( m_uiImage == null )		return;
			// These guards leave the image unchanged when the index is out of range for the
			// current list.
			if( m_parameterIndex < 0 )						return;
			if( m_parameterList.Count <= m_parameterIndex )	return;

			// For example, if the entry at the current position has the value 5, the rect for
			// btn_kirikae_txt_05 is shown, wherever that entry sits in the list.
			m_uiImage.uvRect = m_uvRects[(int)m_parameterList[m_parameterIndex]];
		}
		#endregion
	}
}
