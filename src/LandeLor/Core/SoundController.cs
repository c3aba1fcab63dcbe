/*
 * Central sound player that routes every channel through one AudioMixer, with Awake finding the
 * mixer groups by exposed name and then building fixed pools of AudioSource components on this
 * object for music, one-shot effects and looping effects. Static wrappers reach the single
 * Instance and forward to protected virtual *Inner methods, so a subclass can change behaviour
 * while callers stay on the static API. Channel numbers index these pools directly, and each music
 * or voice channel also owns one clip slot at the same index. Update runs the single music fade
 * shared by StopBgm and PlayBgm. Voice sources exist only after CreateVoiceWork is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using LanbeTix;

namespace LandeLor.Core
{
	///--------------------------------------------------------------------
	///	<summary>
	///	サウンド周りを一本化するクラス
	///	入出力は全てAudioMixerに統一
	///	</summary>
	///--------------------------------------------------------------------
	public class SoundController : SingletonBehaviour<SoundController>
	{
		public const string EXPOSENAME_MASTER	 = "Master";
		public const string EXPOSENAME_BGM		 = "BGM";
		public const string EXPOSENAME_SE		 = "SE";
		public const string EXPOSENAME_SEINNER	 = "SEInner";
		public const string EXPOSENAME_VOICE	 = "Voice";

		/// <summary>
		/// Exposed parameter names and group names are both looked up by the EXPOSENAME_ strings,
		/// so the mixer asset must use those exact names.
		/// </summary>
		[SerializeField]
		protected AudioMixer			mixer;

		// BGMに必要なAudioClip情報
		[SerializeField]
		private AudioClip[]				bgmClips;
		public static int bgmClipCount
		{
			get
			{
				return Instance.bgmClips.Length;
			}
		}

		[SerializeField]
		private AudioClip[]				voiceClips;
		/// <summary>
		/// Null until SetupSeClips is called, so commonSeClipCount, PlaySe and SetupSeClip need
		/// that call first.
		/// </summary>
		private AudioClip[]				mCommonSeClips;
		/// <summary>
		/// Named banks of extra effect clips; PlayExtraSe and PlayExtraLoopSe address a clip by
		/// bank name plus index.
		/// </summary>
		private Dictionary<string, AudioClip[]>
										mExtraSeClipDic;
		public static int commonSeClipCount
		{
			get
			{
				return Instance.mCommonSeClips.Length;
			}
		}

		// 内部オーディオチャンネル
		protected List<AudioSource>		mBgmSourceList;
		protected List<AudioSource>		mSeSourceList;
		protected List<AudioSource>		mLoopSeSourceList;
		protected AudioSource			mDefaultSeSource;
		protected List<AudioSource>		mVoiceSourceList;

		// MIXER用チャンネル
		protected AudioMixerGroup		mMixerGroup_BGM;
		protected AudioMixerGroup		mMixerGroup_SE;
		protected AudioMixerGroup		mMixerGroup_SEInner;
		protected AudioMixerGroup		mMixerGroup_Voice;

		// BGMフェード用
		private AudioSource				mFadeBgmSouce;
		private float					mFadeBgmTime;
		private float					mFadeBgmRemain;
		private float					mFadeBgmStartVolume;
		private float					mFadeBgmEndVolume;
		private Action					mFadeBgmOnStop;

		/// <summary>
		/// Pool sizes are read once in Awake, so changing them later does not resize the pools.
		/// </summary>
		public int maxBgmChannels			= 2;
		public int maxSeChannels			= 4;
		public int maxLoopSeChannels		= 8;

		protected override void Awake()
		{
			base.Awake();
			// DontDestroyOnLoad applies to root objects only, so a child controller lives and dies
			// with its parent.
			if( null == this.transform.parent )
			{
				 GameObject.DontDestroyOnLoad( this );
			}

			// MIXER用AudioMixerGroup検索
			mMixerGroup_BGM			= SearchMixerGroup( EXPOSENAME_BGM );
			mMixerGroup_SE			= SearchMixerGroup( EXPOSENAME_SE );
			mMixerGroup_SEInner		= SearchMixerGroup( EXPOSENAME_SEINNER );
			mMixerGroup_Voice		= SearchMixerGroup( EXPOSENAME_VOICE );

			mBgmSourceList			= new List<AudioSource>( this.maxBgmChannels );
			for( int i0=0; i0<this.maxBgmChannels; i0++ )
			{
				mBgmSourceList.Add( this.SetupBgmSource() );
			}

			// The default source serves PlaySe with a negative channel, where PlayOneShot lets
			// several effects overlap on one source.
			mDefaultSeSource		= this.SetupSeSource();
			mSeSourceList			= new List<AudioSource>( this.maxSeChannels );
			for( int i0=0; i0<this.maxSeChannels; i0++ )
			{
				mSeSourceList.Add( this.SetupSeSource() );
			}

			mLoopSeSourceList		= new List<AudioSource>( this.maxLoopSeChannels );
			for( int i0=0; i0<this.maxLoopSeChannels; i0++ )
			{
				mLoopSeSourceList.Add( this.SetupSeSource( loop:true ) );
			}

			mExtraSeClipDic			= new Dictionary<string, AudioClip[]>();
		}

		/// <summary>
		/// FindMatchingGroups can return several groups whose paths merely contain the text, so the
		/// loop keeps only the group whose name is an exact match, or null if none is.
		/// </summary>
		private AudioMixerGroup SearchMixerGroup( string mixerName )
		{
			AudioMixerGroup[]		list = this.mixer.FindMatchingGroups( mixerName );

			for( int i=0; i<list.Length; i++ )
			{
				if( list[i].name == mixerName )
				{
					return list[i];
				}
			}
			return null;
		}

		protected virtual void Update()
		{
			this.UpdateBGM();

			// BGM解除中
			if( null != mFadeBgmSouce )
			{
			 	// Fade progress runs backwards from 1 to 0 and is then flipped; for fadeTime 2 and
			 	// start volume 1, after 0.5 s remain is 1.5, rate becomes 0.25 and volume 0.75.
			 	mFadeBgmRemain				-= TimeWrapper.deltaTime;

			 	float				rate	= (mFadeBgmRemain / mFadeBgmTime);
			 	rate						= Mathf.Clamp01( rate );
			 	rate						= 1.0f - rate;
				float				volume	= Mathf.Lerp( mFadeBgmStartVolume, mFadeBgmEndVolume, rate );
				mFadeBgmSouce.volume		= volume;

				// On completion the source is stopped and the callback fires once, then both are
				// cleared so the next Update skips the block.
				if( 1.0f <= rate )
				{
					mFadeBgmSouce.Stop();
					mFadeBgmSouce			= null;
					if( null != mFadeBgmOnStop )
					{
						mFadeBgmOnStop();
						mFadeBgmOnStop		= null;
					}
				}
			}

			this.UpdateVoice();
		}

		private void UpdateBGM()
		{

		}

		private void UpdateVoice()
		{

		}

		#region - Source Setup -

		private AudioSource SetupVoiceSource( bool loop = false )
		{
			AudioSource			source			= this.gameObject.AddComponent<AudioSource>();
			source.playOnAwake					= false;
			source.loop							= loop;
			source.outputAudioMixerGroup		= mMixerGroup_Voice;
			return source;
		}

		/// <summary>
		/// Effect sources route to the SEInner group, not the SE group.
		/// </summary>
		private AudioSource SetupSeSource( bool loop = false )
		{
			AudioSource			source			= this.gameObject.AddComponent<AudioSource>();
			source.playOnAwake					= false;
			source.loop							= loop;
			source.outputAudioMixerGroup		= mMixerGroup_SEInner;
			return source;
		}

		private AudioSource SetupBgmSource()
		{
			AudioSource			source			= this.gameObject.AddComponent<AudioSource>();
			source.playOnAwake					= false;
			source.loop							= false;
			source.outputAudioMixerGroup		= mMixerGroup_BGM;
			return source;
		}

		#endregion

		#region - AudiMixer -

		public static float GetMixerDecibel( string name )
		{
			return Instance.GetDecibelInner( name );
		}

		public static void SetMixerDecibel( string name, float decibel )
		{
			Instance.SetDecibelInner( name, decibel );
		}

		/// <summary>
		/// Linear volume to decibels by 20·log10: 0.5 gives about -6.02 dB and 1 gives 0 dB. Values
		/// below 1e-4 go straight to -80 dB, which is also what 1e-4 converts to, and keeps Log10
		/// away from zero.
		/// </summary>
		public static void SetMixerVolume( string name, float volume )
		{
			if( Mathf.Abs(volume) < Mathf.Pow( 10, -4 ) )
			{
				SetMixerDecibel( name, -80 );
			}
			else
			{
				float	value = 20 * Mathf.Log10( volume );
				SetMixerDecibel( name, value );
			}
		}

		/// <summary>
		/// Inverse of SetMixerVolume: -6.02 dB gives about 0.5, while -80 dB gives 0.0001 rather
		/// than 0.
		/// </summary>
		public static float GetMixerVolume( string name )
		{
			float	value	= Instance.GetDecibelInner( name );
			float	volume	= Mathf.Pow( 10, value / 20 );
			return volume;
		}

		protected virtual void SetDecibelInner( string name, float decibel )
		{
			mixer.SetFloat( name, decibel );
		}
		
		protected virtual float GetDecibelInner( string name )
		{
			float			value;
			// The bool result of GetFloat, false when the name is not an exposed parameter, is not
			// checked.
			mixer.GetFloat( name, out value );
			return value;
		}

		#endregion

		#region - BGM -

		public static void SetBgmMixerDecibel( float decibel, string name = EXPOSENAME_BGM )
		{
			SetMixerDecibel( name, decibel );
		}

		public static float GetBgmMixerDecibel( string name = EXPOSENAME_BGM )
		{
			return GetMixerDecibel( name );
		}

		public static void SetBgmMixerVolume( float volume, string name = EXPOSENAME_BGM )
		{
			SetMixerVolume( name, volume );
		}

		public static float GetBgmMixerVolume( string name = EXPOSENAME_BGM )
		{
			return GetMixerVolume( name );
		}

		/// <summary>
		/// The channel index picks both the clip slot here and the source with the same index in
		/// mBgmSourceList.
		/// </summary>
		public static void SetupBgmClip( int channel, AudioClip clip )
		{
			Instance.bgmClips[channel]		= clip;
		}

		public static void DestroyImmediateBgmClip( int channel )
		{

			if( null == Instance.bgmClips[channel] )
			{
				return;
			}

			// Passing true lets DestroyImmediate destroy the clip asset itself; the slot is then
			// cleared, so a later PlayBgm on this channel assigns a null clip.
			GameObject.DestroyImmediate( Instance.bgmClips[channel], true );
			Instance.bgmClips[channel]		= null;
		}

		public static void PlayBgm( int channel, float volume = 1.0f, bool loop = true )
		{
			Instance.PlayBgmInner( channel, volume, loop );
		}

		protected virtual void PlayBgmInner( int channel, float volume, bool loop )
		{
			AudioSource			source			= mBgmSourceList[channel];
			// Playing on the source being faded cancels that fade without calling its callback, so
			// Update no longer lowers the new playback's volume and stops it.
			if( source == mFadeBgmSouce )
			{
				mFadeBgmSouce					= null;
				mFadeBgmOnStop					= null;
			}
			source.loop							= loop;
			source.clip							= this.bgmClips[channel];
			source.volume						= volume;
			source.Play();
		}

		public static void StopBgm( int channel, float fadeTime = 0.0f, Action onStop = null )
		{
			Instance.StopBgmInner( channel, fadeTime, onStop );
		}

		protected virtual void StopBgmInner( int channel, float fadeTime, Action onStop )
		{
			// Immediate stop calls onStop only when the source was actually playing.
			if( 0 >= fadeTime )
			{
				AudioSource		source	= mBgmSourceList[channel];
				if( source.isPlaying )
				{
					source.Stop();
					if( null != onStop )
					{
						onStop();
					}
				}
			}
			else
			{
				// Starting a fade on another channel ends the running fade at once and fires its
				// callback. Refading the same channel restarts from its current volume and
				// replaces the earlier callback without calling it.
				if( null != mFadeBgmSouce && mFadeBgmSouce != mBgmSourceList[channel] )
				{
					mFadeBgmSouce.Stop();
					if( null != mFadeBgmOnStop )
					{
						mFadeBgmOnStop();
					}
				}
				mFadeBgmSouce		= mBgmSourceList[channel];
				mFadeBgmStartVolume	= mFadeBgmSouce.volume;
				mFadeBgmEndVolume	= 0.0f;
				mFadeBgmTime		= fadeTime;
				mFadeBgmRemain		= fadeTime;
				mFadeBgmOnStop		= onStop;
			}
		}

		public static bool IsPlayingBgm( int channel )
		{
			return Instance.IsPlayingBgmInner( channel );
		}

		protected virtual bool IsPlayingBgmInner( int channel )
		{
			AudioSource				source	= mBgmSourceList[channel];
			return source.isPlaying;
		}

		public static void PauseBgm( int channel, bool paused )
		{
			Instance.PauseBgmInner( channel, paused );
		}

		protected virtual void PauseBgmInner( int channel, bool paused )
		{
			AudioSource				source	= mBgmSourceList[channel];

			if( paused )
			{
				source.Pause();
			}
			else
			{
				source.UnPause();
			}
		}

		public static bool IsFadeBgm()
		{
			return Instance.IsFadeBgmInner();
		}

		protected virtual bool IsFadeBgmInner()
		{
			return mFadeBgmSouce != null;
		}

		#endregion

		#region - Extra SE -

		/// <summary>
		/// デフォルトAudioクリップ配列以外のSEを登録する。
		/// ゲーム開始時一回鳴らす部分を登録すると負荷対策もできる。
		/// ロード済みのコンテンツバンドルから登録してください。
		/// </summary>
		/// <param name="bankname"></param>
		/// <param name="clipArray"></param>
		public static void RegisterExtraSeClips( string bankname, AudioClip[] clipArray )
		{
			// A bank name that is already registered is ignored, so the first array stays until
			// UnregisterExtraSeClips.
			if( Instance.mExtraSeClipDic.ContainsKey( bankname ) )
			{
				return;
			}

			Instance.mExtraSeClipDic.Add( bankname, clipArray );
		}

		public static void UnregisterExtraSeClips( string bankname )
		{
			if( Instance.mExtraSeClipDic.ContainsKey( bankname ) )
			{
				Instance.mExtraSeClipDic.Remove( bankname );
			}
		}

		public static void PlayExtraSe( string bankname, int extraId, int channel = -1, float volume = 1.0f )
		{
			if( !Instance.mExtraSeClipDic.ContainsKey( bankname ) )
			{
				return;
			}

			AudioClip[]			clipArray		= Instance.mExtraSeClipDic[bankname];
			Instance.PlaySeInner( clipArray, extraId, channel, volume );
		}

		public static AudioClip GetExtraSeClip( string bankname, int extraId )
		{
			// Unlike the play methods, this indexes the dictionary with no key check, so an
			// unregistered bank name raises KeyNotFoundException.
			AudioClip[]			clipArray		= Instance.mExtraSeClipDic[bankname];
			return clipArray[extraId];
		}

		public static void PlayExtraLoopSe( string bankname, int extraId, int channel = 0, float volume = 1.0f )
		{
			if( !Instance.mExtraSeClipDic.ContainsKey( bankname ) )
			{
				return;
			}

			AudioClip[]			clipArray		= Instance.mExtraSeClipDic[bankname];
			Instance.PlayLoopSeInner( clipArray, extraId, channel, volume );
		}

		#endregion

		#region - SE -

		public static void SetupSeClips( AudioClip[] clipArray )
		{
			// Stores the caller's array, not a copy, so SetupSeClip writes into that same array.
			Instance.mCommonSeClips				= clipArray;
		}

		public static void SetupSeClip( int seId, AudioClip clip )
		{
			Instance.mCommonSeClips[seId]		= clip;
		}

		public static bool IsPlayingSE( int channel )
		{
			return Instance.IsPlayingSEInner( channel );
		}

		public static bool IsPlayingLoopSE( int channel )
		{
			return Instance.IsPlayingLoopSEInner( channel );
		}

		public static void PlaySe( int seId, int channel = -1, float volume = 1.0f )
		{
			Instance.PlaySeInner( Instance.mCommonSeClips, seId, channel, volume );
		}

		public static void StopSe( int channel )
		{
			Instance.StopSeInner( channel );
		}

		public static void PauseSe( int channel, bool paused )
		{
			Instance.PauseSeInner( channel, paused );
		}

		public static AudioClip GetSeClip( int seid )
		{
			return Instance.mCommonSeClips[seid];
		}

		public static void PlayLoopSe( int seId, int channel = 0, float volume = 1.0f )
		{
			Instance.PlayLoopSeInner( Instance.mCommonSeClips, seId, channel, volume );
		}

		public static void StopLoopSe( int channel = 0 )
		{
			Instance.StopLoopSeInner( channel );
		}

		public static void PauseLoopSe( int channel, bool paused )
		{
			Instance.PauseLoopSeInner( channel, paused );
		}

		protected virtual bool IsPlayingSEInner( int channel )
		{
			// A negative channel means the shared one-shot source, whose state is not reported
			// here.
			if( 0 > channel )
			{
				return false;
			}

			AudioSource				source	= mSeSourceList[channel];
			return source.isPlaying;
		}

		protected virtual bool IsPlayingLoopSEInner( int channel )
		{
			if( 0 > channel )
			{
				return false;
			}

			AudioSource				source	= mLoopSeSourceList[channel];
			return source.isPlaying;
		}

		protected virtual void PlayLoopSeInner( AudioClip[] clipList, int seId, int channel, float volume )
		{
			// Looping effects have no shared source, so a negative channel plays nothing.
			if( 0 > channel )
			{
				return;
			}

			if( null == clipList[seId] )
			{
				return;
			}

			// The running loop is stopped before the clip is swapped on the same source.
			if( IsPlayingLoopSEInner( channel ) )
			{
				StopLoopSeInner( channel );
			}

			AudioSource				source	= mLoopSeSourceList[channel];
			source.clip							= clipList[seId];
			source.volume						= volume;
			source.Play();
		}

		protected virtual void StopLoopSeInner( int channel )
		{
			AudioSource				source	= mLoopSeSourceList[channel];
			if( !source.isPlaying )
			{
				return;
			}
			source.Stop();
		}

		protected virtual void PauseLoopSeInner( int channel, bool paused )
		{
			AudioSource				source	= mLoopSeSourceList[channel];

			// A source that has never had a clip is skipped.
			if( null == source.clip )
			{
				return;
			}

			if( paused )
			{
				source.Pause();
			}
			else
			{
				source.UnPause();
			}
		}

		protected virtual void PlaySeInner( AudioClip[] clipList, int seId, int channel, float volume )
		{
			if( seId >= clipList.Length )
			{
				return;
			}

			if( null == clipList[seId] )
			{
				return;
			}

			if( 0 > channel )
			{
				// A negative channel plays over whatever is already sounding; a channel of zero or
				// more replaces that source's clip and cuts off its previous sound.
				mDefaultSeSource.PlayOneShot( clipList[seId], volume );
			}
			else
			{
				AudioSource				source	= mSeSourceList[channel];
				source.clip							= clipList[seId];
				source.volume						= volume;
				source.Play();
			}
		}

		protected virtual void StopSeInner( int channel )
		{
			AudioSource				source	= mSeSourceList[channel];
			StopSeInner( source );
		}

		protected virtual void PauseSeInner( int channel, bool paused )
		{
			AudioSource				source	= mSeSourceList[channel];

			if( null == source.clip )
			{
				return;
			}

			if( paused )
			{
				source.Pause();
			}
			else
			{
				source.UnPause();
			}
		}

		#endregion

		#region - StopAll -

		/// <summary>
		/// Stops the shared one-shot source, every numbered effect channel and every loop channel.
		/// </summary>
		public static void StopAllSe()
		{
			Instance.StopSeInner( Instance.mDefaultSeSource );

			foreach( AudioSource source in Instance.mSeSourceList )
			{
				Instance.StopSeInner( source );
			}

			for( int i0=0; i0<Instance.mLoopSeSourceList.Count; i0++ )
			{
				Instance.StopLoopSeInner( i0 );
			}
		}

		protected virtual void StopSeInner( AudioSource source )
		{
			if( !source.isPlaying )
			{
				return;
			}

			source.Stop();
		}

		#endregion

		#region - Voice -

		/// <summary>
		/// Must run before any voice method, since mVoiceSourceList is null until then. Clip slots
		/// assigned in the Inspector are kept; otherwise sourceCount empty slots are made, one per
		/// voice source.
		/// </summary>
		public void CreateVoiceWork( int sourceCount )
		{
			if( null == voiceClips || 0 == voiceClips.Length )
			{
				voiceClips		= new AudioClip[sourceCount];
			}

			mVoiceSourceList	= new List<AudioSource>( sourceCount );
			for( int i0=0; i0<sourceCount; i0++ )
			{
				mVoiceSourceList.Add( this.SetupVoiceSource() );
			}
		}

		public static void DestroyImmediateVoiceClip( int channel )
		{
			if( null == Instance.voiceClips[channel] )
			{
				return;
			}

			GameObject.DestroyImmediate( Instance.voiceClips[channel], true );
			Instance.voiceClips[channel]		= null;
		}

		public static void SetupVoiceClip( int channel, AudioClip clip )
		{
			Instance.voiceClips[channel]		= clip;
		}

		public static void PlayVoice( int channel, float volume = 1.0f )
		{
			Instance.PlayVoiceInner( channel, volume );
		}

		/// <summary>
		/// Voice channel N always plays clip slot N; an empty slot makes this a no-op.
		/// </summary>
		private void PlayVoiceInner( int channel, float volume )
		{
			if( null == voiceClips[channel] )
			{
				return;
			}

			AudioSource				source	= mVoiceSourceList[channel];
			source.volume					= volume;
			source.clip						= voiceClips[channel];
			source.Play();
		}

		public static void StopVoice( int channel )
		{
			Instance.StopVoiceInner( channel );
		}

		private void StopVoiceInner( int channel )
		{
			AudioSource				source	= mVoiceSourceList[channel];
			source.Stop();
		}

		public static bool IsPlayingVoice( int channel )
		{
			return Instance.IsPlayingVoiceInner( channel );
		}

		private bool IsPlayingVoiceInner( int channel )
		{

			// Unity reports a destroyed component as null, so a channel whose source was destroyed
			// reads as not playing.
			if( null == mVoiceSourceList[channel] )
			{
				return false;
			}

			AudioSource				source	= mVoiceSourceList[channel];
			return source.isPlaying;
		}

		public static float GetVoicePlayedTime( int channel )
		{
			return Instance.GetVoicePlayedTimeInner( channel );
		}

		/// <summary>
		/// Returns the playback position in seconds of the channel's current clip.
		/// </summary>
		private float GetVoicePlayedTimeInner( int channel )
		{

			if( null == mVoiceSourceList[channel] )
			{
				return 0.0f;
			}

			AudioSource				source	= mVoiceSourceList[channel];
			return source.time;
		}

		#endregion

	}
}
