using UnityEngine;
using System.Collections.ObjectModel;

using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 通貨アイコン UI.
	/// </summary>
	public class CurrencyIcon : LayoutUGUIScriptBase
	{
		/// <summary>
		/// 通貨アイコンの種類.
		/// </summary>
		public enum CurrencyType
		{
			/// <summary>
			/// ミスリル.
			/// </summary>
			MC = 0,
			/// <summary>
			/// 女神の聖晶石.
			/// </summary>
			Jewel,
			/// <summary>
			/// ミスリル（YESダイアログベース用）.
			/// </summary>
			MC_Mini,
			/// <summary>
			/// 補助券（YESダイアログベース用）.
			/// </summary>
			Ticket_Mini
		}

		// ----------------------------------------------

		/// <summary>
		/// テクスチャー名一覧.
		/// </summary>
		public static readonly ReadOnlyCollection<string> TEX_NAMES = System.Array.AsReadOnly( new string[]{
			"item_icon_mc",
			"item_icon_jewel",
			"item_icon_mc_mini",
			"item_icon_ticket_mini" } );

		// ----------------------------------------------

		/// <summary>
		/// 通貨のアイコン有効、無効.
		/// </summary>
		[SerializeField]
		RawImageEx m_uiImage = null;

		// ------------------------------------------------------------
		
		/// <summary>
		/// アイコンUV.
		/// </summary>
		UnityEngine.Rect[]	m_iconUVs;
		
		// ------------------------------------------------------------
		// methods
		
		/// <summary>
		/// UI を作成.
		/// </summary>
		/// <param name="layout">UI 生成基データ.</param>
		/// <param name="uvMan"></param>
		/// <returns>処理継続中は false を返却.</returns>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			// m_iconUVs is indexed by (int)CurrencyType, so TEX_NAMES must list one texture name
			// per enum value, in the same order.
			m_iconUVs = new UnityEngine.Rect[ TEX_NAMES.Count ];
			for( int i = 0; i < TEX_NAMES.Count; i ++ )
			{
				// アイコン画像 UV 取得
				TexUVData uvData = uvMan.GetUVData( TEX_NAMES[i] );
				m_iconUVs[i] = LayoutUGUIUtility.MakeUnityUVRect( uvData );
			}

			// No asynchronous work is done here, so initialization always reports itself finished.
			return true;
		}

		/// <summary>
		/// 通貨タイプを設定.
		/// </summary>
		/// <param name="type"></param>
		public void SetCurrency( CurrencyType type )
		{
			if( m_uiImage == null )
			{
				return;
			}

			// Before InitializeFromLayout has run there are no UVs, so the call is ignored.
			if( m_iconUVs == null )
			{
				return;
			}

			// The type must lie within 0 to TEX_NAMES.Count - 1, since it is used directly as the
			// array index.
			m_uiImage.uvRect = m_iconUVs[ (int)type ];
		}
	}
}
