/*
 * Manages one player's battle voice: a new line interrupts the one playing only when it is forced
 * or has a higher priority, and Update fires a condition voice on a random 5 to 10 second timer.
 * Update must run every frame for that timer to count down. Reset clears the played flags, the
 * recorded line and the timer. Whether a line is playing is asked of the sound system by player
 * index, so label and priority still describe the last line after it ends.
 */
namespace LandeLor.Game.Sh {
	using Sound = LandeLor.Game.Common.GameSound;

	//キャラクターのボイス管理
	public class ShSoundPlayerVoice {

		/// <summary>
		/// A request with exactly this priority always interrupts, whatever the playing line's
		/// priority is.
		/// </summary>
		private const int FORCE_PLAY_PRIO = 10000;
		/// <summary>
		/// Bounds in seconds for the random delay before the next condition voice.
		/// </summary>
		private const float CONDITION_VOICE_SPAN_MIN = 5;
		private const float CONDITION_VOICE_SPAN_MAX = 10;
		//特定状態のボイスを再生したかどうか
		public bool[] playedCondition;
		/// <summary>
		/// Both flag arrays get three entries in the constructor, and this class only clears them
		/// in Reset.
		/// </summary>
		public bool[] playedDamage;
		/// <summary>
		/// Seconds left until Update triggers the next condition voice.
		/// </summary>
		private float mNextConditionPlayTime;

		public ShSoundPlayerVoice(ShPlayer player_) {
			player = player_;
			playedCondition = new bool[3];
			playedDamage = new bool[3];
			Reset();
		}
		public ShPlayer player { get; private set; }
		public float time { get; private set; }
		public string label { get; private set; }
		public int priority { get; private set; }
		public string lastConditionVoice { get; set; }

		public void Reset() {
			// A value of -1 means nothing has been played since the last reset.
			time = -1;
			label = string.Empty;
			priority = -1;
			lastConditionVoice = null;
			for (int i = 0; i < playedCondition.Length; ++i) {
				playedCondition[i] = false;
			}
			for (int i = 0; i < playedDamage.Length; ++i) {
				playedDamage[i] = false;
			}
			ResetNextConditionVoiceTime();
		}
		private void ResetNextConditionVoiceTime() {
			mNextConditionPlayTime = UnityEngine.Random.Range(CONDITION_VOICE_SPAN_MIN, CONDITION_VOICE_SPAN_MAX);
		}
		public void Update() {
			// When the countdown reaches zero or below, the delay is rolled again before the voice
			// plays, so any overshoot below zero is dropped and the next voice comes 5 to 10
			// seconds later.
			mNextConditionPlayTime -= ShTimeBehaviour.deltaTime_PauseScale;
			if (0 >= mNextConditionPlayTime) {
				ResetNextConditionVoiceTime();
				ShSound.PlayConditionVoice(player);
			}
		}
		public void Play(string label_, int priority_) {
			// Example: a priority 3 line is playing. A priority 5 request stops it and plays, a
			// request of 3 or 2 is dropped, and 10000 always plays. When nothing is playing, any
			// priority plays.
			if (IsPlaying()) {
				var force = false;
				if (priority_ == FORCE_PLAY_PRIO) {
					force = true;
				} else if (priority < priority_) {
					force = true;
				}
				if (force) {
					Sound.StopVoice(player.index);
				} else {
					return;
				}
			}
			// These are recorded only when a line actually starts, so a dropped request leaves the
			// current line's values in place.
			time = ShTimeBehaviour.time;
			label = label_;
			priority = priority_;
			Sound.PlayVoice(player.index, Sound.VoiceGroupID.Battle, label_, 1.0f);
		}
		//キャラクターの状態に限らず必ず特定ボイスを再生する
		public void ForcePlay(string label_) {
			Play(label_, FORCE_PLAY_PRIO);
		}
		public void Stop() {
			if (!IsPlaying()) {
				return;
			}
			Sound.StopVoice(player.index);
		}
		public bool IsPlaying() {
			if (Sound.IsPlayingVoice(player.index)) {
				return true;
			}
			return false;
		}
	}
}
