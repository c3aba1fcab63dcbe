//TestPlayerViewer
//プレイヤーキャラビューワー


using UnityEngine;
using LanbeTix;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Core;
using System.Collections;
using System;
using UnityEngine.UI;


namespace LandeLor.Test
{
	/// <summary>
	/// プレイヤーキャラビューワー
	/// </summary>
	public class TestPlayerViewer : MainSceneBase
	{
		/// <summary>
		/// Index of each UI root in m_UIRootTable; EnableUIView uses the enum value as the array
		/// index, so the table must list the character-select root first and the main-view root
		/// second.
		/// </summary>
		private enum UIViewID
		{
			CharaSelect,
			MainView,
		}

		/// <summary>
		/// Top-level UI screens, one per UIViewID entry and in the same order. DoAwake and
		/// EnableUIView activate at most one of them at a time.
		/// </summary>
		[SerializeField]
		private GameObject[] m_UIRootTable;

		[SerializeField]
		private GameObject m_UILoading;

		[SerializeField]
		private UnityEngine.UI.Text m_FlyUnitName;
		[SerializeField]
		private UnityEngine.UI.Text m_WeaponName;
		[SerializeField]
		private UnityEngine.UI.Text m_costumeName;

		[SerializeField]
		private UnityEngine.UI.InputField m_ownerIdField;
		[SerializeField]
		private UnityEngine.UI.InputField m_cosIdField;
		/// <summary>
		/// Costume level buttons; level lv is marked by the button at index lv - 1, so levels start
		/// at 1.
		/// </summary>
		[SerializeField]
		private UnityEngine.UI.Button[] m_CosLvButtons;
		/// <summary>
		/// Cloth size buttons indexed directly by the 0-based size, which also indexes
		/// s_CostumeClothSize.
		/// </summary>
		[SerializeField]
		private UnityEngine.UI.Button[] m_CosClothSizeButtons;
		/// <summary>
		/// Bust size buttons; bust size n is marked by the button at index n - 1, so sizes start at
		/// 1.
		/// </summary>
		[SerializeField]
		private UnityEngine.UI.Button[] m_CosBustSizeButtons;
		/// <summary>
		/// Body size buttons; OnClick_Size marks size s at index s + 1, so the lowest size passed
		/// in is -1.
		/// </summary>
		[SerializeField]
		private UnityEngine.UI.Button[] m_sizeButton;

		/// <summary>
		/// Container the character loader fills; the loaded model is always taken as its first
		/// child.
		/// </summary>
		[SerializeField]
		private GameObject m_ModelRoot;
		/// <summary>
		/// Cloth size labels for indexes 0 to 2; a cloth size outside that range would throw in
		/// UpdateCostumeName.
		/// </summary>
		private static readonly string[] s_CostumeClothSize = { "S", "M", "L" };


		/// <summary>
		/// Root of the loaded character, set in Co_Load and InitializeViwer and destroyed in
		/// OnClick_Exit.
		/// </summary>
		public GameObject mainObject;

		public Text UIText_MotionName;
		public Toggle UIToggle_DisplayUI;
		public GameObject UIDisplayObject;
		public Toggle UIToggle_DisplayModel;
		public Toggle UIToggle_DisplayOutline;
		public Toggle UIToggle_DisplayFlyUnit;
		public Toggle UIToggle_AutoPlay;
		public Toggle UIToggle_Shadow;
		public Toggle UIToggle_LineOfSight;
		public Toggle UIToggle_WeaponNull;
		public GameObject WeaponNull;
		public Toggle UIToggle_Weapon;
		/// <summary>
		/// One UI group per facial part, indexed by the FacialPartsID value; each group holds a
		/// slider and a text named "TextId".
		/// </summary>
		public GameObject[] FaceParts;

		public Slider UISlider_FacePreset;
		public Text UIText_FacePresetName;

		public Slider UISlider_Motion;
		public Slider UISlider_Facial;
		public Slider UISlider_PlayTime;
		public Slider UISlider_PlaySpeed;
		public Slider UISlider_LeftHand;
		public Text UIText_LeftHand;
		public Slider UISlider_RightHand;
		public Text UIText_RightHand;
		public Text UIText_PlayTime;
		public Text UIText_Mode;
		/// <summary>
		/// Per-mode UI panels indexed by the Mode value; null entries are allowed and skipped.
		/// </summary>
		public GameObject[] uiModeObject;
		public InputField UIInputField_PlaySpeed;
		[SerializeField]
		TestPlayerViewerJNT m_jntEditor;
		[SerializeField]
		GameObject m_CommonUI;

		/// <summary>
		/// OnClick_Mode cycles through these in declaration order and wraps from Joint back to
		/// View.
		/// </summary>
		private enum Mode
		{
			View,
			Face,
			Hand,
			Model,
			Joint,
		}

		private Mode mMode;

