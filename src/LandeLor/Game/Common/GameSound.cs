/*
 * A scene singleton that fronts SoundController for game code. It plays short SEs from a
 * serialized clip table or from registered extra banks, and it streams BGM, jingles and voices
 * from asset bundles found in local storage. Each streamed channel is a StreamInfo state machine
 * (Idle, Preload, Play, Stop) that Update advances once per frame. A Play request leads to
 * OnPreloadStream, whose coroutine loads the bundle with WWW and then reports back through
 * Preloaded or PreloadFailed. A Play that arrives while a channel is busy is kept as the next
 * request and starts once the current clip has stopped and its bundle is unloaded. The stream
 * objects are only created in Start, so BGM, jingle and voice calls need Start to have run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LandeLor.Core;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// ゲーム的なBGM/SE定義クラス
	/// </summary>
	public class GameSound : LanbeTix.SingletonBehaviour< GameSound >
	{
		#region 定数値
		/// <summary>
		/// BGMチャンネル
		/// </summary>
		public const int BGMCH_BGM = 0;
		/// <summary>
		/// Channel numbers given to SoundController for the BGM and jingle streams; both streams
		/// use SoundController's BGM calls on their own channel.
		/// </summary>
		public const int BGMCH_JINGLE = 1;

		/// <summary>
		/// バトルのBGM_ID
		/// </summary>
		public const int BGM_ID_BATTLE_SKY = 1;
		public const int BGM_ID_BATTLE_CANYON = 2;
		public const int BGM_ID_BATTLE_SPACE = 3;
		public const int BGM_ID_BATTLE_STRONGHOLD = 4;
		public const int BGM_ID_BATTLE_BOSS1 = 100;
		public const int BGM_ID_BATTLE_BOSS2 = 101;
		public const int BGM_ID_BATTLE_BOSS_DESTROY = 200;	// ボスに勝利時のBGM
		public const int BGM_ID_BATTLE_EVENT_1 = 300;
		public const int BGM_ID_BATTLE_EVENT_2 = 301;
		public const int BGM_ID_BATTLE_EVENT_3 = 302;
		public const int BGM_ID_BATTLE_BOSS_1 = 400;
		public const int BGM_ID_BATTLE_BOSS_2 = 401;
		public const int BGM_ID_BATTLE_BOSS_3 = 402;
		#endregion	// 定数値

		/// <summary>
		/// SE定義
		/// </summary>
		public enum SeID
		{
			/// <summary>ゲームスタート</summary>
			Menu_GameStart				= 0,
			/// <summary>共通SE決定</summary>
			Menu_CommonSelect			= 1,
			/// <summary>共通SE次へ進む</summary>
			Menu_CommonOk				= 2,
			/// <summary>SE決定</summary>
			Menu_CommonFix				= 3,
			/// <summary>出撃SE</summary>
			Menu_Sortie					= 4,
			/// <summary>共通SEキャンセル</summary>
			Menu_CommonCancel			= 5,
			/// <summary>戻る：共通キャンセル</summary>
			Menu_CommonBack				= 6,
			/// <summary>メニューページ移動</summary>
			Menu_Page					= 7,
			/// <summary>お屋敷メイン項目を開く</summary>
			Menu_MainOpen				= 8,
			/// <summary>お屋敷サブ項目を開く</summary>
			Menu_SubOpen				= 9,
			/// <summary>お屋敷花を開く</summary>
			Menu_FlowerOpen				= 10,
			/// <summary>ポップアップ出現</summary>
			Menu_Popup					= 11,
			/// <summary>アイテム</summary>
			Menu_Item					= 12,

			/// <summary>タップ：共通</summary>
			Chara_Tap					= 13,
			/// <summary>タップ：長押し</summary>
			Chara_Stroke				= 14,
			/// <summary>タップ：撫でる</summary>
			Chara_Clap					= 15,
			/// <summary>リザルト：レベルアップ</summary>
			Result_LvUp					= 16,
			/// <summary>リザルト：カウント進行</summary>
			Result_Count				= 17,
			/// <summary>ショップ：チェックアウト</summary>
			Shop_Checkout				= 18,
			/// <summary>武器デモ</summary>
			Weapon_Demo					= 19,
			/// <summary>コスチュームデモ</summary>
			Costume_Demo				= 20,
			/// <summary>ガチャ発動</summary>
			Gacha						= 21,
			/// <summary>なし</summary>
			None						= -1,
		}

		#region variables
		/// <summary>
		/// SEクリップテーブル
		/// </summary>
		[SerializeField]
		private	AudioClip[]			m_seClipTable;

		/// <summary>
		/// One entry per voice channel, built in Start. A voice method's channel argument indexes
		/// this list, so the valid channels are 0 to 7.
		/// </summary>
		private List<VoiceInfo>		mVoiceInfoList;
		private JingleInfo			mJingleInfo;
		private BgmInfo				mBgmInfo;
		#endregion	// variables


		#region utility
		/// <summary>
		/// m_seClipTable要素数
		/// </summary>
		public static int seClipTableCount { get { return LanbeTix.SingletonBehaviour<GameSound>.Instance.m_seClipTable.Length;  } }

		/// <summary>
		/// キャラクタ用ラベル生成
		/// </summary>
		/// <returns>The character label.</returns>
		/// <param name="chrId">モデルのキャラID.</param>
		/// <param name="label">Label.</param>
		public static string	MakeCharacterLabel(int chrId, string label)	{
			// For example, MakeCharacterLabel(0, "0_0030") returns "ch0000_0_0030". The id is
			// zero-padded to at least four digits.
			return string.Format("ch{0:D4}_{1}", chrId, label);
		}

		#endregion	// utility


		#region function

		/// <summary> エラー判定 </summary>
		public bool	isError	{
			// Every preload coroutine clears this at its start and sets it on failure. Because all
			// channels share it, it shows whichever load wrote it last.
			get;
			private set;
		}

		/// <summary>
		/// Awake this instance.
		/// </summary>
		protected override void Awake() {
			base.Awake();
		}

		/// <summary>
		/// Start this instance.
		/// </summary>
		void Start() {
			// Reserves eight voice slots in SoundController, matching the eight VoiceInfo objects
			// built below.
			SoundController.Instance.CreateVoiceWork(8);

			mVoiceInfoList	= new List<VoiceInfo>(8);
			for(int index = 0; index < 8; index++) {
				mVoiceInfoList.Add(new VoiceInfo(index));
			}

			// The jingle and BGM streams each get their own channel number from the constants
			// above.
			mJingleInfo	= new JingleInfo(BGMCH_JINGLE);
			mBgmInfo	= new BgmInfo(BGMCH_BGM);
			SetupSeClips();
		}

		/// <summary>
		/// 更新
		/// </summary>
		void Update()	{
			// Play and Stop calls only record a request; state changes happen here, once per
			// frame.
			UpdateVoice();
			mJingleInfo.Update();
			mBgmInfo.Update();
		}

		/// <summary>
		/// Voice(Queue)を更新
		/// </summary>
		void UpdateVoice() {
			// Skips the loop while Start has not yet built the list.
			if(mVoiceInfoList == null) {
				return;
			}
			for(int index = 0; index < mVoiceInfoList.Count; index++) {
				VoiceInfo info	= mVoiceInfoList[index];
				info.Update();
			}
		}

		#region se

		/// <summary>
		/// SEのすべて再生中断
		/// </summary>
		public static void StopAllSE()
		{
			SoundController.StopAllSe ();
		}

		/// <summary>
		/// SE再生
		/// </summary>
		/// <param name="seId">SE ID.</param>
		public static void PlaySE(SeID seId, int channel = -1 ) {
			SoundController.PlaySe((int)seId, channel);
		}
		/// <summary>
		/// SE再生中かどうか
		/// </summary>
		/// <param name="channel"></param>
		/// <returns></returns>
		public static bool IsPlayingSE(int channel)
		{
			return SoundController.IsPlayingSE (channel);
		}

		/// <summary>
		/// 追加のSE（外部AudioClip）としてクリップを登録する
		/// </summary>
		/// <param name="clips"></param>
		public static void RegisterExtraSeClips(string bankname, AudioClip[] clips)
		{
			SoundController.RegisterExtraSeClips (bankname, clips);
		}
		public static void UnregisterExtraSeClips(string bankname)
		{
			SoundController.UnregisterExtraSeClips (bankname);
		}
		public static void PlayExtraSE(string bank, int exSeId, int channel=-1, float volume = 1.0f)
		{
			SoundController.PlayExtraSe(bank, exSeId, channel, volume);
		}
		/// <summary>
		/// 追加SE再生中かどうか(ループ追加SE使用不可)
		/// </summary>
		/// <param name="channel"></param>
		/// <returns></returns>
		public static bool IsPlayingExtraSE(int channel)
		{
			return IsPlayingSE(channel);
		}
		public static void PauseExtraSE(int channel, bool paused)
		{
			SoundController.PauseSe(channel, paused);
		}
		public static void StopExtraSE(int channel)
		{
			SoundController.StopSe(channel);
		}

		/// <summary>
		/// 追加のループSE再生
		/// </summary>
		/// <param name="channel"></param>
		public static void PlayExtraLoopSE(string bank, int exSeId, int channel, float volume=1.0f)
		{
			SoundController.PlayExtraLoopSe(bank, exSeId, channel, volume);
		}
		/// <summary>
		/// 追加ループSE停止
		/// </summary>
		/// <param name="channel"></param>
		public static void StopExtraLoopSE(int channel)
		{
			// Makes the same SoundController call as StopLoopSE, so it stops whatever loop is
			// playing on that channel.
			SoundController.StopLoopSe(channel);
		}
		/// <summary>
		/// 追加ループSE一時停止
		/// </summary>
		/// <param name="channel"></param>
		/// <param name="paused"></param>
		public static void PauseExtraLoopSE(int channel, bool paused)
		{
			SoundController.PauseLoopSe(channel, paused);
		}
		/// <summary>
		/// 追加のループSEが再生中かどうか
		/// </summary>
		/// <param name="channel"></param>
		/// <returns></returns>
		public static bool IsPlayingLoopSE(int channel)
		{
			return SoundController.IsPlayingLoopSE(channel);
		}

		/// <summary>
		/// SEをループ再生
		/// </summary>
		public static void PlayLoopSE(SeID seID , int channel = 0)
		{
			SoundController.PlayLoopSe ( ( int )seID, channel);
		}

		/// <summary>
		/// SEのループを停止
		/// </summary>
		public static void StopLoopSE(int channel = 0)
		{
			SoundController.StopLoopSe ( channel );
		}

		/// <summary>
		/// SE Clipセットアップ
		/// </summary>
		void SetupSeClips()
		{
			// Registers the serialized table once, from Start. After this, PlaySE and PlayLoopSE
			// refer to clips only by the integer value of a SeID.
			SoundController.SetupSeClips ( m_seClipTable );
		}
		#endregion

		#region jingle

		/// <summary>
		/// ジングル再生
		/// </summary>
		/// <param name="jingleId">Jingle identifier.</param>
		public static void PlayJingle(int jingleId)
		{
			// Jingle 7 becomes j0007, which is used both as the bundle file name and as the asset
			// name inside the bundle. If the file is missing, the call returns without doing
			// anything.
			string name = string.Format ( "j{0:D4}" , jingleId );
			string path	= AppEnv.GetLocalAssetPath("sound/jingle/" + name);
			if(!LanbeTix.Utility.ExistStorageFile(path))	{
				// 存在しない
				return;
			}

			// Hands the request to the jingle state machine. Loading starts on the next Update
			// through OnPreloadStream.
			LanbeTix.SingletonBehaviour<GameSound>.Instance.mJingleInfo.Play(path, name, 1.0f, false, LanbeTix.SingletonBehaviour<GameSound>.Instance.OnPreloadStream);
		}

		/// <summary>
		/// ジングル停止
		/// </summary>
		public static void StopJingle()
		{
			LanbeTix.SingletonBehaviour<GameSound>.Instance.mJingleInfo.Stop();
		}

		public static bool IsPlayingJingle()
		{
			return LanbeTix.SingletonBehaviour<GameSound>.Instance.mJingleInfo.IsPlaying();
		}
		#endregion

		#region bgm

		/// <summary>
		/// BGM再生
		/// </summary>
		/// <param name="bgmId">BGM ID.</param>
		/// <param name="loop">ループの有無(default:true):有り</param>
		public static void PlayBGM( int bgmId , bool loop = true )
		{
			// BGM 100 loads b0100 from sound/bgm. The same name is used for the asset inside the
			// bundle, and a missing file is ignored.
			string name = string.Format ( "b{0:D4}" , bgmId );
			var path	= AppEnv.GetLocalAssetPath("sound/bgm/" + name);
			if(!LanbeTix.Utility.ExistStorageFile(path))	{
				// 存在しない
				return;
			}

			LanbeTix.SingletonBehaviour<GameSound>.Instance.mBgmInfo.Play(path, name, 1.0f, loop, LanbeTix.SingletonBehaviour<GameSound>.Instance.OnPreloadStream);
		}

		/// <summary>
		/// BGM停止
		/// </summary>
		public static void StopBGM( float fadeTime = 0 )
		{
			// Drops any queued BGM. fadeTime is stored now and passed to SoundController when the
			// state machine reaches its stop step.
			LanbeTix.SingletonBehaviour<GameSound>.Instance.mBgmInfo.Stop(fadeTime);
		}

		/// <summary>
		/// BGM中かどうか
		/// </summary>
		/// <returns></returns>
		public static bool IsPlayingBGM()
		{
			return LanbeTix.SingletonBehaviour<GameSound>.Instance.mBgmInfo.IsPlaying();
		}

		/// <summary>
		/// BGMのフェード中かどうか
		/// </summary>
		/// <returns></returns>
		public static bool IsFadeBGM()
		{
			// Reads SoundController's fade flag directly instead of the BGM state machine.
			return SoundController.IsFadeBgm ();
		}
		#endregion

		#region voice

		/// <summary>
		/// ボイス再生時間取得
		/// </summary>
		/// <param name="channel"></param>
		/// <returns></returns>
		public static float GetVoicePlayedTime(int channel)
		{
			return SoundController.GetVoicePlayedTime(channel);
		}
		/// <summary>
		/// ボイス再生
		/// </summary>
		/// <param name="channel">Channel.</param>
		/// <param name="vgid">Voice group.</param>
		/// <param name="voiceName">Voice name.</param>
		/// <param name="volume">Volume.</param>
		public static void	PlayVoice ( int channel, VoiceGroupID vgid, string voiceName, float volume = 1.0f)	{
			// The group selects the folder from s_voiceGroupNameTable. For example, Battle with
			// 0_0030 gives sound/voice/0/0_0030 before GetLocalAssetPath is applied.
			string path	= string.Format ( "sound/voice/{0}/{1}", s_voiceGroupNameTable[(int)vgid], voiceName);
			path	= AppEnv.GetLocalAssetPath(path);
			if(!LanbeTix.Utility.ExistStorageFile(path))	{
				// 存在しない
				return;
			}

			// A channel outside 0 to 7 throws from the list indexer.
			VoiceInfo info	= LanbeTix.SingletonBehaviour<GameSound>.Instance.mVoiceInfoList[channel];
			info.Play(path ,voiceName, volume, false, LanbeTix.SingletonBehaviour<GameSound>.Instance.OnPreloadStream);
		}
		/// <summary>
		/// ボイス停止
		/// </summary>
		public static void StopVoice(int channel)
		{
			VoiceInfo info	= LanbeTix.SingletonBehaviour<GameSound>.Instance.mVoiceInfoList[channel];
			info.Stop();
		}

		/// <summary>
		/// ボイス全停止
		/// </summary>
		public static void StopAllVoice()
		{
			// Stops each of the eight channels in turn through StopVoice.
			for(int index = 0; index < LanbeTix.SingletonBehaviour<GameSound>.Instance.mVoiceInfoList.Count; index++) {
				StopVoice(index);
			}
		}

		/// <summary>
		/// ボイス中かどうか
		/// </summary>
		public static bool IsPlayingVoice(int channel)
		{
			VoiceInfo info	= LanbeTix.SingletonBehaviour<GameSound>.Instance.mVoiceInfoList[channel];
			return info.IsPlaying();
		}
		public static string GetVoiceFileName(VoiceGroupID vgid, string voiceName)
		{
			// Returns only the relative path, without GetLocalAssetPath and without checking that
			// the file exists.
			string path	= string.Format ( "sound/voice/{0}/{1}", s_voiceGroupNameTable[(int)vgid], voiceName);
			return path;
		}
		#endregion

		#endregion		// function

		/// <summary>
		/// Every stream is given this as its onPreload callback. The load then runs as a coroutine
		/// owned by this component.
		/// </summary>
		public void OnPreloadStream(StreamInfo si, string path,string voiceName, int channel)
		{
			StartCoroutine(Co_PreloadStream(si, path,voiceName, channel));
		}

		/// <summary>
		/// Loads the bundle at path, then the clip named objectName from it. Any failure sets
		/// isError and calls PreloadFailed, which moves the stream toward Stop.
		/// </summary>
		private IEnumerator Co_PreloadStream(StreamInfo si, string path, string objectName, int channel)
		{
			isError = false;

			WWW www = new WWW(path);
			yield return www;

		    if (www.error != null)
			{
			  isError = true;
			  si.PreloadFailed();
			  yield break;
			}
			
			AssetBundleRequest abr = www.assetBundle.LoadAssetAsync<AudioClip>(objectName);
			yield return abr;

		    if( null == abr.asset )
		    {
			    isError = true;
				si.PreloadFailed();
				yield break;
		    }

			{
				// The as-cast rejects an asset under that name that is not an AudioClip. On
				// success the WWW and the clip go to Preloaded, and the stream then owns the
				// bundle.
				var clip = abr.asset as AudioClip;
				if(null == clip) {
					isError = true;
					si.PreloadFailed();
					yield break;
				}

				// セットアップ
				si.Preloaded(www, clip);
			}
		}

		#region StreamInfo
		/// <summary>
		/// One streamed channel. Play, Stop and the preload callbacks only set nextState or the
		/// queued request; only Update changes state. The subclass hooks run in the order
		/// PreloadedInner, PlayInner, StopInner, UnloadInner.
		/// </summary>
		public abstract class StreamInfo
		{
			/// <summary>
			/// A request counts as pending whenever assetName is non-null. ClearRequest leaves the
			/// other fields unchanged.
			/// </summary>
			public struct RequestInfo
			{
				/// <summary>
				/// AssetBundle pathなど
				/// </summary>
				public string					path;

				public string				assetName;
				public float				volume;
				public bool					loop;

				public void Setup(string path_, string assetName_, float volume_, bool loop_)	{
					path		= path_;
					assetName	= assetName_;
					volume		= volume_;
					loop		= loop_;
				}

				public bool HasRequest()	{
					if(assetName != null) {
						return true;
					}
					return false;
				}

				public void ClearRequest()	{
					assetName = null;
				}
			}

			public enum	State	{
				/// <summary>
				/// 待機
				/// </summary>
				Idle,
				/// <summary>
				/// 対象プリロード
				/// </summary>
				Preload,
				/// <summary>
				/// 再生中
				/// </summary>
				Play,
				/// <summary>
				/// 停止処理中
				/// </summary>
				Stop,
			}

			#region プロパティ
			public int					channel	{
				get;
				private set;
			}
			public string				typename	{
				get;
				private set;
			}
			public State				state	{
				get;
				private set;
			}
			public System.Action<StreamInfo, string, string, int> onPreload {
				get;
				private set;
			}
			#endregion


			#region 変数
			/// <summary>
			/// WWWオブジェクト
			/// </summary>
			private WWW				www;
			/// <summary>
			/// 次状態
			/// </summary>
			private State			nextState;
			/// <summary>
			/// クリップ再生開始時間
			/// </summary>
			private float			playedTime;
			/// <summary>
			/// Set only by Stop and then passed to StopInner. A forced stop from the Play state,
			/// such as a clip ending or a new request arriving, reuses the last value, which starts
			/// at 0.
			/// </summary>
			private float			fadeTime;

			/// <summary>
			/// mCurrentRequest is the clip being loaded or played. mNextRequest holds at most one
			/// queued Play, and each newer Play overwrites it.
			/// </summary>
			private RequestInfo		mCurrentRequest;
			private RequestInfo		mNextRequest;
			#endregion


			public StreamInfo(int ch, string typename_) {
				channel		= ch;
				typename	= typename_;

				mCurrentRequest	= new RequestInfo();
				mNextRequest	= new RequestInfo();
			}

			/// <summary>
			/// プリロード完了報告を受ける
			/// </summary>
			public void Preloaded(WWW www_, AudioClip clip_)	{
				if(state != State.Preload) {
					www_.assetBundle.Unload(true);
					www_.Dispose();
					return;
				}
				www			= www_;
				nextState	= State.Play;
				PreloadedInner(clip_);
			}
			protected abstract void PreloadedInner(AudioClip clip_);

			/// <summary>
			/// プリロード失敗報告を受ける(待避中の再生情報は残す)
			/// </summary>
			public void PreloadFailed()	{
				// Only requests the stop; Update's Preload branch then calls StateStop. A queued
				// next request still starts afterwards.
				nextState	= State.Stop;
			}

			/// <summary>
			/// Play
			/// </summary>
			/// <param name="path_">Bundleパス</param>
			/// <param name="assetName_">アセット名</param>
			/// <param name="volume_">音量</param>
			/// <param name="loop_">ループ在り/なし</param>
			/// <param name="onPreload_">プリロード完了イベント</param>
			public void Play(string path_, string assetName_, float volume_, bool loop_, System.Action<StreamInfo, string, string, int> onPreload_) {
				// From Idle the request becomes current and loading begins on the next Update. In
				// any other state it replaces the queued request, which then forces the Play state
				// to stop. onPreload is only stored on the Idle path, so later requests reuse it.
				switch(state) {
				case State.Idle:
					nextState			= State.Preload;
					mCurrentRequest.Setup(path_, assetName_, volume_, loop_);
					onPreload	= onPreload_;
					break;
				case State.Preload:
				case State.Play:
				case State.Stop:
					// 次の再生情報を待避
					mNextRequest.Setup(path_, assetName_, volume_, loop_);
					break;
				}
			}
			protected abstract void PlayInner(ref RequestInfo reqInfo);

			/// <summary>
			/// プレイ中かどうか
			/// </summary>
			/// <returns></returns>
			public bool IsPlaying()	{
				// A pending or running load counts as playing, so a caller that checks right after
				// Play sees true before any audio has started.
				switch(state) {
				case State.Idle:
					if(nextState == State.Preload) {
						return true;
					}
					return false;
				case State.Preload:
					return true;
				case State.Play:
				case State.Stop:
					return IsPlayingInner();
				}
				return false;
			}
			protected abstract bool IsPlayingInner();

			/// <summary>
			/// Stop
			/// </summary>
			/// <param name="fadeTime_">停止時間</param>
			public void Stop(float fadeTime_ = 0) {
				// The queued request is cleared first, so a stream already stopping goes to Idle
				// instead of starting the queued clip.
				mNextRequest.ClearRequest();
				switch(state) {
				case State.Idle:
					switch(nextState) {
					case State.Preload:
						nextState	= State.Idle;
						break;
					}
					break;
				case State.Preload:
				case State.Play:
					fadeTime	= fadeTime_;
					nextState	= State.Stop;
					break;
				case State.Stop:
					break;
				}
			}
			protected abstract void StopInner(float fadeTime);

			/// <summary>
			/// 更新
			/// </summary>
			public void Update() {
				// Transitions: Idle to Preload when a Play is pending. Preload to Play or Stop
				// after the load callback. Play to Stop when asked, when a new request is waiting,
				// or when the clip has stopped after 0.5 s. Stop to the queued Preload, or to
				// Idle, once playback has really ended.
				switch(state) {
				case State.Idle:
					if(nextState == State.Preload) {
						StatePreload();
					}
					break;
				case State.Preload:
					switch(nextState) {
					case State.Play:
						state		= State.Play;
						playedTime	= LanbeTix.TimeWrapper.time;
						PlayInner(ref mCurrentRequest);
						break;
					case State.Stop:
						StateStop();
						break;
					}
					break;
				case State.Play:
					// For the first 0.5 s after PlayInner a not-playing report is ignored, so a
					// clip is not stopped before it reports as started.
					float playTime	= LanbeTix.TimeWrapper.time - playedTime;
					bool isForce	= false;
					// 停止待ち
					if(0.5f < playTime && !IsPlayingInner()) {
						isForce	= true;
					}
					if(nextState == State.Stop) {
						isForce	= true;
					}
					if(mNextRequest.HasRequest()) {
						isForce	= true;
					}
					if(isForce) {
						StateStop();
					}
					break;
				case State.Stop:
					// 再生中かを取得し、待つ
					if(!IsPlayingInner()) {
						// ここで次の再生を仕込む
						UnloadStream();
						if(mNextRequest.HasRequest()) {
							// RequestInfo is a struct, so this copies its fields, and clearing
							// mNextRequest on the next line leaves the current request intact.
							mCurrentRequest	= mNextRequest;
							mNextRequest.ClearRequest();
							nextState		= State.Preload;
							StatePreload();
						} else {
							nextState	= State.Idle;
							state		= State.Idle;
						}
					}
					break;
				}
			}

			private void StatePreload()	{
				state	= State.Preload;
				if(onPreload != null) {
					// Calls GameSound.OnPreloadStream, which answers through Preloaded or
					// PreloadFailed.
					onPreload(this, mCurrentRequest.path, mCurrentRequest.assetName, channel);
				}
			}

			private void StateStop() {
				StopInner(fadeTime);
				state	= State.Stop;
			}

			#region function

			private void UnloadStream () {
				// www is still null after a failed load, so there is nothing to release.
				if ( www == null ) return;

				UnloadInner();

				www.assetBundle.Unload ( true );
				www.Dispose ();
				www = null;
			}

			protected abstract void UnloadInner();


			#endregion // function

		}
		#endregion

		#region VoiceInfo
		/// <summary>
		/// VOICE用情報クラス
		/// </summary>
		private class VoiceInfo : StreamInfo {
			/// <summary>
			/// Each hook maps onto SoundController's voice slot for this channel. Stopping does not
			/// use the fade time.
			/// </summary>
			public VoiceInfo(int ch) : base(ch, "Voice") {
			}

			protected override void PreloadedInner(AudioClip clip_)	{
				SoundController.SetupVoiceClip(channel, clip_);
			}

			protected override void PlayInner(ref RequestInfo reqInfo)	{
				SoundController.PlayVoice(channel, reqInfo.volume);
			}

			protected override void StopInner(float fadeTime)	{
				SoundController.StopVoice(channel);
			}

			protected override void UnloadInner() {
				SoundController.DestroyImmediateVoiceClip(channel);
			}

			protected override bool IsPlayingInner()	{
				bool isPlaying	= SoundController.IsPlayingVoice(channel);
				return isPlaying;
			}
		}
		#endregion

		#region JingleInfo
		/// <summary>
		/// ジングル用情報クラス
		/// </summary>
		private class JingleInfo : StreamInfo	{
			/// <summary>
			/// Uses the BGM calls of SoundController on the jingle channel.
			/// </summary>
			public JingleInfo(int ch) : base(ch, "Jingle") {
			}

			protected override void PreloadedInner(AudioClip clip_)	{
				SoundController.SetupBgmClip(channel, clip_);
			}

			protected override void PlayInner(ref RequestInfo reqInfo)	{
				SoundController.PlayBgm(channel, reqInfo.volume, reqInfo.loop);
			}

			protected override void StopInner(float fadeTime)	{
				SoundController.StopBgm(channel, fadeTime, null);
			}

			protected override void UnloadInner() {
				SoundController.DestroyImmediateBgmClip(channel);
			}

			protected override bool IsPlayingInner()	{
				return SoundController.IsPlayingBgm(channel);
			}
		}
		#endregion

		#region BgmInfo
		/// <summary>
		/// BGM用情報クラス
		/// </summary>
		private class BgmInfo : StreamInfo	{
			public BgmInfo(int ch) : base(ch, "BGM") {
			}

			protected override void PreloadedInner(AudioClip clip_)	{
				SoundController.SetupBgmClip(channel, clip_);
			}

			protected override void PlayInner(ref RequestInfo reqInfo)	{
				SoundController.PlayBgm(channel, reqInfo.volume, reqInfo.loop);
			}

			protected override void StopInner(float fadeTime)	{
				SoundController.StopBgm(channel, fadeTime, null);
			}

			protected override void UnloadInner() {
				// BgmClipID.Bgm has the value 0, the same as BGMCH_BGM, which this object is built
				// with.
				SoundController.DestroyImmediateBgmClip((int)BgmClipID.Bgm);
			}

			protected override bool IsPlayingInner()	{
				return SoundController.IsPlayingBgm(channel);
			}
		}

		/// <summary>
		/// BGMで使用するClipID
		/// </summary>
		private enum BgmClipID
		{
			Bgm		= 0,
			Jingle	= 1,
		};
		#endregion



		#region voice定義

		#region データベース定義

		/// <summary>
		/// キャラボイス、プリセットボイスのグループID
		/// </summary>
		public enum VoiceGroupID
		{
			PrincessAndButler,			// お屋敷
			Battle,						// バトル
			School,						// 学園

		};
		#endregion
		/// <summary>
		/// Indexed in VoiceGroupID order, so PrincessAndButler maps to ev, Battle to 0 and School
		/// to 1. A new group needs a matching entry here.
		/// </summary>
		private static string[]			s_voiceGroupNameTable	= new string[]
		{
			"ev",
			"0",
			"1",
		};
		#endregion

	}
}
