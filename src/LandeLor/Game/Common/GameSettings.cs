/*
 * Holds the player's rendering, notification, low-power and sound settings as a ScriptableObject,
 * saves them to PlayerPrefs under keys prefixed with "GameSettings.", and sends the sound levels
 * to the audio mixer. The static Instance is whichever asset was enabled last, and every static
 * method reads it, so OnEnable must have run before any of them is called. Initialize loads the
 * saved values and then applies the sound levels. Apply sends the current levels and then writes
 * every setting back. Each ChangeXxxLevel call updates one level at once, saves only that key, and
 * uses the mPrev fields to skip a repeated level.
 */
using UnityEngine;

namespace LandeLor.Game.Common
{
[CreateAssetMenu (menuName="ScriptableObject/GameSettings", fileName="GameSettings")]
public class GameSettings : ScriptableObject {
	#region 定数
	public const int SOUND_LEVEL = 10;
	#endregion

	#region 変数
	/// <summary>
	/// Set in OnEnable; until then it is null and every static method below throws on it.
	/// </summary>
	private static GameSettings				mInstance;
	#endregion

	#region プロパティ
	public enum	RenderingQuality	{
		Low = 0,
		High
	}

	public static GameSettings	Instance	{
		get{
			return mInstance;
		}
	}

	/// <summary>
	/// Filled by LoadConfig from PlayerPrefs and written back by SaveConfig.
	/// </summary>
	public RenderingQuality	renderingQuality;
	public bool				pushNotification;
	public bool				lowPowerMode;

	// サウンド
	[Range(0,SOUND_LEVEL)]
	public int				initialSoundMasterLevel	= 8;
	[Range(0,SOUND_LEVEL)]
	public int				initialSoundBgmLevel	= 5;
	[Range(0,SOUND_LEVEL)]
	public int				initialSoundSeLevel		= 7;
	[Range(0,SOUND_LEVEL)]
	public int				initialSoundVoiceLevel	= 8;
	/// <summary>
	/// Live levels. Each is divided by 10 to give a mixer volume, so level 8 becomes 0.8. The Range
	/// attribute only limits edits made in the Inspector.
	/// </summary>
	[Range(0,SOUND_LEVEL)]
	public int				soundMasterLevel;
	[Range(0,SOUND_LEVEL)]
	public int				soundBgmLevel;
	[Range(0,SOUND_LEVEL)]
	public int				soundSeLevel;
	[Range(0,SOUND_LEVEL)]
	public int				soundVoiceLevel;

	/// <summary>
	/// The last level sent to the mixer for each channel, used by the Change methods to skip calls
	/// that repeat the same level. Master has no such field because no method here changes it on
	/// its own.
	/// </summary>
	private int				mPrevBgmLevel;
	private int				mPrevSeLevel;
	private int				mPrevVoiceLevel;
	#endregion

	#region PlayerPrefs用key
	/// <summary>
	/// GetKey adds a prefix to each of these, so the saved key is, for example,
	/// "GameSettings.Sound-BgmLevel".
	/// </summary>
	private static string	KEY_RENDERQUELITY		= "RenderQuality";
	private static string	KEY_PUSHNOTIFICATION		= "PushNotification";
	private static string	KEY_LOW_POWER		= "LowPower";
	private static string	KEY_SOUND_MASTER		= "Sound-MasterLevel";
	private static string	KEY_SOUND_BGM			= "Sound-BgmLevel";
	private static string	KEY_SOUND_SE			= "Sound-SeLevel";
	private static string	KEY_SOUND_VOICE			= "Sound-VoiceLevel";
	#endregion

	#region function
	/// <summary>
	/// Registers this asset as the shared instance when Unity enables it.
	/// </summary>
	private void OnEnable	()	{
		mInstance	= this;
	}

	/// <summary>
	/// Loading comes first so the mixer gets the saved levels rather than the serialized ones.
	/// </summary>
	public void	Initialize	()	{
		LoadConfig	();

		// オーディオレベルの設定
		ApplySound	();
	}