		private PlayerModel mPlayerModel;
		private PlayerHandController mHand;
		/// <summary>
		/// Model yaw in degrees, kept in the 0 to 360 range by LanbeTix.Math.Repeat.
		/// </summary>
		private float mCurrentAngle;
		/// <summary>
		/// Camera z at viewer start (mStartCameraPosition) and one tenth of it
		/// (mEndCameraPosition); mCameraRate, from 0 to 1, picks a point between them.
		/// </summary>
		private float mStartCameraPosition;
		private float mEndCameraPosition;
		private float mCameraRate;
		/// <summary>
		/// Becomes true once InitializeViwer has run; until then UpdateModel does nothing.
		/// </summary>
		private bool mInPanel;

		[Range(-1f, 5f)]
		public int leftHand;
		[Range(-1f, 5f)]
		public int rightHand;
		public string motionBaseName;
		public string[] motionNameList;

		private PlayerEyeController mEyeController;
		private Transform mHeadTform;
		private Transform mLeftEyeTform;
		private Transform mRightEyeTform;

		/// <summary>
		/// Load parameters collected from the character-select UI and passed to the loaders in
		/// Co_Load.
		/// </summary>
		private int mLoadCharaID;
		private int mLoadOwnerID;
		private int mLoadHeadID;
		private int mLoadCosID;
		private int mLoadCosLevel;
		private int mLoadCosClothSize;
		private int mLoadCosBustSize;
		private int mLoadFlyUnitID;
		private int mLoadFlyUnitIndex;
		private int mLoadWeaponID;
		private int mLoadWeaponIndex;

		/// <summary>
		/// Handles returned by GameAssetManager.Load, kept so OnClick_Exit can unload the same
		/// assets.
		/// </summary>
		private int mHashId_FlyUnit;
		private int mHashId_Weapon;

		/// <summary>
		/// 0 requests high-quality assets; any other value requests the lower quality.
		/// </summary>
		private int mLoadAssetQuality;

		/// <summary>
		/// Hides every UI root, sets default load parameters, fills the name labels and button
		/// states from them, then shows character select and starts the database download, which
		/// Update_LoadDb polls each frame.
		/// </summary>
		protected override void DoAwake()
		{
			for(int i = 0; i < m_UIRootTable.Length; i++){
				m_UIRootTable[i].SetActive(false);
			}
			mLoadCharaID = 0;
			mLoadOwnerID = 0;
			mLoadHeadID = 0;
			mLoadCosID = 0;
			mLoadCosLevel = 1;
			mLoadCosClothSize = 0;
			mLoadCosBustSize = 1;
			mLoadAssetQuality = 0;
			mLoadWeaponID = 1;
			mLoadWeaponIndex = 0;

			UpdateWeaponName();
			UpdateFlyUnitName();
			UpdateCostumeName();
			UpdateCostumeField();
			EnableUIView(UIViewID.CharaSelect);

			DbLoader.Instance.BeginDownload();
			mUpdater = Update_LoadDb;
		}

		protected override void DoStart()
		{
			base.DoStart();
		}

		bool mPrevLetterBox;

		/// <summary>
		/// Records the letterbox visibility before hiding it, so the viewer shows the full screen.
		/// </summary>
		protected override bool DoUpdateEnter()
		{
			mPrevLetterBox = GameManager.Instance.letterbox.visible;
			GameManager.Instance.letterbox.SetVisible( false );

			return base.DoUpdateEnter();
		}

		/// <summary>
		/// Runs whichever per-frame step mUpdater currently points to.
		/// </summary>
		protected override void DoUpdateMain()
		{
			mUpdater();

            long memory = System.GC.GetTotalMemory(false) / (1024 * 1024);
		}

		/// <summary>
		/// Per-frame state: Update_LoadDb until the database loads, Update_CharaSelect while
		/// choosing, Update_Idle during Co_Load, Update_MainView once the model is shown, and back
		/// to Update_CharaSelect on exit.
		/// </summary>
		private System.Action mUpdater;

		/// <summary>
		/// Returns each frame while the database is still loading; switches to character select
		/// once DbLoader reports it is loaded.
		/// </summary>
		private void Update_LoadDb()
		{
			while (!DbLoader.Instance.IsLoaded) {
				return;
			}

			mUpdater = Update_CharaSelect;
		}

		private void Update_Idle()
		{
			//Do nothing
		}

		private void Update_CharaSelect()
		{
			//Do nothing
		}

