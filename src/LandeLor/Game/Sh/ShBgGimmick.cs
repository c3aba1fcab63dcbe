/*
 * Base class for per-background gimmicks. Update does nothing until Initialize, which registers
 * _sky as a cut-scene display name and runs the subclass setup. After that, each frame calls
 * UpdateCutSceneInner while ShCutSceneController is playing and UpdateInner otherwise.
 * ShBgController forwards start, change, reset and cut-scene calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LandeLor.Game.Sh
{
	// Gimmick_0001のように、XXXX毎にId管理をして、
	// % XXXXは、000からの数値となります。
	public abstract class ShBgGimmick : MonoBehaviour
	{
		protected ShBgGimmick() {}

		/// <summary>
		/// Stays -1 until the first StartGimmick or ChangeGimmick call.
		/// </summary>
		public int gimmickID { get; protected set; } = -1;

		private Action mAction = null;
		public bool isCutSceneMode { get; set; } = false;

		private List<string> mCutSceneDisplayNameList = null;

		private void Awake()
		{
			mAction = Action_Idle;
		}

		private void Update()
		{
			mAction();
		}

		private void Action_Idle() {}

		private void Action_Run()
		{
			if (ShCutSceneController.Instance.isPlaying)
			{
				UpdateCutSceneInner();
				return;
			}

			UpdateInner();
		}

		public void Initialize()
		{
			isCutSceneMode = false;
			// The list is created here, so subclasses may call AddCutSceneDisplayList only from
			// InitializeInner or later.
			mCutSceneDisplayNameList = new List<string>(4);

			AddCutSceneDisplayList("_sky");

			InitializeInner();

			mAction = Action_Run;
		}

		public void ResetGimmick()
		{
			ResetGimmickInner();
		}

		public void StartGimmick(int gimmickId_)
		{
			gimmickID = gimmickId_;

			// 開始直後のshader状態によって変化させたくないケースがあるので、
			// 呼び出さないようにする。
			if (enabled)
			{
				StartGimmickInner();
			}
		}

		public void ChangeGimmick(int gimmickId_)
		{
			gimmickID = gimmickId_;
			ChangeGimmickInner();
		}

		protected abstract void UpdateCutSceneInner();
		protected abstract void UpdateInner();
		protected abstract void InitializeInner();
		protected abstract void ResetGimmickInner();
		protected abstract void StartGimmickInner();
		protected abstract void ChangeGimmickInner();

		protected void AddCutSceneDisplayList(string name)
		{
			mCutSceneDisplayNameList.Add(name);
		}
		public bool IsCutSceneDisplayTarget(GameObject target)
		{
			for (int i = 0; i < mCutSceneDisplayNameList.Count; i++)
			{
				var currentTarget = mCutSceneDisplayNameList[i];
				// This is a case-sensitive substring match, so a model named bg_sky_01 matches
				// _sky.
				if (target.name.Contains(currentTarget))
				{
					return true;
				}
			}

			return false;
		}

		public void StartCutScene()
		{
			DoStartCutScene();
		}

		protected virtual void DoStartCutScene()
		{
		}


		public void EndCutScene()
		{
			DoEndCutScene();
		}

		protected virtual void DoEndCutScene()
		{
		}
	}
}
