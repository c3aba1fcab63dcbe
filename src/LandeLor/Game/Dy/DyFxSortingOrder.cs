/*
 * Component with no members or behaviour of its own.
 */
using UnityEngine;

namespace LandeLor.Game.Dy
{
	public class DyFxSortingOrder : MonoBehaviour
	{
	}
}