		/// <summary>
		/// While the model is displayed, applies touch camera or rotation input and eye tracking,
		/// then mirrors the current clip on layer 0 into the motion name, the time text and, under
		/// auto-play, the time slider.
		/// </summary>
		private void Update_MainView()
		{
			if( UIToggle_DisplayModel.isOn ){
				UpdateModel();
				UpdateLineOfSight();

				var info = mPlayerModel.bodyAnimator.GetCurrentAnimatorClipInfo(0);

				if ((null != info) && (0 < info.Length)) {
					UIText_MotionName.text = info[0].clip.name;

					AnimatorStateInfo astateInfo = mPlayerModel.bodyAnimator.GetCurrentAnimatorStateInfo(0);
					float length = info[0].clip.length;

					UISlider_PlayTime.minValue = 0.0f;
					UISlider_PlayTime.maxValue = length;
					// normalizedTime keeps growing on looping clips, so only its fractional part
					// is used. For example, 2.25 on a 4-second clip gives 0.25 * 4 = 1.00, shown
					// as "1.00/4.00".
					float time = astateInfo.normalizedTime;
					time = astateInfo.normalizedTime - Mathf.Floor(astateInfo.normalizedTime);
					time *= length;
					UIText_PlayTime.text = time.ToString("F2") + "/" + length.ToString("F2");
					if (UIToggle_AutoPlay.isOn) {
						UISlider_PlayTime.value = time;
					}

				}
			}
		}
		
		/// <summary>
		/// While line-of-sight mode is on and both eyelid joints were found, a touch puts the eye
		/// controller into manual mode and aims the eyes from the touch point; with no touch,
		/// control returns to automatic.
		/// </summary>
		private void UpdateLineOfSight()
		{
			if (!UIToggle_LineOfSight.isOn) {
				return;
			}

			if ((null == mLeftEyeTform) || (null == mRightEyeTform)) {
				return;
			}

			if (0 < InputManager.touchCount) {
				mEyeController.manualMode = true;
				if (null != mHeadTform) {
					var t = InputManager.Instance.GetTouchInfo(0);
					Vector3 pos = t.nativePosition;

					// Sets the depth to the camera-to-head z distance so that ScreenToWorldPoint
					// gives a point in the plane of the head.
					pos.z = Mathf.Abs(mHeadTform.position.z - Camera.main.transform.position.z);
					Vector3 posw = Camera.main.ScreenToWorldPoint(pos);

					Vector3 fwd = posw - mHeadTform.position;

					// The vector is reversed, and only its x and y of the unit vector are passed
					// as the gaze power.
					fwd *= -1f;

					mEyeController.lineOfSightPower = ((Vector2)fwd.normalized) * 1.0f;

					// 右目から左目のX座標を結んだ直線を基準に向きを反転させる
					if (posw.x <= mRightEyeTform.position.x) {
						mEyeController.reverseRightEyeXdir = false;
					} else if( mLeftEyeTform.position.x <= posw.x ){
						mEyeController.reverseRightEyeXdir = false;
					} else {
						mEyeController.reverseRightEyeXdir = true;
					}
				}
			} else {
				mEyeController.manualMode = false;
			}

		}

		/// <summary>
		/// In Face mode it moves the camera every frame to 2 units in front of the head on z and
		/// 0.1 higher. With line of sight on, it applies no input. Otherwise a single-touch drag
		/// rotates the model or zooms the camera.
		/// </summary>
		private void UpdateModel()
		{
			if (!mInPanel) {
				return;
			}

			if (Mode.Face == mMode) {
				var headObj = LanbeTix.Utility.SearchGameObjectRecursively("JNT_head", mainObject.transform);
				Vector3 v = headObj.transform.position;
				v.z -= 2.0f;
				v.y += 0.1f;
				Camera.main.transform.position = v;
			} else if (UIToggle_LineOfSight.isOn) {
				return;
			} else if (0 < InputManager.touchCount) {
				switch (mMode) {
				case Mode.View:
				case Mode.Hand:
				case Mode.Model: {
						var touch = InputManager.Instance.GetTouchInfo(0);

						var temp = touch.position - touch.prevPosition;

						// Vertical drags count only when the touch's y is between 350 and 810 in
						// app coordinates, and horizontal drags only when it is more than 50 from
						// either side edge.
						if(touch.appPosition.y < 350 || 810 < touch.appPosition.y)
							temp.y = 0;

						if(touch.appPosition.x < 50 || SystemManager.BaseScreenSize.x - 50 < touch.appPosition.x)
							temp.x = 0;

						// The larger axis wins. Horizontally, a drag of 80 on a screen 1000 wide
						// gives rate 0.1 and adds 18 degrees of yaw.
						if (Mathf.Abs(temp.x) > Mathf.Abs(temp.y)) {
							var rate = (float)temp.x / (SystemManager.ScreenSize.x * 0.8f);
							var angle = rate * 180f;
							mCurrentAngle += angle;
							mCurrentAngle = LanbeTix.Math.Repeat(mCurrentAngle, 0f, 360f);
							mainObject.transform.localRotation = Quaternion.AngleAxis(-mCurrentAngle, Vector3.up);
						} else {
							// Vertically, a drag of 100 on a screen 1000 high gives rate 0.2 and
							// lowers mCameraRate by 0.1, clamped to 0 to 1, which moves the camera
							// z back toward its start position.
							var rate = (float)temp.y / (SystemManager.ScreenSize.y * 0.5f);
							var rate2 = 0.5f * rate;
							mCameraRate -= rate2;
							mCameraRate = Mathf.Clamp01(mCameraRate);

							var v = Camera.main.transform.position;
							v.z = Mathf.Lerp(mStartCameraPosition, mEndCameraPosition, mCameraRate);
							Camera.main.transform.position = v;
						}
					}
					break;

				case Mode.Joint:
					break;
				}
			}
		}

