/*
 * Holds inspector references to a character's body animator and eye controller.
 */
using UnityEngine;

namespace LandeLor.Game.Common
{
	public class EventCharacterModel : MonoBehaviour {

		public Animator bodyAnimator;
		public SingleEyeController eyeController;
	}
}
