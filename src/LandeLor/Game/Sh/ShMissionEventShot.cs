/*
 * Describes one shot pattern parsed from a comma-separated "shot" attribute: bullet type with a
 * homing flag, aiming method, interval, count and optional start time. A missing attribute gives
 * null, a single value gives a fixed default, and otherwise the parts are parsed in order. The
 * offset is left at zero here and set separately by the caller.
 */
using System.Xml;

using UnityEngine;


namespace LandeLor.Game.Sh
{
	// ショット情報.
	public class ShMissionWaveShotInfo
	{
		/// <summary>
		/// Stored as a plain int in shotMethod, so values outside this enum are kept unchanged.
		/// </summary>
		public enum Method
		{
			/// <summary>前方固定</summary>
			Front = 0,
			/// <summary>3Way</summary>
			Three_Way = 1,
			/// <summary>ランダム</summary>
			Random = 2,
			/// <summary>HP高優先+C</summary>
			LifeGreater_C = 3,
			/// <summary>HP高優先</summary>
			LifeGreater = 4,
			/// <summary>HP低優先+C</summary>
			LifeLess_C = 5,
			/// <summary>HP低優先</summary>
			LifeLess = 6,
			/// <summary>隊列高優先</summary>
			FormHigh = 7,
			/// <summary>隊列低優先</summary>
			FormLow = 8,
		}

		// 弾.
		public const int BULLET_NORMAL = 0;
		public const int BULLET_FIREBALL = 1;
		public const int BULLET_BREAKABLE = 2;

		public ShMissionWaveShotInfo()
		{
			offset = Vector3.zero;
		}

		public int bulletType { get; private set; }
		public int shotMethod { get; private set; }
		public float startTime { get; private set; }
		public float span { get; private set; }
		public int count { get; private set; }
		public bool isHoming { get; private set; }
		public Vector3 offset { get; set; }

		public static ShMissionWaveShotInfo Create(XmlReader reader)
		{
			ShMissionWaveShotInfo info = null;

			string str = LanbeTix.XmlUtil.GetStringAttribute(reader, "shot", null);
			if (null == str)
			{
				return info;
			}

			string[] splits = str.Split(',');
			// A single value is not read at all and gives bullet type 1, method 0, start 0, span 1
			// and count 3.
			if (1 == splits.Length)
			{
				info = Create(1, 0, 0f, 1f, 3);
			}
			else
			{
				info = Create(splits);
			}
			return info;
		}

		public static ShMissionWaveShotInfo Create(int bt, int me, float st, float sp, int ct)
		{
			return new ShMissionWaveShotInfo()
			{
				bulletType = bt,
				shotMethod = me,
				startTime = st,
				span = sp,
				count = ct,
			};
		}

		/// <summary>
		/// The part order is bullet, method, span, count, then an optional start time; with fewer
		/// than four parts every field stays at its default.
		/// </summary>
		public static ShMissionWaveShotInfo Create(string[] splits)
		{
			ShMissionWaveShotInfo ret = new ShMissionWaveShotInfo();

			if (4 > splits.Length)
			{
				return ret;
			}

			int value = 0;

			int.TryParse(splits[0], out value);

			// 数字が90以上なら、追尾タイプ.
			ret.isHoming = (((value / 90) == 1) ? true : false);

			// 90を超えないように.
			ret.bulletType = value % 90;

			int.TryParse(splits[1], out value);
			ret.shotMethod = value;

			float fvalue = 0f;
			float.TryParse(splits[2], out fvalue);
			ret.span = fvalue;
			int.TryParse(splits[3], out value);
			ret.count = value;

			if (5 <= splits.Length)
			{
				float.TryParse(splits[4], out fvalue);
				ret.startTime = fvalue;
			}
			return ret;
		}
	}
}
