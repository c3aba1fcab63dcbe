using UnityEngine;

namespace LanbeTix
{
	/// <summary>Helpers for animators.</summary>
	public static class AnimatorExtension
	{
		/// <summary>Whether the layer has a state of that name.</summary>
		public static bool HasState(this Animator animator, int layer, string stateName)
		{
			return animator.HasState(layer, Animator.StringToHash(stateName));
		}

		/// <summary>Plays the layer's current state again from the normalized time.</summary>
		public static void PlayCurrent(this Animator animator, int layer, float normalizedTime = 0f)
		{
			AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(layer);
			animator.Play(info.shortNameHash, layer, normalizedTime);
		}

		/// <summary>Plays the state from a random point of its cycle (so several models do not move in step).</summary>
		public static void PlayRandomTime(this Animator animator, string stateName, int layer)
		{
			animator.Play(stateName, layer, Random.value);
		}

		/// <summary>Cross-fades to the state over the time (normalized), entering it at a random point of its cycle.</summary>
		public static void CrossFadeRandomTime(this Animator animator, string stateName, float transitionDuration, int layer)
		{
			animator.CrossFade(stateName, transitionDuration, layer, Random.value);
		}
	}
}
