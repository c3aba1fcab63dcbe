/*
 * Base for scene characters: holds a DyMoveObject for placement, paths and rotation, and a
 * PlayerMotionController for animator cross-fades, and leaves look-at and anchor positions to
 * subclasses. Subclasses supply m_animator and call Setup() once it is ready; until then
 * SetMotionInner does nothing. Idle variation runs a coroutine that picks a registered idle motion
 * other than the previous one, holds it 5 to 20 seconds, waits for the motion's loop to wrap, then
 * picks again; any SetMotion call or Reset stops it.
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
	public abstract class DyPlayerBase : MonoBehaviour {

		//---------------------------------------------
		// メンバ変数.
		//---------------------------------------------
		protected DyMoveObject m_move = new DyMoveObject();
		
		const float ROT_WEIGHT = 0.2f;

		public const float DEFAULT_MOTION_MIX_TIME = 0.1f;

		const float IDLE_CHANGE_TIME_MIN = 5f;
		const float IDLE_CHANGE_TIME_MAX = 20f;

		public const string DEFAULT_MOTION = "idle_00_Loop";
		List<string> m_idleVariationMotionNameList = new List<string>(8);
		/// <summary>
		/// -1 means no motion has been picked yet, so the first round can choose any name.
		/// </summary>
		int m_prevIdleVariation = -1;
		/// <summary>
		/// Selection weights, one per registered name, allocated by StartIdleVariation and cleared
		/// with the name list.
		/// </summary>
		float[] m_idleVariationSelectWork = null;
		System.Collections.IEnumerator m_idleVariationCoroutine;

		PlayerMotionController m_motionCtrl;

		/// <summary>
		/// Seconds left before the next idle switch, counted down by the coroutine.
		/// </summary>
		float m_timer = 0f;

		//---------------------------------------------
		// プロパティ.
		//---------------------------------------------
		public Transform Trans
		{
			get { return m_move.Trans; }
		}

		public bool IsMove { get { return m_move.IsMove; } }
		public int CharacterID { get; set; }

		//---------------------------------------------
		// メソッド
		//---------------------------------------------

		abstract protected Animator m_animator{ get; }
		
		/// <summary>
		/// ルックアット：目標とすべき座標を返却する。（目の中心など）
		/// </summary>
		abstract public Vector3 GetLookAtTargetPosition();
		
		/// <summary>
		/// フキダシ：基礎座標を返却する。（頭部など）
		/// </summary>
		abstract public Vector3 GetFukidashiBasePosition();

		/// <summary>
		/// 指定座標を注視する。
		/// </summary>
		abstract public void LookAtPosition(Vector3 target);

		/// <summary>
		/// 指定のオブジェクトを注視し続ける。
		/// </summary>
		abstract public void StartLookAtTransform(Transform target);

		/// <summary>
		/// 注視をやめる.
		/// </summary>
		abstract public void ClearLookAt();

		/// <summary>
		/// 初期状態にリセット.
		/// </summary>
		abstract public void ResetLookAt();
		
		virtual public void Unload()
		{
			Destroy(gameObject);
		}

		/// <summary>
		/// シーンから設定します。
		/// </summary>
		protected void Setup()
		{
			// Built from whatever m_animator returns at this moment, so the subclass must have its
			// model ready before calling.
			m_motionCtrl = new PlayerMotionController(m_animator);
		}

		//---------------------------------------------
		// ゲーム固有プライベートメソッド
		//---------------------------------------------
		virtual protected void Awake()
		{
			// The move object is bound to this component in Awake, before any Locate or SetMove
			// call.
			m_move.Initialize(this);
		}
		
		/// <summary>
		/// リセット
		/// </summary>
		virtual public void Reset()
		{
			m_move.Reset();
			// Reset both stops idle variation and clears the registered names, so a later
			// StartIdleVariation falls back to the default idle.
			if (m_idleVariationCoroutine != null)
			{
				StopCoroutine(m_idleVariationCoroutine);
				m_idleVariationCoroutine = null;
			}
			ClearIdleVariationMotionName();
			
			ResetLookAt();
			m_motionCtrl.Reset();
		}
		
		/// <summary>
		/// アクションの終了.
		/// </summary>
		virtual public void ClearAction()
		{
			SetMotion(DEFAULT_MOTION, DEFAULT_MOTION_MIX_TIME, true, 0.0f);
		}
		
		/// <summary>
		/// モーション再生速度を設定する
		/// </summary>
		public void SetMotionSpeed(float speed)
		{
			m_animator.speed=speed;
		}

		public void SetActive(bool active)
		{
			gameObject.SetActive(active);
		}

		public bool IsActive
		{
			get
			{
				return gameObject.activeSelf;
			}
		}

		/// <summary>
		/// 指定座標に一瞬で移動する。 
		/// </summary>
		public void Locate(Vector3 pos, Quaternion rot)
		{
			m_move.Locate(pos, rot);
		}

		/// <summary>
		/// 指定座標に一瞬で移動する。
		/// </summary>
		public void Locate(Transform trans)
		{
			m_move.Locate(trans);
		}
		
		/// <summary>
		/// 指定座標に一瞬で移動する。
		/// </summary>
		public void Locate(Vector3 pos)
		{
			m_move.Locate(pos);
		}

		/// <summary>
		/// 指定座標を向く(回転だけ行う)。
		/// </summary>
		public void LookAt(Vector3 target)
		{
			m_move.LookAt(target);
		}

		/// <summary>
		/// モーションの設定
		/// </summary>
		virtual public void SetMotion (string motionName, float changeTime = DEFAULT_MOTION_MIX_TIME, bool isLoopRandom = true, float normalizedTime = 0.0f)
		{
			// Any outside motion request cancels idle variation; the coroutine itself calls
			// SetMotionInner so it never cancels itself.
			if (m_idleVariationCoroutine != null)
			{
				StopCoroutine(m_idleVariationCoroutine);
				m_idleVariationCoroutine = null;
			}
			SetMotionInner(motionName, changeTime, isLoopRandom, normalizedTime);
		}
		
		/// <summary>
		/// モーションを設定(固有部分)
		/// </summary>
		protected void SetMotionInner (string motionName, float changeTime = DEFAULT_MOTION_MIX_TIME, bool isLoopRandom = true, float normalizedTime = 0.0f)
		{
			if (m_motionCtrl != null)
				m_motionCtrl.CrossFade(motionName, changeTime, isLoopRandom, normalizedTime); // ランダムループ設定は維持する
		}

		/// <summary>
		/// モーション名をループ版にしてから設定する
		/// </summary>
		public bool SetLoopMotionFromOnceName (string motionName, float changeTime = DEFAULT_MOTION_MIX_TIME, bool isLoopRandom = true, float normalizedTime = 0.0f)
		{
			string loopMotionName = PlayerMotionName.GetLoopMotion(motionName);

			// Only layer 0 is checked; with no loop state the method returns false and leaves the
			// current motion and idle variation running.
			if (m_animator.HasState(0, loopMotionName))
			{
				SetMotion(loopMotionName, changeTime, isLoopRandom, normalizedTime); // ランダムループ再生を引き継ぐ
				return true;
			}

			return false;
		}

		/// <summary>
		/// 現在再生中のモーションをスキップする
		/// </summary>
		virtual public void SkipCurrentMotion()
		{
			m_motionCtrl.Skip();
		}
		
		/// <summary>
		/// 指定キャラクタを注視する。
		/// </summary>
		public void LookAtCharacter(DyPlayerBase target)
		{
			LookAtPosition(target.GetLookAtTargetPosition());
		}

		/// <summary>
		/// 指定経路に沿って指定速度で移動し始める。
		/// </summary>
		public void SetMove(Transform[] targetList, float moveSpeed, float rollSpeed)
		{
			m_move.SetMove(targetList, moveSpeed, rollSpeed);
		}

		/// <summary>
		/// 移動を即完了させる
		/// </summary>
		public void SkipMove()
		{
			m_move.SkipMove();
		}
		
		/// <summary>
		/// 指定座標の方向に指定速度で回転し始める。
		/// </summary>
		public void SetRoll(Vector3 position, float rollSpeed)
		{
			m_move.SetRoll(position, rollSpeed);
		}

		/// <summary>
		/// 指定方向に指定速度で回転し始める。
		/// </summary>
		public void SetRoll(float angle, float rollSpeed)
		{
			m_move.SetRoll(angle, rollSpeed);
		}

		/// <summary>
		/// アイドルバリエーションを使用するモーションを削除する
		/// </summary>
		public void ClearIdleVariationMotionName()
		{
			m_idleVariationMotionNameList.Clear();
			m_idleVariationSelectWork = null;
		}

		/// <summary>
		/// アイドルバリエーションを使用するモーションを追加する
		/// </summary>
		public void RegisterIdleVariationMotionName(string name)
		{
			// Duplicates are ignored, so each distinct name gets one equal weight.
			if (!m_idleVariationMotionNameList.Contains(name))
			{
				m_idleVariationMotionNameList.Add(name);
			}
		}

		/// <summary>
		/// アイドルバリエーションの再生を開始
		/// </summary>
		public void StartIdleVariation(float startChangeTime = DEFAULT_MOTION_MIX_TIME, float changeTime = DEFAULT_MOTION_MIX_TIME)
		{
			if (m_idleVariationMotionNameList.Count <= 0)
			{
				// An empty list falls back to the default idle motion.
				RegisterIdleVariationMotionName(DEFAULT_MOTION);  // 未設定の場合はデフォルトの idle を使用。
			}

			if (m_idleVariationCoroutine != null)
			{
				// The old coroutine is stopped before the field is replaced below, so only one
				// idle loop runs.
				StopCoroutine(m_idleVariationCoroutine);
			}
			m_timer = 0f;
			m_prevIdleVariation = -1;
			m_idleVariationCoroutine = CoroutineIdleVariation(startChangeTime, changeTime);
			// Sized from the list at this point; names registered later are not picked until the
			// next StartIdleVariation.
			m_idleVariationSelectWork = new float[m_idleVariationMotionNameList.Count];
			StartCoroutine(m_idleVariationCoroutine);
		}

		System.Collections.IEnumerator CoroutineIdleVariation(float startChangeTime, float changeTime)
		{
			while (true)
			{
				// 乱数テーブルを作る。
				for (int i = 0; i < m_idleVariationSelectWork.Length; i++)
				{
					if (i == m_prevIdleVariation)
					{
						// With three names and previous pick 1 the weights are [1, 0, 1], so the
						// choice is between 0 and 2.
						m_idleVariationSelectWork[i] = 0f;  // 前回と同じは選ばない。
					}
					else
					{
						m_idleVariationSelectWork[i] = 1f;
					}
				}
				int select = DyUtility.SelectRandomTable(m_idleVariationSelectWork);
				string name = m_idleVariationMotionNameList[select];
				SetMotionInner(name, startChangeTime, true, 0.0f);
				// The first switch uses startChangeTime; every later one uses changeTime.
				startChangeTime = changeTime;  // ２回目以降はすぐに分配する。
				m_prevIdleVariation = select;

				// 次回の切り替え時間を設定する。
				m_timer = Random.Range(IDLE_CHANGE_TIME_MIN, IDLE_CHANGE_TIME_MAX);
				while (m_timer > 0f)
				{
					m_timer -= TimeWrapper.deltaTime;
					yield return null;  // 更新渡し。
				}
				
				// 現在のアニメーションを参照し、まもなくループ終点がやってくるならもう一巡させる。
				int floor;
				int next;
				// Loops until the integer part of normalizedTime changes between frames, such as
				// 2.97 to 3.01, so the next switch starts right as a loop wraps.
				do
				{
					AnimatorStateInfo info = m_animator.GetCurrentAnimatorStateInfo(0);
					floor = Mathf.FloorToInt(info.normalizedTime);
					yield return null;  // 更新渡し。
					info = m_animator.GetCurrentAnimatorStateInfo(0);
					next = Mathf.FloorToInt(info.normalizedTime);
				} while (floor == next);
			}
		}

		public bool IsBusyIdleVariation {
			get {
				// True from StartIdleVariation until SetMotion or Reset stops the coroutine; the
				// coroutine never ends on its own.
				return m_idleVariationCoroutine != null;
			}
		}
	}
}
