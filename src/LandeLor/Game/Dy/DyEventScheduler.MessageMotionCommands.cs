/*
 * Holds the event-script commands that DyEventScheduler runs: camera motions, speech bubbles,
 * mouth and facial animation, body motions and character placement. Most commands have a typed
 * constructor and a string[] constructor that parses one script row by position. The scheduler
 * calls Initialize to pre-register camera nodes, effects, items and bubble counts, then Execute
 * (or ExecuteCoroutine when IsCoroutine is true), or Skip when a command is fast-forwarded.
 * GetSkipType and GetTypeIndex tell the skip logic which category and which part or bubble a
 * command touches. Commands share scheduler state such as m_prevMessage, m_mouthBaseTime,
 * m_defaultMotionMixTime and m_isSetPosition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LandeLor.Game.Common;
using UnityEngine;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	public partial class DyEventScheduler : MonoBehaviour
	{
		public partial class StartCameraControl : SchedulerBase
		{
			public StartCameraControl(float top, float bottom, float left, float right)
			{
				m_top = top;
				m_bottom = bottom;
				m_left = left;
				m_right = right;
			}

			/// <summary>
			/// Expects param[0..3] in the order top, bottom, left, right. float.Parse uses the
			/// current culture, so the decimal separator in the script must match it, and a short
			/// array throws IndexOutOfRangeException.
			/// </summary>
			public StartCameraControl(string[] param)
				: this(float.Parse(param[0]), float.Parse(param[1]), float.Parse(param[2]), float.Parse(param[3]))
			{
			}

			public override void Execute(DyEventScheduler es)
			{
				// Hands the current IsInCameraMotion state to the roll, so a roll started during a
				// camera motion is told about it.
				es.m_cameraControl.StartRollFromCurrent(m_top, m_bottom, m_left, m_right, es.IsInCameraMotion, 0);
			}

			/// <summary>
			/// CameraCtrl is a separate skip category from the Camera category that SetCameraMotion
			/// reports.
			/// </summary>
			public override eType GetSkipType
			{
				get
				{
					return eType.CameraCtrl;
				}
			}
		}

		/// <summary>
		/// Starts a named camera motion. It does not wait for it to finish; WaitCameraMotion does
		/// that.
		/// </summary>
		public class SetCameraMotion : SchedulerBase
		{
			private string m_motionName;

			public SetCameraMotion(string name)
			{
				m_motionName = name;
			}

			public SetCameraMotion(string[] param)
				: this(param[0])
			{
			}

			public override void Execute(DyEventScheduler es)
			{
				es.EnableCameraMotion(m_motionName);
			}

			public override eType GetSkipType
			{
				get
				{
					return eType.Camera;
				}
			}
		}

		public class WaitCameraMotion : SchedulerBase
		{
			public WaitCameraMotion()
			{
			}

			public WaitCameraMotion(string[] param)
			{
			}

			/// <summary>
			/// Polls once per frame, because yield return null resumes on the next frame. Checking
			/// m_isInRapidSkip stops a rapid skip from stalling here for the rest of the motion.
			/// </summary>
			public override IEnumerator ExecuteCoroutine(DyEventScheduler es)
			{
				while (es.IsInCameraMotion && !es.m_isInRapidSkip)
				{
					yield return null;
				}
			}

			/// <summary>
			/// Paired with the ExecuteCoroutine override, so this command's work spans frames.
			/// </summary>
			public override bool IsCoroutine
			{
				get
				{
					return true;
				}
			}
		}

		/// <summary>
		/// Binds a character's transform to camera null node m_nodeNo, so the camera motion moves
		/// that character, and sets the character's motion.
		/// </summary>
		public class SetCameraMotionPosition : SchedulerBaseWithPart
		{
			private string m_motionName;

			private int m_nodeNo;

			public SetCameraMotionPosition(int part, int nodeNo, string motionName)
				: base(part)
			{
				m_nodeNo = nodeNo;
				m_motionName = motionName;
			}

			/// <summary>
			/// Row order is part, nodeNo, motionName.
			/// </summary>
			public SetCameraMotionPosition(string[] param)
				: this(int.Parse(param[0]), int.Parse(param[1]), param[2])
			{
			}

			public override bool Initialize(DyEventScheduler es)
			{
				// The flag is set before the part check, so it is raised even when this command
				// then returns false.
				es.m_isSetPosition = true;
				if (es.IsValidPart(m_part.Get()))
				{
					// Registers node number m_nodeNo + 1. For example, node 2 is registered as 3.
					// The same +1 pattern is used for effect nodes and bubble counts.
					es.m_cameraNullCopy.AddNullNode(m_nodeNo + 1);
					return true;
				}
				// A false return rejects the command for an invalid part, and no node is
				// registered.
				return false;
			}

			public override void Execute(DyEventScheduler es)
			{
				DyPlayerBase characterCommonScript = es.GetCharacterCommonScript(m_part.Get());
				// The character is activated before its transform is bound, so a hidden character
				// appears when the camera motion takes it over.
				characterCommonScript.SetActive(true);
				es.m_cameraNullCopy.SetDestTransform(m_nodeNo, characterCommonScript.Trans);
				// GetMotionName maps the script's motion name for this specific part, so the same
				// name can resolve differently per character.
				string motionName = es.GetMotionName(m_part.Get(), m_motionName);
				characterCommonScript.SetMotion(motionName, 0f, true, 0f);
			}

			public override eType GetSkipType
			{
				get
				{
					return eType.CharaPos;
				}
			}

			public override int GetTypeIndex
			{
				get
				{
					return m_part.Get();
				}
			}
		}

		public class SetCameraMotionObj : SchedulerBase
		{
			public SetCameraMotionObj()
			{
			}

			public SetCameraMotionObj(string[] param)
			{
			}

			public override void Execute(DyEventScheduler es)
			{
				// Skip type Always means the command still runs even when the surrounding section
				// is skipped.
				es.SetCameraNullOuterObject();
			}

			public override eType GetSkipType
			{
				get
				{
					return eType.Always;
				}
			}
		}

		public class SetCameraMotionItem : SchedulerBase
		{
			/// <summary>
			/// Item type. Initialize replaces it with the value returned by AddItemCount, and
			/// Execute replaces it again with GetItemTypeInExecute's result.
			/// </summary>
			private int m_type;

			private int m_nodeNo;

			public SetCameraMotionItem(int type, int nodeNo)
			{
				m_type = type;
				m_nodeNo = nodeNo;
			}

			public SetCameraMotionItem(string[] param)
				: this(int.Parse(param[0]), int.Parse(param[1]))
			{
			}

			public override bool Initialize(DyEventScheduler es)
			{
				// Registers the camera node and counts the item during Initialize, so both are
				// known before any Execute runs.
				es.m_cameraNullCopy.AddNullNode(m_nodeNo + 1);
				m_type = es.AddItemCount(m_type, 1, -1);
				return true;
			}

			public override void Execute(DyEventScheduler es)
			{
				m_type = es.GetItemTypeInExecute(m_type, -1);
				// AllocForce can yield null. In that case nothing is activated and node m_nodeNo
				// keeps no destination transform.
				DyEventItem dyEventItem = DyScene.Instance.EventItemManager.AllocForce(m_type);
				if (dyEventItem != null)
				{
					dyEventItem.gameObject.SetActive(true);
					dyEventItem.transform.position = new Vector3(0f, -1000f, 0f);
					es.m_cameraNullCopy.SetDestTransform(m_nodeNo, dyEventItem.transform);
				}
			}
		}

		public class SetCameraMotionEffect : SchedulerBaseWithPart
		{
			private string m_effectName;

			private string m_charaNodeName;

			private int m_nodeNo;

			/// <summary>
			/// Effect index from DoRegisterCustomEffect. It is only assigned when registration
			/// returns a non-negative value.
			/// </summary>
			private int m_type;

			private bool m_isFollow;

			public SetCameraMotionEffect(int nodeNo, string effectName, int part, string charaNodeName, bool isFollow)
				: base(part)
			{
				m_nodeNo = nodeNo;
				m_effectName = effectName;
				m_charaNodeName = charaNodeName;
				m_isFollow = isFollow;
			}

			/// <summary>
			/// Row order is nodeNo, effectName, part, charaNodeName, isFollow. The flag goes
			/// through ParseBool.
			/// </summary>
			public SetCameraMotionEffect(string[] param)
				: this(int.Parse(param[0]), param[1], int.Parse(param[2]), param[3], ParseBool(param[4]))
			{
			}

			public override bool Initialize(DyEventScheduler es)
			{
				if (es.IsValidPart(m_part.Get()))
				{
					// A negative result skips the node and count registration but still returns
					// true. m_type then keeps whatever it held before, which is 0 if it was never
					// set.
					int num = es.DoRegisterCustomEffect(m_effectName);
					if (num >= 0)
					{
						m_type = num;
						es.m_cameraNullCopy.AddEffectNode(m_nodeNo + 1);
						es.AddEffectCount(m_type, 1);
					}
					return true;
				}
				return false;
			}

			public override void Execute(DyEventScheduler es)
			{
				Transform transform = null;
				// A negative part means the effect gets no character anchor, and a null transform
				// is passed on.
				if (m_part.Get() >= 0)
				{
					DyPlayerBase characterCommonScript = es.GetCharacterCommonScript(m_part.Get());
					// "muzzle" is special-cased through DyPlayer.Model.muzzleTform. Any other name
					// is found by a recursive search under the character's transform.
					if (m_charaNodeName.Equals("muzzle"))
					{
						DyPlayer dyPlayer = characterCommonScript as DyPlayer;
						transform = dyPlayer.Model.muzzleTform;
					}
					else
					{
						GameObject gameObject = Utility.SearchGameObjectRecursively(m_charaNodeName, characterCommonScript.Trans);
						transform = gameObject.transform;
					}
				}
				// m_isFollow is passed through with the anchor, so the camera node decides whether
				// the effect tracks the transform.
				es.m_cameraNullCopy.SetEffectNode(m_nodeNo, m_type, transform, m_isFollow);
			}
		}

		/// <summary>
		/// Shows a speech bubble anchored at a character's bubble base position. Its protected
		/// fields are reused by SetMessageScreenPos.
		/// </summary>
		public class SetMessageSimple : SchedulerBaseWithPart
		{
			protected string m_messageLabel;

			protected DyFukidashi.eType m_fukidashiType;

			protected DyFukidashi.eSize m_fukidashiSize;

			protected int m_fukidashiNo;

			public SetMessageSimple(int part, string label, DyFukidashi.eType fukiType, DyFukidashi.eSize fukiSize, int fukidashiNo)
				: base(part)
			{
				m_messageLabel = label;
				m_fukidashiType = fukiType;
				m_fukidashiSize = fukiSize;
				m_fukidashiNo = fukidashiNo;
			}

			/// <summary>
			/// Row order is part, label, bubble type, bubble size, bubble number. The enum casts do
			/// not check the integer range.
			/// </summary>
			public SetMessageSimple(string[] param)
				: this(int.Parse(param[0]), param[1], (DyFukidashi.eType)int.Parse(param[2]), (DyFukidashi.eSize)int.Parse(param[3]), int.Parse(param[4]))
			{
			}

			public override bool Initialize(DyEventScheduler es)
			{
				if (es.IsValidPart(m_part.Get()))
				{
					// Reserves bubble slots up to m_fukidashiNo. For example, bubble 1 requests a
					// count of 2.
					es.AddFukidashiCount(m_fukidashiNo + 1);
					return true;
				}
				return false;
			}

			public override void Execute(DyEventScheduler es)
			{
				DyPlayerBase characterCommonScript = es.GetCharacterCommonScript(m_part.Get());
				// The original character id selects both the message variant and the bubble
				// styling in SetTargetPos.
				int originalCharaId = CharacterLoader.GetOriginalCharaId(characterCommonScript.CharacterID);
				Vector3 fukidashiBasePosition = characterCommonScript.GetFukidashiBasePosition();
				string text = es.GetMessage(m_messageLabel, originalCharaId);
				// The bubble number is also the channel passed to IsPlayingVoice, so bubble N
				// checks voice channel N.
				bool isVoicePlaying = GameSound.IsPlayingVoice(m_fukidashiNo);
				es.m_fukidashiManager.SetTargetPos(m_fukidashiType, m_fukidashiSize, originalCharaId, fukidashiBasePosition, true, text, isVoicePlaying, m_fukidashiNo);
				// SetMouthFromMessage reads this back when its own label is empty.
				es.m_prevMessage = text;
			}

			public override eType GetSkipType
			{
				get
				{
					return eType.Message;
				}
			}

			/// <summary>
			/// The index is the bubble number, so message skip tracking is kept per bubble.
			/// </summary>
			public override int GetTypeIndex
			{
				get
				{
					return m_fukidashiNo;
				}
			}
		}

		/// <summary>
		/// Composite command: GetSimpleActionList returns a bubble action and a facial preset
		/// action for the same part. No Execute is defined here.
		/// </summary>
		public class SetMessage : SchedulerBase
		{
			private List<SchedulerBase> m_list = new List<SchedulerBase>(2);

			public SetMessage(int part, string label, FacialPresetType facial, DyFukidashi.eType fukiType, DyFukidashi.eSize fukiSize, int fukidashiNo)
			{
				m_list.Add(new SetMessageSimple(part, label, fukiType, fukiSize, fukidashiNo));
				m_list.Add(new SetFacial(part, facial));
			}

			/// <summary>
			/// The facial preset sits at param[2], which shifts bubble type, size and number one
			/// slot later than in SetMessageSimple.
			/// </summary>
			public SetMessage(string[] param)
				: this(int.Parse(param[0]), param[1], (FacialPresetType)int.Parse(param[2]), (DyFukidashi.eType)int.Parse(param[3]), (DyFukidashi.eSize)int.Parse(param[4]), int.Parse(param[5]))
			{
			}

			public override List<SchedulerBase> GetSimpleActionList()
			{
				return m_list;
			}
		}

		public class SetMessageFM : SchedulerBase
		{
			private List<SchedulerBase> m_list = new List<SchedulerBase>(2);

			public SetMessageFM(int part, string label, string facialMotion, DyFukidashi.eType fukiType, DyFukidashi.eSize fukiSize, int fukidashiNo)
			{
				m_list.Add(new SetMessageSimple(part, label, fukiType, fukiSize, fukidashiNo));
				// The same label goes to both actions, so mouth timing is computed from the same
				// message label the bubble shows.
				m_list.Add(new SetMouthFromMessage(part, facialMotion, label));
			}

			public SetMessageFM(string[] param)
				: this(int.Parse(param[0]), param[1], param[2], (DyFukidashi.eType)int.Parse(param[3]), (DyFukidashi.eSize)int.Parse(param[4]), int.Parse(param[5]))
			{
			}

			public override List<SchedulerBase> GetSimpleActionList()
			{
				return m_list;
			}
		}

		/// <summary>
		/// Places the bubble at a fixed screen position instead of following a character.
		/// Initialize, skip type and type index come from SetMessageSimple.
		/// </summary>
		public class SetMessageScreenPos : SetMessageSimple
		{
			private Vector3 m_pos;

			/// <summary>
			/// The typed constructor defaults the bubble number to 0, unlike the clear and name
			/// commands, which default to -1.
			/// </summary>
			public SetMessageScreenPos(int part, string label, Vector3 pos, DyFukidashi.eType fukiType, DyFukidashi.eSize fukiSize, int fukidashiNo = 0)
				: base(part, label, fukiType, fukiSize, fukidashiNo)
			{
				m_pos = pos;
			}

			public SetMessageScreenPos(string[] param)
				: this(int.Parse(param[0]), param[1], ParseVector3(param[2]), (DyFukidashi.eType)int.Parse(param[3]), (DyFukidashi.eSize)int.Parse(param[4]), int.Parse(param[5]))
			{
			}

			public override void Execute(DyEventScheduler es)
			{
				// A negative part uses character id 0. Otherwise GetCharacterIndex is used rather
				// than CharacterLoader.GetOriginalCharaId as in the base class.
				int originalCharaId = 0;
				if (m_part.Get() >= 0)
				{
					originalCharaId = es.GetCharacterIndex(m_part.Get());
				}
				string text = es.GetMessage(m_messageLabel, originalCharaId);
				bool isVoicePlaying = GameSound.IsPlayingVoice(m_fukidashiNo);
				es.m_fukidashiManager.SetScreenPos(m_fukidashiType, m_fukidashiSize, originalCharaId, m_pos, text, isVoicePlaying, m_fukidashiNo);
				es.m_prevMessage = text;
			}
		}

		public class SetMessageScreenPosFM : SchedulerBase
		{
			private List<SchedulerBase> m_list = new List<SchedulerBase>(2);

			public SetMessageScreenPosFM(int part, string label, Vector3 pos, string facialMotion, DyFukidashi.eType fukiType, DyFukidashi.eSize fukiSize, int fukidashiNo)
			{
				m_list.Add(new SetMessageScreenPos(part, label, pos, fukiType, fukiSize, fukidashiNo));
				m_list.Add(new SetMouthFromMessage(part, facialMotion, label));
			}

			/// <summary>
			/// Row order is part, label, position, facial motion, type, size, number. Position is
			/// read by ParseVector3.
			/// </summary>
			public SetMessageScreenPosFM(string[] param)
				: this(int.Parse(param[0]), param[1], ParseVector3(param[2]), param[3], (DyFukidashi.eType)int.Parse(param[4]), (DyFukidashi.eSize)int.Parse(param[5]), int.Parse(param[6]))
			{
			}

			public override List<SchedulerBase> GetSimpleActionList()
			{
				return m_list;
			}
		}

		public class ClearMessage : SchedulerBase
		{
			/// <summary>
			/// A negative number means every bubble.
			/// </summary>
			private int m_fukidashiNo;

			public ClearMessage(int fukidashiNo = -1)
			{
				m_fukidashiNo = fukidashiNo;
			}

			public ClearMessage(string[] param)
				: this(int.Parse(param[0]))
			{
			}

			/// <summary>
			/// Execute clears with isImmediate false and Skip with true, so a skipped clear removes
			/// bubbles at once.
			/// </summary>
			private void DoExecute(DyEventScheduler es, bool isImmediate)
			{
				if (m_fukidashiNo < 0)
				{
					es.m_fukidashiManager.Clear(isImmediate);
				}
				else
				{
					es.m_fukidashiManager.Clear(isImmediate, m_fukidashiNo);
				}
			}

			public override void Execute(DyEventScheduler es)
			{
				DoExecute(es, false);
			}

			public override void Skip(DyEventScheduler es)
			{
				DoExecute(es, true);
			}

			public override eType GetSkipType
			{
				get
				{
					return eType.Message;
				}
			}

			public override int GetTypeIndex
			{
				get
				{
					// Returns -1 for a clear-all command.
					return m_fukidashiNo;
				}
			}
		}

		public class SetMessageOffset : SchedulerBase
		{
			private float m_offsetX;

			private float m_offsetY;

			private int m_fukidashiNo;

			public SetMessageOffset(float xx, float yy, int fukidashiNo)
			{
				m_offsetX = xx;
				m_offsetY = yy;
				m_fukidashiNo = fukidashiNo;
			}

			public SetMessageOffset(string[] param)
				: this(float.Parse(param[0]), float.Parse(param[1]), int.Parse(param[2]))
			{
			}

			public override void Execute(DyEventScheduler es)
			{
				// A negative number calls the overload without an index. Otherwise only the given
				// bubble is offset.
				if (m_fukidashiNo < 0)
				{
					es.m_fukidashiManager.SetScreenOffset(m_offsetX, m_offsetY);
				}
				else
				{
					es.m_fukidashiManager.SetScreenOffset(m_offsetX, m_offsetY, m_fukidashiNo);
				}
			}

			public override eType GetSkipType
			{
				get
				{
					return eType.Always;
				}
			}
		}

		public class SetMessageRotate : SchedulerBase
		{
			private float m_rotX;

			private float m_rotY;

			private float m_rotZ;

			private int m_fukidashiNo;

			public SetMessageRotate(float xx, float yy, float zz, int fukidashiNo)
			{
				m_rotX = xx;
				m_rotY = yy;
				m_rotZ = zz;
				m_fukidashiNo = fukidashiNo;
			}

			public SetMessageRotate(string[] param)
				: this(float.Parse(param[0]), float.Parse(param[1]), float.Parse(param[2]), int.Parse(param[3]))
			{
			}

			public override void Execute(DyEventScheduler es)
			{
				// The same negative-means-all rule as SetMessageOffset, applied to bubble
				// rotation.
				if (m_fukidashiNo < 0)
				{
					es.m_fukidashiManager.SetRotate(m_rotX, m_rotY, m_rotZ);
				}
				else
				{
					es.m_fukidashiManager.SetRotate(m_rotX, m_rotY, m_rotZ, m_fukidashiNo);
				}
			}

			public override eType GetSkipType
			{
				get
				{
					return eType.Always;
				}
			}
		}

		public class SetMessageName : SchedulerBase
		{
			private string m_messageLabel;

			private int m_fukidashiNo;

			public SetMessageName(string label, int fukidashiNo = -1)
			{
				m_messageLabel = label;
				m_fukidashiNo = fukidashiNo;
			}

			public SetMessageName(string[] param)
				: this(param[0], int.Parse(param[1]))
			{
			}

			public override void Execute(DyEventScheduler es)
			{
				// Always looks up message bank 0, whatever character is speaking, unlike
				// SetMouthFromMessage, which uses the character's bank.
				string message = Singleton<MessageManager>.Instance.GetMessage(es.GetMessageBank(0), m_messageLabel);
				if (m_fukidashiNo < 0)
				{
					es.m_fukidashiManager.SetDirectName(message);
				}
				else
				{
					es.m_fukidashiManager.SetDirectName(message, m_fukidashiNo);
				}
			}

			public override eType GetSkipType
			{
				get
				{
					return eType.Always;
				}
			}
		}

		public class ClearMessageName : SchedulerBase
		{
			private int m_fukidashiNo;

			public ClearMessageName(int fukidashiNo = -1)
			{
				m_fukidashiNo = fukidashiNo;
			}

			public ClearMessageName(string[] param)
				: this(int.Parse(param[0]))
			{
			}

			public override void Execute(DyEventScheduler es)
			{
				// A negative number clears the direct name on all bubbles.
				if (m_fukidashiNo < 0)
				{
					es.m_fukidashiManager.ClearDirectName();
				}
				else
				{
					es.m_fukidashiManager.ClearDirectName(m_fukidashiNo);
				}
			}

			public override eType GetSkipType
			{
				get
				{
					return eType.Always;
				}
			}
		}

		public class SetMessageArrow : SchedulerBase
		{
			private DyFukidashi.eArrow m_arrow;

			private int m_fukidashiNo;

			public SetMessageArrow(DyFukidashi.eArrow arrow, int fukidashiNo)
			{
				m_arrow = arrow;
				m_fukidashiNo = fukidashiNo;
			}

			public SetMessageArrow(string[] param)
				: this((DyFukidashi.eArrow)int.Parse(param[0]), int.Parse(param[1]))
			{
			}

			public override void Execute(DyEventScheduler es)
			{
				// There is no negative-number branch; m_fukidashiNo is passed to SetArrow
				// unchanged.
				es.m_fukidashiManager.SetArrow(m_arrow, m_fukidashiNo);
			}

			public override eType GetSkipType
			{
				get
				{
					return eType.Always;
				}
			}
		}

		public class SetMouthTimeBase : SchedulerBase
		{
			private float m_time;

			public SetMouthTimeBase(float time)
			{
				m_time = time;
			}

			public SetMouthTimeBase(string[] param)
				: this(float.Parse(param[0]))
			{
			}

			public override void Execute(DyEventScheduler es)
			{
				// Stores a scheduler-wide value. It stays in effect until another SetMouthTimeBase
				// replaces it.
				es.m_mouthBaseTime = m_time;
			}

			public override eType GetSkipType
			{
				get
				{
					return eType.Always;
				}
			}
		}

		public class SetMouth : SchedulerBaseWithPart
		{
			/// <summary>
			/// Protected so that SetMouthFromMessage can set it just before calling base.Execute.
			/// </summary>
			protected float m_time;

			protected string m_facialMotionName;

			public SetMouth(int part, string facialMotion, float time)
				: base(part)
			{
				m_facialMotionName = facialMotion;
				m_time = time;
			}

			public SetMouth(string[] param)
				: this(int.Parse(param[0]), param[1], float.Parse(param[2]))
			{
			}

			public override void Execute(DyEventScheduler es)
			{
				// Uses GetCharacterScript (DyPlayer), not the common script, because facial motion
				// is set on DyPlayer.
				DyPlayer characterScript = es.GetCharacterScript(m_part.Get());
				string motionName = es.GetMotionName(m_part.Get(), m_facialMotionName);
				characterScript.SetFacialMotion(motionName, m_time, true, 0f);
			}

			public override void Skip(DyEventScheduler es)
			{
				DyPlayer characterScript = es.GetCharacterScript(m_part.Get());
				string motionName = es.GetMotionName(m_part.Get(), m_facialMotionName);
				// Skip passes 0 where Execute passes m_time.
				characterScript.SetFacialMotion(motionName, 0f, true, 0f);
			}

			public override eType GetSkipType
			{
				get
				{
					return eType.Mouth;
				}
			}

			public override int GetTypeIndex
			{
				get
				{
					return m_part.Get();
				}
			}
		}

		/// <summary>
		/// Mouth animation whose time comes from message text instead of a fixed value. Skip is
		/// inherited and does no message lookup.
		/// </summary>
		public class SetMouthFromMessage : SetMouth
		{
			private string m_label;

			public SetMouthFromMessage(int part, string facialMotion, string label)
				: base(part, facialMotion, 0f)
			{
				m_label = label;
			}

			public SetMouthFromMessage(string[] param)
				: this(int.Parse(param[0]), param[1], param[2])
			{
			}

			public override void Execute(DyEventScheduler es)
			{
				string message;
				// An empty label reuses the last text shown by a message command.
				if (IsParamStringEmpty(ref m_label))
				{
					message = es.m_prevMessage;
				}
				else
				{
					int characterIndex = es.GetCharacterIndex(m_part.Get());
					// Looks the label up in the bank of the character's index, not bank 0.
					message = Singleton<MessageManager>.Instance.GetMessage(es.GetMessageBank(characterIndex), m_label);
				}
				// Overwrites the inherited time, so base.Execute animates for as long as
				// GetMouthTime says this message lasts.
				m_time = es.GetMouthTime(message);
				base.Execute(es);
			}
		}

		/// <summary>
		/// Drives the mouth from a voice channel. Execute ignores m_time, while the inherited Skip
		/// still uses SetFacialMotion with time 0.
		/// </summary>
		public class SetMouthFromVoice : SetMouth
		{
			private int m_channel;

			public SetMouthFromVoice(int part, string facialMotion, int channel)
				: base(part, facialMotion, 0f)
			{
				m_channel = channel;
			}

			public SetMouthFromVoice(string[] param)
				: this(int.Parse(param[0]), param[1], int.Parse(param[2]))
			{
			}

			public override void Execute(DyEventScheduler es)
			{
				DyPlayer characterScript = es.GetCharacterScript(m_part.Get());
				string motionName = es.GetMotionName(m_part.Get(), m_facialMotionName);
				characterScript.SetFacialMotionVoice(motionName, m_channel, true, 0f);
			}
		}

		public class SetFacial : SchedulerBaseWithPart
		{
			private FacialPresetType m_facialSet;

			public SetFacial(int part, FacialPresetType facial)
				: base(part)
			{
				m_facialSet = facial;
			}

			public SetFacial(string[] param)
				: this(int.Parse(param[0]), (FacialPresetType)int.Parse(param[1]))
			{
			}

			public override void Execute(DyEventScheduler es)
			{
				DyPlayer characterScript = es.GetCharacterScript(m_part.Get());
				// Sets a preset expression directly, without a timed motion.
				characterScript.Facial.SetFacialPreset(m_facialSet);
			}

			public override eType GetSkipType
			{
				get
				{
					return eType.Facial;
				}
			}

			public override int GetTypeIndex
			{
				get
				{
					return m_part.Get();
				}
			}
		}

		public class SetMotion : SchedulerBaseWithPart
		{
			private string m_motionName;

			private float m_mixTime;

			private bool m_isLoopRandom;

			public SetMotion(int part, string name, float mixTime, bool isLoopRandom)
				: base(part)
			{
				m_motionName = name;
				m_mixTime = mixTime;
				m_isLoopRandom = isLoopRandom;
			}

			public SetMotion(string[] param)
				: this(int.Parse(param[0]), param[1], float.Parse(param[2]), ParseBool(param[3]))
			{
			}

			public override void Execute(DyEventScheduler es)
			{
				string motionName = es.GetMotionName(m_part.Get(), m_motionName);
				DyPlayerBase characterCommonScript = es.GetCharacterCommonScript(m_part.Get());
				// GetMotionMixTime converts the per-command mix time before use, so the
				// scheduler's mix-time settings take effect here.
				float mixTime = es.GetMotionMixTime(m_mixTime);
				characterCommonScript.SetMotion(motionName, mixTime, m_isLoopRandom, 0f);
			}

			public override void Skip(DyEventScheduler es)
			{
				string motionName = es.GetMotionName(m_part.Get(), m_motionName);
				DyPlayerBase characterCommonScript = es.GetCharacterCommonScript(m_part.Get());
				// Skip first tries to jump to the loop motion tied to this once-motion name. Only
				// if that fails does it set the motion with 1 as the last argument, where Execute
				// passes 0.
				if (!characterCommonScript.SetLoopMotionFromOnceName(motionName, 0f, m_isLoopRandom, 0f))
				{
					characterCommonScript.SetMotion(motionName, 0f, m_isLoopRandom, 1f);
				}
			}

			public override eType GetSkipType
			{
				get
				{
					return eType.Motion;
				}
			}

			public override int GetTypeIndex
			{
				get
				{
					return m_part.Get();
				}
			}
		}

		public class SetFacialMotion : SchedulerBaseWithPart
		{
			private string m_motionName;

			private bool m_isLoopRandom;

			public SetFacialMotion(int part, string name, bool isLoopRandom)
				: base(part)
			{
				m_motionName = name;
				m_isLoopRandom = isLoopRandom;
			}

			public SetFacialMotion(string[] param)
				: this(int.Parse(param[0]), param[1], ParseBool(param[2]))
			{
			}

			/// <summary>
			/// normalizedTime 0 starts the facial motion; Skip passes 1 to place it at its end.
			/// </summary>
			private void DoExecute(DyEventScheduler es, float normalizedTime = 0f)
			{
				string motionName = es.GetMotionName(m_part.Get(), m_motionName);
				DyPlayer characterScript = es.GetCharacterScript(m_part.Get());
				characterScript.SetFacialMotion(motionName, 0f, m_isLoopRandom, normalizedTime);
			}

			public override void Execute(DyEventScheduler es)
			{
				DoExecute(es);
			}

			public override void Skip(DyEventScheduler es)
			{
				DoExecute(es, 1f);
			}

			public override eType GetSkipType
			{
				get
				{
					return eType.Facial;
				}
			}

			public override int GetTypeIndex
			{
				get
				{
					return m_part.Get();
				}
			}
		}

		public class ClearFacialMotion : SchedulerBaseWithPart
		{
			public ClearFacialMotion(int part)
				: base(part)
			{
			}

			public ClearFacialMotion(string[] param)
				: this(int.Parse(param[0]))
			{
			}

			public override void Execute(DyEventScheduler es)
			{
				DyPlayer characterScript = es.GetCharacterScript(m_part.Get());
				// Shares the Facial skip category and part index with SetFacial and
				// SetFacialMotion.
				characterScript.ClearFacialMotion();
			}

			public override eType GetSkipType
			{
				get
				{
					return eType.Facial;
				}
			}

			public override int GetTypeIndex
			{
				get
				{
					return m_part.Get();
				}
			}
		}

		public class SetDefaultMotionMixTime : SchedulerBase
		{
			private float m_mixTime;

			public SetDefaultMotionMixTime(float time)
			{
				m_mixTime = time;
			}

			public SetDefaultMotionMixTime(string[] param)
				: this(float.Parse(param[0]))
			{
			}

			public override void Execute(DyEventScheduler es)
			{
				// Scheduler-wide default mix time. It stays set until another
				// SetDefaultMotionMixTime runs.
				es.m_defaultMotionMixTime = m_mixTime;
			}

			public override eType GetSkipType
			{
				get
				{
					return eType.Always;
				}
			}
		}

		public class RegisterIdleMotion : SchedulerBaseWithPart
		{
			private string m_motionName;

			public RegisterIdleMotion(int part, string name)
				: base(part)
			{
				m_motionName = name;
			}

			public RegisterIdleMotion(string[] param)
				: this(int.Parse(param[0]), param[1])
			{
			}

			public override void Execute(DyEventScheduler es)
			{
				// A negative part registers the idle variation on every part from 0 to
				// GetPartCount() - 1, mapping the motion name for each part.
				if (m_part.Get() >= 0)
				{
					string motionName = es.GetMotionName(m_part.Get(), m_motionName);
					DyPlayerBase characterCommonScript = es.GetCharacterCommonScript(m_part.Get());
					characterCommonScript.RegisterIdleVariationMotionName(motionName);
				}
				else
				{
					for (int i = 0; i < es.GetPartCount(); i++)
					{
						string motionName2 = es.GetMotionName(i, m_motionName);
						DyPlayerBase characterCommonScript2 = es.GetCharacterCommonScript(i);
						characterCommonScript2.RegisterIdleVariationMotionName(motionName2);
					}
				}
			}

			public override eType GetSkipType
			{
				get
				{
					return eType.Always;
				}
			}
		}

		public class StartIdleMotion : SchedulerBaseWithPart
		{
			private float m_startTime;

			private float m_mixTime;

			public StartIdleMotion(int part, float startTime, float mixTime)
				: base(part)
			{
				m_startTime = startTime;
				m_mixTime = mixTime;
			}

			public StartIdleMotion(string[] param)
				: this(int.Parse(param[0]), float.Parse(param[1]), float.Parse(param[2]))
			{
			}

			private void DoExecute(DyEventScheduler es, float startTime)
			{
				float mixTime = es.GetMotionMixTime(m_mixTime);
				// The same negative-part rule as RegisterIdleMotion, applied to every part.
				if (m_part.Get() >= 0)
				{
					DyPlayerBase characterCommonScript = es.GetCharacterCommonScript(m_part.Get());
					characterCommonScript.StartIdleVariation(startTime, mixTime);
				}
				else
				{
					for (int i = 0; i < es.GetPartCount(); i++)
					{
						DyPlayerBase characterCommonScript2 = es.GetCharacterCommonScript(i);
						characterCommonScript2.StartIdleVariation(startTime, mixTime);
					}
				}
			}

			public override void Execute(DyEventScheduler es)
			{
				// The start time also goes through GetMotionMixTime, the same conversion as the
				// mix time. Skip bypasses it and starts at 0.
				float startTime = es.GetMotionMixTime(m_startTime);
				DoExecute(es, startTime);
			}

			public override void Skip(DyEventScheduler es)
			{
				DoExecute(es, 0f);
			}

			public override eType GetSkipType
			{
				get
				{
					return eType.Motion;
				}
			}

			public override int GetTypeIndex
			{
				get
				{
					return m_part.Get();
				}
			}
		}

		/// <summary>
		/// Places a character at a scene point, detaches it from any camera node and sets its
		/// motion. Execute and Skip have the same effect.
		/// </summary>
		public class SetPositionContinue : SchedulerBaseWithPart
		{
			private int m_point;

			private string m_motionName;

			private float m_mixTime;

			private bool m_isLoopRandom;

			public SetPositionContinue(int part, int point, string motionName, float mixTime, bool isLoopRandom)
				: base(part)
			{
				m_point = point;
				m_motionName = motionName;
				m_mixTime = mixTime;
				m_isLoopRandom = isLoopRandom;
			}

			public SetPositionContinue(string[] param)
				: this(int.Parse(param[0]), int.Parse(param[1]), param[2], float.Parse(param[3]), ParseBool(param[4]))
			{
			}

			public override IEnumerator ExecuteCoroutine(DyEventScheduler es)
			{
				// The coroutine runs the whole placement in its first step and yields nothing, so
				// it finishes at once.
				Skip(es);
				yield break;
			}

			public override void Skip(DyEventScheduler es)
			{
				Transform point = es.GetPoint(m_point);
				DyPlayerBase characterCommonScript = es.GetCharacterCommonScript(m_part.Get());
				characterCommonScript.SetActive(true);
				characterCommonScript.Locate(point);
				// Clears any camera-node binding for this transform; otherwise a camera motion
				// could keep moving the character away from the point.
				es.m_cameraNullCopy.ClearDestTransform(characterCommonScript.Trans);
				string motionName = es.GetMotionName(m_part.Get(), m_motionName);
				characterCommonScript.SetMotion(motionName, m_mixTime, m_isLoopRandom, 0f);
			}

			public override bool IsCoroutine
			{
				get
				{
					return true;
				}
			}

			public override bool Initialize(DyEventScheduler es)
			{
				// Raises the flag before deferring to the base Initialize, whose result is
				// returned unchanged.
				es.m_isSetPosition = true;
				return base.Initialize(es);
			}

			public override eType GetSkipType
			{
				get
				{
					return eType.CharaPos;
				}
			}

			public override int GetTypeIndex
			{
				get
				{
					return m_part.Get();
				}
			}
		}

		public class SetPosition : SetPositionContinue
		{
			/// <summary>
			/// Fixes mix time at 0 and loop randomization at false.
			/// </summary>
			public SetPosition(int part, int point, string motionName)
				: base(part, point, motionName, 0f, false)
			{
			}

			public SetPosition(string[] param)
				: this(int.Parse(param[0]), int.Parse(param[1]), param[2])
			{
			}
		}

		public class HideCharacter : SchedulerBaseWithPart
		{
			public HideCharacter(int part)
				: base(part)
			{
			}

			public HideCharacter(string[] param)
				: this(int.Parse(param[0]))
			{
			}

			public override void Execute(DyEventScheduler es)
			{
				DyPlayerBase characterCommonScript = es.GetCharacterCommonScript(m_part.Get());
				// Unbinds the transform from camera nodes before deactivating, so no node keeps
				// driving a hidden character.
				es.m_cameraNullCopy.ClearDestTransform(characterCommonScript.Trans);
				characterCommonScript.SetActive(false);
			}

			public override eType GetSkipType
			{
				get
				{
					return eType.CharaPos;
				}
			}

			public override int GetTypeIndex
			{
				get
				{
					return m_part.Get();
				}
			}
		}

		public partial class SetMove : SchedulerBaseWithPart
		{
			private int[] m_pointList;

			private float m_moveSpeed;

			private float m_rollSpeed;
		}
	}
}
