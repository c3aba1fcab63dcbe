/*
 * A Layout variant built by passing true to the base Layout constructor.
 */
using UnityEngine;

namespace LanbeTix.Gfx
{
	public class SubLayout : Layout
	{
		public SubLayout() : base(true)
		{
		}
	}
}