		/// <summary>
		/// Applies the slider value as the hand part id (-1 is the slider's minimum) and shows it
		/// against the controller's hand count; it does nothing when the model has no
		/// PlayerHandController.
		/// </summary>
		public void OnValueChanged_LeftHand()
		{
			if (null != mHand) {
				mHand.leftPartsId = (int)UISlider_LeftHand.value;
				this.UIText_LeftHand.text = (mHand.leftPartsId) + " / " + mHand.GetLeftHandCount();
			}
		}

		public void OnValueChanged_RightHand()
		{
			if (null != mHand) {
				mHand.rightPartsId = (int)UISlider_RightHand.value;
				this.UIText_RightHand.text = (mHand.rightPartsId) + " / " + mHand.GetRightHandCount();
			}
		}

		public void OnValueChanged_OnOffMesh(bool ison)
		{
			mPlayerModel.SetDisplayOnOffMesh(ison);
		}

		public void OnValueChanged_ShadowSettings()
		{
			EnableShadowSettings(this.UIToggle_Shadow.isOn);
		}

		public void OnValueChanged_DisplayFlyUnit(bool ison)
		{
			mPlayerModel.SetDisplayFlyUnit(ison);
		}

		public void OnValueChanged_Weapon(bool isOn)
		{
			mPlayerModel.SetDisplayWeapon(isOn);
		}

		public void OnValueChanged_DisplayModel()
		{
			mainObject.SetActive(this.UIToggle_DisplayModel.isOn);
		}

		/// <summary>
		/// Body animator speed follows the slider only under auto-play, because speed 0 is how
		/// auto-play off freezes the pose; the facial motion speed always follows.
		/// </summary>
		public void OnValueChanged_PlaySpeed()
		{
			if (this.UIToggle_AutoPlay.isOn) {
				mPlayerModel.bodyAnimator.speed = this.UISlider_PlaySpeed.value;
			}
			this.UIInputField_PlaySpeed.text = this.UISlider_PlaySpeed.value.ToString();
			mPlayerModel.facialAnim.SetFacialMotionSpeed(this.UISlider_PlaySpeed.value, 0);
		}

		/// <summary>
		/// Text that does not parse is ignored; a parsed value is clamped to the slider's range
		/// before being applied.
		/// </summary>
		public void OnValueChanged_PlaySpeedInput()
		{
			float f;
			if ( float.TryParse( UIInputField_PlaySpeed.text, out f) ) {
				UISlider_PlaySpeed.value = Mathf.Clamp( f, UISlider_PlaySpeed.minValue, UISlider_PlaySpeed.maxValue );
				if (this.UIToggle_AutoPlay.isOn) {
					mPlayerModel.bodyAnimator.speed = this.UISlider_PlaySpeed.value;
				}
			}
		}

		/// <summary>
		/// Turning auto-play off freezes the body animator at speed 0 and lets the time slider
		/// scrub; turning it on restores the slider speed.
		/// </summary>
		public void OnValueChanged_AutoPlay()
		{
			if (this.UIToggle_AutoPlay.isOn) {
				mPlayerModel.bodyAnimator.speed = this.UISlider_PlaySpeed.value;
			} else {
				mPlayerModel.bodyAnimator.speed = 0f;
			}

			this.UISlider_PlayTime.interactable = !this.UIToggle_AutoPlay.isOn;
		}

		/// <summary>
		/// Converts the slider seconds into a normalized time by dividing by the clip length stored
		/// as the slider maximum; for example, 1.0 of 4.0 forces 0.25.
		/// </summary>
		public void OnValueChanged_PlayTime()
		{
			if (!this.UIToggle_AutoPlay.isOn) {
				var time = UISlider_PlayTime.value;
				float rate = time / UISlider_PlayTime.maxValue;
				mPlayerModel.bodyAnimator.ForceStateNormalizedTime(rate);

			}
		}

		public void OnValueChanged_Outline()
		{
			mPlayerModel.SetDisplayOutline(UIToggle_DisplayOutline.isOn);
		}

		public void OnValueChanged_Display()
		{
			this.UIDisplayObject.SetActive(this.UIToggle_DisplayUI.isOn);
		}
        
