/*
 * Fetches event data for a calling scene and writes it into the school database: events,
 * notification messages with their items, and campaigns, each read from its own result array in
 * that order. After parsing, UpdateNotifyActiveEvent brings the separate list of active-event
 * notifications in line with the fresh event list. The event and campaign lists are cleared before
 * refilling, but notification messages are appended to notifyInfoList without clearing, so they
 * accumulate across calls.
 */
using System.Collections.Generic;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Net
{
	/// <summary>
	/// NetEventGetEventはEvent機能で使用するデータをまとめて取得するために使用する
	/// </summary>
	public class NetEventGetEvent : NetBase
	{
		/// <summary>
		/// イベント読び出しシーンのタイプ
		/// </summary>
		public enum SceneType
		{
			/// <summary>
			/// Each value is a single bit, so scenes can be combined with |; for example, Home |
			/// PvP sends 9.
			/// </summary>
			None		= 0,
			Home		= 1 << 0,
			BattleResult= 1 << 1,
			EventHome	= 1 << 2,
			PvP			= 1 << 3,
			Purchase	= 1 << 4,
		}

		public NetEventGetEvent() : this( SceneType.None ) {}
		public NetEventGetEvent( SceneType _scene ) : base( "event/getEvent" )
		{
			reqSceneType = _scene;
		}

		public SceneType reqSceneType { get; set; }

		protected override void DoRequest()
		{
			AddParam((int)reqSceneType);
			base.DoRequest();
		}

		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			if (onlyCommonResponse) return true;

			var _db = Database.Instance.school;
			_db.eventList.Clear();
			_db.notifyCampaignList.Clear();

			var _res = NextResultArray();
			for (int i = 0; i < _res.Count; ++i)
			{
				var _data = GetArrayElement(_res, i);
				var item = new NetEventData();
				item.eventID = (int)GetElementValue<long>(_data, 0);
				item.getItemID = (int)GetElementValue<long>(_data, 1);
				item.getItemQuantity = (int)GetElementValue<long>(_data, 2);
				item.beginDate = GetElementValue<long>(_data, 3);
				item.endDate = GetElementValue<long>(_data, 4);
				// Any positive value marks the event as active; 0 or a negative value does not.
				item.isActiveEvent = (0L < GetElementValue<long>(_data, 5));
				item.EventPageTransition = (int)GetElementValue<long>(_data, 6, 0);
				item.activeEventItemID = (int)GetElementValue<long>(_data, 7);
				item.activeEventItemQuantity = (int)GetElementValue<long>(_data, 8);
				item.guestCharacterQuantity = (int)GetElementValue<long>(_data, 9);
				_db.eventList.Add(item);
			}

			_res = NextResultArray();
			for (int i = 0; i < _res.Count; ++i)
			{
				var _data = GetArrayElement(_res, i);
				var item = new NetEventNotifyData();
				item.message = GetElementValue<string>(_data, 0);

				var _itemArray = GetArrayElement(_data, 1);
				for (int j = 0; j < _itemArray.Count; ++j)
				{
					var _item = GetArrayElement(_itemArray, j);
					var newItem = new NetGetItemData();
					newItem.itemID = (int)GetElementValue<long>(_item, 0);
					newItem.quantity = (int)GetElementValue<long>(_item, 1);
					item.itemList.Add(newItem);
				}

				// The number maps to MessageType by position, so 0 is Normal, 1 is Item and 2 is
				// Warning.
				item.messageType = (NetEventNotifyData.MessageType)GetElementValue<long>(_data, 2);
				_db.notifyInfoList.Add(item);
			}

			_res = NextResultArray();
			for (int i = 0; i < _res.Count; ++i)
			{
				var _data = GetArrayElement(_res, i);
				var item = new NetEventCampaignData();
				item.campaignType = (NetEventCampaignData.CampaignType)GetElementValue<long>(_data, 0);
				item.beginDate = GetElementValue<long>(_data, 1);
				item.endDate = GetElementValue<long>(_data, 2);
				_db.notifyCampaignList.Add(item);
			}

			UpdateNotifyActiveEvent();

			return true;
		}

		/// <summary>
		/// 通知用アクティブイベントを更新する
		/// </summary>
		private void UpdateNotifyActiveEvent()
		{
			var _school = Database.Instance.school;
			
			// 期間外になったアクティブイベントを削除する
			var _removeList	= new List<NetEventData>();
			// Expired entries are gathered first and removed in a second loop, because removing
			// while indexing forward would skip the element after each removal.
			for( int i = 0; i < _school.notifyActiveEventList.Count; ++i )
			{
				var _data		= _school.notifyActiveEventList[i];
				long _time		= TimeUtility.GetCurrentTime();				
				if( Utility.IsWithinPeriod( _time, _data.beginDate, _data.endDate ) == false )
				{
					_removeList.Add(_data);
				}
			}
			for( int i = 0; i < _removeList.Count; ++i ) 
			{
				_school.notifyActiveEventList.Remove( _removeList[i] );
			}
			_removeList.Clear();

			// 各アクティブイベント情報をセットし、あれば書き変える
			for( int i = 0; i < _school.eventList.Count; ++i )
			{
				var _eventData = _school.eventList[i];
				// Only events with a positive active item ID and a positive quantity get a
				// notification entry. Entries for events that later lose their item stay in the
				// list until their own period ends.
				if( 0 < _eventData.activeEventItemID && 0 < _eventData.activeEventItemQuantity )
				{
					// 通知リストから検索
					NetEventData _seachResult = null;
					for( int j = 0; j < _school.notifyActiveEventList.Count; ++j )
					{
						var _data = _school.notifyActiveEventList[j];
						if( _data.eventID == _eventData.eventID )
						{
							_seachResult = _data;
							break;
						}
					}

					// 無ければ作る
					if( null == _seachResult )
					{
						// For example, event 5 with active item 100, quantity 2 and no entry yet
						// gets a new entry. The copy below then fills it with all of event 5's
						// fields except the guest count.
						_seachResult = new NetEventData();
						_school.notifyActiveEventList.Add( _seachResult );
					}

					// 書き込み
					_eventData.CopyTo( _seachResult );
				}
			}
		}
	}
}
