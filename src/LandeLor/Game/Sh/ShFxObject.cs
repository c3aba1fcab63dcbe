/*
 * Base for effect objects. Update calls the subclass's UpdateInner until Kill has been requested;
 * after that it runs a one-time teardown instead. The teardown calls DoKill, hands nodeForLimit
 * back through onRemoveFromList, calls killCallback and destroys the GameObject. Public wrappers
 * forward to the abstract hooks, and pause calls run their hooks only on a real state change.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace LandeLor.Game.Sh
{
	public abstract class ShFxObject : MonoBehaviour
	{
		public bool isPersScaling;
		/// <summary>
		/// Set by Kill and consumed on the next Update, so a kill never tears down in the middle of
		/// another caller's frame.
		/// </summary>
		private bool mKillRequest;
		public bool disableAllKill;
		public bool disableSetDisplay;

		protected abstract void UpdateInner();
		protected abstract void PauseStartInner();
		protected abstract void PauseEndInner();
		protected abstract void SetColorInner(Color color);
		public abstract void Play();
		public abstract void SetDisplay(bool display);
		protected abstract void DoKill();
		protected abstract void DoSetPlaybackSpeed(float speed);
		protected abstract void DoStopEmission();
		protected abstract void DoSetStartRotation(float degree);
		protected abstract void DoMultiplyStartScale(Vector3 scale);


		public float startScale = 1f;


		protected virtual void Awake()
		{
			// A killCallback assigned before Awake runs is discarded here.
			killCallback = null;
		}

		protected virtual void Start()
		{
		}

		protected virtual void Update()
		{
			// On the frame a kill is pending, UpdateInner is skipped.
			if (mKillRequest)
			{
				KillInner();
			}
			else
			{
				UpdateInner();
			}
		}

		private void OnDestroy()
		{
			LanbeTix.Utility.DestroyMaterial(gameObject);
		}

		/// <summary>
		/// This object's node in an FxLimiter list, passed back when the object is killed.
		/// </summary>
		public LinkedListNode<ShFxObject> nodeForLimit { get;set; }

		/**
		 * 別途FxLimiterで管理している場合の終了処理デリゲート
		 */
		public Action<LinkedListNode<ShFxObject>> onRemoveFromList { get; set; }
		public bool isEnd { get; protected set; }
		/** 削除時のコールバック */
		public Action<ShFxObject> killCallback { get; set; }
		/**	アニメーション、演出の終了時に呼び出される */
		public Action<ShFxObject> onEnd { get;set; }

		public bool isPaused { get; private set; }

		public void PauseStart()
		{
			if (!isPaused)
			{
				isPaused = true;
				PauseStartInner();
			}
		}
		public void PauseEnd()
		{
			if (isPaused)
			{
				isPaused = false;
				PauseEndInner();
			}
		}


		public void StopEmission()
		{
			DoStopEmission();
		}


		public void Kill()
		{
			mKillRequest = true;
		}

		private void KillInner()
		{
			mKillRequest = false;
			DoKill();
			// 予約済みだったらリストから外す
			if (null != onRemoveFromList)
			{
				onRemoveFromList(nodeForLimit);
				// Cleared so the object is removed from the limiter list only once.
				onRemoveFromList = null;
			}
			// 終了時コールバックは、リストから外した後に呼ぶ
			if (null != killCallback)
			{
				killCallback(this);
			}
			// FXを破棄する
			if (null != this.gameObject)
			{
				GameObject.Destroy(this.gameObject);
			}
		}

		/**
		 * 色を変更
		 */
		public void SetColor(Color color)
		{
			SetColorInner(color);
		}
		/**
		 * 速度を変更. 主にパーティクルの倍速再生に使用する
		 */
		public void SetPlaybackSpeed(float speed)
		{
			DoSetPlaybackSpeed(speed);
		}
		/**
		 * 角度を設定
		 */
		public void SetStartRotation(float degree)
		{
			DoSetStartRotation(degree);
		}
		/**
		 * 開始スケールを掛けたものにする
		 */
		public void MultiplyStartScale(Vector3 scale)
		{
			DoMultiplyStartScale(scale);
		}
		/// <summary>
		/// Applies the same factor on all three axes.
		/// </summary>
		public void MultiplyStartScale(float scale)
		{
			DoMultiplyStartScale(new Vector3(scale, scale, scale));
		}
	}
}
