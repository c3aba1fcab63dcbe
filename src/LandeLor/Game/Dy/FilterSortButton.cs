/*
 * A button that shows the current sort key and order as localized text and passes both to a
 * callback when it is pressed. Initialization sets the defaults to Level and descending and fills
 * the label. SetupKey replaces both values and refreshes the label. A press is recognized from the
 * base button's state change from Off to OffIdle, which calls onClick with the stored key and
 * order.
 */
using System;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using UnityEngine.UI;
using static LandeLor.Game.Common.DataConst;

namespace LandeLor.Game.Dy
{
	public class FilterSortButton : AnimButtonBaseEx
	{
		#region Editor参照用

			[SerializeField]
			private UnityEngine.UI.Text m_uiText;

		#endregion
		#region プロパティ
		public SortKey			sortKey				{	get;	set;	}
		public SortOrder		sortOrder			{	get;	set;	}
		public Action<SortKey, SortOrder >	onClick	{	get;	set;	}
		#endregion

		#region メンバ関数
		public FilterSortButton()
		{

		}

		public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
		{
			base.InitializeFromLayout( layout, uvMan );

			this.sortKey		= SortKey.Level;
			this.sortOrder		= SortOrder.Desc;
			this.Setup();

			return true;
		}

		protected override void CallbackChangeState( State preState, State nextState )
		{
			base.CallbackChangeState( preState, nextState );

			// Only the Off to OffIdle transition counts as a finished press; other state changes
			// never call onClick.
			if ((preState == State.Off) && (nextState == State.OffIdle))
			{
				CallbackDecide();
			}
		}
		private void CallbackDecide()
		{
			if( onClick != null )
			{
				onClick( this.sortKey, this.sortOrder );
			}
		}

		public void SetupKey(SortKey _sortKey , SortOrder _sortOrder)
		{
			this.sortKey = _sortKey;
			this.sortOrder = _sortOrder;


			if( m_uiText != null )
			{
				m_uiText.text = GetSortText() ;
			}
		}

		public void Setup()
		{
			if ( m_uiText == null )
			{
				return;
			}
			m_uiText.text = GetSortText() ;
		}

		private string GetSortText()
		{

			string strText = string.Empty;
			// If there is no message manager or the "common" bank is not loaded, the empty string
			// is returned and the label is cleared.
			if ( Singleton< MessageManager >.Instance != null && Singleton< MessageManager >.Instance.IsExistBank( "common" ) )
			{
				// The message id is "sort_key_" plus the key's integer value padded to two digits;
				// for example, a key value of 3 gives "sort_key_03".
				strText = Singleton< MessageManager >.Instance.GetMessage ("common",string.Format( "sort_key_{0:D2}" , (int)(this.sortKey)  ) ) ;
				// The order text is appended after the key text; an order other than Asc or Desc
				// adds nothing.
				switch( this.sortOrder )
				{
					case SortOrder.Asc :
						strText += Singleton< MessageManager >.Instance.GetMessage ("common","sort_order_asc") ;
						break;
					case SortOrder.Desc :
						strText += Singleton< MessageManager >.Instance.GetMessage ("common","sort_order_desc") ;
						break;
				}
			}

			return strText;
		}

		#endregion
	}
}
