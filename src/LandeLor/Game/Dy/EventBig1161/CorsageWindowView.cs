/*
 * Shows a row of received items, one per serialized attach slot, and tracks which ones the player
 * has tapped. SetGetItemList copies the data. Rebuild then loads a normal or rare item prefab per
 * entry, attaches it to the matching slot and adds a false select flag at the same index.
 * OnClick_Item marks that flag, plays the item's animation, locks its touch and plays a tap sound.
 * isAllSelect and isAnyPlayAnim let the owner wait until every item is tapped and settled, and
 * Co_Clear frees each prefab under the type chosen from its rarity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;

using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventBig1161
{
	public class CorsageWindowView : UIObject
	{
		public Action		onClickAllSelect { get; set; }
		public OpenEventSoundSetting	soundSetting
		{
			get{ return m_soundSetting; }
		}

		/// <summary>
		/// Counts as all selected when no flags exist, for example before Rebuild or with an empty
		/// data list.
		/// </summary>
		public bool	isAllSelect
		{
			get
			{
				if( m_selectFlagList != null )
				{ 
					for( int a = 0; a < m_selectFlagList.Count; ++a )
					{
						if( false == m_selectFlagList[a] )
						{
							return false;
						}
					}
				}

				return true;
			}
		}

		public bool	isAnyPlayAnim
		{
			get
			{
				if( m_itemList != null )
				{
					for( int a = 0; a < m_itemList.Count; ++a )
					{
						if( m_itemList[a].isPlayAnim )
						{
							return true;
						}
					}
				}
				return false;
			}
		}

		[SerializeField]
		private List<RectTransform>	m_attachItemList	= null;

		private OpenEventSoundSetting		m_soundSetting			= null;
		private List<NetCampusExecute.NetCampusGetItemData>	m_getDataList			= new List<NetCampusExecute.NetCampusGetItemData>();
		private List<CorsageItem>				m_itemList				= null;
		private List<bool>							m_selectFlagList	= new List<bool>();


		public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
		{
			base.InitializeFromLayout( layout, uvMan );

			m_animInOutAbs	= layout.FindViewByExId( "root_1_tap01_msg" ) as AbsoluteLayout;

			return true;
		}

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			m_animInOutAbs.StartSiblingAnimDefault();

			SubRefreshCount();
			yield break;
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			if( m_itemList != null )
			{
				for( int a = 0; a < m_itemList.Count; ++a )
				{
					CorsageItem mem	= m_itemList[ a ];

					// The type must match the one Co_Rebuild chose from the same RareType, so a
					// normal item goes back as EvBig1161CorsageItemNor and any other as
					// EvBig1161CorsageItemRare.
					UIAssetManager.Type	type	= ( mem.itemData.RareType == NetCampusExecute.NetCampusGetItemData.eRareType.Normal ) ? 
						UIAssetManager.Type.EvBig1161CorsageItemNor : UIAssetManager.Type.EvBig1161CorsageItemRare;

					yield return StartCoroutine( Co_FreePrefab( type, mem.gameObject ) );
				}
				m_itemList.Clear();
				m_itemList	= null;
			}

			SubRefreshCount();
		}

		public void SetGetItemList( List<NetCampusExecute.NetCampusGetItemData> _dataList )
		{
			// Copies the entries rather than keeping the caller's list; a null list leaves it
			// empty.
			m_getDataList.Clear();
			if( _dataList != null )
			{
				m_getDataList.AddRange( _dataList );
			}
		}

		public void SetSoundSetting( OpenEventSoundSetting _soundSetting )
		{
			m_soundSetting	= _soundSetting;
		}

		public void Rebuild()
		{
			StartCoroutine( Co_Rebuild() );
		}

		private IEnumerator Co_Rebuild()
		{
			// isRefreshing_ stays true across every frame of the loading loop below.
			isRefreshing_	= true;

			// Entries beyond the slot count are not built: 5 slots and 7 entries build 5 items,
			// and 7 slots with 3 entries build 3.
			int	numItemMax	= Mathf.Min( m_attachItemList.Count, m_getDataList.Count );

			m_itemList	= new List<CorsageItem>();
			m_selectFlagList.Clear();

			int	idx	= 0;
			while( idx < numItemMax )
			{
				NetCampusExecute.NetCampusGetItemData	data	= m_getDataList[ idx ];

				CorsageItem	item	= null;

				yield return StartCoroutine( Co_LoadUIObjectPref( 
						( data.RareType == NetCampusExecute.NetCampusGetItemData.eRareType.Normal )
								? 	UIAssetManager.Type.EvBig1161CorsageItemNor
								: 	UIAssetManager.Type.EvBig1161CorsageItemRare, ( _loadObj ) =>
				{
					item	= _loadObj.GetComponent<CorsageItem>();
				}, true ) );

				item.itemData					= data;
				item.index						= idx;
				item.UpdateDisplay();
				item.SetEnableTouch( true );
				// Taps are routed back here by index, so m_itemList, m_selectFlagList and
				// item.index all share the same position.
				item.onClickSelect	= OnClick_Item;

				m_itemList.Add( item );

				RectTransform	attachRT	= m_attachItemList[ idx ];
				AbsoluteLayout	attachAbs	= layoutRuntime.FindViewBase( attachRT ) as AbsoluteLayout;

				DyUtility.SetParent( attachRT, attachAbs, item.transform, false );

				m_selectFlagList.Add( false );

				++idx;
			}

			isRefreshing_	= false;
		}

		public void OnClick_Item( int _index )
		{
			// Out-of-range indices are ignored, and a second tap on the same item only sets the
			// flag again.
			if( 0 <= _index && _index < m_selectFlagList.Count )
			{
				m_selectFlagList[ _index ]	= true;
			}

			if( 0 <= _index && _index < m_itemList.Count )
			{
				CorsageItem	itm	= m_itemList[ _index ];

				itm.PlayAnim();
				// Locks the item after one tap so it cannot replay its animation.
				itm.SetEnableTouch( false );
			}

			if( m_soundSetting != null )
			{
				OpenEventSoundSetting.Data	setting	= m_soundSetting.GetSoundSetting( "Se_FlowerTap" );
				if( setting != null )
				{
					OpenEventSoundSetting.PlaySimple(m_soundSetting, setting);
				}
			}
		}
	}
}
