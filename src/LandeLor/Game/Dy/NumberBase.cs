/*
 * Displays an integer as a row of digit images whose textures come from a UV atlas, and plays a
 * layout animation chosen by how many digits are shown. InitializeFromLayout must run first. It
 * formats the texture name with each digit 0–9 to cache one UV rect per digit, then takes the
 * digit capacity from the number of animation labels on the owning absolute layout. SetNumber
 * stores the number, splits it into digits and clamps it to all nines when it has too many digits.
 * It then plays the "{n}keta" animation and assigns a texture to each visible image.
 */
namespace LandeLor.Game.Dy
{
	using System.Collections.Generic;
	using UnityEngine;
	using System.Text;
	using LanbeTix;
	using LanbeTix.Gfx;

	public class NumberBase : LayoutUGUIScriptBase
	{
		public int Number { get { return m_number; } }

		public string[] ParamList { get { return m_paramList; } }

		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, TexUVListManager uvMan)
		{
			StringBuilder numTexBuilder = new StringBuilder(m_texFormat.Length + 8);
			m_numberRect = new Rect[10];
			for(int i = 0 ; i < 10 ; ++i)
			{
				numTexBuilder.Clear();
				numTexBuilder.AppendFormat(m_texFormat, i);
				var texUVData = uvMan.GetUVData(numTexBuilder.ToString());
				m_numberRect[i] = LayoutUGUIUtility.MakeUnityUVRect(texUVData);
			}

			RectTransform rectTransform = transform as RectTransform;
			var runtime = LayoutUGUIUtility.GetParentRuntime(rectTransform);
			var viewBase = runtime.FindViewBase(rectTransform);
			m_abs = viewBase as AbsoluteLayout;
			m_digitMax = m_abs.FrameAnimation.LabelDic.Count;

			return true;
		}

		public virtual void SetNumber(int number)
		{
			m_number = number;

			Utility.SepalateDigit(m_number, m_digit);

			bool isOver = false;
			if(m_digitMax < m_digit.Count)
			{
				isOver = true;
				// For example, with a capacity of 3, the number 12345 is shown as 999, and the
				// label uses the capacity plus one ("4keta") to mark the overflow.
				number = (int)Mathf.Pow(10f, m_digitMax) - 1; 
				Utility.SepalateDigit(number, m_digit);
			}

			int viewMax = Mathf.Min(m_digit.Count, m_digitMax);

			m_label.Clear();
			m_label.AppendFormat("{0}keta", isOver ? m_digitMax + 1 : viewMax);
			m_abs.StartSiblingAnimGoStop(m_label.ToString());

			for (int i = 0; i < viewMax; ++i)
			{
				int number_ = m_digit[m_digit.Count - i - 1];
				m_numberImage[i].uvRect = m_numberRect[number_];
			}
		}

		[SerializeField]
		private RawImageEx[] m_numberImage;
		[SerializeField]
		private string m_texFormat;
		[SerializeField]
		private string[] m_paramList;

		private Rect[] m_numberRect;
		private AbsoluteLayout m_abs;
		private int m_digitMax;
		private int m_number;
		private List<int> m_digit = new List<int>(16);
		private StringBuilder m_label = new StringBuilder(10);
	}
}
