/*
 * Runs an action-path clip and decides what happens each time it finishes. It can end after one
 * play, repeat a set number of times, or repeat forever. OnStateUpdate catches the frame where the
 * base animator's isDone turns true and sends control to ActionPathLoop or ActionPathEnd. Play
 * resets the repeat counter, so each fresh run must start through it. Animation events pass their
 * int argument on to animEventCallback when one is set.
 */
using System;
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Sh
{
	public class ShEnemyActionPathAnimator : ShAnimator
	{
		private LineRenderer mLineRenderer;

		// ループ回数
		public int loop { get; set; }
		// ループ済み回数
		public int loopedCount { get; private set; }
		// ループのコールバック
		public Func<bool> loopCallback { get; set; }
		// 終了時のコールバック
		public Action endCallback { get; set; }

		protected override void Awake()
		{
			base.Awake();

			loopCallback = null;
			endCallback = null;

			// Any LineRenderer on this object is hidden at startup, and nothing here turns it back
			// on.
			mLineRenderer = GetComponent<LineRenderer>();
			if (null != mLineRenderer)
			{
				mLineRenderer.enabled = false;
			}
		}

		public override void Play(string stateName, float startNormalizedTime = 0.0f)
		{
			base.Play(stateName, startNormalizedTime);

			// ループ回数の初期化
			loopedCount = 0;
		}

		protected override void OnStateUpdate(Animator anim, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// 更新前の終了状態
			bool prevDone = this.isDone;

			// 基本処理
			base.OnStateUpdate(anim, stateInfo, layerIndex);

			// 更新後に終了状態になっていたら
			if (false == prevDone && this.isDone)
			{
				// ループ再生の場合はループ処理
				if (0 < loop)
				{
					// 指定ループ数終了
					if (loop <= loopedCount)
					{
						// With loop = 2, the first finish repeats (loopedCount 1), the second
						// repeats (loopedCount 2) and the third ends, so the clip plays three
						// times.
						ActionPathEnd();
					}
					else
					{
						ActionPathLoop();
					}
				}
				// 無限ループ
				else if (0 > loop)
				{
					ActionPathLoop();
				}
				// 1回再生の場合は終了時の処理
				else
				{
					ActionPathEnd();
				}
			}
		}

		// ループ処理
		private void ActionPathLoop()
		{
			// ループ回数インクリメント
			++loopedCount;

			// ループ継続フラグ
			bool isContinue = true;

			// 途中でのループ処理のフック
			if (null != loopCallback)
			{
				// A false return from the hook stops the repeating instead of replaying.
				isContinue = loopCallback.Invoke();
			}

			// ループする
			if (true == isContinue)
			{
				// This calls base.Play directly so loopedCount is kept, unlike this class's own
				// Play, which would reset it.
				base.Play(currentPlayName);
			}
			// ループしない
			else
			{
				Stop();
			}
		}

		// 終了処理
		private void ActionPathEnd()
		{
			// 終了時のコールバックが登録されている場合実行する
			if (null != endCallback)
			{
				endCallback.Invoke();
			}
		}

		/// <summary>
		/// 現在のノーマライズドタイムの取得
		/// </summary>
		/// <returns>ノーマライズドタイム</returns>
		public float GetNormalizedTime()
		{
			return animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
		}

		// アニメイベント発火時のコールバック
		public Action<int> animEventCallback { get; set; }

		// アニメイベント
		public void AnimEvent(int arg)
		{
			// コールバックが登録されていない
			if (null == animEventCallback)
			{
				return;
			}

			animEventCallback.Invoke(arg);
		}
	}
}
