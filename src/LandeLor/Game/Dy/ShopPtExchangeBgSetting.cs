/*
 * Table asset that maps an event ID and sub ID to a background image ID. GetImageID scans the list
 * and returns the imageID of the first matching entry, or -1 if none matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LandeLor.Game.Dy
{
#pragma warning disable 0219
#pragma warning disable 0414

	/// <summary>
	/// ポイント交換ショップシーン 背景用 画像設定.
	/// </summary>
	public class ShopPtExchangeBgSetting : ScriptableObject
	{
		[Serializable]
		public class Elem
		{
			public int eventID = -1;
			public int subID = -1;
			public int imageID = -1;
		}

		/// <summary>
		/// リスト.
		/// </summary>
		public List<Elem> elemList = new List<Elem>();

		/// <summary>
		/// 画像ID取得.
		/// </summary>
		public int GetImageID(int _eventID, int _subID)
		{
			for(int i = 0; i < elemList.Count; i++) {
				Elem elem = elemList[i];
				if(elem.eventID == _eventID && elem.subID == _subID) {
					return elem.imageID;
				}
			}
			return -1;
		}
	}
}