		public void OnValueChanged_WeaponNull()
		{
			this.WeaponNull.SetActive(this.UIToggle_WeaponNull.isOn);
		}

		public void OnValueChanged_FaceParts(int pid)
		{
			UpdateFaceParts(pid);
		}

		public void OnValueChanged_FacePreset()
		{
			var pid = (int)this.UISlider_FacePreset.value;
			var type = (FacialPresetType)pid;
			mPlayerModel.facialAnim.SetFacialPreset(type);

			this.UIText_FacePresetName.text = type.ToString();
		}

		public void OnValueChanged_MotionId()
		{
			Play();
		}

		/// <summary>
		/// Resets the facial preset to Auto first. A slider value of -1 turns facial motion mode
		/// off; any other value selects that FacialMotionType.
		/// </summary>
		public void OnValueChanged_FacialId()
		{
			var mid = (int)this.UISlider_Facial.value;
			var motType = (FacialMotionType)mid;

			mPlayerModel.facialAnim.SetFacialPreset(FacialPresetType.Auto);

			if (0 > mid) {
				mPlayerModel.facialAnim.facialMotionMode = false;
			} else {
				mPlayerModel.facialAnim.SetFacialMotionType(motType, 0);
			}

			UpdateFacialMotionName();
		}

		private void UpdateFacialMotionName()
		{
			var go = this.UISlider_Facial.transform.parent.gameObject;
			var text = LanbeTix.Utility.SearchComponentRecursively<Text>("TextName", go.transform);
			var facialMotion = (FacialMotionType)((int)this.UISlider_Facial.value);
			text.text = facialMotion.ToString();
		}

		public void OnClick_Play()
		{
			Play();
		}

		/// <summary>
		/// Advances to the next mode, wrapping after the last. The switch below sees the new mode,
		/// because UpdateModeText has already assigned it; entering Face reapplies every facial
		/// part, and entering Joint hides the common UI and hands the model to the joint editor.
		/// </summary>
		public void OnClick_Mode()
		{
			int newMode = (int)mMode + 1;

			if (newMode >= LanbeTix.Utility.EnumCount<Mode>()) {
				newMode = 0;
			}

			UpdateModeText((Mode)newMode);

			switch (mMode) {
			case Mode.Face: {
					for (int i = 0; i < FaceParts.Length; i++) {
						UpdateFaceParts(i);
					}
				}
				break;

			case Mode.Hand:
				break;

			case Mode.Model:
				break;
			}

			if (mMode == Mode.Joint) {
				m_CommonUI.SetActive(false);
				m_jntEditor.StartEdit(mainObject.transform);
			} else {
				m_CommonUI.SetActive(true);
			}
		}

		/// <summary>
		/// The part slider is 1-based, so value - 1 is the part index sent to the facial animator,
		/// which makes 0 select index -1. The slider maximum is then reset to the part count for
		/// that part.
		/// </summary>
		private void UpdateFaceParts(int pid)
		{
			var root = FaceParts[pid];

			var slider = root.GetComponentInChildren<Slider>();
			var pidType = (FacialPartsID)pid;
			mPlayerModel.facialAnim.SetFacialParts(pidType, (int)slider.value - 1);
			slider.maxValue = (float)mPlayerModel.facialAnim.GetPartsCount(pidType);

			var texts = root.GetComponentsInChildren<Text>();

			for (int i = 0; i < texts.Length; i++) {
				if (texts[i].name == "TextId") {
					texts[i].text = ((int)slider.value).ToString() + "/" + (((int)slider.maxValue + 1).ToString()) + " : " + ((int)slider.value - 1).ToString();
              		break;
				}
			}
		}

		/// <summary>
		/// Hides the panel of the outgoing mode before switching and shows the panel of the new
		/// one. Every face part image is then set to half opacity.
		/// </summary>
		private void UpdateModeText(Mode newMode)
		{
			if (null != uiModeObject[(int)mMode]) {
				uiModeObject[(int)mMode].SetActive(false);
			}

			mMode = newMode;
			this.UIText_Mode.text = mMode.ToString();;

			if (null != uiModeObject[(int)mMode]) {
				uiModeObject[(int)mMode].SetActive(true);
			}

			for (int i = 0; i < FaceParts.Length; i++) {
				var images = FaceParts[i].GetComponentsInChildren<Image>();

				for (int j = 0; j < images.Length; j++) {
					var color = images[j].color;
					color.a = 0.5f;
					images[j].color = color;
				}
			}
		}

		/// <summary>
		/// Puts the camera back at its default pose, unloads the character, fly unit and weapon
		/// loaded by Co_Load, destroys the model, and returns to character select.
		/// </summary>
		public void OnClick_Exit()
		{
			Camera.main.transform.localPosition = new Vector3(0, 0.5f, -5);
			Camera.main.transform.localRotation = Quaternion.identity;

			CharacterLoader.Instance.Unload(mLoadCharaID);
			GameAssetManager.Instance.Unload(mHashId_FlyUnit, true);
			GameAssetManager.Instance.Unload(mHashId_Weapon, true);

			GameObject.Destroy(this.mainObject);
			mPlayerModel = null;

			mUpdater = Update_CharaSelect;

			EnableUIView(UIViewID.CharaSelect);
		}