	/// <summary>
	/// Sends the fields to the mixer and then saves all of them, so values edited directly on the
	/// fields are kept.
	/// </summary>
	public void	Apply	()	{
		ApplySound	();

		SaveConfig	();
	}

	/// <summary>
	/// Sets the flag and the frame rate only. PlayerPrefs is not written until SaveConfig runs
	/// through Apply, and LoadConfig restores the flag without calling this.
	/// </summary>
	public static void	ChangeLowPowerMode	(bool isLowPower)	{
		mInstance.lowPowerMode	= isLowPower;

		if(isLowPower == true)	{
			// 30fps
			GameManager.Instance.SetupResolution	(30);
		} else	{
			// Vsync
			GameManager.Instance.SetupResolution	(0);
		}
	}

	public static void	SwitchLowPowerMode	()	{
		if(mInstance.lowPowerMode == true)	{
			ChangeLowPowerMode	(false);
		} else	{
			ChangeLowPowerMode	(true);
		}
	}

	/// <summary>
	/// Also copies the levels into the mPrev fields, so a following Change call with the same value
	/// returns early.
	/// </summary>
	public static void	ApplySound				()	{
		// ミキサーのボリューム調整
		LandeLor.Core.SoundController.SetMixerVolume("Master", mInstance.soundMasterLevel / 10.0f);
		LandeLor.Core.SoundController.SetMixerVolume("BGM", mInstance.soundBgmLevel / 10.0f);
		LandeLor.Core.SoundController.SetMixerVolume("SE", mInstance.soundSeLevel / 10.0f);
		LandeLor.Core.SoundController.SetMixerVolume("Voice", mInstance.soundVoiceLevel / 10.0f);
		

		mInstance.mPrevBgmLevel	= mInstance.soundBgmLevel;
		mInstance.mPrevSeLevel	= mInstance.soundSeLevel;
		mInstance.mPrevVoiceLevel	= mInstance.soundVoiceLevel;
	}

