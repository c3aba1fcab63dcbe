/*
 * Assembles and drives a player character's model: it attaches a separately built head, weapons,
 * fly units and extra parts to the body's bones, swaps textures and materials, scales body joints,
 * and tracks animator cross-fades for the face. Awake caches the body renderers and working lists,
 * so it must run before any setup call. Setup wires the head before the textures, because
 * SetupTexture reads materials through the head asset's PlayerFacialAnimation. Each frame, Update
 * passes the body cross-fade state to the facial animation, and LateUpdate copies one animated
 * model bone onto a relocated extra-parts transform. Cloned costume materials belong to this
 * component and are released through DestroyMaterials.
 */
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Core;
using LandeLor.Game.Dy;

namespace LandeLor.Game.Common
{
	[RequireComponent (typeof(PlayerModelRenderQueue))]
	public class PlayerModel : MonoBehaviour
	{
		public GameObject objectRoot = null;
		public GameObject objectMesh = null;
		public GameObject objectOutline = null;

		public static string ROOT_NAME = "model";

		[Header ("[Personal]")]
		[SerializeField] public GameObject headAsset;
		public PlayerFacialAnimation facialAnim { get; private set; }
		public Texture personalTexture { get; private set; }
		public Texture costumeTexture { get; private set; }
		public Texture skinTexture { get; private set; }

		[Header ("[Joint]")]
		[SerializeField] public Transform jointRoot;
		[SerializeField] public Transform jointNeck;
		[SerializeField] public Transform jointHead;
		[SerializeField] public Transform jointHeight;
		[SerializeField] public Transform jointUarmL;
		[SerializeField] public Transform jointUarmR;
		[SerializeField] public Transform jointThighL;
		[SerializeField] public Transform jointThighR;
		[SerializeField] public Transform jointWaist;

		// Extend.
		public Transform extraPartsSourceTform { get; private set; }
		/// <summary>
		/// Set together with extraPartsSourceTform by SetupExtraParts; while it is non-null,
		/// LateUpdate copies the source's local transform onto it every frame.
		/// </summary>
		public Transform extraPartsDestTform { get; private set; }
		[SerializeField] public Transform muzzleTform = null;
		/// <summary>
		/// Index 0 is the right fly unit node and index 1 the left, as GetRightFlyUnitNode and
		/// GetLeftFlyUnitNode read them.
		/// </summary>
		[SerializeField] public Transform[] flyUnitTforms = null;
		[SerializeField] public Animator bodyAnimator = null;
		[SerializeField] public AppStateMachineBehaviour stateMachineBehaviour = null;
		[SerializeField] public DyPlayerNeckRoll neckRoll = null;
		[SerializeField] public Material[] costumeMaterials = null;

		// Cache.
		private Renderer[] mRendererList = null;
		private Renderer[] mHeadRendererList = null;
		/// <summary>
		/// Costume material clones made by SetupTexture, kept so that DestroyMaterials can destroy
		/// them before the next set is built.
		/// </summary>
		private List<Material> mTempMaterials = null;
		private GameObject mHeadOnOffMeshRoot = null;
		/// <summary>
		/// Renderers directly under the head's "onoff" node, which SetDisplayOnOffMesh turns on and
		/// off.
		/// </summary>
		private List<Renderer> mHeadOnOffMeshList = null;
		private MaterialPropertyBlock mMainColorMpb = null;
		/// <summary>
		/// Weapon parts from SetupWeapon; it stays null until that call and again after
		/// DestroyWeapon, and both the toggle and the query treat null as having no weapon.
		/// </summary>
		private List<Transform> mWeaponTformList = null;

