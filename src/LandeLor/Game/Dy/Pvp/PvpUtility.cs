/*
 * Converts between degrees and radians by multiplying by π/180 or 180/π; for example, 180 degrees
 * gives about 3.14159.
 */
using UnityEngine;

using LanbeTix;
using LanbeTix.Gfx;
using LanbeTix.Scene;

using LandeLor.Core;
using LandeLor.Net;
using LandeLor.Game.Common;
using System;

namespace LandeLor.Game.Dy.Pvp
{
	/// <summary>
	/// ユーティリティ.
	/// </summary>
	public static class PvpUtility
	{
		/// <summary>
		/// DegからRad.
		/// </summary>
		public static float GetDeg2Rad(float _deg)
		{
			// π/180 is computed in double and cast to float before the multiply.
			return _deg * (float)(System.Math.PI / 180.0f);
		}

		/// <summary>
		/// RadからDeg.
		/// </summary>
		public static float GetRad2Deg(float _rad)
		{
			return _rad * (float)(180.0f / System.Math.PI);
		}
	}
}
