/*
 * Defines serializable data for closet and menu lines: entry voice IDs, per-costume taste lists,
 * and voice entries that each carry timed text IDs. MenuSerifDatabase itself holds only static
 * helpers. They build a character voice label and start or stop playback on a voice channel
 * through GameSound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;

namespace LandeLor.Game.Common
{
	public class ClosetSerifDatabase : ScriptableObject
	{
		public List<int> entrySefifIDs = new List<int>();	// 入店時にランダムで一個再生.

		public List<MenuSerifEquipData>	costumeList = new List<MenuSerifEquipData>();		// 制服データ.

		public List<MenuSerifTasteList> changeSerifList = new List<MenuSerifTasteList>();	// お着替えセリフ.
	}

	[Serializable]
	public class MenuSerifVoiceData
	{
		public int		voiceID;		// -1なら再生しない.
	}

	[Serializable]
	public class MenuSerifTextData
	{
		public float	delaySec;
		public string	textID = string.Empty;
	}

	[Serializable]
	public class MenuSerifVoiceTextData : MenuSerifVoiceData
	{
		public List<MenuSerifTextData>	textDatas = new List<MenuSerifTextData>();		// テキスト達.
	}

	[Serializable]
	public class MenuSerifTasteData
	{
		public CostumeTaste						taste;							// テスト用.シリアライズしていればエディットから消さない.
		public List<MenuSerifVoiceTextData>		sefifs = new List<MenuSerifVoiceTextData>();		// ボイス達.
	}

	[Serializable]
	public class MenuSerifTasteList
	{
		public List<MenuSerifTasteData>	tastes = new List<MenuSerifTasteData>();		// テイスト用.
	}

	[Serializable]
	public class MenuSerifEquipTasteData
	{
		public CostumeTaste						taste;							// テスト用.シリアライズしていればエディットから消さない.
		public List<int>						tasteIndexList = new List<int>();		// 制服テイスト達.
	}

	[Serializable]
	public class MenuSerifEquipData
	{
		public int								equipID;							// 制服ID.
		public List<MenuSerifEquipTasteData>	charaSerifList = new List<MenuSerifEquipTasteData>();		// キャラクテイスト達.
	}

	public class MenuSerifDatabase : ScriptableObject
	{
		public static string GetMenuVoiceLabel(int _charaID, int _voiceID)
		{
			// The voice ID is zero-padded to four digits after the "1_" prefix, so 12 becomes
			// "1_0012" before GameSound combines it with the character ID.
			return GameSound.MakeCharacterLabel(_charaID, string.Format("1_{0:D4}", _voiceID));
		}

        public static void PlayMenuVoice(int _charaID, int _voiceID)
        {
			// Defaults to channel 0, the same channel that StopMenuVoice() stops.
			PlayMenuVoice(_charaID, _voiceID, 0);
        }

		public static void PlayMenuVoice(int _charaID, int _voiceID, int _channel)
		{
			// Only the character ID is checked for -1 here; the voice ID is passed on unchanged.
			if (_charaID == -1)
			{
				return;
			}
			GameSound.PlayVoice(_channel, GameSound.VoiceGroupID.School, GetMenuVoiceLabel(_charaID, _voiceID), 1f);
		}

		public static void StopMenuVoice()
		{
			StopMenuVoice(0);
		}

		public static void StopMenuVoice(int _channel)
		{
			GameSound.StopVoice(_channel);
		}
	}
}
