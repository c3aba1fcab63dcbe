/*
 * Shorthand Emit overloads that all call the five-argument Emit with false as the last argument;
 * the position-only form passes angle 0 with useZdegree false.
 */
using UnityEngine;

namespace LandeLor.Game.Sh
{
	public partial class ShFxController
	{
		/// <summary>
		/// エフェクトの発生(数の制限なし). zDegree を渡した時はその角度で回す.
		/// </summary>
		public ShFxObject Emit(ShFxObject prefab, Vector3 position)
		{
			return Emit(prefab, position, 0.0f, false, false);
		}

		public ShFxObject Emit(ShFxObject prefab, Vector3 position, float zDegree)
		{
			return Emit(prefab, position, zDegree, true, false);
		}

		public ShFxObject Emit(ShFxObject prefab, Vector3 position, float zDegree, bool useZdegree)
		{
			return Emit(prefab, position, zDegree, useZdegree, false);
		}
	}
}
