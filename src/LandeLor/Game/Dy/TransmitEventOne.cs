/*
 * Serializable one-argument UnityEvent so object-taking callbacks can be set in the inspector.
 */
namespace LandeLor.Game.Dy
{
	using System;

	using UnityEngine.Events;

	[Serializable]
	public class TransmitEventOne : UnityEvent<object> { }
}
