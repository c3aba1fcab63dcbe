/*
 * Defines the scheduler's commands for moving characters, aiming their gaze, switching places,
 * playing and clearing effects, and placing items. Each command has a constructor that parses a
 * `string[]` row by field position and a typed constructor that stores the values. `Initialize`
 * registers effect and item counts and checks character parts; `Execute` or `ExecuteCoroutine`
 * does the work; `Skip` jumps to an end state. Effects are stored in the scheduler's dictionary
 * under a key built from type, character index and index, and that shared key is what lets a clear
 * command find the effect a request command played. Custom-effect variants swap in a registered
 * slot for their effect type during `Initialize`.
 */
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	public partial class DyEventScheduler : MonoBehaviour
	{
		//15000	d_情報のキャラナンバー	キャラ移動	

		//パート番号	リンク先
		//補間配置のIDリスト
		//移動中の向きのスピード
		//移動速度
		//For SetMove
		public partial class SetMove : SchedulerBaseWithPart
		{
			/// <summary>
			/// `pointList` holds point IDs that are resolved to transforms only when the command
			/// runs, so the points must exist by then. `rollSpeed` is passed through unchanged as
			/// the turn speed.
			/// </summary>
			public SetMove(int part, int[] pointList, float moveSpeed, float rollSpeed) : base(part)
			{
				m_pointList = pointList;
				m_moveSpeed = moveSpeed;
				m_rollSpeed = rollSpeed;
			}

			/// <summary>
			/// Expects param as part, point ID list, move speed, roll speed. `float.Parse` uses the
			/// current culture, so the decimal separator in the data must match it.
			/// </summary>
			public SetMove(string[] param) : this(int.Parse(param[0]), ParseIntList(param[1]),
				float.Parse(param[2]), float.Parse(param[3]))
			{
			}

			/// <summary>
			/// Resolves every point ID in order and hands the whole route to the character, which
			/// moves along it by itself. The command returns at once; `WaitMove` is what blocks
			/// until the character arrives.
			/// </summary>
			public override void Execute(DyEventScheduler es)
			{
				Transform[] targetList = new Transform[m_pointList.Length];
				for (int i = 0; i < m_pointList.Length; ++i)
				{
					Transform posPoint = es.GetPoint(m_pointList[i]);
					targetList[i] = posPoint;
				}

				DyPlayerBase standPlayer = es.GetCharacterCommonScript(m_part.Get());
				standPlayer.SetMove(targetList, m_moveSpeed, m_rollSpeed);
			}

			/// <summary>
			/// Skipping places the character directly on the last route point without moving. The
			/// point list must not be empty, or indexing `Length - 1` throws.
			/// </summary>
			public override void Skip(DyEventScheduler es)
			{
				Transform point = es.GetPoint(m_pointList[m_pointList.Length - 1]);
				DyPlayerBase player = es.GetCharacterCommonScript(m_part.Get());
				player.Locate(point);
			}

			/// <summary>
			/// Skip type and part index together key this command as a character-move step for this
			/// particular part.
			/// </summary>
			public override eType GetSkipType =>
				eType.CharaMove;

			public override int GetTypeIndex =>
				m_part.Get();
		}


		//15001	d_情報のキャラナンバー	キャラ歩く	

		//パート番号	リンク先
		//補間配置のIDリスト
		//For SetWalk
		public class SetWalk : SetMove
		{
			/// <summary>
			/// Walking is `SetMove` with a fixed move speed of 1.0 and a turn speed of 360.
			/// </summary>
			public SetWalk(int part, int[] pointList) : base(part, pointList, 1.0f, 360.0f)
			{
			}

			public SetWalk(string[] param) : this(int.Parse(param[0]), ParseIntList(param[1]))
			{
			}
		}


		//15002	d_情報のキャラナンバー	キャラ走る	

		//パート番号	リンク先
		//補間配置のIDリスト
		//For SetRun
		public class SetRun : SetMove
		{
			/// <summary>
			/// Running doubles both walk values: move speed 2.0 and turn speed 720 (360 * 2).
			/// </summary>
			public SetRun(int part, int[] pointList) : base(part, pointList, 2.0f, 360.0f * 2.0f)
			{
			}

			public SetRun(string[] param) : this(int.Parse(param[0]), ParseIntList(param[1]))
			{
			}
		}


		//15003	d_情報のキャラナンバー	キャラ移動終了まで待つ	

		//パート番号	リンク先
		//For WaitMove
		public class WaitMove : SchedulerBaseWithPart
		{
			public WaitMove(int part) : base(part)
			{
			}

			public WaitMove(string[] param) : this(int.Parse(param[0]))
			{
			}

			/// <summary>
			/// The do-while yields one frame before it first reads `IsMove`, so it always waits at
			/// least one frame. A move started earlier in the same frame therefore has a chance to
			/// set its flag before the check.
			/// </summary>
			public override System.Collections.IEnumerator ExecuteCoroutine(DyEventScheduler es)
			{
				DyPlayerBase	player	=	es.GetCharacterCommonScript(m_part.Get());
				do
				{
					yield return null;
				}
				while (player.IsMove == true);
			}

			public override bool IsCoroutine =>
				true;
		}

		//For LookAt
		public abstract class LookAt : SchedulerBaseWithPart
		{
			public LookAt(int part) : base(part)
			{
			}

			public LookAt(string[] param) : this(int.Parse(param[0]))
			{
			}

			/// <summary>
			/// All gaze subclasses go through the scheduler's `SetLookAt`. `exPart` is -1 for a
			/// plain position, or the target character's part when looking at another character.
			/// </summary>
			protected void SetLookAt(Vector3 target, DyEventScheduler es, int exPart)
			{
				es.SetLookAt(m_part.Get(), target, exPart);
			}

			public override eType GetSkipType =>
				eType.CharaLook;

			public override int GetTypeIndex =>
				m_part.Get();
		}


		//15100	d_情報のキャラナンバー	キャラ向きリセット	(None)
		//パート番号	リンク先
		//For ResetLookAt
		public class ResetLookAt : SchedulerBaseWithPart
		{
			/// <summary>
			/// The default part of -1 means all characters.
			/// </summary>
			public ResetLookAt(int part = -1) : base(part)
			{
			}

			public ResetLookAt(string[] param) : this(int.Parse(param[0]))
			{
			}

			/// <summary>
			/// A part of 0 or more resets only that character. A negative part loops over parts 0
			/// to `GetPartCount() - 1`; for example, a count of 3 resets parts 0, 1 and 2.
			/// </summary>
			public override void Execute(DyEventScheduler es)
			{
				//全部のキャラクターをリセット
				if (m_part.Get() >= 0)
				{
					DyPlayerBase player = es.GetCharacterCommonScript(m_part.Get());
					player.ResetLookAt();
				}
				else
				{
					for (int i = 0; i < es.GetPartCount(); ++i)
					{
						DyPlayerBase player = es.GetCharacterCommonScript(i);
						player.ResetLookAt();
					}
				}
			}

			public override eType GetSkipType =>
				eType.CharaLook;

			public override int GetTypeIndex =>
				m_part.Get();
		}

		public class ClearLookAt : SchedulerBaseWithPart
		{
			//For ClearLookAt
			public ClearLookAt(int part = -1) : base(part)
			{
			}

			public ClearLookAt(string[] param) : this(int.Parse(param[0]))
			{
			}

			/// <summary>
			/// Uses the same single-or-all branching as `ResetLookAt`, but calls `ClearLookAt` on
			/// each character.
			/// </summary>
			public override void Execute(DyEventScheduler es)
			{
				//全部のキャラクターをリセット
				if (m_part.Get() >= 0)
				{
					DyPlayerBase player = es.GetCharacterCommonScript(m_part.Get());
					player.ClearLookAt();
				}
				else
				{
					for (int i = 0; i < es.GetPartCount(); ++i)
					{
						DyPlayerBase player = es.GetCharacterCommonScript(i);
						player.ClearLookAt();
					}
				}
			}

			public override eType GetSkipType =>
				eType.CharaLook;

			public override int GetTypeIndex =>
				m_part.Get();
		}

		public class StartLookAtCamera : SchedulerBaseWithPart
		{
			public StartLookAtCamera(int part) : base(part)
			{
			}

			public StartLookAtCamera(string[] param) : this(int.Parse(param[0]))
			{
			}

			/// <summary>
			/// Hands over the camera transform itself, not a snapshot of its position, so the
			/// character keeps tracking the camera as it moves.
			/// </summary>
			public override void Execute(DyEventScheduler es)
			{
				DyPlayerBase player = es.GetCharacterCommonScript(m_part.Get());
				Transform	camTrans	=	es.m_cameraControl.CameraTrans;
				player.StartLookAtTransform(camTrans);
			}

			public override eType GetSkipType =>
				eType.CharaLook;

			public override int GetTypeIndex =>
				m_part.Get();
		}

		//15101	d_情報のキャラナンバー	キャラ向き補間配置指定
		//パート番号	リンク先
		//For LookAtPoint
		public class LookAtPoint : LookAt
		{
			private int m_point;

			/// <summary>
			/// The typed constructor takes the point first, and the string row keeps that order:
			/// param[0] is the point ID and param[1] is the character part.
			/// </summary>
			public LookAtPoint(int point, int part = -1) : base(part)
			{
				m_point = point;
			}

			public LookAtPoint(string[] param) : this(int.Parse(param[0]), int.Parse(param[1]))
			{
			}

			/// <summary>
			/// Reads the point's world position once at execute time, so later movement of the
			/// point is not followed.
			/// </summary>
			public override void Execute(DyEventScheduler es)
			{
				Transform point = es.GetPoint(m_point);
				SetLookAt(point.position, es, -1);
			}
		}

		//15102	d_情報のキャラナンバー	キャラ向きキャラ指定
		//パート番号	リンク先
		//For LookAtCharacter
		public class LookAtCharacter : LookAt
		{
			private int m_targetPart;

			/// <summary>
			/// param[0] is the target character being looked at and param[1] is the character that
			/// turns. This is the reverse of what the shared `LookAt(string[])` order would
			/// suggest.
			/// </summary>
			public LookAtCharacter(int target, int part = -1) : base(part)
			{
				m_targetPart = target;
			}

			public LookAtCharacter(string[] param) : this(int.Parse(param[0]), int.Parse(param[1]))
			{
			}

			public override void Execute(DyEventScheduler es)
			{
				// Takes the target's look-at position once at execute time and passes the target
				// part as `exPart`.
				DyPlayerBase target = es.GetCharacterCommonScript(m_targetPart);
				SetLookAt(target.GetLookAtTargetPosition(), es, m_targetPart);
			}

			/// <summary>
			/// Unlike the other gaze commands, this one reports `Always` as its skip type.
			/// </summary>
			public override eType GetSkipType =>
				eType.Always;

			//パートチェッカー．すでにキャラクターパートがあるかチェック
			public override bool Initialize(DyEventScheduler es)
			{
				// Requires both the base part check and a valid target part; `&&` skips the target
				// check once the base check has failed.
				bool result = base.Initialize(es);
				result = result && es.IsValidPart(m_targetPart);
				return result;
			}
		}

		//15103	d_情報のキャラナンバー	キャラ向き指定
		//パート番号	リンク先
		//For LookAtAngle
		public class LookAtAngle : SchedulerBaseWithPart
		{
			private float m_neckV;
			private float m_neckH;
			private float m_eyeV;
			private float m_eyeH;

			public LookAtAngle(int part, float neckV, float neckH, float eyeV, float eyeH) : base(part)
			{
				m_neckV = neckV;
				m_neckH = neckH;
				m_eyeV = eyeV;
				m_eyeH = eyeH;
			}

			public LookAtAngle(string[] param) : this(int.Parse(param[0]), float.Parse(param[1]), float.Parse(param[2]),
				float.Parse(param[3]), float.Parse(param[4]))
			{
			}

			public override void Execute(DyEventScheduler es)
			{
				// Uses `GetCharacterScript`, not `GetCharacterCommonScript`, because `NeckRoll` is
				// reached through the `DyPlayer` type. The third angle argument is fixed at 0.
				DyPlayer player = es.GetCharacterScript(m_part.Get());

				player.NeckRoll.SetDirectAngle(m_neckV, m_neckH, 0.0f, m_eyeV, m_eyeH);
			}

			public override eType GetSkipType =>
				eType.CharaLook;

			public override int GetTypeIndex =>
				m_part.Get();
		}

		//15104	d_情報のキャラナンバー	キャラ向き道具	

		//キャラパート番号	リンク先
		//For LookAtItem
		public class LookAtItem : ControlItem
		{
			private int m_charaPart;

			public LookAtItem(int part, int itemType, int itemPart, int itemIndex) : base(itemType, itemPart, itemIndex)
			{
				m_charaPart = part;
			}

			public LookAtItem(string[] param) : this(int.Parse(param[0]), int.Parse(param[1]), int.Parse(param[2]),
				int.Parse(param[3]))
			{
			}

			/// <summary>
			/// Rejects the command when the character part is invalid, before the item base class
			/// does its own initialization.
			/// </summary>
			public override bool Initialize(DyEventScheduler es)
			{
				if (!es.IsValidPart(m_charaPart))
				{
					return false;
				}

				return base.Initialize(es);
			}

			/// <summary>
			/// Aims the character at the item's world position as it stands at execute time.
			/// </summary>
			protected override void DoExecute(DyEventScheduler es, DyEventItem item, bool isSkip)
			{
				es.SetLookAt(m_charaPart, item.Trans.position, -1);
			}
		}


		//15300	d_情報の場所ナンバー	場所変更	
		//新しい場所リンク	
		//場所モデルのリンク	
		//For SetStartPlace
		public class SetStartPlace : SchedulerBase
		{
			private DyConst.ePlace m_place;
			private DyConst.ePlaceTexture m_tex;

			public SetStartPlace(DyConst.ePlace place, DyConst.ePlaceTexture tex)
			{
				m_place = place;
				m_tex = tex;
			}

			public SetStartPlace(string[] param) : this((DyConst.ePlace) int.Parse(param[0]), (DyConst.ePlaceTexture) int.Parse(param[1]))
			{
			}

			/// <summary>
			/// Writes the place and texture into the scheduler's group during `Initialize`, not
			/// `Execute`, and then returns false.
			/// </summary>
			public override bool Initialize(DyEventScheduler es)
			{
				es.m_group.Place = m_place;
				es.m_group.PlaceTex = m_tex;
				return false;
			}
		}

		//For ChangePlace
		public class ChangePlace : SchedulerBase
		{
			private DyConst.ePlace m_place;
			private DyConst.ePlaceTexture m_tex;

			public ChangePlace(DyConst.ePlace place, DyConst.ePlaceTexture tex)
			{
				m_place = place;
				m_tex = tex;
			}

			public ChangePlace(string[] param) : this((DyConst.ePlace) int.Parse(param[0]), (DyConst.ePlaceTexture) int.Parse(param[1]))
			{
			}

			/// <summary>
			/// Clears speech balloons without passing true, then raises `m_isPlaceChange` and
			/// starts the place load. It polls every frame until loading ends. `SetPosData` runs
			/// only after the load finishes, and the flag is lowered last, so it stays up for the
			/// whole transition.
			/// </summary>
			public override System.Collections.IEnumerator ExecuteCoroutine(DyEventScheduler es)
			{
				es.m_fukidashiManager.Clear(false);
				es.m_isPlaceChange = true;
				DyScene.Instance.LoadPlace(m_place, m_tex);
				while (DyScene.Instance.IsPlaceLoading)
				{
					yield return null;
				}

				es.SetPosData(m_place);
				es.m_isPlaceChange = false;
			}

			/// <summary>
			/// Skipping runs the same coroutine, so the place load still happens and still takes
			/// frames when skipped.
			/// </summary>
			public override System.Collections.IEnumerator SkipCoroutine(DyEventScheduler es) =>
				ExecuteCoroutine(es);

			public override bool IsCoroutine =>
				true;

			public override bool IsSkipCoroutine =>
				true;

			public override eType GetSkipType =>
				eType.Place;
		}

		//15301	省略	場所モデル表示	
		//For EnablePlaceModel
		public class EnablePlaceModel : SchedulerBase
		{
			private bool m_isEnable;

			public EnablePlaceModel(bool enable)
			{
				m_isEnable = enable;
			}

			/// <summary>
			/// param[0] goes through `ParseBool`, not `bool.Parse`.
			/// </summary>
			public EnablePlaceModel(string[] param) : this(ParseBool(param[0]))
			{
			}

			public override void Execute(DyEventScheduler es)
			{
				DyScene.Instance.SetActivePlaceModel(m_isEnable);
			}

			public override eType GetSkipType =>
				eType.Always;
		}

		//15302	省略	オブジェクト表示	
		//非表示名称INDEX
		//For SwitchPlaceObj
		public class SwitchPlaceObj : SchedulerBase
		{
			private int m_index;

			public SwitchPlaceObj(int index)
			{
				m_index = index;
			}

			public SwitchPlaceObj(string[] param) : this(int.Parse(param[0]))
			{
			}

			public override void Execute(DyEventScheduler es)
			{
				// The index is passed straight to the scene's school manager, which does the
				// switching.
				DyScene.Instance.SchoolManager.SwitchObj(m_index);
			}

			public override eType GetSkipType =>
				eType.Always;
		}



		//15400	d_情報のキャラナンバー	エフェクト登録	

		//エフェクトリンク	
		//登録数
		//For RegisterEffect
		public class RegisterEffect : SchedulerBase
		{
			/// <summary>
			/// Protected, so custom subclasses can replace the type with a registered slot.
			/// </summary>
			protected DyFxManager.eType m_type;
			protected int m_count;

			public RegisterEffect(DyFxManager.eType type, int count)
			{
				m_type = type;
				m_count = count;
			}

			public RegisterEffect(string[] param) : this((DyFxManager.eType) int.Parse(param[0]), int.Parse(param[1]))
			{
			}

			/// <summary>
			/// Reserves `m_count` effects of this type with the scheduler during `Initialize`, then
			/// returns false.
			/// </summary>
			public override bool Initialize(DyEventScheduler es)
			{
				es.AddEffectCount((int) m_type, m_count);
				return false;
			}
		}

		//15401	d_情報のキャラナンバー	エフェクト再生	

		//キャラクター
		//エフェクトの名もしくはリンク	
		//座標
		//カメラのインデックスナンバー	
		//カメラに従うか
		//For RequestEffect
		public class RequestEffect : SchedulerBaseWithPart
		{
			protected DyFxManager.eType m_type;
			protected string m_posName;
			protected Vector3 m_offset;
			/// <summary>
			/// The camera, follow and base-position fields are filled in `Execute` and read later
			/// by `UpdateEffect`, including from the per-frame callback.
			/// </summary>
			protected Transform m_cameraTrans;
			protected Transform m_followTrans;
			protected Vector3 m_basePos;
			protected int m_index;
			protected bool m_isFollow;

			public RequestEffect(int part, DyFxManager.eType type, string posName, Vector3 offset, int index, bool isFollow) : base(part)
			{
				m_type = type;
				m_posName = posName;
				m_offset = offset;
				m_index = index;
				m_isFollow = isFollow;
			}

			public RequestEffect(string[] param) : this(int.Parse(param[0]),
				(DyFxManager.eType) int.Parse(param[1]), param[2], ParseVector3(param[3]), int.Parse(param[4]), ParseBool(param[5]))
			{
			}

			/// <summary>
			/// Reserves exactly one effect of this type, and only for a valid character part;
			/// otherwise it returns false and reserves nothing.
			/// </summary>
			public override bool Initialize(DyEventScheduler es)
			{
				if (es.IsValidPart(m_part.Get()))
				{
					es.AddEffectCount((int) m_type, 1);
					return true;
				}

				return false;
			}

			/// <summary>
			/// With a node name given, searches recursively under the character's transform for
			/// that node. With an empty name, anchors the effect on the character's root object.
			/// </summary>
			protected virtual GameObject GetParentObject(DyEventScheduler es)
			{
				DyPlayerBase player = es.GetCharacterCommonScript(m_part.Get());

				GameObject parentObject;
				if (IsParamStringEmpty(ref m_posName) == false)
				{
					parentObject = Utility.SearchGameObjectRecursively(m_posName, player.Trans);
				}
				else
				{
					parentObject = player.gameObject;
				}

				return parentObject;
			}

			/// <summary>
			/// `AllocForce` can return null, in which case nothing is played or stored.
			/// </summary>
			public override void Execute(DyEventScheduler es)
			{
				DyFxParticleObject eff = DyScene.Instance.FxManager.AllocForce((int) m_type);
				if (eff != null)
				{
					GameObject parentObject = GetParentObject(es);
					// A 3D or follow effect stores the anchor transform so its position can be
					// read live. Any other effect stores only the anchor's position as it is right
					// now.
					if (eff.is3DEffect || m_isFollow)
					{
						m_followTrans = parentObject.transform;
					}
					else
					{
						m_basePos = parentObject.transform.position;
					}
					m_cameraTrans = es.m_cameraControl.CameraTrans;

					// Only 2D effects and follow effects get a per-frame callback. A 3D effect
					// that does not follow is placed once by the call below and then left where it
					// is.
					if (!eff.is3DEffect || m_isFollow)
					{
						eff.updateCallback = UpdateEffect;
					}

					UpdateEffect(eff);
					// A pooled effect may still carry a marker from an earlier use. Removing that
					// entry first keeps the dictionary from holding two keys for one object.
					if (eff.marker != null)
					{
						es.RemoveEffectDictionary(eff.marker);
					}

					// The key uses the character index for the part, or -1 when no character is
					// given. `ClearEffect` rebuilds the key the same way, so a request and its
					// clear must use the same part, type and index.
					int part = -1;
					if (m_part.Get() >= 0)
					{
						part = es.GetCharacterIndex(m_part.Get());
					}

					eff.marker = es.GetEffectDictionaryKey(m_type, part, m_index);
					es.AddEffectDictionary(eff, eff.marker);

					// Sets `isFreeInKill` to true before playing.
					eff.isFreeInKill = true;
					eff.Play();
				}
			}

			/// <summary>
			/// Positions the effect, using one of two branches chosen by `is3DEffect`.
			/// </summary>
			private void UpdateEffect(DyFxParticleObject eff)
			{
				// 2D branch: takes the anchor from the followed transform if there is one,
				// otherwise from the stored base position. The offset is then expressed in a frame
				// whose +z axis points from the anchor toward the camera, and
				// `EFFECT_FRONT_OFFSET` is added to z. A positive z offset therefore moves the
				// effect toward the camera, and the effect is turned to face it.
				if (!eff.is3DEffect)
				{
					Vector3 pos;
					if (m_followTrans != null)
					{
						pos = m_followTrans.transform.position;
					}
					else
					{
						pos = m_basePos;
					}

					Vector3 dirFromCamera = m_cameraTrans.position - pos;

					Quaternion rot = Quaternion.LookRotation(dirFromCamera);
					Vector3 offset = m_offset;
					offset.z += EFFECT_FRONT_OFFSET;
					offset = rot * offset;

					eff.transform.position = pos + offset;
					eff.transform.LookAt(m_cameraTrans.position);
				}
				else
				{
					// 3D branch: applies the offset in the followed transform's local space.
					// `m_followTrans` is always set on this path, because `Execute` assigns it
					// whenever `is3DEffect` is true.
					Vector3 pos = m_followTrans.TransformPoint(m_offset);
					eff.transform.position = pos;

					if (eff.isFollowRot)
					{
						eff.transform.rotation = m_followTrans.rotation;
					}
				}
			}

			/// <summary>
			/// Only effects whose origin is marked `isInfinity` are played again when skipped; a
			/// one-shot effect is dropped.
			/// </summary>
			public override void Skip(DyEventScheduler es)
			{
				//エフェクト発動としてはスキップ不能。
				//持続できるエフェクトであればもう一回実行
				DyFxParticleObject origin = DyScene.Instance.FxManager.GetOrigin(m_type);
				if (origin.isInfinity)
				{
					Execute(es);
				}
			}

			public override eType GetSkipType =>
				eType.Always;
		}

		//15402	d_情報のキャラナンバー	ポイントエフェクト再生	

		//補間配置のID
		//エフェクト
		//カメラのインデックスナンバー
		//For RequestEffectPosition
		public class RequestEffectPosition : RequestEffect
		{
			protected int m_point;

			/// <summary>
			/// Has no character, so the part is -1, which also puts -1 in the dictionary key. The
			/// node name is empty, the offset is zero and following is off.
			/// </summary>
			public RequestEffectPosition(int point, DyFxManager.eType type, int index) : base(-1, type,
				string.Empty, Vector3.zero, index, false)
			{
				m_point = point;
			}

			public RequestEffectPosition(string[] param) : this(int.Parse(param[0]),
				(DyFxManager.eType) int.Parse(param[1]), int.Parse(param[2]))
			{
			}

			/// <summary>
			/// Skips the part check that `RequestEffect` makes, because there is no character, and
			/// always reserves one effect.
			/// </summary>
			public override bool Initialize(DyEventScheduler es)
			{
				es.AddEffectCount((int) m_type, 1);
				return true;
			}

			/// <summary>
			/// Anchors the effect on the point's object.
			/// </summary>
			protected override GameObject GetParentObject(DyEventScheduler es)
			{
				Transform point = es.GetPoint(m_point);
				return point.gameObject;
			}
		}

		//15403	d_情報のキャラナンバー	道具エフェクト再生	

		//道具タイプ
		//キャラクター
		//道具idNo
		//エフェクト
		//エフェクトの場所を取る名前。足りなければ指定されたキャラの体の中心を取る
		//座標
		//カメラのインデックスナンバー	
		//カメラに従うか
		//For RequestEffectFromItem
		public class RequestEffectFromItem : RequestEffect
		{
			private int m_itemType;
			private int m_itemIndex;

			/// <summary>
			/// `part` is used as the owner part when looking up the item, and `itemNode` becomes
			/// the node name that is searched under the item.
			/// </summary>
			public RequestEffectFromItem(int itemType, int part, int itemIndex, DyFxManager.eType effType, string itemNode, Vector3 offset, int effIndex, bool isFollow) : base(part, effType, itemNode, offset, effIndex, isFollow)
			{
				m_itemType = itemType;
				m_itemIndex = itemIndex;
			}

			public RequestEffectFromItem(string[] param) : this(int.Parse(param[0]), int.Parse(param[1]),
				int.Parse(param[2]), (DyFxManager.eType) int.Parse(param[3]), param[4], ParseVector3(param[5]), int.Parse(param[6]), ParseBool(param[7]))
			{
			}

			protected override GameObject GetParentObject(DyEventScheduler es)
			{
				// Looks up the item through the type, part and index it was registered under; the
				// owning command must already have run.
				DyEventItem item = es.GetItemInExecute(m_itemType, m_part.Get(), m_itemIndex);

				GameObject parentObject;
				if (IsParamStringEmpty(ref m_posName) == false)
				{
					parentObject = Utility.SearchGameObjectRecursively(m_posName, item.transform);
				}
				else
				{
					parentObject = item.gameObject;
				}

				return parentObject;
			}
		}

		//For RequestEffectCamera
		public class RequestEffectCamera : RequestEffect
		{
			/// <summary>
			/// Passes a null node name, which this override never reads, because the anchor is
			/// always the camera object.
			/// </summary>
			public RequestEffectCamera(DyFxManager.eType type, int index, bool isFollow) : base(-1, type, null, Vector3.zero, index, isFollow)
			{
			}

			public RequestEffectCamera(string[] param) : this((DyFxManager.eType) int.Parse(param[0]), int.Parse(param[1]), ParseBool(param[2]))
			{
			}

			protected override GameObject GetParentObject(DyEventScheduler es)
			{
				return es.m_cameraControl.CameraTrans.gameObject;
			}
		}


		//15404	d_情報のキャラナンバー	エフェクト削除	

		//キャラクター
		//エフェクトの名前	
		//カメラのインデックスナンバー	
		//For ClearEffect
		public class ClearEffect : SchedulerBaseWithPart
		{
			private int m_index;
			protected DyFxManager.eType m_type;

			public ClearEffect(int part, DyFxManager.eType type, int index) : base(part)
			{
				m_type = type;
				m_index = index;
			}

			public ClearEffect(string[] param) : this(int.Parse(param[0]), (DyFxManager.eType) int.Parse(param[1]), int.Parse(param[2]))
			{
			}

			/// <summary>
			/// Rebuilds the key exactly as `RequestEffect.Execute` does: character index or -1,
			/// then type and index. It removes the entry and kills the effect if one is found; if
			/// none is found, it does nothing.
			/// </summary>
			public override void Execute(DyEventScheduler es)
			{
				int part = -1;
				if (m_part.Get() >= 0)
				{
					part = es.GetCharacterIndex(m_part.Get());
				}

				string marker = es.GetEffectDictionaryKey(m_type, part, m_index);
				DyFxParticleObject eff = es.RemoveEffectDictionary(marker);
				if (eff != null)
				{
					eff.Kill();
					// Clearing the marker keeps a later request that reuses this pooled object
					// from removing an entry that no longer belongs to it.
					eff.marker = null;
				}
			}
		}

		//15450	d_情報のキャラナンバー	エフェクト登録	
		//カスタムエフェクト
		//登録数
		//For RegisterCustomEffect
		public class RegisterCustomEffect : RegisterEffect
		{
			private string m_effectName;

			/// <summary>
			/// `CUSTOM_0` is replaced in `Initialize` by the slot returned for `m_effectName`.
			/// </summary>
			public RegisterCustomEffect(string effectName, int count) : base(DyFxManager.eType.CUSTOM_0, count)
			{
				m_effectName = effectName;
			}

			public RegisterCustomEffect(string[] param) : this(param[0], int.Parse(param[1]))
			{
			}

			/// <summary>
			/// Registers the named effect to get a slot, then stores that slot as `m_type` before
			/// base registration, so the counts go to the right slot. A negative slot returns false
			/// and registers no count.
			/// </summary>
			public override bool Initialize(DyEventScheduler es)
			{
				int slot = es.DoRegisterCustomEffect(m_effectName);
				if (slot >= 0)
				{
					m_type = (DyFxManager.eType) slot;
					return base.Initialize(es);
				}

				return false;
			}
		}

		//15451	d_情報のキャラナンバー	エフェクト再生	
		//キャラクター
		//カスタムエフェクト
		//エフェクトの名もしくはリンク	
		//座標
		//カメラのインデックスナンバー	
		//カメラに従うか
		//For RequestCustomEffect
		public class RequestCustomEffect : RequestEffect
		{
			private string m_effectName;

			public RequestCustomEffect(int part, string effectName, string posName, Vector3 offset, int index, bool isFollow)
				: base(part, DyFxManager.eType.CUSTOM_0, posName, offset, index, isFollow)
			{
				m_effectName = effectName;
			}

			public RequestCustomEffect(string[] param) : this(int.Parse(param[0]), param[1], param[2], ParseVector3(param[3]),
				int.Parse(param[4]), ParseBool(param[5]))
			{
			}

			/// <summary>
			/// Resolves the slot before base initialization, so the part check, the count and the
			/// later dictionary key all use the registered slot.
			/// </summary>
			public override bool Initialize(DyEventScheduler es)
			{
				int slot = es.DoRegisterCustomEffect(m_effectName);
				if (slot >= 0)
				{
					m_type = (DyFxManager.eType) slot;
					return base.Initialize(es);
				}

				return false;
			}
		}

		//15452	d_情報のキャラナンバー	ポイントエフェクト再生	
		//補間配置のID
		//カスタムエフェクト
		//カメラのインデックスナンバー
		//For RequestCustomEffectPosition
		public class RequestCustomEffectPosition : RequestEffectPosition
		{
			private string m_effectName;

			public RequestCustomEffectPosition(int point, string effectName, int index) : base(point,
				DyFxManager.eType.CUSTOM_0,	index)
			{
				m_effectName = effectName;
			}

			public RequestCustomEffectPosition(string[] param) : this(int.Parse(param[0]), param[1], int.Parse(param[2]))
			{
			}

			/// <summary>
			/// Same slot resolution as the other custom commands, followed by the point variant's
			/// unconditional count of one.
			/// </summary>
			public override bool Initialize(DyEventScheduler es)
			{
				int slot = es.DoRegisterCustomEffect(m_effectName);
				if (slot >= 0)
				{
					m_type = (DyFxManager.eType) slot;
					return base.Initialize(es);
				}

				return false;
			}
		}

		//15453	d_情報のキャラナンバー	道具エフェクト再生	
		//道具タイプ
		//キャラクター
		//道具idNo
		//カスタムエフェクト
		//エフェクトの名もしくはリンク
		//座標
		//カメラのインデックスナンバー	
		//カメラに従うか
		//For RequestCustomEffectFromItem
		public class RequestCustomEffectFromItem : RequestEffectFromItem
		{
			private string m_effectName;

			public RequestCustomEffectFromItem(int itemType, int part, int itemIndex, string effectName, string itemNode,
				Vector3 offset, int effIndex, bool isFollow) : base(itemType, part, itemIndex, DyFxManager.eType.CUSTOM_0,
				itemNode, offset, effIndex, isFollow)
			{
				m_effectName = effectName;
			}

			public RequestCustomEffectFromItem(string[] param) : this(int.Parse(param[0]), int.Parse(param[1]),
				int.Parse(param[2]), param[3], param[4], ParseVector3(param[5]), int.Parse(param[6]), ParseBool(param[7]))
			{
			}

			/// <summary>
			/// Resolves the slot before base initialization, which then checks the part and
			/// reserves one effect.
			/// </summary>
			public override bool Initialize(DyEventScheduler es)
			{
				int slot = es.DoRegisterCustomEffect(m_effectName);
				if (slot >= 0)
				{
					m_type = (DyFxManager.eType) slot;
					return base.Initialize(es);
				}

				return false;
			}
		}

		//For RequestCustomEffectCamera
		public class RequestCustomEffectCamera : RequestEffectCamera
		{
			private string m_effectName;

			public RequestCustomEffectCamera(string effectName, int index, bool isFollow) : base(DyFxManager.eType.CUSTOM_0, index, isFollow)
			{
				m_effectName = effectName;
			}

			public RequestCustomEffectCamera(string[] param) : this(param[0], int.Parse(param[1]), ParseBool(param[2]))
			{
			}

			/// <summary>
			/// Resolves the slot before base initialization, which checks the -1 part it was built
			/// with.
			/// </summary>
			public override bool Initialize(DyEventScheduler es)
			{
				int slot = es.DoRegisterCustomEffect(m_effectName);
				if (slot >= 0)
				{
					m_type = (DyFxManager.eType) slot;
					return base.Initialize(es);
				}

				return false;
			}
		}

		//15454	d_情報のキャラナンバー	エフェクト削除	
		//キャラクター
		//カスタムエフェクト
		//カメラのインデックスナンバー	
		//For ClearCustomEffect
		public class ClearCustomEffect : ClearEffect
		{
			private string m_effectName;

			public ClearCustomEffect(int part, string effectName, int index) : base(part, DyFxManager.eType.CUSTOM_0, index)
			{
				m_effectName = effectName;
			}

			public ClearCustomEffect(string[] param) : this(int.Parse(param[0]), param[1], int.Parse(param[2]))
			{
			}

			/// <summary>
			/// The clear must resolve the same slot as the matching request, or it builds a
			/// different dictionary key and finds nothing. A negative slot returns false.
			/// </summary>
			public override bool Initialize(DyEventScheduler es)
			{
				int slot = es.DoRegisterCustomEffect(m_effectName);
				if (slot >= 0)
				{
					m_type = (DyFxManager.eType) slot;
					return base.Initialize(es);
				}

				return false;
			}
		}

		//15500	省略	エフェクト全消し	(None)
		//For ClearAllEffect
		public class ClearAllEffect : SchedulerBase
		{
			public ClearAllEffect()
			{
			}

			/// <summary>
			/// The parameter row is ignored; there are no fields to fill.
			/// </summary>
			public ClearAllEffect(string[] param)
			{
			}

			public override void Execute(DyEventScheduler es)
			{
				es.ClearUseEffect();
			}
		}

		//15600	d_情報の道具ナンバー	道具を持たせる	

		//登録数
		//For RegisterItem
		public class RegisterItem : SchedulerBase
		{
			private int m_type;
			private int m_count;

			public RegisterItem(int type, int count)
			{
				m_type = type;
				m_count = count;
			}

			public RegisterItem(string[] param) : this(int.Parse(param[0]), int.Parse(param[1]))
			{
			}

			/// <summary>
			/// `m_type` is replaced with the value `AddItemCount` returns, so later code sees the
			/// type as the scheduler registered it. -1 is passed as the part.
			/// </summary>
			public override bool Initialize(DyEventScheduler es)
			{
				m_type = es.AddItemCount(m_type, m_count, -1);
				return false;
			}
		}

		//d_情報のキャラナンバー	キャラ設置位置指定	
		//道具タイプ
		//道具ナンバー
		//For SetItem
		public class SetItemBase : SchedulerBase
		{
			protected int m_type;
			protected int m_index;
			protected DyEventItem m_item;

			public SetItemBase(int type, int index)
			{
				m_type = type;
				m_index = index;
			}

			public SetItemBase(string[] param) : this(int.Parse(param[0]), int.Parse(param[1]))
			{
			}

			/// <summary>
			/// Reserves one item with part -1, stores the returned type and returns true.
			/// </summary>
			public override bool Initialize(DyEventScheduler es)
			{
				m_type = es.AddItemCount(m_type, 1, -1);
				return true;
			}

			/// <summary>
			/// Maps the type once more through `GetItemTypeInExecute`, allocates an item and lets
			/// the subclass place it. The item is stored under the part returned by `DoExecute` and
			/// `m_index`. If allocation returns null, nothing is placed or stored.
			/// </summary>
			protected virtual void ExecuteInner(DyEventScheduler es, bool isSkip)
			{
				m_type = es.GetItemTypeInExecute(m_type, -1);
				m_item = DyScene.Instance.EventItemManager.AllocForce(m_type);
				if (m_item != null)
				{
					int part = DoExecute(es, isSkip);
					es.AddItemDictionary(m_item, m_type, part, m_index);
				}
			}

			public override void Execute(DyEventScheduler es)
			{
				ExecuteInner(es, false);
			}

			/// <summary>
			/// Skip does the same as `Execute` and passes `isSkip` as true, so the item still ends
			/// up in place.
			/// </summary>
			public override void Skip(DyEventScheduler es)
			{
				ExecuteInner(es, true);
			}

			/// <summary>
			/// Returns the part the item is stored under; the base uses -1 for an item no character
			/// holds.
			/// </summary>
			protected virtual int DoExecute(DyEventScheduler es, bool isSkip)
			{
				return -1;
			}

			public override eType GetSkipType =>
				eType.Always;
		}

		public class SetItem : SetItemBase
		{
			protected Vector3 m_pos;
			protected Quaternion m_rot;

			/// <summary>
			/// `rot` is given in Euler degrees and converted to a quaternion once, here.
			/// </summary>
			public SetItem(int type, Vector3 pos, Vector3 rot, int index) : base(type, index)
			{
				m_pos = pos;
				m_rot = Quaternion.Euler(rot);
			}

			public SetItem(string[] param) : this(int.Parse(param[0]), ParseVector3(param[1]),
				ParseVector3(param[2]), int.Parse(param[3]))
			{
			}

			public override bool Initialize(DyEventScheduler es)
			{
				return base.Initialize(es);
			}

			/// <summary>
			/// Activates the item before placing it at the stored position and rotation, and stores
			/// it under part -1.
			/// </summary>
			protected override int DoExecute(DyEventScheduler es, bool isSkip)
			{
				m_item.gameObject.SetActive(true);
				m_item.Locate(m_pos, m_rot);
				return -1;
			}
		}

		//d_情報のキャラナンバー	ポイント指定	
		//道具タイプ
		//補間配置のID
		//道具ナンバー
		//For SetItemPosition
		public class SetItemPosition : SetItem
		{
			private int m_point;

			/// <summary>
			/// Position and rotation start at zero and are overwritten from the point each time the
			/// command runs.
			/// </summary>
			public SetItemPosition(int type, int point, int index) : base(type, Vector3.zero, Vector3.zero, index)
			{
				m_point = point;
			}

			public SetItemPosition(string[] param) : this(int.Parse(param[0]),
				int.Parse(param[1]), int.Parse(param[2]))
			{
			}

			/// <summary>
			/// Copies the point's world position and rotation into the fields, then places the item
			/// through `SetItem`.
			/// </summary>
			protected override int DoExecute(DyEventScheduler es, bool isSkip)
			{
				Transform pointObj = es.GetPoint(m_point);
				m_pos = pointObj.position;
				m_rot = pointObj.rotation;

				return base.DoExecute(es, isSkip);
			}
		}

		//15604	d_情報のキャラナンバー	キャラに道具を持たせる	

		//道具タイプ
		//キャラクター
		//場所の名前	
		//道具ナンバー
		//モデル表現のオフセット値
		//For SetItemCharacter
		public class SetItemCharacter : SetItemBase
		{
			/// <summary>
			/// Holds its own part checker, because `SetItemBase` derives from `SchedulerBase` and
			/// has no part.
			/// </summary>
			private PartChecker m_part;
			private string m_posName;
			private Vector3 m_offset;

			public SetItemCharacter(int type, int part, string posName, int index, Vector3 offset) : base(type, index)
			{
				m_part = new PartChecker(part);
				m_posName = posName;
				m_offset = offset;
			}

			public SetItemCharacter(string[] param) : this(int.Parse(param[0]), int.Parse(param[1]), param[2],
				int.Parse(param[3]), ParseVector3(param[4]))
			{
			}

			/// <summary>
			/// Returns false when the part is invalid or when `AddItemCount` returns -1 for this
			/// character; only a successful registration returns true.
			/// </summary>
			public override bool Initialize(DyEventScheduler es)
			{
				if (es.IsValidPart(m_part.Get()))
				{
					m_type = es.AddItemCount(m_type, 1, m_part.Get());
					if (m_type != -1)
					{
						return true;
					}
				}

				return false;
			}

			/// <summary>
			/// Parents the item under the named node of the character with `worldPositionStays`
			/// false, then sets the offset as a local position relative to that node. Returns
			/// `CharacterID`, so the item is stored under the holder's ID, not under -1.
			/// </summary>
			protected override int DoExecute(DyEventScheduler es, bool isSkip)
			{
				DyPlayerBase player = es.GetCharacterCommonScript(m_part.Get());
				GameObject parent = Utility.SearchGameObjectRecursively(m_posName, player.Trans);

				m_item.gameObject.SetActive(true);
				m_item.transform.SetParent(parent.transform, false);
				m_item.transform.localPosition = m_offset;

				return player.CharacterID;
			}
		}

		//For MoveItem
		public partial class MoveItem : SetItemBase
		{
			private int[] m_pointList;
			private float m_moveSpeed;
			private float m_rollSpeed;
			private bool m_isNew;

			public MoveItem(int type, int[] pointList, float moveSpeed, float rollSpeed, int index) : base(type, index)
			{
				m_pointList = pointList;
				m_moveSpeed = moveSpeed;
				m_rollSpeed = rollSpeed;
			}

			public MoveItem(string[] param) : this(int.Parse(param[0]), ParseIntList(param[1]),
				float.Parse(param[2]), float.Parse(param[3]), int.Parse(param[4]))
			{
			}

			/// <summary>
			/// First looks for an existing item with this type and index under part -1. If one
			/// exists, it is moved directly and `m_isNew` is false. Otherwise the base allocates
			/// and stores a new item and `m_isNew` is true.
			/// </summary>
			protected override void ExecuteInner(DyEventScheduler es, bool isSkip)
			{
				m_item = es.GetItemInExecute(m_type, -1, m_index);
				if (m_item != null)
				{
					m_isNew = false;
					DoExecute(es, isSkip);
				}
				else
				{
					m_isNew = true;
					base.ExecuteInner(es, isSkip);
				}
			}

			/// <summary>
			/// Hands the whole route to the item, which moves along it by itself at the given move
			/// and turn speeds.
			/// </summary>
			protected virtual void Move(DyEventItem item, Transform[] targetList, float moveSpeed, float rollSpeed)
			{
				item.SetMove(targetList, moveSpeed, rollSpeed);
			}
		}
	}
}
