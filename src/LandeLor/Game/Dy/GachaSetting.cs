/*
 * Holds tunable values for the gacha scenes as a ScriptableObject asset. These cover jingle and
 * voice settings, camera and model placement for the top and result scenes, animator state names,
 * the feel of model rotation, and per-weapon and per-model placement. Most fields are read
 * directly, and the weapon offset and rotation tables hold one entry per WeaponType value.
 * Per-model placement is served through GetModelSetting, which depends on Setup having first
 * copied modelSettingList into a lookup dictionary. The state-name formats pad their argument to
 * two digits, so 3 becomes "ready_00_03".
 */
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	public class GachaSetting : ScriptableObject
	{
		/// <summary>
		/// Placement for one model, which GetModelSetting finds when its ID equals the requested
		/// equip ID.
		/// </summary>
		[System.Serializable]
		public class ModelSetting
		{
			/// <summary>
			/// Defaults to -1; if several entries share an ID, Setup ignores every entry after the
			/// first.
			/// </summary>
			public int ID = -1;
			public Vector3 position = Vector3.zero;
			public Vector3 rotation = Vector3.zero;
			public Vector3 scale = Vector3.one;
		}

		/// <summary>
		/// Rotation for one weapon type; GetWeaponInitSetting returns the first entry whose
		/// weaponType matches.
		/// </summary>
		[System.Serializable]
		public class WeaponInitSetting
		{			
			public WeaponType weaponType;
			public Vector3 rotation = Vector3.zero;
		}

		//	演出時ジングルID
		public int			directJingleID = 1003;
		//	結果出力時ジングルID
		public int			resultJingleID = 1004;

		//	ボイス再生時のボイスチャンネル
		public int			voiceChannel = 0;

		//	掛け声チェンジ時のSE
		public GameSound.SeID	comeOnChangeSE = GameSound.SeID.Menu_CommonOk;

		//	ガチャトップシーンのカメラ位置
		public Vector3		gachaMainCamPosition = Vector3.zero;
		//	ガチャトップシーンのカメラ回転角
		public Vector3		gachaMainCamRotation = Vector3.zero;

		//	ガチャトップモデルシーンのカメラFOV
		public float		gachaTopModelCamFov = 60.0f;
		//	ガチャトップモデルシーンのカメラ位置
		public Vector3		gachaTopModelCamPosition = Vector3.zero;
		//	ガチャトップモデルシーンのカメラ回転角
		public Vector3		gachaTopModelCamRotation = Vector3.zero;
		//	ガチャトップモデルシーンのモデル位置
		public Vector3		gachaTopModelPosition = Vector3.zero;
		//	ガチャトップモデルシーンのモデル回転角
		public Vector3		gachaTopModelRotation = Vector3.zero;
		//	ガチャトップモデルシーンの武器位置補正値
		public Vector3[]	gachaTopWeaponOffsetTable = new Vector3[Utility.EnumCount<WeaponType>()];
		//	ガチャトップモデルシーンの武器回転角補正値
		public Vector3[]	gachaTopWeaponRotateTable = new Vector3[Utility.EnumCount<WeaponType>()];
		//	ガチャトップモデルシーンのエフェクト位置補正値
		public Vector3		gachaTopEffectOffset = Vector3.zero;
		//	キャラ登場時の撮影演出エフェクトの位置調整
		public Vector3		gachaTopCharaAppearEffectOffset = Vector3.zero;
		//	武器出現の撮影演出エフェクトの位置調整
		public Vector3		gachaTopWeaponAppearEffectOffset = Vector3.zero;

		//	ガチャリザルトモデルカメラのカメラFOV
		public float		gachaResultModelCamFov = 60.0f;
		//	ガチャリザルトモデルカメラのカメラ位置
		public Vector3		gachaResultModelCamPosition = Vector3.zero;
		//	ガチャリザルトモデルカメラのカメラ回転角
		public Vector3		gachaResultModelCamRotation = Vector3.zero;
		//	ガチャリザルトモデルカメラのクリアカラー
		public Color		gachaResultModelCamClearColor = new Color(0.5f, 0.5f, 0.5f, 0.0f);

		//	ガチャリザルトモデルシーンのモデル位置
		public Vector3		gachaResultModelPosition = Vector3.zero;
		//	ガチャリザルトモデルシーンのモデル回転角
		public Vector3		gachaResultModelRotation = Vector3.zero;
		//	ガチャリザルトモデルシーンのエフェクト位置
		public Vector3		gachaResultEffPosition = Vector3.zero;
		//	ガチャリザルトモデルシーンのモデル位置補正値
		public Vector3		gachaResultOffsetPosition = Vector3.zero;
		//	掛け声のモデルの表示数(多)
		public int			comeOnModelMaxNumHigh = 20;
		//	掛け声のモデルの表示数(少)
		public int			comeOnModelMaxNumLow = 6;
		//	掛け声のチェンジ間隔時間
		public float		comeOnChangeIntervalSec = 10;

		//	武器出現モーションのステートのフォーマット
		public string		weaponAppearStateNameFormat	= "ready_00_{0:D2}";
		//	武器待機モーションのステートのフォーマット
		public string		weaponWaitStateNameFormat	= "ready_00_{0:D2}";
		//	衣装出現モーションのステートの名称
		public string		costumeAppearStateName		= "costume_00";
		//	衣装待機モーションのステートの名称
		public string		costumeWaitStateName		= "costume_loop_00";

		//	タッチリアクションのステート群
		public List<string> touchReactionStateNameList = new List<string>()
		{
			"touch_reaction_00",
			"touch_reaction_01",
			"touch_reaction_02"
		};

		//	モデルの回転感度
		public float		modelRotationSensitivity = 0.5f;
		//	モデルの回転減衰値
		public float		modelRotationDecrement = 0.9f;

		//	武器タイプごとのモデルの設定
		public List<WeaponInitSetting>	weaponInitSettingList	= new List<WeaponInitSetting>();
		//	モデルの設定
		public List<ModelSetting>	modelSettingList	= new List<ModelSetting>();

		/// <summary>
		/// Lookup that Setup builds from modelSettingList. As a private field without
		/// SerializeField it is not saved in the asset, so it stays empty after loading until Setup
		/// runs.
		/// </summary>
		Dictionary<int, ModelSetting> modelSettingDic = new Dictionary<int,ModelSetting>();

		public void Setup()
		{
			// Clearing first lets Setup be called again, for example after the list changes,
			// without duplicate-key errors.
			modelSettingDic.Clear();

			for (int i = 0; i < modelSettingList.Count; ++i)
			{
				ModelSetting setting = modelSettingList[i];

				// When IDs are duplicated, the first list entry wins.
				if (!modelSettingDic.ContainsKey(setting.ID))
				{
					modelSettingDic.Add(setting.ID, setting);
				}
			}
		}

		/// <summary>
		/// Returns null for an unknown ID, or when Setup has not run yet.
		/// </summary>
		public ModelSetting GetModelSetting(int _equipID)
		{
			if (modelSettingDic != null && modelSettingDic.ContainsKey(_equipID))
			{
				return modelSettingDic[_equipID];
			}

			return null;
		}

		public WeaponInitSetting GetWeaponInitSetting(WeaponType _type)
		{
			// Scans the list in order; returns null when no entry has the requested type.
			for (int i = 0; i < weaponInitSettingList.Count; ++i)
			{
				if (weaponInitSettingList[i].weaponType == _type)
				{
					return weaponInitSettingList[i];
				}
			}

			return null;
		}
	}
}
