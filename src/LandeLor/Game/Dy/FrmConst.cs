/*
 * Constants and helpers for the team formation screen: the auto-formation modes and keys, and the
 * drop areas. Drag-and-drop IDs pack three numbers into one int and the Get methods unpack them.
 * Also plays the voice line tied to a character's condition.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace LandeLor.Game.Dy
{
	public class FrmConst
	{
		public enum AutoFormation
		{
			Level,
			Attack,
			Defense,
			
			/// <summary>
			/// Num and Illegal come after the real modes, so Num equals the count of modes before
			/// it.
			/// </summary>
			Num,
			Illegal,
		}
		
		public readonly static ReadOnlyCollection<LandeLor.Game.Common.DataConst.AutoKey> AUTO_KEYS = Array.AsReadOnly( new LandeLor.Game.Common.DataConst.AutoKey[]
		                                                                                                            {
		                                                                                                            	LandeLor.Game.Common.DataConst.AutoKey.HP,
		                                                                                                            	LandeLor.Game.Common.DataConst.AutoKey.Attack,
		                                                                                                            	LandeLor.Game.Common.DataConst.AutoKey.Defense,
		                                                                                                            	LandeLor.Game.Common.DataConst.AutoKey.Evasion
		});
		
		public enum DragDropArea
		{
			Team,
			Character,
			RemoveArea,
			LeaderMark,
		}
		
		/// <summary>
		/// ドラッグドロップエリアのIDを取得
		/// </summary>
		public static int GetDragDropAreaID( DragDropArea area, int index, int dataIndex )
		{
			// Packs the area into the millions, index into the thousands and dataIndex into the
			// units. For example Character (1), index 3 and dataIndex 5 give 1003005. Both index
			// and dataIndex must stay within 0 to 999, or they spill into the next field and the
			// getters below read them back wrong.
			return (int)area * 1000000 + index * 1000 + dataIndex;
		}
		
		/// <summary>
		/// ドラッグドロップエリアを取得
		/// </summary>
		public static DragDropArea GetDragDropArea( int id )
		{
			// Integer division drops the lower six digits, so 1003005 gives 1, Character.
			return (DragDropArea)( id / 1000000 );
		}
		
		/// <summary>
		/// ドラッグドロップエリアのインデックスを取得
		/// </summary>
		public static int GetDragDropAreaIndex( int id )
		{
			// Removes the area and then the units, so 1003005 becomes 3005 and then 3.
			return ( id % 1000000 ) / 1000;
		}
		
		/// <summary>
		/// ドラッグドロップデータのインデックスを取得
		/// </summary>
		public static int GetDragDropDataIndex( int id )
		{
			// Keeps the lowest three digits, so 1003005 gives 5.
			return ( id % 1000 );
		}

		/// <summary>
		/// 好感度表示
		/// </summary>
		public enum FriendshipDisplay
		{
			To,	// 話者から話しかけられる側への好感度
			From, // 話しかける側から話者への好感度
		}
		
		/// <summary>
		/// コンディション更新で発声する再生をプレイ
		/// </summary>
		public static void PlayVoiceSortie( int _charaID, DyConst.Condition _condition, int channel = 0 )
		{
			// A condition not listed in the switch leaves the ID at 0, and PlayMenuVoice is still
			// called with that value.
			int serifuVoiceID = 0;
			
			switch( _condition ) {
			case DyConst.Condition.HighTension:	serifuVoiceID = 109;	break;
			case DyConst.Condition.Normal:	serifuVoiceID = 110;	break;
			case DyConst.Condition.Tiredness: serifuVoiceID = 111;	break;
			case DyConst.Condition.Exhaustion: serifuVoiceID = 112;	break;
			}
			LandeLor.Game.Common.MenuSerifDatabase.PlayMenuVoice( _charaID, serifuVoiceID, channel );
		}
	}
}