		/// <summary>
		/// モーション再生
		/// </summary>
		private void Play()
		{
			// Forces auto-play on, then restarts the selected motion from normalized time 0 on the
			// default layer.
			this.UIToggle_AutoPlay.isOn = true;
			mPlayerModel.bodyAnimator.Play( GetMotionName(), -1, 0);
		}

		private string GetMotionName()
		{
			// The motion slider value indexes motionNameList; InitializeViwer limits the slider
			// range to 0 through Length - 1.
			var name = motionNameList[this.GetMotionID()];
			return name;
		}

		/// <summary>
		/// モーションID取得
		/// </summary>
		private int GetMotionID()
		{
			var mid = (int)this.UISlider_Motion.value;
			return mid;
		}

		/// <summary>
		/// Switches shadow casting, shadow receiving and light probe use on both skinned and static
		/// mesh renderers under the model.
		/// </summary>
		private void EnableShadowSettings(bool enabled)
		{
			var renderers = mainObject.GetComponentsInChildren<SkinnedMeshRenderer>();

			foreach (var r in renderers) {
				if (enabled) {
					r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
				} else {
					r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
				}

				r.receiveShadows = enabled;
				r.useLightProbes = enabled;
			}

			var renderers2 = mainObject.GetComponentsInChildren<MeshRenderer>();

			foreach (var r in renderers2) {
				if (enabled) {
					r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
				} else {
					r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
				}

				r.receiveShadows = enabled;
				r.useLightProbes = enabled;
			}
		}

		/// <summary>
		/// Sets up the viewer for a freshly loaded model. mMode is preset to Face so that
		/// UpdateModeText hides the Face panel and shows View. It then locates the hand, eye and
		/// head objects, resets the camera range and sliders, and starts the first motion.
		/// </summary>
		private void InitializeViwer()
		{
			mainObject = m_ModelRoot.transform.GetChild(0).gameObject;

			mMode = Mode.Face;
			UpdateModeText(Mode.View);
			mainObject.SetActive(true);
			mHand = mainObject.GetComponentInChildren<PlayerHandController>();
			UISlider_FacePreset.maxValue = LanbeTix.Utility.EnumCount<FacialPresetType>()-1;
			UISlider_FacePreset.value = 0;
			OnValueChanged_FacePreset();

            mEyeController = mPlayerModel.GetComponentInChildren<PlayerEyeController>();
			var headTformObj = LanbeTix.Utility.SearchGameObjectRecursively("JNT_head", mainObject.transform);
			mHeadTform = headTformObj.transform;
			var leftEyeTformObj = LanbeTix.Utility.SearchGameObjectRecursively("JNT_f_eyelid_L", mainObject.transform);
			if (null != leftEyeTformObj) {
				mLeftEyeTform = leftEyeTformObj.transform;
			}
			var rightEyeTformObj = LanbeTix.Utility.SearchGameObjectRecursively("JNT_f_eyelid_R", mainObject.transform);
			if (null != rightEyeTformObj) {
				mRightEyeTform = rightEyeTformObj.transform;
			}

			UIToggle_Shadow.isOn = false;
			EnableShadowSettings(false);

			mCurrentAngle = 0f;
			mStartCameraPosition = Camera.main.transform.position.z;
			// With a start z of -5, the closest zoom is z = -0.5.
			mEndCameraPosition = mStartCameraPosition * 0.1f;
			mCameraRate = 0f;

			mInPanel = true;

			UISlider_Motion.minValue = 0f;
			UISlider_Motion.maxValue = motionNameList.Length - 1;
			UISlider_Facial.value = 0f;

			UISlider_Facial.minValue = -1;
			UISlider_Facial.maxValue = LanbeTix.Utility.EnumCount<FacialMotionType>()-1;
			UpdateFacialMotionName();

			UISlider_LeftHand.minValue = -1f;

			if (null == mHand) {
				UISlider_LeftHand.maxValue = -1f;
			} else {
				UISlider_LeftHand.maxValue = mHand.GetLeftHandCount();
			}

			UISlider_LeftHand.value = -1f;
			OnValueChanged_LeftHand();
			UISlider_RightHand.minValue = -1f;

			if (null == mHand) {
				UISlider_RightHand.maxValue = -1f;
			} else {
				UISlider_RightHand.maxValue = mHand.GetRightHandCount();
			}

			UISlider_RightHand.value = -1f;
			OnValueChanged_RightHand();

			Play();

			this.UISlider_PlayTime.interactable = !this.UIToggle_AutoPlay.isOn;
		}

