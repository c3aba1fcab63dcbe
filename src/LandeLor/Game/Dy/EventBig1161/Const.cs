/*
 * Holds the event's constants and maps the network campus event type onto the local result-screen
 * enum.
 */
using System;
using Random = System.Random;

using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1161
{
	//==============================================================
	/** @brief 定数 */
	//==============================================================
	public static class Const
	{
		public enum eResultType
		{
			RehearsalFemale,
			RehearsalMale,
			Corsage,
			Diet,
		}

		/// @brief  ミニゲーム：結果画面 必要となるenum変換処理
		public static eResultType ToMenuEnum( this LandeLor.Net.NetCampusExecute.EventType _netEvent )
		{
			// Extension method: each of the four known network types maps to the result of the
			// same name, and any other value falls back to RehearsalFemale.
			switch( _netEvent )
			{
			case LandeLor.Net.NetCampusExecute.EventType.RehearsalFemale :	return eResultType.RehearsalFemale;
			case LandeLor.Net.NetCampusExecute.EventType.RehearsalMale :	return eResultType.RehearsalMale;
			case LandeLor.Net.NetCampusExecute.EventType.Corsage :				return eResultType.Corsage;
			case LandeLor.Net.NetCampusExecute.EventType.Diet :				return eResultType.Diet;
			default :																				return eResultType.RehearsalFemale;
			}
		}


		/// <summary>
		/// Event id, its normal quest stage id, and the message bank name and sheet for this
		/// event's texts. MSG_BANK_NAME is the bank BaseMenu reads its popup texts from.
		/// </summary>
		public const int				NormalQuestEventID = 1161;
		public const string			NormalQuestStageID = "B_01_001_N_1161";

		public const string			MSG_BANK_NAME = "big_event_1161";
		public const MessageLoader.eSheet	MSG_BANK_SHEET = MessageLoader.eSheet.big_event_1161;
	}
}
