/*
 * Switches a character's face between alternative meshes, one active pattern per facial part, by
 * showing the matching skinned meshes and hiding the rest. Setup must run first: it finds every
 * mesh named in the name table under meshRoot and adds one entry per part to the current pattern
 * list. Until then the per-frame update returns early. Each Update decodes pattern numbers from
 * the local positions of animated transforms, first from the default transforms and then from each
 * extra facial root that has a motion playing. A fixed preset or a direct part setting switches to
 * preset mode, which stops that decoding. LateUpdate copies joint poses from the motion roots onto
 * the default joints.
 */
namespace LandeLor.Game.Common
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using LanbeTix;

	public class PlayerFacialAnimation : MonoBehaviour
	{
		/// <summary>
		/// While true, UpdatePrevParts keeps its last snapshot. Default-motion patterns are then
		/// replaced by that snapshot, so the face holds still during a body cross-fade.
		/// </summary>
		public bool bodyCrossFading
		{
			get;
			set;
		}

		public Renderer[] headRenderers
		{
			get;
			private set;
		}

		/// <summary>
		/// When true, UpdateInner stops after the snapshot step, so meshes set by SetFacialPreset
		/// or SetFacialParts are not overwritten by decoded motion values.
		/// </summary>
		public bool presetMode
		{
			get;
			private set;
		}

		public FacialPresetType presetType
		{
			get;
			private set;
		}

		public FacialMotionType facialMotionType
		{
			get;
			private set;
		}

		public bool facialMotionMode;
		public PlayerFacialTransforms defaultTforms;
		public PlayerFacialTransforms facialTforms;
		public List<string> facialMotionNames;
		public Transform meshRoot;
		public PlayerEyeController eyeController;
		public Transform jointHead;
		public Material[] headMaterials;
		/// <summary>
		/// Index 0 is the root built from facialTforms in Setup. DuplicateFacialNode appends
		/// clones, and each entry can play its own motion.
		/// </summary>
		private List<FacialRoot> mFacialRoots;
		/// <summary>
		/// One pattern per part group, indexed by the part id. Index 6 is the eyelash pattern and
		/// index 7 the eyelid pattern. A negative value means the part is hidden.
		/// </summary>
		private List<int> mCurrentPatternList;
		private List<int> mPrevCrossFadePatternList;
		private PartsData[] mPartsData;
		/// <summary>
		/// A renderer whose table name contains one of these keys gets the mapped sortingOrder,
		/// which orders tear, eye and eyelash base against each other.
		/// </summary>
		private static Dictionary<string, int> s_MeshSortOrderDic = new Dictionary<string, int>
		{
			{ "tear_", 1 },
			{ "eye_", 2 },
			{ "eyelash_base_", 3 }
		};
		/// <summary>
		/// The outer index is the part group, the middle index the pattern, and the inner entries
		/// the meshes shown together for that pattern. Each `new string[1]` row holds a single
		/// null, so that pattern has no mesh and selecting it shows nothing.
		/// </summary>
		private static string[][][] mMeshNameTable = new string[][][]
		{
			new string[][]
			{
				new string[] { "mouth_01_m" },
				new string[] { "mouth_02_m" },
				new string[] { "mouth_03_m" },
				new string[] { "mouth_04_m" },
				new string[] { "mouth_05_m" },
				new string[] { "mouth_06_m" },
				new string[] { "mouth_07_m" },
				new string[] { "mouth_08_m" },
				new string[] { "mouth_09_m" },
				new string[] { "mouth_10_m" },
				new string[] { "mouth_11_m" },
				new string[] { "mouth_12_m" },
				new string[] { "mouth_13_m" },
				new string[] { "mouth_14_m" },
				new string[] { "mouth_15_m" },
				new string[] { "mouth_16_m" }
			},
			new string[][]
			{
				new string[] { "nose_01_m" }
			},
			new string[][]
			{
				new string[] { "highlight_01_m" },
				new string[] { "highlight_02_m" }
			},
			new string[][]
			{
				new string[] { "cheek_01_m" },
				new string[] { "cheek_02_m" },
				new string[] { "cheek_03_m" },
				new string[] { "cheek_04_m" }
			},
			new string[][]
			{
				new string[] { "eye_01_L_m", "eye_01_R_m" },
				new string[] { "eye_02_L_m", "eye_02_R_m" },
				new string[] { "eye_03_L_m", "eye_03_R_m" },
				new string[] { "eye_04_L_m", "eye_04_R_m" },
				new string[] { "eye_05_L_m", "eye_05_R_m" },
				new string[] { "eye_06_L_m", "eye_06_R_m" },
				new string[] { "eye_07_L_m", "eye_07_R_m" }
			},
			new string[][]
			{
				new string[] { "eyebrow_01_m" },
				new string[] { "eyebrow_02_m" },
				new string[] { "eyebrow_03_m" }
			},
			new string[][]
			{
				new string[] { "eyelash_base_01", "eyelash_white_01" },
				new string[] { "eyelash_base_02", "eyelash_white_02" },
				new string[] { "eyelash_base_03", "eyelash_white_03" },
				new string[] { "eyelash_base_04", "eyelash_white_04" },
				new string[1],
				new string[1],
				new string[1],
				new string[1],
				new string[1],
				new string[1],
				new string[] { "eyelash_11_m" },
				new string[] { "eyelash_12_m" },
				new string[] { "eyelash_13_m" },
				new string[] { "eyelash_14_m" },
				new string[] { "eyelash_15_m" },
				new string[] { "eyelash_16_m" }
			},
			new string[][]
			{
				new string[] { "eyelid_01_01_m", "eyelid_01_02_m", "eyelid_01_03_m" },
				new string[] { "eyelid_02_01_m", "eyelid_02_02_m", "eyelid_02_03_m" },
				new string[] { "eyelid_03_01_m", "eyelid_03_02_m", "eyelid_03_03_m" },
				new string[] { "eyelid_04_01_m", "eyelid_04_02_m", "eyelid_04_03_m" }
			},
			new string[][]
			{
				new string[] { "tear_01_m" }
			}
		};
		/// <summary>
		/// Row n-1 belongs to preset type n. The columns are, in the order SetFacialPreset reads
		/// them: mouth, nose, highlight, cheek, eye, eyebrow, eyelash, eyelid, tear. A value of -1
		/// hides that part.
		/// </summary>
		private static int[][] mPresetPartsTable = new int[][]
		{
			new int[9],
			new int[] { 1, 0, 0, 0, 0, 0, 0, 0, 0 },
			new int[] { 2, 0, 0, 0, 0, 0, 1, 0, 0 },
			new int[] { 4, 0, -1, 0, -1, 0, 2, 0, 0 },
			new int[] { 0, 0, 0, 0, 0, 2, 0, 0, 0 },
			new int[] { 4, 0, -1, 0, -1, 2, 4, 0, 0 },
			new int[] { 4, 0, -1, 1, -1, 2, 4, 0, 0 },
			new int[] { 0, 0, -1, 1, -1, 2, 4, 0, 0 },
			new int[] { 0, 0, 0, 1, 0, 2, 0, 0, 0 },
			new int[] { 0, 0, -1, 0, -1, 2, 4, 0, 0 },
			new int[] { 2, 0, 0, 0, 0, 1, 1, 0, 0 },
			new int[] { 2, 0, 0, 2, 0, 1, 1, 1, 0 },
			new int[] { 5, 0, -1, 1, -1, 1, 3, 0, 0 },
			new int[] { 5, 0, -1, 0, -1, 2, 3, 0, 0 },
			new int[] { 3, 0, -1, 0, -1, 2, 4, 0, 0 },
			new int[] { 2, 0, 0, 0, 0, 2, 0, 0, 0 },
			new int[] { 2, 0, 0, 1, 0, 2, 0, 0, 0 },
			new int[] { 5, 0, 0, 0, 1, 1, 0, 0, 0 },
			new int[] { 5, 0, 0, 2, 1, 1, 0, -1, 0 },
			new int[] { 5, 0, -1, 0, 2, 0, 1, 0, 0 },
			new int[] { 4, 0, -1, 0, -1, 0, 3, 0, 0 },
			new int[] { 4, 0, -1, 1, -1, 0, 3, 0, 0 },
			new int[] { 0, 0, -1, 0, -1, 1, 4, 0, 0 },
			new int[] { 5, 0, 0, 0, 1, 2, 1, 0, 0 },
			new int[] { 6, 0, 0, 0, 0, 1, 0, 0, 0 },
			new int[] { 6, 0, -1, 0, -1, 1, 2, 0, 0 },
			new int[] { 12, 0, 0, 1, 0, 1, 1, -1, 0 },
			new int[] { 12, 0, -1, 1, -1, 1, 3, -1, 0 }
		};

		private void Awake()
		{
			// The lists stay empty until Setup fills them. UpdateInner and SetFacialParts test for
			// emptiness to detect that Setup has not run.
			this.mCurrentPatternList = new List<int>(16);
			this.mPrevCrossFadePatternList = new List<int>(16);
		}

		/// <summary>
		/// Depth-first, pre-order search under rootTform, not including rootTform itself. It
		/// returns the first descendant whose name contains n as a substring, or null if there is
		/// none.
		/// </summary>
		private GameObject SearchContainNameObject(string n, Transform rootTform)
		{
			foreach (Transform child in rootTform)
			{
				if (child.name.Contains(n))
				{
					return child.gameObject;
				}
				GameObject found = this.SearchContainNameObject(n, child);
				if (null != found)
				{
					return found;
				}
			}
			return null;
		}

		private void Start()
		{
			this.UpdateInner();
		}

		private void Update()
		{
			this.UpdateInner();
		}

		/// <summary>
		/// The order is snapshot, then preset check, then default transforms, then each motion root
		/// in list order, so a later root overrides an earlier one. Each transform's x, y and z
		/// position carries one encoded pattern number.
		/// </summary>
		private void UpdateInner()
		{
			if (null == this.defaultTforms)
			{
				return;
			}
			if (ListExtension.IsEmpty<int>(this.mCurrentPatternList))
			{
				return;
			}
			this.UpdatePrevParts();
			if (this.presetMode)
			{
				return;
			}
			List<Transform> list = this.defaultTforms.facialTforms;
			this.UpdatePartsFromMotion(FacialPartsID.Eyebrow, list[0].localPosition.x, false);
			// Eyelash is decoded before the eyelid below, because UpdateEyelid picks its row from
			// the eyelash pattern just written.
			this.UpdatePartsFromMotion(FacialPartsID.Eyelash, list[0].localPosition.y, false);
			this.UpdatePartsFromMotion(FacialPartsID.Eye, list[0].localPosition.z, false);
			this.UpdatePartsFromMotion(FacialPartsID.Highlight, list[1].localPosition.x, false);
			this.UpdatePartsFromMotion(FacialPartsID.Mouth, list[1].localPosition.y, false);
			this.UpdatePartsFromMotion(FacialPartsID.Nose, list[1].localPosition.z, false);
			this.UpdatePartsFromMotion(FacialPartsID.Cheek, list[2].localPosition.y, false);
			this.UpdatePartsFromMotion(FacialPartsID.Tear, list[2].localPosition.z, false);
			this.UpdateEyelidFromMotion(list[2].localPosition.x);
			if (!this.facialMotionMode)
			{
				return;
			}
			// These calls pass true so that body cross-fading does not freeze them. Eye mode
			// covers eyebrow, eyelash, eye, highlight, tear and eyelid, and Mouth mode covers
			// mouth, nose and cheek.
			for (int i = 0; i < this.mFacialRoots.Count; i++)
			{
				list = this.mFacialRoots[i].overwriteTforms.facialTforms;
				FacialOverWriteMode mode = this.mFacialRoots[i].mode;
				bool overwriteEye = mode == FacialOverWriteMode.All || mode == FacialOverWriteMode.Eye;
				bool overwriteMouth = mode == FacialOverWriteMode.All || mode == FacialOverWriteMode.Mouth;
				if (overwriteEye)
				{
					this.UpdatePartsFromMotion(FacialPartsID.Eyebrow, list[0].localPosition.x, true);
					this.UpdatePartsFromMotion(FacialPartsID.Eyelash, list[0].localPosition.y, true);
					this.UpdatePartsFromMotion(FacialPartsID.Eye, list[0].localPosition.z, true);
					this.UpdatePartsFromMotion(FacialPartsID.Highlight, list[1].localPosition.x, true);
					this.UpdatePartsFromMotion(FacialPartsID.Tear, list[2].localPosition.z, true);
					this.UpdateEyelidFromMotion(list[2].localPosition.x);
				}
				if (overwriteMouth)
				{
					this.UpdatePartsFromMotion(FacialPartsID.Mouth, list[1].localPosition.y, true);
					this.UpdatePartsFromMotion(FacialPartsID.Nose, list[1].localPosition.z, true);
					this.UpdatePartsFromMotion(FacialPartsID.Cheek, list[2].localPosition.y, true);
				}
			}
		}

		/// <summary>
		/// Copies the current patterns as a snapshot, but only while no body cross-fade runs. This
		/// keeps the pre-fade face available for UpdatePartsFromMotion.
		/// </summary>
		private void UpdatePrevParts()
		{
			if (this.bodyCrossFading)
			{
				return;
			}
			this.mPrevCrossFadePatternList.Clear();
			for (int i = 0; i < this.mCurrentPatternList.Count; i++)
			{
				this.mPrevCrossFadePatternList.Add(this.mCurrentPatternList[i]);
			}
		}

		/// <summary>
		/// Runs after the Animator has posed the frame, so these copies override the animated
		/// default joints. Eye modes copy every joint except the last, and Mouth modes copy only
		/// the last. The overwrite root's joint list is indexed with the same positions, so it must
		/// match the default list in count and order.
		/// </summary>
		private void LateUpdate()
		{
			if (!this.facialMotionMode || this.defaultTforms.jointTforms == null)
			{
				return;
			}
			List<Transform> list = this.defaultTforms.jointTforms;
			for (int i = 0; i < this.mFacialRoots.Count; i++)
			{
				List<Transform> overwriteList = this.mFacialRoots[i].overwriteTforms.jointTforms;
				FacialOverWriteMode mode = this.mFacialRoots[i].mode;
				bool overwriteEye = mode == FacialOverWriteMode.All || mode == FacialOverWriteMode.Eye;
				bool overwriteMouth = mode == FacialOverWriteMode.All || mode == FacialOverWriteMode.Mouth;
				if (overwriteEye)
				{
					for (int j = 0; j < this.defaultTforms.jointTforms.Count - 1; j++)
					{
						list[j].localPosition = overwriteList[j].localPosition;
						list[j].localRotation = overwriteList[j].localRotation;
						list[j].localScale = overwriteList[j].localScale;
					}
				}
				if (overwriteMouth)
				{
					int last = this.defaultTforms.jointTforms.Count - 1;
					list[last].localPosition = overwriteList[last].localPosition;
					list[last].localRotation = overwriteList[last].localRotation;
					list[last].localScale = overwriteList[last].localScale;
				}
			}
		}

		private void UpdateEyelidFromMotion(float val)
		{
			int pattern = this.GetPattern(val);
			this.mCurrentPatternList[7] = pattern;
			this.UpdateEyelid(pattern);
		}

		/// <summary>
		/// Eyelid meshes form a grid. The row is chosen by the stored eyelash pattern and the
		/// column by eyelidPtn, and only that one mesh is activated. For example, with eyelash 1
		/// and eyelid 2, only the third mesh of the second row shows. If the eyelash pattern has no
		/// eyelid row (4 or more), or eyelidPtn is -1, every eyelid mesh is hidden.
		/// </summary>
		private void UpdateEyelid(int eyelidPtn)
		{
			int eyelashPtn = this.mCurrentPatternList[6];
			PartsData data = this.mPartsData[7];
			for (int i = 0; i < data.meshArray.Length; i++)
			{
				MeshArray array = data.meshArray[i];
				for (int j = 0; j < array.meshes.Length; j++)
				{
					if (null == array.meshes[j])
					{
						continue;
					}
					bool active = false;
					if (i == eyelashPtn && j == eyelidPtn)
					{
						active = true;
					}
					array.meshes[j].gameObject.SetActive(active);
				}
			}
		}

		private void UpdatePartsFromMotion(FacialPartsID pid, float val, bool isBodyCrossFadeInvalid = false)
		{
			int pattern = this.GetPattern(val);
			// During a body cross-fade the frozen snapshot wins over the decoded value, unless the
			// caller opts out.
			if (this.bodyCrossFading && !isBodyCrossFadeInvalid)
			{
				pattern = this.mPrevCrossFadePatternList[(int)pid];
			}
			this.mCurrentPatternList[(int)pid] = pattern;
			this.UpdateParts(pid, pattern, false);
		}

		/// <summary>
		/// Activates the meshes of row ptn and deactivates every other row. A negative ptn or one
		/// past the last row hides them all, and null entries are skipped. With checkAlreadyActive
		/// set, once an inactive mesh is met, active stays false for the rest of that row.
		/// </summary>
		private void UpdateParts(FacialPartsID pid, int ptn, bool checkAlreadyActive = false)
		{
			PartsData data = this.mPartsData[(int)pid];
			for (int i = 0; i < data.meshArray.Length; i++)
			{
				MeshArray array = data.meshArray[i];
				bool active = false;
				if (i == ptn)
				{
					active = true;
				}
				if (0 > ptn)
				{
					active = false;
				}
				for (int j = 0; j < array.meshes.Length; j++)
				{
					if (null == array.meshes[j])
					{
						continue;
					}
					if (checkAlreadyActive && !array.meshes[j].gameObject.activeSelf)
					{
						active = false;
					}
					array.meshes[j].gameObject.SetActive(active);
				}
			}
		}

		/// <summary>
		/// Rounds |val| * 100 to the nearest integer and subtracts one. For example, 0.03 gives 3 +
		/// 0.5 = 3.5, truncated to 3, then 2, the third pattern. Zero gives -1, which hides the
		/// part, and the sign of val is ignored.
		/// </summary>
		private int GetPattern(float val)
		{
			int pattern = (int)((Mathf.Abs(val) * 100f) + 0.5f);
			pattern -= 1;
			return pattern;
		}

		public void SetFacialPreset(FacialPresetType ftype)
		{
			this.presetType = ftype;
			// Preset 0 only leaves preset mode and changes no mesh. The next Update resumes
			// motion-driven patterns.
			if ((int)ftype == 0)
			{
				this.presetMode = false;
				return;
			}
			this.presetMode = true;
			int index = (int)ftype;
			index -= 1;
			int[] parts = mPresetPartsTable[index];
			this.UpdateParts(FacialPartsID.Mouth, parts[0], false);
			this.UpdateParts(FacialPartsID.Nose, parts[1], false);
			this.UpdateParts(FacialPartsID.Highlight, parts[2], false);
			this.UpdateParts(FacialPartsID.Cheek, parts[3], false);
			this.UpdateParts(FacialPartsID.Eye, parts[4], false);
			this.UpdateParts(FacialPartsID.Eyebrow, parts[5], false);
			this.UpdateParts(FacialPartsID.Tear, parts[8], false);
			// Eyelash values 0 and 1 select the first two rows directly. Larger values skip the
			// null rows by adding 8, so 2 selects row 10 and 4 selects row 12.
			if (parts[6] < 2)
			{
				this.UpdateParts(FacialPartsID.Eyelash, parts[6], false);
			}
			else
			{
				this.UpdateParts(FacialPartsID.Eyelash, parts[6] + 8, false);
			}
			// The eyelid row still comes from the eyelash entry in mCurrentPatternList, which this
			// method does not write.
			this.UpdateEyelid(parts[7]);
		}

		/// <summary>
		/// Does nothing before Setup. It also enters preset mode, so per-frame motion decoding does
		/// not overwrite the chosen pattern.
		/// </summary>
		public void SetFacialParts(FacialPartsID pid, int pattern)
		{
			if (ListExtension.IsEmpty<int>(this.mCurrentPatternList))
			{
				return;
			}
			this.presetMode = true;
			this.mCurrentPatternList[(int)pid] = pattern;
			switch (pid)
			{
				case FacialPartsID.Eyelid:
					this.UpdateEyelid(pattern);
					break;
				case FacialPartsID.Eyelash:
					this.UpdateParts(pid, pattern, false);
					// The eyelid is refreshed because its visible row depends on the eyelash
					// pattern just stored.
					this.UpdateEyelid(this.mCurrentPatternList[7]);
					break;
				default:
					this.UpdateParts(pid, pattern, false);
					break;
			}
		}

		/// <summary>
		/// Grows the root list up to count by cloning facialTforms' GameObject under the same
		/// parent, keeping its world pose. A count at or below the current size adds nothing. Each
		/// clone's FacialRoot picks up the clone's own Animator and transforms.
		/// </summary>
		public void DuplicateFacialNode(int count)
		{
			for (int i = this.mFacialRoots.Count; i < count; i++)
			{
				GameObject obj = UnityEngine.Object.Instantiate(this.facialTforms.gameObject, this.facialTforms.transform.position, this.facialTforms.transform.rotation) as GameObject;
				Transform transform = obj.transform;
				transform.SetParent(this.facialTforms.transform.parent, true);
				FacialRoot root = new FacialRoot(transform);
				this.mFacialRoots.Add(root);
			}
		}

		public void SetFacialAnimator(RuntimeAnimatorController animator, int index = 0)
		{
			this.mFacialRoots[index].animator.runtimeAnimatorController = animator;
		}

		public RuntimeAnimatorController GetFacialAnimator(int index = 0)
		{
			return this.mFacialRoots[index].animator.runtimeAnimatorController;
		}

		public void SetFacialMotionType(FacialMotionType fmtype, int index = 0)
		{
			// The facialMotionNames list is indexed by the enum value, so its order must follow
			// FacialMotionType.
			string motionName = this.facialMotionNames[(int)fmtype];
			this.SetFacialMotion(motionName, index, true, 0f);
		}

		/// <summary>
		/// Returns without effect if the root has no Animator. Otherwise it turns on motion mode
		/// for the whole component. Names that count as eye motions are tested first, so the Mouth
		/// test is never reached for them.
		/// </summary>
		public void SetFacialMotion(string motionName, int index = 0, bool isLoopRandom = true, float normalizedTime = 0f)
		{
			FacialRoot root = this.mFacialRoots[index];
			if (null == root.animator)
			{
				return;
			}
			this.facialMotionMode = true;
			if (PlayerMotionName.IsEyeMotion(motionName))
			{
				root.mode = FacialOverWriteMode.Eye;
			}
			else if (PlayerMotionName.IsMouthMotion(motionName))
			{
				root.mode = FacialOverWriteMode.Mouth;
			}
			else
			{
				root.mode = FacialOverWriteMode.All;
			}
			root.motionCtrl.Play(motionName, isLoopRandom, normalizedTime);
		}

		/// <summary>
		/// Setting the mode to None makes both UpdateInner and LateUpdate skip this root.
		/// facialMotionMode itself stays true.
		/// </summary>
		public void ClearFacialMotion(int index = 0)
		{
			this.mFacialRoots[index].Clear();
		}

		public void SkipFacialMotion(int index)
		{
			FacialRoot root = this.mFacialRoots[index];
			if (null == root.animator || FacialOverWriteMode.None == root.mode || !this.facialMotionMode)
			{
				return;
			}
			root.motionCtrl.Skip();
		}

		/// <summary>
		/// Returns the number of patterns in a part group. For the eyelid, whose pattern picks a
		/// mesh within a row, it returns the first row's mesh count instead.
		/// </summary>
		public int GetPartsCount(FacialPartsID partsId)
		{
			if (partsId == FacialPartsID.Eyelid)
			{
				return mMeshNameTable[(int)partsId][0].Length;
			}
			return mMeshNameTable[(int)partsId].Length;
		}

		public void SetFacialMotionSpeed(float speed, int index = 0)
		{
			Animator animator = this.mFacialRoots[index].animator;
			animator.speed = speed;
		}

		public float GetFacialMotionSpeed(int index = 0)
		{
			Animator animator = this.mFacialRoots[index].animator;
			return animator.speed;
		}

		/// <summary>
		/// Fills the state every other method relies on, and must run once before the face updates.
		/// If defaultTforms is null it returns before building anything. The root list is only
		/// created when facialTforms is set.
		/// </summary>
		public void Setup()
		{
			if (null != this.eyeController)
			{
				this.eyeController.enabled = true;
			}
			if (null == this.defaultTforms)
			{
				return;
			}
			if (null != this.facialTforms)
			{
				this.mFacialRoots = new List<FacialRoot>(2);
				FacialRoot root = new FacialRoot(this.facialTforms.transform);
				this.mFacialRoots.Add(root);
			}
			this.headRenderers = this.GetComponentsInChildren<Renderer>(true);
			this.presetMode = false;
			this.mPartsData = new PartsData[mMeshNameTable.Length];
			for (int partsIndex = 0; partsIndex < mMeshNameTable.Length; partsIndex++)
			{
				// One pattern entry per table row, all starting at 0, so every part's first
				// pattern is the starting state.
				this.mCurrentPatternList.Add(0);
				PartsData data = new PartsData();
				this.mPartsData[partsIndex] = data;
				data.name = ((FacialPartsID)partsIndex).ToString();
				int patternCount = mMeshNameTable[partsIndex].Length;
				data.meshArray = new MeshArray[patternCount];
				for (int patternIndex = 0; patternIndex < patternCount; patternIndex++)
				{
					int meshCount = mMeshNameTable[partsIndex][patternIndex].Length;
					data.meshArray[patternIndex] = new MeshArray();
					data.meshArray[patternIndex].meshes = new SkinnedMeshRenderer[meshCount];
					for (int meshIndex = 0; meshIndex < meshCount; meshIndex++)
					{
						string meshName = mMeshNameTable[partsIndex][patternIndex][meshIndex];
						// Rows filled with null stay null and are skipped later. A name with no
						// matching object also leaves its slot null.
						if (meshName == null)
						{
							data.meshArray[patternIndex].meshes[meshIndex] = null;
							continue;
						}
						GameObject obj = this.SearchContainNameObject(meshName, this.meshRoot.transform);
						if (null == obj)
						{
							continue;
						}
						SkinnedMeshRenderer renderer = obj.GetComponent<SkinnedMeshRenderer>();
						data.meshArray[patternIndex].meshes[meshIndex] = renderer;
						// Keys are matched as substrings of the table name. For example,
						// "eye_01_L_m" gets order 2, while "eyelid_01_01_m" matches no key and
						// keeps its order.
						foreach (string key in s_MeshSortOrderDic.Keys)
						{
							if (meshName.Contains(key))
							{
								renderer.sortingOrder = s_MeshSortOrderDic[key];
							}
						}
					}
				}
			}
		}

		private enum FacialOverWriteMode
		{
			None = 0,
			All = 1,
			Eye = 2,
			Mouth = 3
		}

		/// <summary>
		/// Bundles one facial transform tree with its Animator, its PlayerFacialTransforms and a
		/// motion controller. mode starts as None, so the root is ignored until SetFacialMotion
		/// sets a mode.
		/// </summary>
		private class FacialRoot
		{
			public Transform trans;
			public Animator animator;
			public PlayerMotionController motionCtrl;
			public FacialOverWriteMode mode;
			public PlayerFacialTransforms overwriteTforms;

			public FacialRoot(Transform tr)
			{
				this.trans = tr;
				this.animator = this.trans.GetComponent<Animator>();
				this.overwriteTforms = this.trans.GetComponent<PlayerFacialTransforms>();
				this.motionCtrl = new PlayerMotionController(this.animator);
			}

			public void Clear()
			{
				// Clearing the mode first stops the per-frame overrides even before the controller
				// is reset.
				this.mode = FacialOverWriteMode.None;
				this.motionCtrl.Reset();
			}
		}

		/// <summary>
		/// Holds the renderers that show together for one pattern. Entries can be null.
		/// </summary>
		[Serializable]
		public class MeshArray
		{
			public SkinnedMeshRenderer[] meshes;
		}

		/// <summary>
		/// Holds all pattern rows of one part group. name is the part id's enum name.
		/// </summary>
		[Serializable]
		public class PartsData
		{
			public string name;
			public MeshArray[] meshArray;
		}
	}
}