		/// <summary>
		/// Hides all UI roots and then activates the one at the enum's index.
		/// </summary>
		private void EnableUIView(UIViewID viewid)
		{
			for(int i = 0; i < m_UIRootTable.Length; i++){
				m_UIRootTable[i].SetActive(false);
			}
			m_UIRootTable[(int)viewid].SetActive(true);
		}

		private void DisableAllUIView()
		{
			for(int i = 0; i < m_UIRootTable.Length; i++){
				m_UIRootTable[i].SetActive(false);
			}
		}

		/// <summary>
		/// Clamps v into min to max and reports whether it changed; for example, v = 7 with range 0
		/// to 5 becomes 5 and returns true.
		/// </summary>
		private bool ClampValue( ref int v, int min, int max )
		{
			if( min > v ){
				v = min;
				return true;
			} else if( max < v ){
				v = max;
				return true;
			}
			return false;
		}

		/// <summary>
		/// int.TryParse stores 0 when parsing fails, so text that is not a number loads ID 0. The
		/// owner ID is also overwritten with the character ID.
		/// </summary>
		public void OnValueChanged_CharaID(string txt)
		{
			int.TryParse(txt, out mLoadCharaID);
			UpdateCostumeName();

			m_ownerIdField.text = txt;
			OnValueChanged_OwnerID(txt);
		}

		public void OnValueChanged_OwnerID(string txt)
		{
			int.TryParse(txt, out mLoadOwnerID);
			UpdateCostumeName();
		}

		public void OnValueChanged_Quality(int q)
		{
			mLoadAssetQuality = q;
		}

		public void OnValueChanged_HeadID( string txt )
		{
			int.TryParse(txt, out mLoadHeadID);
		}

		public void OnValueChanged_CosID( string txt )
		{
			int.TryParse(txt, out mLoadCosID);
			UpdateCostumeName();
		}

		public void OnClick_CosLevel( int lv )
		{
			mLoadCosLevel = lv;
			SetButtonInterct(m_CosLvButtons, lv - 1);
		}

		/// <summary>
		/// Enables every button except the one at index n, which stays non-interactable to mark the
		/// current choice.
		/// </summary>
		private void SetButtonInterct( UnityEngine.UI.Button[] btns, int n )
		{
			for(int i = 0; i < btns.Length; i++ ){
				btns[i].interactable = true;
			}
			btns[n].interactable = false;
		}

		public void OnClick_CosClothSize( int size )
		{
			mLoadCosClothSize = size;
			SetButtonInterct(m_CosClothSizeButtons, size);
			UpdateCostumeName();
		}

		public void OnClick_CosBustSize( int size )
		{
			mLoadCosBustSize = size;
			SetButtonInterct(m_CosBustSizeButtons, size - 1);
			UpdateCostumeName();
		}

		public void OnValueChanged_WeaponID( string txt )
		{
			int.TryParse(txt, out mLoadWeaponID);
			UpdateWeaponName();
		}

		public void OnValueChanged_WeaponIndex( string txt )
		{
			int.TryParse(txt, out mLoadWeaponIndex);
			UpdateWeaponName();
		}

		/// <summary>
		/// Builds the asset label with 4-digit zero padding; ID 1 and index 0 give "we0001_0000".
		/// </summary>
		private void UpdateWeaponName()
		{
			m_WeaponName.text = "we" +
			mLoadWeaponID.ToString("D4") + "_" + mLoadWeaponIndex.ToString("D4");
		}

		public void OnValueChanged_FlyUnitID(string txt)
		{
			int.TryParse(txt, out mLoadFlyUnitID);
			UpdateFlyUnitName();
		}

		public void OnValueChanged_FlyUnitIndex( string txt )
		{
			int.TryParse(txt, out mLoadFlyUnitIndex);
			UpdateFlyUnitName();
		}

		private void UpdateFlyUnitName()
		{
			m_FlyUnitName.text = "fu" +
			mLoadFlyUnitID.ToString("D4") + "_" + mLoadFlyUnitIndex.ToString("D4");
		}

		/// <summary>
		/// For example, character 12, costume 3, cloth size 1 and bust 2 at level 1 give
		/// "ch0012_c0003_M_2 / Lv=1".
		/// </summary>
		private void UpdateCostumeName()
		{
			var name = "ch" +
			mLoadCharaID.ToString("D4") + "_c" +
			mLoadCosID.ToString("D4") + "_" +
			s_CostumeClothSize[mLoadCosClothSize] +
			"_" +
			mLoadCosBustSize;

			name += " / Lv=" + mLoadCosLevel;

			m_costumeName.text = name;
		}