		// BodyInfo.
		private class BodyInfo
		{
			public float	height;
			public float	neck;
			public float	uarm;
			public float	thigh;
			public float	waist;
		};
		/// <summary>
		/// Indexed by clothSize_ + 1 in ChangeBodySize, so a size of -1 reads row 0 and a size of 2
		/// reads row 3; rows 0 and 2 hold the same neutral values (no height offset, all scales 1).
		/// </summary>
		private static BodyInfo[] s_bodyInfoTable = new BodyInfo[]
		{
			new BodyInfo(){ height =  0.0000f, neck = 1.00f, uarm = 1.000f, thigh = 1.000f, waist = 1.00f },
			new BodyInfo(){ height = -0.0230f, neck = 1.03f, uarm = 0.990f, thigh = 1.010f, waist = 0.94f },
			new BodyInfo(){ height =  0.0000f, neck = 1.00f, uarm = 1.000f, thigh = 1.000f, waist = 1.00f },
			new BodyInfo(){ height =  0.0175f, neck = 0.97f, uarm = 1.005f, thigh = 0.990f, waist = 1.05f },
		};

		void Awake()
		{
			// GetComponentsInChildren without includeInactive skips inactive children, and the
			// head attached later is not part of this list, which is why ForEachRenderer also
			// walks mHeadRendererList.
			mRendererList = GetComponentsInChildren<Renderer>();
			mTempMaterials = new List<Material>(8);
			mHeadOnOffMeshList = new List<Renderer>(8);
			mMainColorMpb = new MaterialPropertyBlock();
		}

		void Update()
		{
			if(null != facialAnim)
			{
				// Lets the face know each frame whether the body animator is blending between two
				// clips.
				facialAnim.bodyCrossFading = IsBodyAnimCrossFading();
			}
		}

		void LateUpdate()
		{
			if(null != extraPartsDestTform)
			{
				// LateUpdate runs after the Animator has posed the bones, so the relocated
				// transform copies the pose of the current frame.
				extraPartsDestTform.localPosition = extraPartsSourceTform.localPosition;
				extraPartsDestTform.localRotation = extraPartsSourceTform.localRotation;
				extraPartsDestTform.localScale = extraPartsSourceTform.localScale;
			}
		}

		public void SetDisplayObject(bool display)
		{
			gameObject.SetActive(display);
		}

		public bool IsDisplayObject()
		{
			return gameObject.activeSelf;
		}

		public void SetDisplayOutline(bool display)
		{
			if(null == objectOutline)
			{
				return;
			}
			objectOutline.SetActive(display);
		}

		public void SetDisplayMesh(bool displayed)
		{
			// objectMesh is not null-checked here, so it has to be assigned before this call.
			objectMesh.SetActive(displayed);
			if(null == facialAnim)
			{
				return;
			}
			if(null == facialAnim.meshRoot)
			{
				return;
			}
			facialAnim.meshRoot.gameObject.SetActive(displayed);
		}

		public void SetDisplayOnOffMesh(bool displayed)
		{
			if(null == mHeadOnOffMeshRoot)
			{
				return;
			}

			// This switches Renderer.enabled rather than GameObject activity, so the objects and
			// their children stay active.
			for(int i = 0; i < mHeadOnOffMeshList.Count; ++i)
			{
				mHeadOnOffMeshList[i].enabled = displayed;
			}
		}

		public void SetDisplayFlyUnit(bool displayed)
		{
			for(int i = 0; i < flyUnitTforms.Length; ++i)
			{
				flyUnitTforms[i].gameObject.SetActive(displayed);
			}
		}

		public bool IsDisplayFlyUnit
		{
			get
			{
				// Only the first child of the right node is checked, so the result shows the state
				// of that one object.
				if(flyUnitTforms.Length <= 0)
				{
					return false;
				}
				if(flyUnitTforms[0].childCount <= 0)
				{
					return false;
				}
				return flyUnitTforms[0].GetChild(0).gameObject.activeSelf;
			}
		}

		public void AttachFlyUnit(Transform leftUnitMesh, Transform rightUnitMesh)
		{
			// Resetting before SetParent with worldPositionStays false makes each mesh sit exactly
			// on its node with identity offset.
			leftUnitMesh.localPosition = Vector3.zero;
			leftUnitMesh.localRotation = Quaternion.identity;
			leftUnitMesh.localScale = Vector3.one;
			leftUnitMesh.SetParent(GetLeftFlyUnitNode(), false);

			rightUnitMesh.localPosition = Vector3.zero;
			rightUnitMesh.localRotation = Quaternion.identity;
			rightUnitMesh.localScale = Vector3.one;
			rightUnitMesh.SetParent(GetRightFlyUnitNode(), false);
		}

