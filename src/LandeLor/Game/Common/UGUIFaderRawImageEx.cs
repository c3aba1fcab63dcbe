/*
 * Adapts a RawImageEx to the IImage interface so the UGUIFader base can fade it, with color and
 * enabled passing straight through to the component.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTix.Gfx;
using LanbeTix.uGUI;

namespace LandeLor.Game.Common
{
	public class UGUIFaderRawImageEx : UGUIFader
	{
		protected override IImage GetImageComponent()
		{
			// A new wrapper is built on each call and holds only the component reference.
			var image = GetComponent<RawImageEx>();
			var ret = new RawImageExInner(image);
			return ret;
		}

		class RawImageExInner : IImage
		{
			private RawImageEx mImage;

			public RawImageExInner(RawImageEx image)
			{
				mImage = image;
			}

			public Color color
			{
				get
				{
					return mImage.color;
				}
				set
				{
					mImage.color = value;
				}
			}

			public bool enabled
			{
				get
				{
					return mImage.enabled;
				}
				set
				{
					mImage.enabled = value;
				}
			}
		}
	}
}
