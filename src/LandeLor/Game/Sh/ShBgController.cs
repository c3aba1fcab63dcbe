/*
 * Loads a battle background prefab and keeps it in step with the game. Load destroys and unloads
 * any earlier instance and requests the asset from GameAssetManager. LoadedInstanciate then places
 * the first loaded object under modelRoot and, one frame later, collects its materials, texture
 * scrollers, child models with their Animators, and the camera controller. Each PausableUpdate
 * sets speed from the pause flag or ShTimeBehaviour.timeScale, runs the current mUpdate step
 * (idle, fade or a negative/positive curve), passes speed to the Animators and the camera,
 * advances the scroll-scale tween, and writes a changed negaposiRate to the materials. A
 * ShBgGimmick on the loaded root receives start, change and cut-scene calls through this
 * controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using static LanbeTix.Math;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Core;

namespace LandeLor.Game.Sh
{
	public class ShBgController : PausableBehaviour
	{
		/// <summary>
		/// Set in PausableAwake, so the most recently awakened controller is the one returned. The
		/// gimmicks reach the controller only through this property.
		/// </summary>
		public static ShBgController Instance => mInstance;
		private static ShBgController mInstance = null;

		public bool isPaused { get; private set; } = false;
		/// <summary>
		/// Is 0 while paused and ShTimeBehaviour.timeScale otherwise. UpdateSpeed recomputes it
		/// every frame, and it is then pushed to every Animator and to the camera.
		/// </summary>
		public float speed { get; private set; } = 1.0f;

		[Range(0.0f, 1.0f)]
		public float negaposiRate = 0.0f;
		public Transform modelRoot = null;

		// フェード対象のマテリアル.
		private class FadeObject
		{
			public FadeObject(Material mat, Color col)
			{
				material = mat;
				startColor = col;
			}

			public Material material { get; private set; } = null;
			public Color startColor { get; private set; } = Color.white;
			public Color targetColor { get; private set; } = Color.white;

			/// <summary>
			/// Takes the material's current color as the start, so a new fade continues from
			/// wherever an earlier fade stopped rather than from the color at load.
			/// </summary>
			public void Standby(Color target)
			{
				startColor = material.color;
				targetColor = target;
			}

			/// <summary>
			/// t is the timer's 0..1 rate: 0 gives the start color, 0.5 the midpoint, and 1 the
			/// target.
			/// </summary>
			public void Fade(float t)
			{
				material.color = Color.Lerp(startColor, targetColor, t);
			}
		}

		/// <summary>
		/// Holds the last accepted fade target. Fade ignores a request equal to it, and Begin
		/// resets it to white.
		/// </summary>
		private Color mFadeTargetColor = Color.white;
		private List<FadeObject> mFadeList = null;

		/// <summary>
		/// Holds the per-frame step: Update_Idle, Update_Fade or Update_NegaPosi. Fades and boss
		/// curves share mTimer, so starting one replaces whichever was running.
		/// </summary>
		private Action mUpdate = null;
		private ShDemoTimerWithoutScale mTimer = null;

		private List<Material> mMaterialList = null; // エフェクトで一時的に作った material はここに含まれない。
		/// <summary>
		/// Resolved from _Rate in InitializeModel.
		/// </summary>
		private int mShaderRateId = -1;
		private float mPrevNegaPosiRate = 0.0f;

		// 割り当てられたUnityアセットのGameObject.
		private GameObject mLoadedObject = null;
		public List<GameObject> modelList { get { return mModelList; } }
		private List<GameObject> mModelList = null;
		/// <summary>
		/// Runs parallel to mModelList, with one entry per direct child of the model node. An entry
		/// is null where that child has no Animator.
		/// </summary>
		private List<Animator> mModelAnimList = null;

		private Transform mModelNode = null;
		private Transform mCameraNode = null;
		private MayaCameraAnimationController mMayaCamera = null;
		/// <summary>
		/// Holds each model's activeSelf, captured by PushModelDisplayInfo and indexed like
		/// mModelList.
		/// </summary>
		private List<bool> mModelPrevActiveList = null;

		private ShBgGimmick mGimmick = null;

		// texScroll.
		private class ScrollInfo
		{
			public ScrollInfo(ShTexScroller scroller_)
			{
				scroller = scroller_;
				// The authored speed is captured once, so a scale is always applied to the
				// original speed rather than compounded. Scale 2 followed by scale 0.5 yields half
				// the authored speed, not the authored speed.
				baseSpeed = scroller_.scroll.speed;
			}

			public ShTexScroller scroller { get; private set; } = null;
			public Vector2 baseSpeed { get; private set; } = Vector2.zero;

			public void ApplyScale(float scale)
			{
				scroller.SetSpeed(baseSpeed * scale);
			}
		}
		private List<ScrollInfo> mTexScrollList = null;
		private Action mUpdateTexScroll = null;
		private ShDemoTimer mTexScrollTimer = null;
		private float mStartTexScrollScale = 0.0f;
		private float mTargetTexScrollScale = 0.0f;
		private Tween.EasingFunc mTexScrollUpdateFunc = Tween.EasingFunc.OutQuart;

		public AnimationCurve bossBattleNegaPosiCurve = null;
		public AnimationCurve bossBattleNegaPosiCurve2 = null;
		private AnimationCurve mCurrentCurve = null;

		/// <summary>
		/// mMaterialList, mTexScrollList and the model lists stay null until a load reaches
		/// InitializeModel.
		/// </summary>
		protected override void PausableAwake()
		{
			mInstance = this;
			mTimer = new ShDemoTimerWithoutScale();
			mTexScrollTimer = new ShDemoTimer();
			mFadeList = new List<FadeObject>();
			mModelPrevActiveList = new List<bool>(8);
			mPrevNegaPosiRate = negaposiRate;
			mTargetTexScrollScale = 1.0f;
			mUpdateTexScroll = UpdateTexScroll_Idle;
			isPaused = false;
			speed = 1.0f;
			mFadeTargetColor = Color.white;
		}

		protected override void PausableStart()
		{
			mUpdate = Update_Idle;
		}

		/// <summary>
		/// speed is refreshed before the step runs and before it reaches the Animators, so a pause
		/// or time-scale change takes effect in the same frame.
		/// </summary>
		protected override void PausableUpdate()
		{
			UpdateSpeed();

			if (mUpdate != null)
				mUpdate();

			UpdateModelAnimSpeed();

			mUpdateTexScroll();

			// Comparing with the last written value limits shader writes to frames where the rate
			// actually changed.
			if (negaposiRate != mPrevNegaPosiRate)
			{
				foreach (var mat in mMaterialList)
				{
					mat.SetFloat(mShaderRateId, negaposiRate);
				}
				mPrevNegaPosiRate = negaposiRate;
			}
		}

		private void UpdateSpeed()
		{
			if (isPaused)
			{
				speed = 0.0f;
			}
			else
			{
				// ここで ShTimeBehaviour.timeScale を speed に採用している理由は、カットシーン中にカットシーンごとアタッチして動かすモデルの再生速度は、カットシーンの再生速度にあわせたいから。
				// 特にスロー演出時にモデルがスローの影響を受けるのは、見た目の意図としてあっているので採用する。
				speed = ShTimeBehaviour.timeScale;
			}
		}

		private void UpdateModelAnimSpeed()
		{
			// モデルが読み込めてなければ処理しない。
			if (mModelAnimList == null)
				return;

			for (int i = 0; i < mModelAnimList.Count; i++)
			{
				var currentAnim = mModelAnimList[i];

				if (null != currentAnim)
				{
					currentAnim.speed = speed;
				}
			}

			// モデルのアニメーションと同じ再生速度のアニメーションカメラも変更する。
			if (null != mMayaCamera)
			{
				mMayaCamera.SetSpeed(speed);
			}
		}

		public bool isLoading { get; private set; } = false;
		public int assetID { get; private set; } = 0;

		private void UpdateTexScroll_Idle()
		{
		}

		/// <summary>
		/// Lerps between the start and target scales by the eased timer rate. For example, start 1,
		/// target 3 and an eased rate of 0.5 give every scroller twice its base speed.
		/// </summary>
		private void UpdateTexScroll_Change()
		{
			var rate = Tween.Evaluate(mTexScrollUpdateFunc, 0.0f, 1.0f, mTexScrollTimer.ElapsedRate01());
			var current = Mathf.Lerp(mStartTexScrollScale, mTargetTexScrollScale, rate);
			foreach (var scroll in mTexScrollList)
			{
				scroll.ApplyScale(current);
			}

			// フィニッシュ直前の値を必ず採用した上で、以降の更新を消す。
			if (mTexScrollTimer.IsElapsed())
				mUpdateTexScroll = UpdateTexScroll_Idle;
		}

		/// <summary>
		/// Collects the ShTexScroller components under this controller's hierarchy, together with
		/// their authored speeds. The default GetComponentsInChildren call skips inactive objects.
		/// </summary>
		private void MakeTexScrollerList()
		{
			var txScrollerList = GetComponentsInChildren<ShTexScroller>();
			mTexScrollList = new List<ScrollInfo>(txScrollerList.Length);

			foreach (var s in txScrollerList)
				mTexScrollList.Add(new ScrollInfo(s));
		}

		private void Update_Idle()
		{
		}

		/// <summary>
		/// Samples the curve at the elapsed seconds and clamps the result to 0..1. PausableUpdate
		/// then pushes the value to the materials.
		/// </summary>
		private void Update_NegaPosi()
		{
			negaposiRate = mCurrentCurve.Evaluate(mTimer.GetElapsedTime());
			negaposiRate = Mathf.Clamp01(negaposiRate);

			if (mTimer.IsElapsed())
				mUpdate = Update_Idle;
		}

		private void Update_Fade()
		{
			var t = mTimer.ElapsedRate01();

			for (int i = 0; i < mFadeList.Count; i++)
			{
				var fader = mFadeList[i];
				fader.Fade(t);
			}

			if (mTimer.IsElapsed())
				mUpdate = Update_Idle;
		}

		/// <summary>
		/// time is the fade duration handed to mTimer. Starting a fade cancels a running boss
		/// curve, because both use mUpdate and mTimer.
		/// </summary>
		public void Fade(Color targetColor, float time)
		{
			// 目標フェード色が前回要求の時から変わっていなければ要求を採用しない。
			if (targetColor == mFadeTargetColor)
				return;

			// 目標色を更新しておく。
			mFadeTargetColor = targetColor;

			// フェード処理をさせる。
			mUpdate = Update_Fade;
			mTimer.Begin(time);
			for (int i = 0; i < mFadeList.Count; i++)
			{
				var fader = mFadeList[i];
				fader.Standby(targetColor);
			}
		}

		/// <summary>
		/// Applies the pause at once, instead of waiting for the next update, and pauses or resumes
		/// every scroller.
		/// </summary>
		public void SetPause(bool flag)
		{
			isPaused = flag;

			UpdateSpeed();
			UpdateModelAnimSpeed();
			PauseScroller(flag);
		}

		/// <summary>
		/// Requires mTexScrollList, which exists only after a load has reached InitializeModel.
		/// </summary>
		public void PauseScroller(bool paused) 
		{
			for (int i = 0; i < mTexScrollList.Count; i++)
			{
				var scroll = mTexScrollList[i];
				scroll.scroller.isPaused = paused; // ここで扱っちゃって問題ないはず。
			}
		}

		/// <summary>
		/// Sets the scale immediately with no tween, relative to each scroller's base speed. A
		/// scale of -1 negates every base speed vector.
		/// </summary>
		public void SetScrollerScale(float scale)
		{
			for (int i = 0; i < mTexScrollList.Count; i++)
			{
				var scroll = mTexScrollList[i];
				scroll.ApplyScale(scale);
			}
		}

		public void RequestBossBattleEvent1()
		{
			mCurrentCurve = bossBattleNegaPosiCurve;
			mUpdate = Update_NegaPosi;

			// 大体の時間を設定しておく
			var nextKey = mCurrentCurve.keys[mCurrentCurve.length-1];
			mTimer.Begin(nextKey.time);
		}

		public void RequestBossBattleEvent2()
		{
			mCurrentCurve = bossBattleNegaPosiCurve2;
			mUpdate = Update_NegaPosi;

			// 大体の時間を設定しておく。
			var nextKey = mCurrentCurve.keys[mCurrentCurve.length-1];
			mTimer.Begin(nextKey.time);
		}

		public void ChangeScrollScale(float time, float targetScrollScale)
		{
			mTexScrollTimer.Begin(time);
			// The new tween starts from the previous target, not from the value currently shown.
			// Calling this again mid-tween therefore restarts from that old target.
			mStartTexScrollScale = mTargetTexScrollScale;
			mTargetTexScrollScale = targetScrollScale;

			// Uses InQuart when the scale rises and OutQuart when it falls or stays the same.
			if (mStartTexScrollScale < mTargetTexScrollScale)
				mTexScrollUpdateFunc = Tween.EasingFunc.InQuart;
			else
				mTexScrollUpdateFunc = Tween.EasingFunc.OutQuart;

			mUpdateTexScroll = UpdateTexScroll_Change;
		}

		private int mAssetHashCode = 0;
		/// <summary>
		/// isLoading stays true until Co_Load has finished setting up the gimmick.
		/// </summary>
		public void Load(int id = 2)
		{
			assetID = id;
			isLoading = true;

			if (null != mLoadedObject)
			{
				Destroy(mLoadedObject);
				mLoadedObject = null;

				// Must run before Co_Load replaces mAssetHashCode, so that the previous asset's
				// handle is the one released.
				Unload();
			}

			StartCoroutine(Co_Load());
		}

		public void Unload()
		{
			// Disabling the gimmick component stops its Update from running.
			if (null != mGimmick)
				mGimmick.enabled = false;

			GameAssetManager.Instance.Unload(mAssetHashCode, true);
		}

		/// <summary>
		/// Destroys the instance only. It neither releases the asset nor disables the gimmick.
		/// </summary>
		public void DestroyObject()
		{
			if (null != mLoadedObject)
			{
				Destroy(mLoadedObject);
				mLoadedObject = null;
			}
		}

		private IEnumerator Co_Load()
		{
			// LoadedInstanciate is registered as the manager's callback before the request is
			// made.
			GameAssetManager.Instance.loadedCallback = LoadedInstanciate;
			mAssetHashCode = GameAssetManager.Instance.Load(GameAssetManager.FileType.BG_Battle, assetID);

			// 読み込む直前で別のロードが走っていたらそちらの完了を待つ。
			while (GameAssetManager.Instance.isLoading)
				yield return null;

			// インスタンス化・モデル読み込みが終わっていないと処理してはだめ。
			yield return StartCoroutine(Co_SetupGimmick());

			isLoading = false;
		}

		private IEnumerator Co_SetupGimmick()
		{
			// Depends on mLoadedObject having been set by LoadedInstanciate. Only the root of the
			// instance is searched for a gimmick.
			mGimmick = mLoadedObject.GetComponent<ShBgGimmick>();
			if (null != mGimmick)
			{
				mGimmick.Initialize();
			}

			yield break;
		}

		private IEnumerator LoadedInstanciate(UnityEngine.Object[] objlist)
		{
			// Uses the first loaded object as the prefab. Passing false to SetParent keeps its
			// local transform under modelRoot.
			mLoadedObject = Instantiate((GameObject)objlist[0]);
			mLoadedObject.transform.SetParent(modelRoot, false);

			yield return null; // 次のフレームでモデルセットアップに取り掛かる。
			InitializeModel();
		}

		private void InitializeModel()
		{
			MakeTexScrollerList();

			mShaderRateId = Shader.PropertyToID("_Rate");
			mMaterialList = new List<Material>();

			// Reading Renderer.materials gives each renderer its own material instances, so fades
			// and _Rate changes do not alter the shared assets. Every material is registered both
			// for fading and for the _Rate value.
			var renderers = GetComponentsInChildren<Renderer>();
			foreach (var r in renderers)
			{
				foreach (var mat in r.materials)
				{
					var info = new FadeObject(mat, mat.color);
					mFadeList.Add(info);
					mMaterialList.Add(mat);
				}

				// A sorting order of -10 draws these renderers before those left at the default 0
				// within the same sorting layer.
				r.sortingOrder = -10;
			}

			// The prefab must contain transforms named model and camera; the camera node is used
			// without a null check.
			mModelNode = Utility.SearchComponentRecursively<Transform>("model", mLoadedObject.transform);
			mCameraNode = Utility.SearchComponentRecursively<Transform>("camera", mLoadedObject.transform);
			mMayaCamera = mCameraNode.GetComponent<MayaCameraAnimationController>();

			if (null != mMayaCamera)
			{
				mMayaCamera.SetupCamera(ShCameraManager.Instance.background, ShCameraManager.Instance.backgroundRootTform);
				mMayaCamera.ClearPlayList(); // 消し忘れた ClearPlayList() をごまかす。
				mMayaCamera.AddPlayList("01", -1); // オープニング
				mMayaCamera.AddPlayList("02",  1); // チェンジ
				mMayaCamera.AddPlayList("03", -1); // 戦闘中
			}

			mModelList = new List<GameObject>(8);
			mModelAnimList = new List<Animator>(8);
			// Only direct children of the model node become models, in child order.
			foreach (Transform current in mModelNode)
			{
				mModelList.Add(current.gameObject);

				var modelAnim = current.gameObject.GetComponent<Animator>();
				mModelAnimList.Add(modelAnim);
			}
		}

		/// <summary>
		/// When no camera controller was found, this returns before resetting the fade target.
		/// Otherwise it resets the fade target and restarts the gimmick with the mission's stage
		/// gimmick id.
		/// </summary>
		public void Begin()
		{
			if (null == mMayaCamera)
				return;

			mFadeTargetColor = Color.white;

			if (null == mGimmick)
				return;

			mGimmick.ResetGimmick();
			mGimmick.StartGimmick(ShMissionEventController.Instance.stageGimmickId);
		}

		public void PlayCamera(int index)
		{
			mMayaCamera.Play(index:index);
		}

		public void ChangeCamera(int index, int initialPlayIndex = 0, Action<int, int> onChanged = null)
		{
			if (null == mMayaCamera)
				return;

			// If the camera is idle, clip initialPlayIndex is started first, so that Change has a
			// running clip to switch from.
			if (!mMayaCamera.isPlaying)
				mMayaCamera.Play(index: initialPlayIndex);

			mMayaCamera.Change(index, onChanged);
		}

		public void SetCameraAnimEnd(Action onAnimEnd)
		{
			if (null == mMayaCamera)
				return;

			mMayaCamera.onAnimEnd = onAnimEnd;
		}

		public void PushModelDisplayInfo()
		{
			mModelPrevActiveList.Clear();

			for (int i = 0; i < mModelList.Count; i++)
			{
				var currentModel = mModelList[i];
				mModelPrevActiveList.Add(currentModel.activeSelf);
			}
		}

		/// <summary>
		/// Must follow PushModelDisplayInfo on the same model list, because it reads the snapshot
		/// by model index. The snapshot is cleared after it has been restored.
		/// </summary>
		public void PopModelDisplayInfo()
		{
			for (int i = 0; i < mModelList.Count; i++)
			{
				var currentModel = mModelList[i];
				currentModel.SetActive(mModelPrevActiveList[i]);
			}
			mModelPrevActiveList.Clear();
		}

		public void AttachToCutScene()
		{
			// SetPause(true) pauses the scrollers, so PauseScroller(false) has to come after it to
			// let them run reversed while the Animators and camera stay stopped.
			SetPause(true);
			PauseScroller(false);
			SetScrollerScale(-1.0f);
			if (null != mGimmick)
				mGimmick.isCutSceneMode = true;

			// スロー時間でカットシーン再生するのに合わせてスロー時間で動かせるようにする。

			modelRoot.SetParent(ShCutSceneController.Instance.backgroundRoot, false);
			mCameraNode.gameObject.SetActive(false);
			// Hides every model except those the gimmick names as cut-scene targets. Without a
			// gimmick, all models are hidden.
			for (int i = 0; i < mModelList.Count; i++)
			{
				if (null != mGimmick && mGimmick.IsCutSceneDisplayTarget(mModelList[i]))
					continue;

				mModelList[i].SetActive(false);
			}

			if (null != mGimmick)
				mGimmick.StartCutScene();
		}

		/// <summary>
		/// Reverses AttachToCutScene for the pause state, scroll scale, parent and camera node.
		/// Models hidden there remain hidden unless PopModelDisplayInfo restores them.
		/// </summary>
		public void DetachFromCutScene()
		{
			SetPause(false);
			SetScrollerScale(1.0f);
			if (null != mGimmick)
				mGimmick.isCutSceneMode = false;

			modelRoot.SetParent(transform, false);
			mCameraNode.gameObject.SetActive(true);

			if (null == mGimmick)
				return;

			mGimmick.EndCutScene();
			// 一応ここで再度ギミックを呼んでおく。
			mGimmick.StartGimmick(mGimmick.gimmickID);
		}

		/// <summary>
		/// Returns the first model, in child order, for which condition is true, or null if none
		/// matches.
		/// </summary>
		public GameObject SearchModelObject(Func<GameObject, bool> condition)
		{
			// モデルが無い場合は処理しない。
			if (mModelList.IsEmpty())
				return null;

			for (int i = 0; i < mModelList.Count; i++)
			{
				if (condition(mModelList[i]))
					return mModelList[i];
			}

			return null;
		}

		public void GimmickStart(int id)
		{
			if (null == mGimmick)
				return;

			mGimmick.StartGimmick(id);
		}

		public void GimmickChange(int id)
		{
			if (null == mGimmick)
				return;

			mGimmick.ChangeGimmick(id);
		}

		public void SetDisplayModel(bool isOn)
		{
			modelRoot.gameObject.SetActive(isOn);
		}
	}
}
