// Stand-in for UnityEngine.AnimationClip, RuntimeAnimatorController, StateMachineBehaviour, AnimatorStateInfo,
// AnimatorClipInfo and AnimatorCullingMode (Unity engine). A controller is a list of clips, one state per clip
// (named as the clip), and the state machine behaviours of its layers; a host builds one with
// RuntimeAnimatorController.Create. No curve is kept or sampled.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>An animation: its name, length and whether it loops (a host sets them; Unity reads them from the asset).</summary>
	public sealed class AnimationClip : Object
	{
		public AnimationClip()
		{
		}

		/// <summary>Length in seconds.</summary>
		public float length { get; set; } = 1f;

		/// <summary>Whether the state playing this clip starts over at its end.</summary>
		public bool isLooping { get; set; }

		public WrapMode wrapMode { get; set; }
	}

	/// <summary>The state machine an Animator runs: one state per clip, and the behaviours on its layers.</summary>
	public class RuntimeAnimatorController : Object
	{
		internal AnimationClip[] m_clips = new AnimationClip[0];
		internal StateMachineBehaviour[] m_behaviours = new StateMachineBehaviour[0];

		protected RuntimeAnimatorController()
		{
		}

		/// <summary>
		/// Host: a controller with a state for each clip (named as the clip) and the given behaviours on its layers;
		/// each Animator that uses it gets its own copy of each behaviour.
		/// </summary>
		public static RuntimeAnimatorController Create(string name, AnimationClip[] clips, params StateMachineBehaviour[] behaviours)
		{
			RuntimeAnimatorController controller = new RuntimeAnimatorController();
			controller.name = name;
			controller.m_clips = clips != null ? (AnimationClip[])clips.Clone() : new AnimationClip[0];
			controller.m_behaviours = behaviours != null ? (StateMachineBehaviour[])behaviours.Clone() : new StateMachineBehaviour[0];
			return controller;
		}

		/// <summary>The clips of the controller's states.</summary>
		public AnimationClip[] animationClips
		{
			get { return (AnimationClip[])m_clips.Clone(); }
		}

		/// <summary>The clip of the state with this name hash (short name, or full path "Base Layer.Name"); null if none.</summary>
		internal AnimationClip FindClip(int stateHash)
		{
			foreach (AnimationClip clip in m_clips)
			{
				if (clip != null && (Animator.StringToHash(clip.name) == stateHash || Animator.StringToHash("Base Layer." + clip.name) == stateHash))
				{
					return clip;
				}
			}
			return null;
		}
	}

	/// <summary>A script on a state machine: told when a state is entered, updated and left.</summary>
	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}
	}

	/// <summary>What a layer of an Animator is playing.</summary>
	public struct AnimatorStateInfo
	{
		int m_shortNameHash;
		float m_normalizedTime;
		float m_length;
		float m_speed;
		bool m_loop;

		internal AnimatorStateInfo(int shortNameHash, float normalizedTime, float length, float speed, bool loop)
		{
			m_shortNameHash = shortNameHash;
			m_normalizedTime = normalizedTime;
			m_length = length;
			m_speed = speed;
			m_loop = loop;
		}

		/// <summary>The hash of the state's name.</summary>
		public int shortNameHash
		{
			get { return m_shortNameHash; }
		}

		/// <summary>Time played over the state's length: 1 at the end of the first play, 2 after a second loop ...</summary>
		public float normalizedTime
		{
			get { return m_normalizedTime; }
		}

		/// <summary>Length of the state in seconds.</summary>
		public float length
		{
			get { return m_length; }
		}

		/// <summary>The state's own speed (1 here; the Animator's speed is apart).</summary>
		public float speed
		{
			get { return m_speed; }
		}

		public bool loop
		{
			get { return m_loop; }
		}
	}

	/// <summary>A clip an Animator layer plays and its weight in the blend.</summary>
	public struct AnimatorClipInfo
	{
		AnimationClip m_clip;
		float m_weight;

		internal AnimatorClipInfo(AnimationClip clip, float weight)
		{
			m_clip = clip;
			m_weight = weight;
		}

		public AnimationClip clip
		{
			get { return m_clip; }
		}

		public float weight
		{
			get { return m_weight; }
		}
	}

	/// <summary>Whether an Animator animates while not seen.</summary>
	public enum AnimatorCullingMode
	{
		AlwaysAnimate = 0,
		CullUpdateTransforms = 1,
		CullCompletely = 2,
	}
}
