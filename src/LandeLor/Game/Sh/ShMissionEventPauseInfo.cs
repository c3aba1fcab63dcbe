/*
 * Builds a pause window from two or three split strings: start time, length, and an optional
 * speed, with the end time computed from the first two.
 */
using UnityEngine;


namespace LandeLor.Game.Sh
{
	// ポーズ情報.
	public class ShMissionWavePauseInfo
	{
		public ShMissionWavePauseInfo()
		{
		}

		public float startTime { get; private set; }
		public float endTime { get; private set; }
		public float span { get; private set; }
		public float speed { get; private set; }

		public static ShMissionWavePauseInfo Create(string[] splits)
		{
			// Any other count of parts returns null instead of an object.
			switch (splits.Length)
			{
				case 2:
				case 3:
					break;
				default:
					return null;
			}

			ShMissionWavePauseInfo ret = new ShMissionWavePauseInfo();

			float time = 0f;
			// A part that fails to parse becomes 0, because TryParse writes 0 on failure.
			float.TryParse(splits[0], out time);
			ret.startTime = time;

			float.TryParse(splits[1], out time);
			ret.span = time;
			// For parts "1.5" and "2" this gives start 1.5, span 2 and end 3.5, with speed 0.
			ret.endTime = ret.startTime + ret.span;

			if (splits.Length == 3)
			{
				float.TryParse(splits[2], out time);
				ret.speed = time;
			}
			else
			{
				ret.speed = 0f;
			}

			return ret;
		}
	}
}