		/// <summary>
		/// Pushes the current costume values into the input field and button states; it is called
		/// from DoAwake so the UI matches the defaults.
		/// </summary>
		private void UpdateCostumeField()
		{
			m_cosIdField.text = mLoadCosID.ToString();
			OnClick_CosLevel(mLoadCosLevel);
			OnClick_CosClothSize(mLoadCosClothSize);
			OnClick_CosBustSize(mLoadCosBustSize);
		}

		/// <summary>
		/// Hides the UI, shows the loading indicator and idles the per-frame step until Co_Load
		/// switches it to the main view.
		/// </summary>
		public void OnClick_Load()
		{
			DisableAllUIView();

			StartCoroutine(Co_Load());

			m_UILoading.SetActive(true);
			mUpdater = Update_Idle;
		}

		/// <summary>
		/// ボディサイズ切り替え
		/// </summary>
		public void OnClick_Size( int size )
		{
			for( int i = 0; i < m_sizeButton.Length; i++ ){
				m_sizeButton[i].interactable = true;
			}
			m_sizeButton[size + 1].interactable = false;

			mPlayerModel.ChangeBodySize( size );
		}

		/// <summary>
		/// Toggles the active state of the object named "parts" under the facial mesh root, if it
		/// exists.
		/// </summary>
		public void OnClick_Parts()
		{
			var obj = LanbeTix.Utility.SearchGameObjectRecursively("parts", this.mPlayerModel.facialAnim.meshRoot);
			if (null == obj) {
				return;
			}

			obj.SetActive(obj.activeSelf ? false : true);
		}

		private IEnumerator Co_Load()
		{
			//! 読込み中に内外の衣装が見えてしまうので、表示OFFにしておく.
			m_ModelRoot.SetActive(false);

			//クオリティ
			bool isHigh = (mLoadAssetQuality == 0);

			//キャラ衣装読込み
			CharacterLoader.Instance.LoadForViewer(m_ModelRoot.transform,
													mLoadCharaID,
													mLoadOwnerID,
													mLoadCosID,
													mLoadCosLevel,
													mLoadCosClothSize,
													mLoadCosBustSize,
													mLoadHeadID,
													isHigh);
			// Each load step polls its loader's isLoading flag once per frame and moves on only
			// after it clears, so the loads run strictly one after another.
			while (CharacterLoader.Instance.isLoading) {
				yield return null;
			}
			// PlayerModel is searched for including inactive objects, because m_ModelRoot is still
			// inactive at this point.
			mainObject = m_ModelRoot.transform.GetChild(0).gameObject;
			mPlayerModel = mainObject.GetComponentInChildren<PlayerModel>(true);

			//アニメーション読込み
			CharacterLoader.Instance.LoadBodyAnimationForViewer(mPlayerModel, mLoadCharaID, CharacterLoader.AnimPackType.Battle);
			while (CharacterLoader.Instance.isLoading) {
				yield return null;
			}

			//飛行ユニット読込み
			GameAssetManager.Instance.loadedCallback = this.Loaded_FlyUnit;
			mHashId_FlyUnit = GameAssetManager.Instance.Load(GameAssetManager.FileType.FlyUnit, mLoadFlyUnitID, mLoadFlyUnitIndex);
			while (GameAssetManager.Instance.isLoading) {
				yield return null;
			}

			//武器読込み
			GameAssetManager.Instance.loadedCallback = this.Loaded_Weapon;
			mHashId_Weapon = GameAssetManager.Instance.Load(GameAssetManager.FileType.Weapon, mLoadWeaponID, mLoadWeaponIndex);
			while (GameAssetManager.Instance.isLoading) {
				yield return null;
			}

			//モデル表示ON
			m_ModelRoot.SetActive(true);

			//UI表示切替
			m_UILoading.SetActive(false);
			EnableUIView(UIViewID.MainView);

			//ビューワー初期化
			InitializeViwer();

			//更新処理登録
			mUpdater = Update_MainView;
		}

		/// <summary>
		/// Takes the first loaded object as the weapon prefab and hands it to the player model.
		/// </summary>
		private IEnumerator Loaded_Weapon(UnityEngine.Object[] objlist)
		{
			mPlayerModel.SetupWeapon((GameObject)objlist[0]);
			yield return null;
		}

		private IEnumerator Loaded_FlyUnit(UnityEngine.Object[] objlist)
		{
			//objlist[]にはプレハブが返ってくる
			//飛行ユニットの機体モデルだけインスタンスを作り、同じ名前のボーンを再帰的に探して取り付ける
			GameObject inst = GameObject.Instantiate((GameObject)objlist[0]);

			// Only the two children named flyUnit_L and flyUnit_R are passed on; the temporary
			// instance is destroyed once AttachFlyUnit returns.
			Transform tfL = inst.transform.FindChild("flyUnit_L");
			Transform tfR = inst.transform.FindChild("flyUnit_R");
			mPlayerModel.AttachFlyUnit(tfL, tfR);
			GameObject.Destroy(inst);
			yield return null;
		}
	}
}
