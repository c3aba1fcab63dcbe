/*
 * Scales a GUIText's transform every frame from a target font size, and places it from pixel
 * coordinates turned into screen fractions. The setters pass text, visibility and colour straight
 * to the attached GUIText.
 */
using UnityEngine;

namespace LanbeTix
{
	[RequireComponent(typeof(GUIText))]
	public class GUITextBehaviour : MonoBehaviour
	{
		[SerializeField]
		private float fontSize;
		[SerializeField]
		private float fontImportSize = 32.0f;


		void Awake()
		{
		}


		void Update()
		{
			Vector3 scale;

			// A fontSize of zero or less gives unit scale.
			if (0.0f < this.fontSize)
			{
				// Example: with fontSize 16 and import size 32, s is 0.5. If AdjustScale.x is 2, x
				// becomes 1.0, and y is that value times ScreenAspect.
				float s = this.fontSize / this.fontImportSize;
				float x = s * SystemManager.AdjustScale.x;
				float y = x * SystemManager.ScreenAspect;
				scale = new Vector3(x, y, 1.0f);
			}
			else
			{
				scale = Vector3.one;
			}

			this.transform.localScale = scale;
		}



		public void SetText(string text)
		{
			this.GetComponent<GUIText>().text = text;
		}

		public void SetDisplay(bool display)
		{
			this.GetComponent<GUIText>().enabled = display;
		}

		public void SetColor(Color color)
		{
			this.GetComponent<GUIText>().material.color = color;
		}

		public void SetScreenPosition(Vector3 screenPosition)
		{
			// Pixels are divided by ScreenSize per axis, so 400 on an 800-wide screen gives 0.5.
			// The z value passes through unchanged.
			screenPosition.x = screenPosition.x / SystemManager.ScreenSize.x;
			screenPosition.y = screenPosition.y / SystemManager.ScreenSize.y;
			this.transform.position = screenPosition;
		}
	}
}
