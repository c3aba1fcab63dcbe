/*
 * Keeps two wind-trail objects following their left and right anchor transforms every frame. It
 * also holds shared trail settings that UpdateParam copies into one trailer.
 */
using UnityEngine;

using LandeLor.Core;

namespace LandeLor.Game.Sh
{
    public class ShFxPlayerWindTrailer : MonoBehaviour
    {
		public Transform leftRoot;
		public Transform rightRoot;
		public WindLineTrailer trailerLeft;
		public WindLineTrailer trailerRight;

		public float length;
		public float startWidth;
		public float endWidth;
		public Color startColor;
		public Color endColor;
		public float span;
		public Vector3 wind;

		// Update is called once per frame
		void Update()
		{
			// Each side is skipped while its trailer or its anchor is unassigned.
			if (null != trailerLeft && null != leftRoot)
			{
				trailerLeft.transform.position = leftRoot.position;
			}
			if (null != trailerRight && null != rightRoot)
			{
				trailerRight.transform.position = rightRoot.position;
			}
		}

		private void UpdateParam(WindLineTrailer trailer)
		{
			if (null == trailer)
			{
				return;
			}
			// length becomes the trailer's time value.
			trailer.time = length;
			trailer.startColor = startColor;
			trailer.endColor = endColor;
			trailer.startWidth = startWidth;
			trailer.endWidth = endWidth;
			trailer.span = span;
			trailer.wind = wind;
		}

    }
}
