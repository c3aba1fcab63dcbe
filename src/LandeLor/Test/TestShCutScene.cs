/*
 * Loads one weapon's special cut scene and plays it. DoAwake starts the database download, and
 * OnGUI runs whichever step mGuiUpdate holds: first a wait for the database, then the main panel.
 * In the main panel the user picks a weapon id and presses Load. Co_Load then loads that weapon's
 * character model and the cut-scene assets, and the asset manager's callback Co_CutDataCompleted
 * sets up motion, model FX and camera data. Once mCutCameraData exists the panel switches to Play
 * and Unload. Character id, cut id and weapon type all come from mDbWeapon, so it must stay set
 * while assets are loaded or released.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Core;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Sh;
using LanbeTix;

namespace LandeLor.Test
{
    /// <summary>
    /// SPカットシーンの読み込み
    /// </summary>
    public class TestShCutScene : MainSceneBase
    {
        [SerializeField]
        private Camera m_camera;
        [SerializeField]
        private Transform m_cameraTformTarget;
        [SerializeField]
        private MayaCameraAnimationController m_mayaCameraCtrl;
        [SerializeField]
        private PlayerModelController m_playerModelCtrl;
        [SerializeField]
        private Transform m_cameraData;
        [SerializeField]
        private Transform m_modelFxData;

        /// <summary>
        /// Holds the current OnGUI step: GuiUpdate_LoadDb until the database is loaded, then
        /// GuiUpdate_Main.
        /// </summary>
        private Action mGuiUpdate = null;

        private int mWeaponId = 0;
        private int mHashCutData;
        private GameObject mCutCameraData = null;
        private Animator mModelFxAnim = null;
        private DbWeapon mDbWeapon = null;


        protected override void DoAwake()
        {
            Singleton<DbLoader>.Instance.BeginDownload();
            mGuiUpdate = GuiUpdate_LoadDb;
            mWeaponId = 1;
        }

        protected override void DoOnGUI()
        {
            mGuiUpdate();
        }

        private void GuiUpdate_LoadDb()
        {
            // The while returns on its first pass, so it acts as one check per OnGUI call; once
            // the database is loaded the step is swapped and this method no longer runs.
            while (!Singleton<DbLoader>.Instance.IsLoaded)
            {
                return;
            }
            mGuiUpdate = GuiUpdate_Main;
        }
        private void GuiUpdate_Main()
        {
            if (SingletonBehaviour<GameAssetManager>.Instance.isLoading)
            {
                return;
            }

            int h = 0;
            // The selection panel stays up until Co_CutDataCompleted has created camera data; when
            // no camera prefab is found, mCutCameraData stays null and this panel remains.
            if ( null == mCutCameraData )
            {
                // 武器ＩＤ.
                GUI.Label(GUIUtil.PercentageRect(0, h, 40, 5), "m_weapon インデックス");
                string strid = mWeaponId.ToString();
                strid = GUI.TextField(GUIUtil.PercentageRect(40, h, 20, 5), strid);
                int num;
                // Non-numeric text keeps the previous id. Numbers are clamped to 1 through the
                // total count, so with 120 entries 0 becomes 1 and 999 becomes 120.
                if (int.TryParse(strid, out num))
                {
                    num = Mathf.Clamp(num, 1, SingletonBehaviour<Database>.Instance.weapon.GetDbTotalCount());
                    mWeaponId = num;
                }
                h += 5;
                DbWeapon db = SingletonBehaviour<Database>.Instance.weapon.GetDbData(mWeaponId);
                if (db != null)
                {
                    GUI.Label(GUIUtil.PercentageRect(0, h, 50, 5), db.weapon_name);
                }
                h += 5;
                if (GUI.Button(GUIUtil.PercentageRect(0, h, 30, 5), "Load"))
                {
                    StartCoroutine(Co_Load());
                }
            }
            else
            {
                if ( GUI.Button( GUIUtil.PercentageRect( 0, 0, 20, 10 ), "Play" ))
                {
                    Play();
                }
                if ( GUI.Button( GUIUtil.PercentageRect( 20, 0, 20, 10 ), "Unload" ))
                {
                    Unload();
                }

                string stateStr = string.Format( "時間={0:F2}/{1:F2}", m_mayaCameraCtrl.currentPlayedTime, m_mayaCameraCtrl.currentLength );
                GUI.Label( GUIUtil.PercentageRect( 0, 10, 30, 10), stateStr );
            }
        }

        private void Unload()
        {
            // A null mDbWeapon means nothing is loaded, so there is nothing to release.
            if( null == mDbWeapon )
            {
                return;
            }
            SingletonBehaviour<GameAssetManager>.Instance.Unload(mHashCutData, true );
            // GetCharacterId reads mDbWeapon, so mDbWeapon is cleared only after this call.
            SingletonBehaviour<CharacterLoader>.Instance.Unload(GetCharacterId());
            if ( null != mModelFxAnim )
            {
                GameObject.Destroy( mModelFxAnim.gameObject );
                mModelFxAnim = null;
            }
            if (null != mCutCameraData)
            {
                GameObject.Destroy(mCutCameraData);
                mCutCameraData = null;
            }
            mDbWeapon = null;
        }

        private void Play()
        {
            // Play is reached only through the Play button, which shows only when mCutCameraData
            // exists. Model FX, camera and character animation start together, the character from
            // time 0.
            PlayModelFx();
            mCutCameraData.SetActive(true);

            m_mayaCameraCtrl.PlayCurrent( OnPlaying, OnPlayed );

            m_playerModelCtrl.PlayCurrentAnimation( 0, 0.0f );
        }
        private void OnPlaying( float time, float length )
        {
	        // Converts seconds to frames at 30 per second, for example time 2.5 gives frame 75.
	        int currentFrame = (int)(time * 30.0f);
	        int maxFrame = (int)(length * 30.0f);
        }
        private void OnPlayed()
        {

        }

        private void PlayModelFx()
        {
            // Model FX is optional; mModelFxAnim stays null when the loaded assets hold no FX
            // prefab.
            if ( null == mModelFxAnim )
            {
                return;
            }

            mModelFxAnim.gameObject.SetActive(true);
            mModelFxAnim.PlayCurrent(0, 0.0f);
        }



        private IEnumerator Co_Load()
        {
            // Releases any previous load first, while mDbWeapon still describes it, and only then
            // replaces mDbWeapon with the new weapon's data.
            Unload();
            mDbWeapon = SingletonBehaviour<Database>.Instance.weapon.GetDbData (mWeaponId);
            SingletonBehaviour<CharacterLoader>.Instance.LoadByCostumeId(
                m_playerModelCtrl,
                GetCharacterId(),
                GetCharacterId(),
                6100001,
                1,
                CharacterLoader.LoadMode.High);

            while (SingletonBehaviour<CharacterLoader>.Instance.isLoading )
            {
                yield return null;
            }
            // The callback is set before Load so the loaded objects are passed to
            // Co_CutDataCompleted.
            SingletonBehaviour<GameAssetManager>.Instance.loadedCallback = Co_CutDataCompleted;
            // New-format cut ids load by weapon type and the group derived from the id; old-format
            // ids load by character id and cut id.
            if (ShConst.IsNewCutSceneId(GetCutDataId()))
            {
                // 新仕様.
                int group = ShConst.GetNewCutSceneGroup(GetCutDataId());
                mHashCutData = SingletonBehaviour<GameAssetManager>.Instance.Load(
                    GameAssetManager.FileType.BattleCutWeaponSPSH,
                    (int)GetWeaponType(),
                    group );
            }
            else
            {
                // 旧仕様.
                mHashCutData = SingletonBehaviour<GameAssetManager>.Instance.Load(
                    GameAssetManager.FileType.BattleCharaCutScene,
                    GetCharacterId(),
                    GetCutDataId());
            }
            while (SingletonBehaviour<GameAssetManager>.Instance.isLoading )
            {
                yield return null;
            }
        }
        private int GetCharacterId()
        {
            // Returns 0 when no weapon is selected or when chara_id is negative, for example -1
            // gives 0.
            if ( null == mDbWeapon )
            {
                return 0;
            }
            if ( 0 > mDbWeapon.chara_id )
            {
                return 0;
            }
            return mDbWeapon.chara_id;
        }
        private int GetCutDataId()
        {
            if ( null == mDbWeapon )
            {
                return 0;
            }
            return mDbWeapon.spCutSceneID;
        }
        private WeaponType GetWeaponType()
        {
            if ( null == mDbWeapon )
            {
                return WeaponType.Revolver;
            }
            return (WeaponType)mDbWeapon.weapon_type;
        }

        private IEnumerator Co_CutDataCompleted(UnityEngine.Object[] objlist)
        {
            bool isNewFormat = ShConst.IsNewCutSceneId( GetCutDataId() );

            // Motion and FX are set up before the camera data, and SetupCameraData then moves the
            // character model into the camera data's ch_0 node.
            SetupCharacterMotion( objlist, isNewFormat );
            SetupModelFx(objlist);
            SetupCameraData( objlist, isNewFormat );

            TextAsset script = ShCutSceneController.SearchScript(objlist);
            // Each frame event in the cut script goes to OnParseScript, where every listed event
            // and any other one is accepted without action.
            ShCutSceneController.ParseSpCutScriptForPVP(script, OnParseScript);

            List<ShFxObject> particlePrefabs = ShCutSceneController.SearchParticleFxPrefabList(objlist);


            yield return null;
        }
        private void OnParseScript( ShCutSceneController.PvpFrameData frameData )
        {
            switch( frameData.frameEvent )
            {
            case ShCutSceneController.CutSceneFrameData.FrameEvent.ChrDisplay:      break;
            case ShCutSceneController.CutSceneFrameData.FrameEvent.ChrFx:           break;
            case ShCutSceneController.CutSceneFrameData.FrameEvent.SE:              break;
            case ShCutSceneController.CutSceneFrameData.FrameEvent.SELoopOn:        break;
            case ShCutSceneController.CutSceneFrameData.FrameEvent.SELoopOff:       break;
            default:
                break;
            }
        }

        /// <summary>
        /// カメラデータのセットアップ.
        /// </summary>
        private void SetupCameraData(UnityEngine.Object[] objlist, bool isNew )
        {
            // Cleared first so that when no prefab is found the GUI stays on the selection panel.
            mCutCameraData = null;

            GameObject cameraDataPrefab;
            if (isNew)
            {
                cameraDataPrefab = ShCutSceneController.SearchNewSingleCameraDataPrefab(objlist, GetWeaponType());
            }
            else
            {
                cameraDataPrefab = ShCutSceneController.SearchOldSingleCameraDataPrefab(objlist, GetCharacterId());
            }
            if ( null == cameraDataPrefab )
            {
                return;
            }
            // Instantiated inactive under m_cameraData with its local offsets kept; Play activates
            // it.
            mCutCameraData = GameObject.Instantiate(cameraDataPrefab) as GameObject;
            mCutCameraData.transform.SetParent(m_cameraData, false);
            mCutCameraData.SetActive(false);

            m_mayaCameraCtrl.Setup(m_camera, m_cameraTformTarget, mCutCameraData.transform);

            // 女子を移管.
            Transform chRoot = Utility.SearchContainsTransformRecursively("ch", mCutCameraData.transform);
            // Finds a transform whose name contains "ch", then one containing "ch_0" inside it,
            // and parents the character's high model there without keeping world position, so it
            // follows that node's animation.
            Transform chMain = Utility.SearchContainsTransformRecursively("ch_0", chRoot);
            m_playerModelCtrl.high.transform.SetParent(chMain, false);
        }
        private void SetupCharacterMotion(UnityEngine.Object[] objlist, bool isNew)
        {
            RuntimeAnimatorController runtimeAnimatorController;
            if (isNew)
            {
                runtimeAnimatorController = ShCutSceneController.SearchNewCharacterRuntimeAnimatorController(objlist, GetWeaponType());
            }
            else
            {
                runtimeAnimatorController = ShCutSceneController.SearchOldCharacterRuntimeAnimatorController(objlist, GetCharacterId());
            }
            m_playerModelCtrl.SetupAnimationController(runtimeAnimatorController);
        }

        /// <summary>
        /// モデルＦＸ.
        /// </summary>
        /// <param name="objlist"></param>
        private void SetupModelFx(UnityEngine.Object[] objlist)
        {
            // Cleared first so PlayModelFx skips FX when this load has none.
            mModelFxAnim = null;
            GameObject prefab = ShCutSceneController.SearchModelFxPrefab(objlist);
            if ( null == prefab )
            {
                return;
            }
            GameObject modelfx = GameObject.Instantiate(prefab) as GameObject;
            // The whole FX hierarchy is set to layer 19, then parented inactive under
            // m_modelFxData; PlayModelFx activates it.
            Utility.SetLayerRecursively(modelfx, 19);
            modelfx.transform.SetParent(m_modelFxData, false);
            modelfx.SetActive(false);
            mModelFxAnim = modelfx.GetComponent<Animator>();
        }
    }

}