		public void DestroyFlyUnit()
		{
			for(int i = 0; i < flyUnitTforms.Length; ++i)
			{
				for(int j = 0; j < flyUnitTforms[i].childCount; ++j)
				{
					// Destroy is deferred until the end of the frame, so childCount and the child
					// indices stay stable while this loop runs.
					GameObject.Destroy(flyUnitTforms[i].GetChild(j).gameObject);
				}
			}
		}

		public void DestroyMaterials()
		{
			for(int k = 0; k < mTempMaterials.Count; ++k)
			{
				GameObject.Destroy(mTempMaterials[k]);
			}
			mTempMaterials.Clear();
		}

		public void SetDisplayWeapon(bool displayed)
		{
			if(null == mWeaponTformList)
			{
				return;
			}
			for(int i = 0; i < mWeaponTformList.Count; ++i)
			{
				mWeaponTformList[i].gameObject.SetActive(displayed);
			}
		}

		public bool IsDisplayWeapon
		{
			get
			{
				if(null == mWeaponTformList)
				{
					return false;
				}
				for(int i = 0; i < mWeaponTformList.Count; ++i)
				{
					if(mWeaponTformList[i].gameObject.activeSelf)
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Replaces the stored list without destroying the earlier weapons, so DestroyWeapon should
		/// run first when switching weapons.
		/// </summary>
		public void SetupWeapon(GameObject prefab)
		{
			mWeaponTformList = SetupWeaponReturnList(prefab);
		}

		public List<Transform> SetupWeaponReturnList(GameObject prefab)
		{
			// 各武器のHierarchyを調べ、シーンにあるスケルタルへの割り当て
			// Hierarchy構成が変更されたら再変更の必要性あり
			GameObject tWeaponPrefab = GameObject.Instantiate(prefab) as GameObject;
			List<Transform> tWeaponList = new List<Transform>(4);

			{
				// Children are collected before any reparenting, because moving a child changes
				// the root's childCount and the indices of its siblings.
				for(int i = 0, imax = tWeaponPrefab.transform.childCount; i < imax; ++i)
				{
					Transform tWeaponChild = tWeaponPrefab.transform.GetChild(i);
					tWeaponList.Add(tWeaponChild);
				}
			}

			for(int i = 0, imax = tWeaponList.Count ; i < imax ; ++i)
			{
				Transform tWeaponChild = tWeaponList[i];
				string _weaponName = tWeaponChild.name;

				// A bone name is built from the part name; for example, "sword_m" becomes
				// "JNT_sword_m" and then "JNT_sword". Replace removes every "_m" in the string,
				// not only the suffix.
				string _boneName = "JNT_" + _weaponName;
				if(_boneName.EndsWith("_m"))
				{
					_boneName = _boneName.Replace("_m", string.Empty);
				}
				Transform tTransformBone = LanbeTix.Utility.SearchComponentRecursively<Transform>(_boneName, transform);

				// 武器の持たせ替え、ついでにポジション調整
				{
					Transform tWeaponTransform = tWeaponChild;
					LanbeTix.TransformExtension.ResetLocal(tWeaponTransform);
					tWeaponTransform.SetParent(tTransformBone, false);
				}
			}

			// By this point every child has moved onto a bone, so only the now empty instantiated
			// root is destroyed.
			UnityEngine.Object.Destroy(tWeaponPrefab);

			return tWeaponList;
		}

		public void DestroyWeapon()
		{
			if(null == mWeaponTformList)
			{
				return;
			}
			for(int i = 0; i < mWeaponTformList.Count; ++i)
			{
				if(null == mWeaponTformList[i])
				{
					continue;
				}
				if(null == mWeaponTformList[i].gameObject)
				{
					continue;
				}
				GameObject.Destroy(mWeaponTformList[i].gameObject);
			}
			mWeaponTformList = null;
		}

		public Transform GetLeftFlyUnitNode()
		{
			return flyUnitTforms[1];
		}

		public Transform GetRightFlyUnitNode()
		{
			return flyUnitTforms[0];
		}

		public void ChangeHeadTexture(Texture tex)
		{
			for(int i = 0; i < mRendererList.Length; ++i)
			{
				Renderer tRenderer = mRendererList[i];
				// This writes through sharedMaterial, so every renderer that shares a material
				// with a name lacking "_c" is affected too.
				if(tRenderer.sharedMaterial.name.Contains("_c") == false)
				{
					tRenderer.sharedMaterial.mainTexture = tex;
				}
			}
		}

		// Animationコントローラをセット.
		public void SetAnimationController(RuntimeAnimatorController rac)
		{
			// Animationコンポーネントがない.
			if(null == bodyAnimator)
			{
				return;
			}
			bodyAnimator.runtimeAnimatorController = rac;
		}

		public RuntimeAnimatorController GetCurrentAnimationController()
		{
			// Animationコンポーネントがない.
			if(null == bodyAnimator)
			{
				return null;
			}
			return bodyAnimator.runtimeAnimatorController;
		}

		private RuntimeAnimatorController mPushAnimationController = null;
		/// <summary>
		/// Only one level is saved: a second push before a pop overwrites the stored controller,
		/// and the first one is lost.
		/// </summary>
		public void PushAnimationController(RuntimeAnimatorController nextController)
		{
			// Animationコンポーネントがない.
			if(null == bodyAnimator)
			{
				return;
			}
			mPushAnimationController = bodyAnimator.runtimeAnimatorController;
			bodyAnimator.runtimeAnimatorController = nextController;
		}

		public void PopAnimationController()
		{
			// Animationコンポーネントがない.
			if(null == bodyAnimator)
			{
				return;
			}

			// Pushされた情報がない.
			if(null == mPushAnimationController)
			{
				return;
			}
			// This restores the saved controller and clears the slot, so a second pop does
			// nothing.
			bodyAnimator.runtimeAnimatorController = mPushAnimationController;
			mPushAnimationController = null;
		}

		public void Setup(GameObject head, Texture personalTex, Texture costumeTex)
		{
			SetupHeadAsset(head);
			SetupTexture(personalTex, costumeTex);
		}

		public void SetupHeadAccessory(bool enabledAcce, Vector3 posi, Quaternion rot, Vector3 scl)
		{
			if(null == objectMesh)
			{
				return;
			}

			// モデルにくっついてる.
			Transform tTform = LanbeTix.Utility.SearchComponentRecursively<Transform>("head_acce", objectMesh.transform);
			if(null == tTform)
			{
				return;
			}

			// 有効じゃない.
			if(enabledAcce == false)
			{
				tTform.gameObject.SetActive(false);
				return;
			}

			// ボーンの下にくっつけてやる.
			Transform tBoneTform = LanbeTix.Utility.SearchComponentRecursively<Transform>("head_acce", jointRoot.transform);
			if(null == tBoneTform)
			{
				tTform.gameObject.SetActive(false);
				return;
			}
			else
			{
				tTform.gameObject.SetActive(true);
				// Child 0 is taken on each pass because every move shrinks childCount, and the
				// loop ends when the mesh node is empty.
				while(tTform.childCount > 0)
				{
					Transform tChildTform = tTform.GetChild(0);
					tChildTform.SetParent(tBoneTform, false);
				}
				// The given offset is applied to the bone, so it also moves any accessory children
				// already attached there.
				tBoneTform.localPosition = posi;
				tBoneTform.localRotation = rot;
				tBoneTform.localScale = scl;
			}
		}

		private void SetupSkinTexture(GameObject extraParts, int cosProcFlag)
		{
			// Renderer.material gives each renderer its own material instance, so the skin texture
			// set here does not reach the shared assets.
			SkinnedMeshRenderer[] tSkinList = extraParts.GetComponentsInChildren<SkinnedMeshRenderer>();
			for(int i = 0; i < tSkinList.Length; ++i)
			{
				tSkinList[i].material.mainTexture = skinTexture;
				tSkinList[i].enabled = true;
			}

			MeshRenderer[] tMeshList = extraParts.GetComponentsInChildren<MeshRenderer>();
			for(int i = 0; i < tMeshList.Length; ++i)
			{
				tMeshList[i].material.mainTexture = skinTexture;
				tMeshList[i].enabled = true;
			}

			// へそしたか隠す
			if(CostumeProcFlags.HasFlag(cosProcFlag, 1) && extraParts.name.Contains("_waist"))
			{
				// 衣装.
				for(int i = 0; i < tSkinList.Length; ++i)
				{
					tSkinList[i].enabled = false;
				}

				// スキン.
				for(int i = 0; i < tMeshList.Length; ++i)
				{
					tMeshList[i].enabled = false;
				}
			}
		}

		public void SetupExtraParts(GameObject extraParts, int cosProcFlag)
		{
			if(null == extraParts)
			{
				return;
			}

			// 既に付いている.
			if(transform == extraParts.transform.parent)
			{
				SetupSkinTexture(extraParts, cosProcFlag);
				return;
			}

			extraPartsDestTform = null;
			extraPartsSourceTform = null;

			// レイヤーを設定しておく.
			LanbeTix.Utility.SetLayerRecursively(extraParts, 13);

			// プレハブから受け取ったものを変換する.
			int tIndex = extraParts.name.IndexOf("JNT_");
			// The bone name is the part name from "JNT_" onward; for example, "parts_JNT_tail"
			// gives "JNT_tail".
			string tTBoneName = extraParts.name.Substring(tIndex);

			// 割り当て先.
			Transform tAssignBoneTform = LanbeTix.Utility.SearchComponentRecursively<Transform>(tTBoneName, transform);
			if(null == tAssignBoneTform)
			{
				// When the model has no such bone, the part is left where it was and its textures
				// are not set.
				return;
			}

			extraParts.transform.SetParent(transform, false);

			// 変換する.
			Transform tTForm = LanbeTix.Utility.SearchComponentRecursively<Transform>(tTBoneName, extraParts.transform);
			if(null != tTForm)
			{
				// The part's copy of the bone becomes a sibling of the model bone, and LateUpdate
				// keeps it matched to that bone's local pose.
				tTForm.SetParent(tAssignBoneTform.parent, false);

				extraPartsDestTform = tTForm;
				extraPartsSourceTform = tAssignBoneTform;

				List<Transform> tChildList = new List<Transform>(5);
				// Children are listed first so that reparenting them does not shift the indices
				// being iterated.
				for(int i = 0; i < tTForm.childCount; ++i)
				{
					tChildList.Add(tTForm.GetChild(i));
				}
				for(int i = 0; i < tChildList.Count; ++i)
				{
					tChildList[i].SetParent(tAssignBoneTform, false);
				}
			}

			SetupSkinTexture(extraParts, cosProcFlag);
		}

		public void SetupHeadAsset(GameObject head)
		{
			headAsset = head;
			// includeInactive is true here, so head renderers that start hidden still receive
			// SetMainColor and ForEachRenderer actions.
			mHeadRendererList = head.GetComponentsInChildren<Renderer>(true);
			PlayerFacialAnimation tFacial = head.GetComponent<PlayerFacialAnimation>();
			// facialAnim has to be assigned before SetupHeadOnOffMesh, which reads
			// facialAnim.meshRoot.
			facialAnim = tFacial;
			SetupHeadOnOffMesh();
			head.transform.SetParent(transform, false);
			// The head joint moves onto the body's neck, and the neck roll is then set up with
			// that same joint.
			tFacial.jointHead.SetParent(jointNeck, false);
			tFacial.Setup();
			neckRoll.Setup(tFacial.jointHead);
		}

		private void SetupHeadOnOffMesh()
		{
			// onoff.
			mHeadOnOffMeshRoot = null;
			// The root and list are reset on every head setup, so a head without an "onoff" child
			// leaves SetDisplayOnOffMesh doing nothing.
			mHeadOnOffMeshList.Clear();
			{
				for(int i = 0, imax = facialAnim.meshRoot.transform.childCount; i < imax; ++i)
				{
					Transform tTransform = facialAnim.meshRoot.transform.GetChild(i);
					if(tTransform.name == "onoff")
					{
						mHeadOnOffMeshRoot = tTransform.gameObject;
						break;
					}
				}
			}
			if(null == mHeadOnOffMeshRoot)
			{
				return;
			}

			for(int i = 0; i < mHeadOnOffMeshRoot.transform.childCount; ++i)
			{
				Transform tTransform = mHeadOnOffMeshRoot.transform.GetChild(i);
				Renderer tRenderer = tTransform.GetComponent<Renderer>();
				if(null == tRenderer)
				{
					continue;
				}
				mHeadOnOffMeshList.Add(tRenderer);
			}
		}

		public void DestroyHeadAsset()
		{
			if(null == headAsset)
			{
				return;
			}
			// The head joint is moved back under the head asset before destruction, so it is
			// destroyed with the asset and does not stay under jointNeck.
			facialAnim.jointHead.SetParent(headAsset.transform);
			facialAnim.jointHead = null;
			GameObject.Destroy(headAsset);
			headAsset = null;
		}

		public void ReturnHeadAsset()
		{
			if(null == headAsset)
			{
				return;
			}
			facialAnim.jointHead.SetParent(headAsset.transform);
			// Unlike DestroyHeadAsset, this keeps the head alive and moves it beside the model,
			// under the model's parent.
			headAsset.transform.SetParent(transform.parent);
		}

		public void SetupTexture(Texture personalTex, Texture costumeTex)
		{
			// This requires headAsset to be set, which is why Setup calls SetupHeadAsset first.
			PlayerFacialAnimation tFacial = headAsset.GetComponent<PlayerFacialAnimation>();
			personalTexture = personalTex;
			costumeTexture = costumeTex;
			skinTexture = null;

			// The previous clones are freed first, so calling this again does not pile up material
			// instances.
			DestroyMaterials();

			for(int i = 0; i < tFacial.headMaterials.Length; ++i)
			{
				Material tMaterial = tFacial.headMaterials[i];
				// 個人識別情報.
				if(tMaterial.name.Contains("_f_"))
				{
					tMaterial.mainTexture = personalTex;
				}
				else if(tMaterial.name.Contains("_eye_"))
				{
					tMaterial.mainTexture = personalTex;
				}
				else if(tMaterial.name.Contains("_eyebrow_"))
				{
					tMaterial.mainTexture = personalTex;
				}
				// 自由度.
				else if(tMaterial.name.Contains("_s"))
				{
					// The skin texture comes from the last head material whose name contains "_s",
					// and it stays null when no such material exists.
					skinTexture = tMaterial.mainTexture;
				}
			}

			for(int i = 0; i < costumeMaterials.Length; ++i)
			{
				Material tSourceMaterial = costumeMaterials[i];
				Material tMaterial = GameObject.Instantiate(tSourceMaterial) as Material;
				// The clone keeps the source's name, so the name-based matching below still finds
				// it on later calls after an earlier clone has replaced the source on a renderer.
				tMaterial.name = tSourceMaterial.name;
				mTempMaterials.Add(tMaterial);

				if(tSourceMaterial.name.Contains("_c"))
				{
					tMaterial.mainTexture = costumeTexture;
				}
				else
				{
					tMaterial.mainTexture = skinTexture;
				}

				for(int j = 0; j < mRendererList.Length; ++j)
				{
					Renderer tRenderer = mRendererList[j];
					if(tRenderer.sharedMaterials.Length == 1)
					{
						if(tRenderer.sharedMaterial.name.Contains(tSourceMaterial.name))
						{
							tRenderer.sharedMaterial = tMaterial;
						}
					}
					else
					{
						// The material array is copied, edited and assigned back as a whole,
						// because changing elements of the array returned by sharedMaterials does
						// not update the renderer.
						Material[] tMatList = new Material[tRenderer.sharedMaterials.Length];
						for(int k = 0; k < tMatList.Length; ++k)
						{
							tMatList[k] = tRenderer.sharedMaterials[k];
						}

						for(int k = 0; k < tMatList.Length; ++k)
						{
							if(tMatList[k].name.Contains(tSourceMaterial.name))
							{
								tMatList[k] = tMaterial;
							}
							if(tRenderer.sharedMaterial.name.Contains(tSourceMaterial.name))
							{
								tRenderer.sharedMaterial = tMaterial;
							}
						}

						tRenderer.sharedMaterials = tMatList;
					}
				}
			}
		}

		public int clothSize { get; private set; }

		// 体サイズ.
		public void ChangeBodySize(int clothSize_)
		{
			// Sizes outside -1 to 2 set clothSize to -1, sizes 0 to 2 store the value, and -1
			// leaves clothSize as it was; for example, 0 stores 0 and reads row 1.
			if(-1 > clothSize_ || 2 < clothSize_)
			{
				clothSize = -1;
			}
			if(0 <= clothSize_)
			{
				clothSize = clothSize_;
			}

			// For a size of 0, row 1 moves jointHeight to y -0.023 and scales the neck by 1.03,
			// the upper arms by 0.99, the thighs by 1.01 and the waist by 0.94.
			BodyInfo body = s_bodyInfoTable[clothSize_ + 1];

			// height.
			if(null != jointHeight)
			{
				Vector3 p = jointHeight.localPosition;
				p.y = body.height;
				jointHeight.localPosition = p;
			}

			// neck.
			if(null != jointNeck)
			{
				jointNeck.localScale = Vector3.one * body.neck;
			}

			// uarm.
			if(null != jointUarmL)
			{
				jointUarmL.localScale = Vector3.one * body.uarm;
			}
			if(null != jointUarmR)
			{
				jointUarmR.localScale = Vector3.one * body.uarm;
			}

			// thigh.
			if(null != jointThighL)
			{
				jointThighL.localScale = Vector3.one * body.thigh;
			}
			if(null != jointThighR)
			{
				jointThighR.localScale = Vector3.one * body.thigh;
			}

			// waist.
			if(null != jointWaist)
			{
				jointWaist.localScale = Vector3.one * body.waist;
			}
		}

		public bool IsBodyAnimCrossFading()
		{
			if(null == bodyAnimator)
			{
				return false;
			}

			// コントローラーが無い.
			if(null == bodyAnimator.runtimeAnimatorController)
			{
				return false;
			}

			// ブレンドしていない.
			AnimatorClipInfo[] cur = bodyAnimator.GetCurrentAnimatorClipInfo(0);
			// Only layer 0 is checked; the next clip info is empty unless a transition is in
			// progress.
			AnimatorClipInfo[] next = bodyAnimator.GetNextAnimatorClipInfo(0);
			// カレントアニメーションがない.
			if(0 >= cur.Length)
			{
				return false;
			}
			// ネクストアニメーションがない.
			if(0 >= next.Length)
			{
				return false;
			}
			// 両方とも同じアニメーション.
			if(cur[0].clip == next[0].clip)
			{
				// 完全再生.
				if(cur[0].weight >= 1.0f && next[0].weight >= 1.0f)
				{
					return false;
				}
				// まだ再生されてないか、停止中.
				if(cur[0].weight <= 0.0f || next[0].weight <= 0.0f)
				{
					return false;
				}
			}
			return true;
		}

		public void ForEachRenderer(System.Action<Renderer> action)
		{
			if(action == null)
			{
				return;
			}
			
			for(int offset = 0, max = mRendererList.Length; offset < max; ++offset)
			{
				var r = mRendererList[offset];
				action(r);
			}

			if(mHeadRendererList != null)
			{
				for(int offset = 0, max = mHeadRendererList.Length; offset < max; ++offset)
				{
					var r = mHeadRendererList[offset];
					action(r);
				}
			}
		}

		public void SetMainColor(Color color)
		{
			// One shared property block is applied to every body and head renderer, so each call
			// sets the same _Color on all of them.
			mMainColorMpb.SetColor("_Color", color);
			ForEachRenderer(r =>
			{
				r.SetPropertyBlock(mMainColorMpb);
			});
		}
	}
}