	/// <summary>
	/// BGMの音量を変更
	/// </summary>
	/// <param name="level">Level.</param>
	public static void	ChangeBGMLevel(int level)	{
		// An unchanged level skips the mixer update and the PlayerPrefs write.
		if(mInstance.mPrevBgmLevel == level)	{
			return;
		}

		mInstance.mPrevBgmLevel	= level;

		mInstance.soundBgmLevel = level;

		// Level 5 gives 0.5. Clamp01 bounds only the value sent to the mixer, so 12 sends 1 while
		// 12 is still stored and saved.
		var volume = level / 10.0f;
		LandeLor.Core.SoundController.SetMixerVolume("BGM", Mathf.Clamp01(volume));
		PlayerPrefs.SetInt(mInstance.GetKey(KEY_SOUND_BGM), level);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// SEの音量を変更
	/// </summary>
	/// <param name="level">Level.</param>
	public static void	ChangeSELevel(int level)	{
		// Same flow as ChangeBGMLevel, except that a sample SE plays on each real change, before
		// the mixer volume is updated.
		if(level == mInstance.mPrevSeLevel)	{
			return;
		}

		// サンプルSEの再生
		var cancelSE	= LandeLor.Game.Common.GameSound.SeID.Menu_Sortie;
		LandeLor.Game.Common.GameSound.PlaySE(cancelSE);

		mInstance.mPrevSeLevel	= level;

		mInstance.soundSeLevel = level;

		var volume = level / 10.0f;
		LandeLor.Core.SoundController.SetMixerVolume("SE", Mathf.Clamp01(volume));
		PlayerPrefs.SetInt(mInstance.GetKey(KEY_SOUND_SE), level);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Voiceの音量を変更
	/// </summary>
	/// <param name="level">Level.</param>
	public static void	ChangeVoiceLevel(int level)	{
		// Same flow as ChangeSELevel. The audible sample here is a voice on channel 0 from the
		// Battle group.
		if(level == mInstance.mPrevVoiceLevel)	{
			return;
		}

		// サンプルボイスの再生
		LandeLor.Game.Common.GameSound.PlayVoice(0, LandeLor.Game.Common.GameSound.VoiceGroupID.Battle, LandeLor.Game.Common.GameSound.MakeCharacterLabel(0, "0_0030"));

		mInstance.mPrevVoiceLevel	= level;

		mInstance.soundVoiceLevel = level;

		var volume = level / 10.0f;
		LandeLor.Core.SoundController.SetMixerVolume("Voice", Mathf.Clamp01(volume));
		PlayerPrefs.SetInt(mInstance.GetKey(KEY_SOUND_VOICE), level);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// PlayerPrefs用keyの生成
	/// </summary>
	/// <param name="name">Name.</param>
	private string	GetKey	(string name)	{
		// For example, GetKey("LowPower") gives "GameSettings.LowPower".
		return "GameSettings." + name;
	}

	/// <summary>
	/// 設定を保存
	/// </summary>
	private void	SaveConfig	()	{
		// Booleans are stored as 1 or 0, and the quality enum as its integer value.
		PlayerPrefs.SetInt			(GetKey(KEY_RENDERQUELITY),		(int)renderingQuality);
		PlayerPrefs.SetInt			(GetKey(KEY_PUSHNOTIFICATION),	pushNotification ? 1 : 0);
		PlayerPrefs.SetInt			(GetKey(KEY_SOUND_MASTER),		soundMasterLevel);
		PlayerPrefs.SetInt			(GetKey(KEY_SOUND_BGM),			soundBgmLevel);
		PlayerPrefs.SetInt			(GetKey(KEY_SOUND_SE),			soundSeLevel);
		PlayerPrefs.SetInt			(GetKey(KEY_SOUND_VOICE),		soundVoiceLevel);
		PlayerPrefs.SetInt			(GetKey(KEY_LOW_POWER),			lowPowerMode ? 1 : 0);
		PlayerPrefs.Save			();
	}
	/// <summary>
	/// 設定を読み出し
	/// </summary>
	private void	LoadConfig	()	{
		// With no saved key the defaults are High quality (1), notifications on, low power off,
		// and the initial sound levels.
		renderingQuality	= (RenderingQuality)PlayerPrefs.GetInt	(GetKey(KEY_RENDERQUELITY),		1);
		var val	= PlayerPrefs.GetInt	(GetKey(KEY_PUSHNOTIFICATION),	1);
		// Any positive stored value counts as true.
		pushNotification	= 0 < val ? true : false;
		val			= PlayerPrefs.GetInt	(GetKey(KEY_LOW_POWER),			0);
		lowPowerMode		= 0 < val ? true : false;

		// サウンド設定
		soundMasterLevel	= PlayerPrefs.GetInt	(GetKey(KEY_SOUND_MASTER),		initialSoundMasterLevel);
		soundBgmLevel		= PlayerPrefs.GetInt	(GetKey(KEY_SOUND_BGM),			initialSoundBgmLevel);
		soundSeLevel		= PlayerPrefs.GetInt	(GetKey(KEY_SOUND_SE),			initialSoundSeLevel);
		soundVoiceLevel		= PlayerPrefs.GetInt	(GetKey(KEY_SOUND_VOICE),		initialSoundVoiceLevel);

		// Syncing here means the first Change call only acts when its level differs from the one
		// just loaded.
		mPrevBgmLevel		= soundBgmLevel;
		mPrevSeLevel		= soundSeLevel;
		mPrevVoiceLevel		= soundVoiceLevel;
	}

	/// <summary>
	/// Resets only the four sound levels, then applies and saves them. Quality, notifications and
	/// low power keep their current values.
	/// </summary>
	public void	Clear	()	{
		soundMasterLevel	= initialSoundMasterLevel;
		soundBgmLevel		= initialSoundBgmLevel;
		soundSeLevel		= initialSoundSeLevel;
		soundVoiceLevel		= initialSoundVoiceLevel;
		Apply();
	}
	#endregion
}
}
