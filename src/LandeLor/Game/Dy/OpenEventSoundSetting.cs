/*
 * Asset that maps setting names to sound definitions and plays them through GameSound. On first
 * use, ExtraSeClips collects the SE entries into a list and a name-to-index dictionary.
 * RegisterExtraSe registers their clips in that list order under ExtraSeBankName, so a dictionary
 * index picks the matching clip in that bank when PlaySimple plays it. Jingle and common SE
 * entries are played by id instead.
 */
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 拡張サウンド定義ScriptableObject
	/// </summary>
	public class OpenEventSoundSetting : ScriptableObject
	{
		/// <summary>
		/// Bank name used by registration, unregistration and playback of the extra SEs.
		/// </summary>
		public string			ExtraSeBankName;
		public List<Data>		SoundDefineList;

		/// <summary>
		/// Built lazily by ExtraSeClips and never rebuilt, so changes to SoundDefineList after
		/// first access are not picked up.
		/// </summary>
		private List<Data>		m_extraSeClips;
		private Dictionary<string, int>	m_dicExtraSeClips;

		/// <summary>
		/// 設定取得
		/// </summary>
		/// <param name="_name">名称</param>
		/// <returns>該当設定</returns>
		public Data GetSoundSetting(string _name)
		{
			// Linear search using culture-sensitive CompareTo; the first matching entry wins, and
			// null is returned when none matches.
			for( int i = 0; i < SoundDefineList.Count; i++ ){
                if( _name.CompareTo( SoundDefineList[ i ].SettingName ) == 0 ){
					return SoundDefineList[ i ];
				}
			}
			return null;
		}

		/// <summary>
		/// サウンド設定
		/// </summary>
		[System.Serializable]
		public class Data
		{
			public string					SettingName;
			public eSoundType				SoundType;
			public AudioClip				SeClip;
			public GameSound.SeID			CommonSe;
			public int						JingleID;
			public int						BgmID;
			public GameSound.VoiceGroupID	VoiceGrpID;
			public int						VoiceNo;
		}
		
		/// <summary>
		/// サウンドタイプ
		/// </summary>
		public enum eSoundType
		{
			SE,
			CommonSE,
			Jingle,
			Bgm,
			Voice,
			None,
		}

		public List<Data> ExtraSeClips
		{
			get
			{
				// SE setting names must be unique, since Dictionary.Add throws on a duplicate key.
				// Example: entries [Jingle "a", SE "b", SE "c"] give the list [b, c] and the map
				// b→0, c→1.
				if (m_extraSeClips == null)
				{
					m_extraSeClips	= new List<Data>();
					m_dicExtraSeClips = new Dictionary<string, int>();
					for(int i = 0;i < SoundDefineList.Count;++i)
					{
						if(SoundDefineList[i].SoundType == eSoundType.SE)
						{
							int index = m_extraSeClips.Count;
							m_extraSeClips.Add(SoundDefineList[i]);
							m_dicExtraSeClips.Add(SoundDefineList[i].SettingName, index);
						}
					}
				}
				return m_extraSeClips;
			}
		}

		public static void RegisterExtraSe(OpenEventSoundSetting _settings)
		{
			List<AudioClip> clips = new List<AudioClip>();
			// Clips are added in list order, so clip positions in the bank match the dictionary
			// indices.
			for(int i =0 ;i<_settings.ExtraSeClips.Count;++i)
			{
				if(_settings.ExtraSeClips[i].SoundType == eSoundType.SE)
				{
					clips.Add(_settings.ExtraSeClips[i].SeClip);
				}
			}
			GameSound.RegisterExtraSeClips(_settings.ExtraSeBankName, clips.ToArray());
		}

		public static void UnRegisterExtraSe(OpenEventSoundSetting _settings)
		{
			GameSound.UnregisterExtraSeClips(_settings.ExtraSeBankName);
		}

		public static void PlaySimple(OpenEventSoundSetting _settings ,Data _src)
		{
			if (!SingletonBehaviour<GameSound>.HasInstance)
			{
				return;
			}
			GameSound gameSound = SingletonBehaviour<GameSound>.Instance;
			// Bgm, Voice and None have no case here, so they play nothing; the early return above
			// also skips all playback when no GameSound instance exists.
			switch (_src.SoundType)
			{
			case eSoundType.SE:
				{
					// Reading ExtraSeClips first makes sure the dictionary exists before it is
					// queried; a name not in it leaves index -1, and nothing plays.
					List<Data> list	= _settings.ExtraSeClips;
					int index = -1;
					if(_settings.m_dicExtraSeClips.ContainsKey(_src.SettingName))
					{
						index = _settings.m_dicExtraSeClips[_src.SettingName];
					}
					if(index >= 0)
					{
						GameSound.PlayExtraSE(_settings.ExtraSeBankName, index);
					}
				}
				break;
			case eSoundType.Jingle:
				// A negative JingleID is skipped.
				if (_src.JingleID >= 0)
				{
					GameSound.PlayJingle(_src.JingleID);
				}
				break;
			case eSoundType.CommonSE:
				GameSound.PlaySE(_src.CommonSe, -1);
				break;
			}
		}

		/// <summary>
		/// Returns false when no setting has that name; true means a setting was found, not that a
		/// sound played.
		/// </summary>
		public static bool PlaySimple(OpenEventSoundSetting _settings,  string _name)
		{
			Data soundSetting	= _settings.GetSoundSetting(_name);
			if(soundSetting != null)
			{
				PlaySimple(_settings,soundSetting);
				return true;
			}
			return false;
		}
	}
}
