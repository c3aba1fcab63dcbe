/*
 * Scrolling stage list. Its content height is the item height times the number of extended areas
 * in the master menu. OnUpdateItem fills each recycled item from the entry at its data index, sets
 * its lock text using the event point given by SetValentineInfo, and applies lock and touch state.
 * Both steps do nothing when the master menu is not a StageMenu.
 */
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Game.Dy.EventPic.Base;
using LandeLor.Net;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1081
{
	public class StageMenuView : BaseRootMenuView
	{
		public string	strLockEP				= string.Empty;
		public string	strLockPreArea			= string.Empty;

		private int		m_eventPoint;

		public override bool InitializeFromLayout ( Layout layout, TexUVListManager uvMan )
		{
			base.InitializeFromLayout ( layout, uvMan );
			m_animInOutAbs	= layout.FindViewByExId ( "root_1_quest_list" ) as AbsoluteLayout;
			
			return true;
		}

		public void SetValentineInfo ( NetEventGetValentineInfo _netResult )
		{
			m_eventPoint = _netResult.retEP;
		}

		protected override void updateScrollContents ()
		{
			var master	= m_master_menu as StageMenu;
			if ( null == master ) {
				return;
			}

			Vector2 sizeItem	= m_scroll.GetItemSize ();
			// With items 120 units tall and 5 areas, the content becomes 600 units tall.
			sizeItem.y			*= master.extAreaList.Count;
			
			m_scroll.UpdateContentSize ( sizeItem );
		}

		public override void OnUpdateItem ( int _id, int _dataIndex, GameObject _go )
		{
			var menu	= m_master_menu as StageMenu;
			if ( null == menu ) {
				return;
			}
			
			// An index outside the list hides the recycled object and skips the rest of the setup.
			_go.SetActive ( 0 <= _dataIndex && _dataIndex < menu.extAreaList.Count );
			if ( !_go.activeSelf ) {
				return;
			}

			StageMenu.extAreaData extArea	= menu.extAreaList [ _dataIndex ];
			
			NetBattleGetStage.AreaData areaData	= extArea.AreaData;
			StageMenuListItem item				= _go.GetComponent< StageMenuListItem > ();
			item.eventID	= extArea.EventId;
			item.index		= _dataIndex;
			item.areaData	= areaData;

			item.stageIndex	= extArea.Stage;
			
			item.strDifficulty	= getDifficultyText ( areaData );
			item.LockMsg		= string.Empty;
			if ( !string.IsNullOrEmpty ( strLockEP ) && !string.IsNullOrEmpty ( strLockPreArea ) ) {
				// A lock message is used only when both lock strings are set. If the event point
				// is below unlockEP, for example 500 against 1000, the EP message is formatted
				// with 1000; otherwise the previous-area message is used.
				item.LockMsg	= m_eventPoint < item.areaData.unlockEP ? string.Format ( strLockEP, item.areaData.unlockEP ) : strLockPreArea;
			}
			
			item.UpdateDisplay ();
			
			// Items from other event IDs are always unlocked and touchable; only event 1081
			// follows areaData.isUnlocked.
			if ( item.eventID != 1081 ) {
				item.SetEnableLock ( false );
				item.SetEnableTouch ( true );
			} else {
				item.SetEnableLock ( !areaData.isUnlocked );
				item.SetEnableTouch ( areaData.isUnlocked );
			}
		}
	}
}
