/*
 * Reports an active-event result for a big event ID, one or more character IDs and an option
 * value, and reads back the items granted plus a result type. The request sends the event ID, then
 * the character IDs as an array, then the option. The response is an array of item ID and quantity
 * pairs followed by one integer.
 */
using System.Collections.Generic;

namespace LandeLor.Net
{
	public class NetEventActiveResultEvent : NetBase
	{
		public NetEventActiveResultEvent() : base("event/activeEventResult") { }
		public NetEventActiveResultEvent( int bigEventID, int charaID, int option = 0 ) : this()
		{
			reqBigEventID = bigEventID;
			reqCharaIDList	= new List<int>( 1 );
			reqCharaIDList.Add( charaID );
			reqOption		= option;
		}
		/// <summary>
		/// The caller's list is stored by reference, so any changes made to it before DoRequest
		/// runs are what gets sent.
		/// </summary>
		public NetEventActiveResultEvent( int bigEventID, List<int> charaIDList, int option = 0 ) : this()
		{
			reqBigEventID = bigEventID;
			reqCharaIDList	= charaIDList;
			reqOption		= option;
		}
		public int						reqBigEventID { private get; set; }
		public List<int>				reqCharaIDList { private get; set; }
		public int						reqOption { private get; set; }
		public List<NetGetItemData>	retItemList { get; private set; }
		public int				retResultType { get; private set; }
		protected override void DoRequest()
		{
			AddParam( reqBigEventID );
			var _list = AddArray();
			// When the parameterless constructor is used, reqCharaIDList must be set first,
			// because its Count is read here.
			for( int i=0; i<reqCharaIDList.Count; ++i ) {
				_list.Add( reqCharaIDList[ i ] );
			}
			AddParam( reqOption );
			base.DoRequest();
		}
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			if (onlyCommonResponse) return true;
			var _res = NextResultArray();
			// When the array is null, retItemList is not assigned and keeps its previous value.
			if( null != _res ) {
				retItemList = new List<NetGetItemData>( _res.Count );
				for (int i = 0; i < _res.Count; ++i)
				{
					var _data = GetArrayElement(_res, i);
					var item = new NetGetItemData();
					item.itemID = (int)GetElementValue<long>(_data, 0);
					item.quantity = (int)GetElementValue<long>(_data, 1);
					retItemList.Add(item);
				}
			}
			retResultType			= (int)NextResultValue<long>(0);
			return true;
		}
	}
}
