/*
 * Player character whose model is set up in high or low detail. High setup switches on neck roll,
 * duplicates the facial node so eye and mouth animate separately, reparents the shadow projector
 * to the high model's joint root and sets up hit objects; several facial methods return early on
 * the low model. Look-at calls go to the neck roll component. Facial motions are sent to the eye
 * or mouth index by motion name, and mouth-open motions start a coroutine that plays the closing
 * motion after a set time, on skip, or when a voice channel stops. Setup(ctrl, isHigh) must run
 * first, since Model and its parts are read through the controller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// プレイヤーのダイナミック（非メニュー）クラス
	/// </summary>
	public class DyPlayer : DyPlayerBase {

		//---------------------------------------------
		// メンバ変数.
		//---------------------------------------------
		private const int FACIAL_INDEX_EYE = 0;
		/// <summary>
		/// Indices into the facial nodes; FACIAL_INDEX_MAX is both the count duplicated in Setup
		/// and the loop bound for all-node operations.
		/// </summary>
		private const int FACIAL_INDEX_MOUTH = 1;
		private const int FACIAL_INDEX_MAX = 2;

		PlayerModelController m_modelController;
        DyPlayerHit m_playerHit;
		/// <summary>
		/// Moved under the high model's joint root by high Setup and back under this object by
		/// PreloadRecovery.
		/// </summary>
		[SerializeField] Transform m_shadowProjecter;  // ゲーム依存。
		/// <summary>
		/// The running mouth-closing coroutine, or null when none runs; SkipMouth and
		/// SetFacialMotionInner check it.
		/// </summary>
		System.Collections.IEnumerator m_facialCoroutine;
		bool m_isMouthSkip;

		//---------------------------------------------
		// プロパティ.
		//---------------------------------------------
		public PlayerModelController ModelController { get { return m_modelController; } }
		public PlayerModel Model { get { return m_modelController.model; } }
		public DyPlayerNeckRoll NeckRoll { get { return Model.neckRoll; } }
		public PlayerFacialAnimation Facial { get { return Model.facialAnim; } }
		public DyPlayerHit PlayerHit { get { return m_playerHit; } }

		protected override Animator m_animator
		{
			get { return m_modelController.animator; }
		}

		public int WeaponIndex { get; set; }
		public int WeaponLv { get; set; }
		public int WeaponHash { get; set; }
		public int CostumeIndex { get; set; }
		public int CostumeLv { get; set; }

		//---------------------------------------------
		// メソッド
		//---------------------------------------------
		
		/// <summary>
		/// ルックアット：目標とすべき座標を返却する。（目の中心など）
		/// </summary>
		public override Vector3 GetLookAtTargetPosition ()
		{
			return NeckRoll.EyeCenter;
		}
		
		/// <summary>
		/// フキダシ：基礎座標を返却する。（頭部など）
		/// </summary>
		public override Vector3 GetFukidashiBasePosition ()
		{
			return NeckRoll.Head.position;
		}
		
		public override void Unload()
		{
			var characterLoader = SingletonBehaviour<CharacterLoader>.Instance;
			characterLoader.Unload(CharacterID);

			base.Unload();
		}

		//---------------------------------------------
		// ゲーム固有プライベートメソッド
		//---------------------------------------------
		protected override void Awake()
		{
			base.Awake();

			m_playerHit = GetComponent<DyPlayerHit>();
		}

        /// <summary>
        /// Is high model
        /// </summary>
        public bool IsHighModel
        {
            get { return m_modelController.isHigh; }
        }

		/// <summary>
		/// シーンから設定します。
		/// </summary>
		public void Setup(PlayerModelController ctrl, bool isHighModel)
		{
			m_modelController = ctrl;
			if (isHighModel)
			{
				m_modelController.SwitchHigh();
				NeckRoll.enabled = true;
				// Two nodes are needed so the eye index (0) and mouth index (1) can play different
				// motions at once.
				Facial.DuplicateFacialNode(FACIAL_INDEX_MAX);  // 目・口の表情を設定できるように。

				var eyeCtrl = Facial.eyeController;
				NeckRoll.EyeControl = eyeCtrl;
				m_shadowProjecter.SetParent(ModelController.high.jointRoot, false);

				EnableShadow(true);

                m_playerHit.Setup();
			}
			else
			{
                m_modelController.SwitchLow();
            }

			// The base Setup runs last so the motion controller is built from the animator the
			// controller exposes after the high or low switch.
			Setup();
		}

        /// <summary>
        /// Preload recovery
        /// </summary>
        public void PreloadRecovery()
        {
        	// Undoes the reparenting done by high Setup, putting the projector back under this
        	// object.
        	m_shadowProjecter.SetParent(transform, false);

            m_playerHit.PreloadRecovery();
        }

        public void EnableShadow(bool enable)
        {
            if (!IsHighModel)
            {
                // A low model never shows the projector shadow, whatever the caller asks.
                enable = false;
            }

            var projector = m_shadowProjecter.GetComponent<Projector>();
            projector.enabled = enable;
        }

        public void SetFacialAnimator(RuntimeAnimatorController animator)
        {
            if (!IsHighModel)
            {
                return;
            }

            for (int i = 0; i < FACIAL_INDEX_MAX; i++)
			{
				Facial.SetFacialAnimator(animator, i);
            }
        }

        public RuntimeAnimatorController GetFacialAnimator()
        {
            if (!IsHighModel)
            {
                return null;
            }

            // SetFacialAnimator gives both nodes the same controller, so the eye node's controller
            // stands for both.
            return Facial.GetFacialAnimator(FACIAL_INDEX_EYE);
        }

		/// <summary>
		/// リセット
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			
			Facial.SetFacialPreset(FacialPresetType.Auto);
			Facial.facialMotionMode = false;

			// 色を戻す。
			Model.SetMainColor(Color.white);

			// 影を付けなおす
			EnableShadow(true);
		}

		/// <summary>
		/// アクションの終了.
		/// </summary>
		public override void ClearAction()
		{
			base.ClearAction();
			
			NeckRoll.Clear();
			Facial.SetFacialPreset(FacialPresetType.Auto);
		}

		// 武器を表示非表示にする
		public void SetDisplayWeapon( bool displayed )
		{
			Model.SetDisplayWeapon( displayed );
		}

		public bool IsDisplayWeapon
		{
			get
			{
				return Model.IsDisplayWeapon;
			}
		}
		
		public void DestroyWeapon()
		{
			Model.DestroyWeapon();
		}

		/// <summary>
		/// モーションの設定
		/// </summary>
		public override void SetMotion (string motionName, float changeTime = DEFAULT_MOTION_MIX_TIME, bool isLoopRandom = true, float normalizedTime = 0.0f)
		{
			base.SetMotion (motionName, changeTime, isLoopRandom, normalizedTime);
		}
		
		/// <summary>
		/// 表情モーションの設定
		/// </summary>
		public void SetFacialMotion(string motionName, float mouthTime, bool isLoopRandom = true, float normalizedTime = 0.0f)
		{
			// A mouthTime of 0 or more makes the mouth close after that many seconds; voice
			// channel -1 turns off the voice wait.
			SetFacialMotionInner(motionName, mouthTime, -1, isLoopRandom, normalizedTime);
		}
		
		public void SetFacialMotionVoice(string motionName, int voiceChannel, bool isLoopRandom = true, float normalizedTime = 0.0f)
		{
			// mouthTime -1 makes the close wait for the voice channel instead of a timer.
			SetFacialMotionInner(motionName, -1, voiceChannel, isLoopRandom, normalizedTime);
        }
        /// <summary>
        /// SetFacialMotion内部
        /// </summary>
        private void SetFacialMotionInner(string motionName, float mouthTime, int voiceChannel, bool isLoopRandom, float normalizedTime)
        {
            if (!IsHighModel)
            {
				return;
            }

			Facial.SetFacialPreset(FacialPresetType.Auto);

			// isBusy decides whether a running mouth coroutine is stopped; eye-only motions leave
			// it running so the mouth still closes on time.
			bool isBusy = true;
			int index;
			if (PlayerMotionName.IsMouthMotion(motionName))  // 口だけのモーション
			{
				// 口のインデックスを参照
				index = FACIAL_INDEX_MOUTH;
			}
			else if (PlayerMotionName.IsFullFaceMotion(motionName))  // フェイスモーション（全身）
			{
				// A full-face motion stops the mouth node so it cannot play over the face.
				Facial.ClearFacialMotion(FACIAL_INDEX_MOUTH);  // 口は止める
				index = FACIAL_INDEX_EYE;
			}
			else
			{
				// 目のインデックスを参照
				index = FACIAL_INDEX_EYE;
				isBusy = false;  // 目だけのモーションでは口のコルーチンは止めない。
			}
			// Stopping the old coroutine keeps two closers from racing; the stopped one never
			// reaches its close step.
			if (m_facialCoroutine != null && isBusy)
			{
				StopCoroutine(m_facialCoroutine);
				m_facialCoroutine = null;
			}

			Facial.SetFacialMotion(motionName, index, isLoopRandom, normalizedTime);
			
			// 口開けモーションならコルーチンを走らせる
			if (PlayerMotionName.IsMouthOpenMotion((motionName)) && ((mouthTime >= 0) || (voiceChannel >= 0)))
			{
				// Runs only for a mouth-open name with a time or channel given; with both -1 the
				// mouth stays open until another call.
				m_facialCoroutine = CoroutineFacial(motionName, mouthTime, voiceChannel);
				StartCoroutine(m_facialCoroutine);
			}
		}
		
		/// <summary>
		/// 表情更新用のコルーチン
		/// </summary>
		System.Collections.IEnumerator CoroutineFacial(string motionName, float mouthTime, int voiceChannel)
		{
			// Reset at the start so a skip requested earlier does not end this wait.
			m_isMouthSkip = false;
			
			// 所定の時間が経過するか、スキップが要求されるまで待つ
			if (mouthTime >= 0)
			{
				float startTime = TimeWrapper.time;
				
				// The timer wins when both are given, and the voice channel is then ignored; with
				// mouthTime 1.5 the mouth closes once 1.5 seconds of TimeWrapper.time have passed
				// or on skip.
				while ((TimeWrapper.time - startTime <= mouthTime) && !m_isMouthSkip)
				{
					yield return null;
				}
			}
			else if (voiceChannel >= 0)
			{
				// This branch never reads m_isMouthSkip, so SkipMouth does not shorten a voice
				// wait.
				while (GameSound.IsPlayingVoice(voiceChannel))
				{
					yield return null;
				}
			}
			
			// 閉じる
			string closeMotion = PlayerMotionName.ConvertMouthMotionName(motionName);
			Facial.SetFacialMotion(closeMotion, FACIAL_INDEX_MOUTH, true, 0.0f);
			
			// Back to null marks that no closer is running, so later SkipMouth calls do nothing.
			m_facialCoroutine = null;
		}
		
		/// <summary>
		/// 表情モーションの解除
		/// </summary>
		public void ClearFacialMotion()
		{
            if (!IsHighModel)
            {
                return;
            }

			Facial.facialMotionMode = false;
			for (int i = 0; i < FACIAL_INDEX_MAX; i++)
			{
				Facial.ClearFacialMotion(i);
			}

			Facial.SetFacialPreset(FacialPresetType.Auto);
		}
		
		/// <summary>
		/// 口開けのスキップ処理
		/// </summary>
		public void SkipMouth()
		{
			if (m_facialCoroutine != null)
			{
				// Only the timed wait in CoroutineFacial reads this flag.
				m_isMouthSkip = true;
			}
		}

		/// <summary>
		/// 現在の再生モーションをスキップする
		/// </summary>
		public override void SkipCurrentMotion()
		{
			base.SkipCurrentMotion();

			// The mouth skip comes before the per-node skips, so a timed close also ends early.
			SkipMouth();

            if (IsHighModel)
            {
				// 目と口をスキップする
				for (int i = 0; i < FACIAL_INDEX_MAX; i++)
				{
					Facial.SkipFacialMotion(i);
				}
            }
		}

		/// <summary>
		/// 指定座標を注視する。
		/// </summary>
		public override void LookAtPosition( Vector3 target )
		{
			NeckRoll.SetTarget(target, 0.0f);
		}
		
		/// <summary>
		/// 指定のオブジェクトを注視し続ける。
		/// </summary>
		public override void StartLookAtTransform ( Transform target )
		{
			NeckRoll.StartChaseTarget(target);
		}
		
		/// <summary>
		/// 注視をやめる.
		/// </summary>
		public override void ClearLookAt()
		{
			NeckRoll.Clear();
		}
		
		/// <summary>
		/// 初期状態にリセット.
		/// </summary>
		public override void ResetLookAt()
		{
			NeckRoll.Reset();
		}
		
		/// <summary>
		/// 登校開始
		/// </summary>
		public void BeginWalk()
		{
			SchoolDatabase db = SingletonBehaviour<Database>.Instance.school;
			// The walk motion is looked up per character id, using the default mix time and random
			// looping.
			SetMotion(db.GetDefaultWalkMotionName(CharacterID), DEFAULT_MOTION_MIX_TIME, true, 0.0f);
		}

        /// <summary>
        /// 登校終了
        /// </summary>
        public void EndWalk()
        {
			// Ending the walk is the same as ending any action: default idle motion, neck roll
			// cleared and facial preset set to Auto.
			ClearAction();
        }
    }
}
