/*
 * Plays a weapon's special cut scene on a given DyPlayer outside battle, as a single instance
 * loaded from resources. Load saves the player's parent and display state and loads the cut data
 * asset, in a new or an old format. The completion callback pushes an animator controller, creates
 * the model effect and camera rig, and parses the script into a frame-sorted event list. Play
 * starts the camera, and each camera update fires the events whose frame has been reached. The
 * expected order is CoroutineLoadInstance, Load, waiting for IsLoading to clear, Play, watching
 * IsPlaying, Unload, then UnloadInstance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LandeLor.Core;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Game.Sh;

namespace LandeLor.Game.Dy
{
	public class ShCutSceneEmu : MonoBehaviour
	{
		private const string SE_BANK = "ShCutSceneEmu";

		[SerializeField]
		private Camera m_camera = null;
		[SerializeField]
		private Transform m_cameraTformTarget = null;
		[SerializeField]
		private MayaCameraAnimationController m_mayaCameraCtrl = null;
		private PlayerModelController m_playerModelCtrl;

		[SerializeField]
		private Transform m_cameraData = null;
		[SerializeField]
		private Transform m_modelFxData = null;

		[SerializeField]
		private GameObject m_bgRoot = null;
		[SerializeField]
		private Texture[] m_bgTexture = null;
		[SerializeField]
		private SoundClipList m_seClipList = null;

		private int mWeaponId;
		private int mHashCutData;
		private GameObject mCutCameraData;
		private Animator mModelFxAnim;
		private DbWeapon mDbWeapon;
		private DyPlayer mPlayer;
		private Transform mPlayerParent;
		private bool mIsDisplayWeapon;
		private bool mIsDisplayFlyUnit;
		/// <summary>
		/// Kept sorted by frame by OnParseScript so that OnPlaying can stop at the first entry in
		/// the future.
		/// </summary>
		private List<ShCutSceneController.PvpFrameData> mFrameDataList = new List<ShCutSceneController.PvpFrameData>(64);
		/// <summary>
		/// Index of the next event to fire; it is reset by Play and only grows during playback.
		/// </summary>
		private int mFrameDataProgress;
		private List<ShFxObject> mParticlePrefabs;
		/// <summary>
		/// Live particles keyed by the script's uniqueId, so an off event can find the instance its
		/// on event created.
		/// </summary>
		private Dictionary<int, DyFxParticleObject> mDicParticle = new Dictionary<int, DyFxParticleObject>(16);
		private MeshRenderer mBGRenderer;

		public float GetCameraPlayTime
		{
			get { return m_mayaCameraCtrl.currentPlayedTime; }
		}
		public float GetCameraPlayLength
		{
			get { return m_mayaCameraCtrl.currentLength; }
		}

		private void Awake()
		{
			// Camera and background stay hidden until Play. The sound clips are registered here
			// under SE_BANK and released only by UnloadInstance.
			SwitchDisplay(false);

			InitSeList();
			mBGRenderer = m_bgRoot.GetComponentInChildren<MeshRenderer>(true);
		}

		private void SwitchDisplay(bool display)
		{
			m_camera.gameObject.SetActive(display);
			m_bgRoot.SetActive(display);
		}

		public void Unload()
		{
			// A non-null mDbWeapon marks loaded data, so calling Unload again with nothing loaded
			// does nothing.
			if(mDbWeapon == null)
			{
				return;
			}
			DestroyAllParticle();
			// This pops the controller that SetupCharacterMotion pushed. It then restores the
			// display flags and parent saved in Load.
			m_playerModelCtrl.PopAnimationController();
			mPlayer.Model.SetDisplayMesh(true);
			mPlayer.SetDisplayWeapon(mIsDisplayWeapon);
			mPlayer.Model.SetDisplayFlyUnit(mIsDisplayFlyUnit);
			mPlayer.transform.SetParent(mPlayerParent, false);
			mPlayer.SetActive(false);
			// Releases the cut data through the hash returned by GameAssetManager.Load.
			SingletonBehaviour<GameAssetManager>.Instance.Unload(mHashCutData, true);
			if (null != mModelFxAnim)
			{
				Destroy(mModelFxAnim.gameObject);
				mModelFxAnim = null;
			}
			if (null != mCutCameraData)
			{
				Destroy(mCutCameraData);
				mCutCameraData = null;
			}
			SwitchDisplay(false);
			mDbWeapon = null;
		}

		public bool IsPlaying { get; private set; }

		public void Play()
		{
			IsPlaying = true;
			SwitchDisplay(true);
			PlayModelFx();
			mFrameDataProgress = 0;
			// With a time of -1, only entries whose frame is -1 or lower fire, before the camera
			// starts.
			OnPlaying(-1f, 0f);
			mCutCameraData.SetActive(true);
			// From here the camera controller calls OnPlaying with its time as it advances, and
			// OnPlayed when it ends.
			m_mayaCameraCtrl.PlayCurrent(OnPlaying, OnPlayed, 0f);
			mPlayer.ClearFacialMotion();
			mPlayer.SetActive(true);
			mPlayer.Trans.ResetLocal();
			mPlayer.SetDisplayWeapon(true);
			m_playerModelCtrl.PlayCurrentAnimation(0);
			DestroyAllParticle();
		}

		private void OnPlaying(float time, float length)
		{
			// Seconds become frames at 30 per second. For example, a time of 1.5 gives frame 45,
			// and every pending entry with a frame up to 45 fires in list order. Progress moves
			// past each fired entry, so none fires twice.
			int gameFrame = (int)(time * 30f);
			if (gameFrame < 0)
			{
				gameFrame = -1;
			}
			for (int i = mFrameDataProgress; i < mFrameDataList.Count; ++i)
			{
				var frameData = mFrameDataList[i];
				if (gameFrame < frameData.frame)
				{
					break;
				}
				switch (frameData.frameEvent)
				{
				case ShCutSceneController.CutSceneFrameData.FrameEvent.ChrDisplay:
					mPlayer.Model.SetDisplayMesh(frameData.flag);
					mPlayer.Model.SetDisplayWeapon(frameData.flag);
					mPlayer.Model.SetDisplayFlyUnit(frameData.flag);
					break;
				case ShCutSceneController.CutSceneFrameData.FrameEvent.ChrFx:
					if (frameData.flag)
					{
						ShFxObject fx = GetParticle(frameData.name);
						EmitParticle(fx, frameData.node, frameData.uniqueId);
					}
					else
					{
						KillParticle(frameData.uniqueId);
					}
					break;
				case ShCutSceneController.CutSceneFrameData.FrameEvent.SE:
					PlaySe(frameData.name);
					break;
				case ShCutSceneController.CutSceneFrameData.FrameEvent.SELoopOn:
					PlayLoopSe(frameData.name, frameData.uniqueId);
					break;
				case ShCutSceneController.CutSceneFrameData.FrameEvent.SELoopOff:
					StopLoopSe(frameData.uniqueId);
					break;
				case ShCutSceneController.CutSceneFrameData.FrameEvent.BG:
					SetBGTexture(frameData.uniqueId);
					break;
				default:
					break;
				}
				++mFrameDataProgress;
			}
		}

		private void OnPlayed()
		{
			// Stops every sound effect, not only the ones in this bank.
			GameSound.StopAllSE();
			IsPlaying = false;
		}

		private void PlayModelFx()
		{
			if (null == mModelFxAnim)
			{
				return;
			}
			mModelFxAnim.gameObject.SetActive(true);
			mModelFxAnim.PlayCurrent(0);
		}

		public bool IsLoading { get; private set; }

		public void Load(int weaponId, DyPlayer player)
		{
			// Unloading first restores any previous player before the new player's state is saved
			// for the next Unload.
			Unload();
			mWeaponId = weaponId;
			mPlayer = player;
			mPlayerParent = mPlayer.transform.parent;
			mIsDisplayWeapon = mPlayer.IsDisplayWeapon;
			mIsDisplayFlyUnit = mPlayer.Model.IsDisplayFlyUnit;
			StartCoroutine(Co_Load());
		}

		private System.Collections.IEnumerator Co_Load()
		{
			IsLoading = true;
			Unload();

			mDbWeapon = Database.Instance.weapon.GetDbData(mWeaponId);

			m_playerModelCtrl = mPlayer.ModelController;

			// The callback is set before the load starts, so completion runs Co_CutDataCompleted.
			SingletonBehaviour<GameAssetManager>.Instance.loadedCallback = Co_CutDataCompleted;
			// New-format data is keyed by weapon type and group; old-format data by character ID
			// and cut scene ID.
			if(ShConst.IsNewCutSceneId(GetCutDataId()))
			{
				int group = ShConst.GetNewCutSceneGroup(GetCutDataId());
				mHashCutData = SingletonBehaviour<GameAssetManager>.Instance.Load(GameAssetManager.FileType.BattleCutWeaponSPSH, (int)GetWeaponType(), group);
			}
			else
			{
				mHashCutData = SingletonBehaviour<GameAssetManager>.Instance.Load(GameAssetManager.FileType.BattleCharaCutScene, GetCharacterId(), GetCutDataId());
			}
			// This waits on the asset manager's global loading flag, so other loads in flight also
			// delay IsLoading.
			while(SingletonBehaviour<GameAssetManager>.Instance.isLoading)
			{
				yield return null;
			}
			IsLoading = false;
		}

		private int GetCharacterId()
		{
			return mPlayer.CharacterID;
		}

		private int GetCutDataId()
		{
			if (mDbWeapon == null)
			{
				// Without weapon data the ID is 0.
				return 0;
			}
			return mDbWeapon.spCutSceneID;
		}

		private WeaponType GetWeaponType()
		{
			// EMULATIONの仕様上、途中で解除する可能性もあり、仕方なくStart()では確保しない
			if (mDbWeapon == null)
			{
				return WeaponType.Revolver;
			}
			return (WeaponType)mDbWeapon.weapon_type;
		}

		private System.Collections.IEnumerator Co_CutDataCompleted(UnityEngine.Object[] objlist)
		{
			bool isNewFormat = ShConst.IsNewCutSceneId(GetCutDataId());
			// The animator comes first, then the model effect, then the camera. The camera setup
			// also moves the player into the rig.
			SetupCharacterMotion(objlist, isNewFormat);
			SetupModelFx(objlist);
			SetupCameraData(objlist, isNewFormat);
			// Cleared first because OnParseScript inserts into whatever the list already holds.
			mFrameDataList.Clear();
			UnityEngine.TextAsset script = ShCutSceneController.SearchScript(objlist);
			ShCutSceneController.ParseSpCutScriptForPVP(script, OnParseScript);
			mParticlePrefabs = ShCutSceneController.SearchParticleFxPrefabList(objlist);
			yield return null;
		}

		private void OnParseScript(ShCutSceneController.PvpFrameData frameData)
		{
			// Insertion keeps the list ordered by frame. For example, with frames [0, 10, 10, 20],
			// a new entry at frame 10 goes before 20 at index 3, after the existing 10s, so
			// same-frame events keep their script order.
			for (int i = 0; i < mFrameDataList.Count; ++i)
			{
				var data = mFrameDataList[i];
				if (frameData.frame < data.frame)
				{
					mFrameDataList.Insert(i, frameData);
					return;
				}
			}
			mFrameDataList.Add(frameData);
		}

		private void SetupCameraData(UnityEngine.Object[] objlist, bool isNew)
		{
			mCutCameraData = null;
			GameObject cameraPrefab;
			if(isNew)
			{
				cameraPrefab = ShCutSceneController.SearchNewSingleCameraDataPrefab(objlist, GetWeaponType());
			}else{
				cameraPrefab = ShCutSceneController.SearchOldSingleCameraDataPrefab(objlist, GetCharacterId());
			}
			if (null == cameraPrefab)
			{
				return;
			}
			mCutCameraData = Instantiate(cameraPrefab);
			mCutCameraData.transform.SetParent(m_cameraData, false);
			// Kept inactive until Play turns it on.
			mCutCameraData.SetActive(false);
			m_mayaCameraCtrl.Setup(m_camera, m_cameraTformTarget, mCutCameraData.transform);

			// The player is placed under the node found for "ch_0" inside the node found for "ch";
			// Unload moves it back to the saved parent.
			var targetChara = Utility.SearchContainsTransformRecursively("ch", mCutCameraData.transform);
			var targetCharaLoc0 = Utility.SearchContainsTransformRecursively("ch_0", targetChara);
			mPlayer.transform.SetParent(targetCharaLoc0, false);
		}

		private void SetupCharacterMotion(UnityEngine.Object[] objlist, bool isNew)
		{
			RuntimeAnimatorController runtimeAnimCtrl;
			if(isNew)
			{
				runtimeAnimCtrl = ShCutSceneController.SearchNewCharacterRuntimeAnimatorController(objlist, GetWeaponType());
			}else{
				runtimeAnimCtrl = ShCutSceneController.SearchOldCharacterRuntimeAnimatorController(objlist, GetCharacterId());
			}
			m_playerModelCtrl.PushAnimationController(runtimeAnimCtrl);
		}

		private void SetupModelFx(UnityEngine.Object[] objlist)
		{
			mModelFxAnim = null;
			GameObject modelFxPrefab = ShCutSceneController.SearchModelFxPrefab(objlist);
			if (null == modelFxPrefab)
			{
				return;
			}
			GameObject modelFx = Instantiate(modelFxPrefab);
			Utility.SetLayerRecursively(modelFx, 19);
			modelFx.transform.SetParent(m_modelFxData, false);
			// The instance stays inactive until PlayModelFx starts its animator.
			modelFx.SetActive(false);
			mModelFxAnim = modelFx.GetComponent<Animator>();
		}

		public static ShCutSceneEmu Instance { get; private set; }

		public static IEnumerator CoroutineLoadInstance()
		{
			// Only one instance is created; later calls return at once.
			if (Instance != null)
			{
				yield break;
			}
			
			// The load callback sets Instance when the prefab arrives; callers wait through the
			// loop below.
			ResourcesManager.Instance.Load("Day/ShCutSceneEmu/ShCutSceneEmu", fro => {
				GameObject loadObj = Instantiate((GameObject)fro.unityObject);
				Instance = loadObj.GetComponent<ShCutSceneEmu>();
				return true; });

			while (ResourcesManager.Instance.isLoading)
			{
				yield return null;
			}
		}

		public static IEnumerator UnloadInstance()
		{
			// Needs a loaded Instance; it unregisters the bank that Awake registered.
			Instance.FinishSeList();
			Destroy(Instance.gameObject);
			Instance = null;

			ResourcesManager.Instance.UnloadUnusedAssets();
			while(!ResourcesManager.Instance.isUnloaded)
			{
				yield return null;
			}
		}

		private void InitSeList()
		{
			GameSound.RegisterExtraSeClips(SE_BANK, m_seClipList.GetClips());
			m_seClipList.MakeNameDictionary();
		}

		private void FinishSeList()
		{
			GameSound.UnregisterExtraSeClips(SE_BANK);
		}

		private int GetSeIndex(string name)
		{
			// For example, the name "hit" is looked up as "SE_hit". A negative index means no such
			// clip, and the callers then play nothing.
			int clipIndex = m_seClipList.FindClipIndex("SE_" + name);
			return clipIndex;
		}

		private void PlaySe(string name)
		{
			int index = GetSeIndex(name);
			if(index >= 0)
			{
				GameSound.PlayExtraSE(SE_BANK, index);
			}
		}

		private void PlayLoopSe(string name, int channel)
		{
			int index = GetSeIndex(name);
			if (index >= 0)
			{
				GameSound.PlayExtraLoopSE(SE_BANK, index, channel);
			}
		}

		private void StopLoopSe(int channel)
		{
			GameSound.StopExtraLoopSE(channel);
		}

		private ShFxObject GetParticle(string name)
		{
			for(int i = 0; i < mParticlePrefabs.Count; ++i)
			{
				var particle = mParticlePrefabs[i];
				if(particle.name.Equals(name))
				{
					return particle;
				}
			}
			return null;
		}

		private void EmitParticle(ShFxObject prefab, string node, int id)
		{
			// The effect is attached to the transform found by node name under the player.
			Transform parent = Utility.SearchComponentRecursively<Transform>(node, mPlayer.Trans);
			ShFxObject fx = Instantiate(prefab);
			var fxPlayer = fx.gameObject.AddComponent<DyFxParticleObject>();
			// Every ShFxObject in the copy is disabled, and playback starts through the added
			// DyFxParticleObject.
			ShFxObject[] chFxObjList = fx.gameObject.GetComponentsInChildren<ShFxObject>(true);
			for(int i = 0; i < chFxObjList.Length; ++i)
			{
				chFxObjList[i].enabled = false;
			}
			fxPlayer.transform.localPosition = parent.position;
			fxPlayer.transform.SetParent(parent);
			// The id must not belong to a live particle, since Dictionary.Add throws on a
			// duplicate key.
			mDicParticle.Add(id, fxPlayer);
			fxPlayer.Play();
		}

		private void KillParticle(int id)
		{
			DyFxParticleObject fx;
			// Unknown ids are ignored.
			if(mDicParticle.TryGetValue(id, out fx))
			{
				mDicParticle.Remove(id);
				fx.Kill();
				Destroy(fx.gameObject);
			}
		}

		private void DestroyAllParticle()
		{
			foreach (var kvp in mDicParticle)
			{
				// Entries whose objects were already destroyed are skipped.
				if(kvp.Value != null)
				{
					Destroy(kvp.Value.gameObject);
				}
			}
			mDicParticle.Clear();
		}

		private void SetBGTexture(int index)
		{
			// Indexes past the texture array leave the background unchanged.
			if (index >= m_bgTexture.Length)
			{
				return;
			}
			mBGRenderer.material.mainTexture = m_bgTexture[index];
		}
	}
}
