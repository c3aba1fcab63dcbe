/*
 * Draws an integer with one image per digit by swapping each image's UV rectangle from a texture
 * atlas. RegistUVs builds a set of ten digit rectangles from a name format and stores it under an
 * integer key. SetNumber splits the value, caps it when it has more digits than there are images,
 * and fills the images from the least significant digit. It shows or hides comma images, then
 * plays a sibling animation named from the digit count. InitializeFromLayout must run first
 * because it sets the UV source and the views used here.
 */
namespace LandeLor.Game.Dy
{
	public class ManualNumberDigit : LanbeTix.Gfx.LayoutUGUIScriptBase
	{
		/// <summary>
		/// Initial key; the inspector format is registered under it during InitializeFromLayout.
		/// </summary>
		public const int DEFAULT_UV_KEY = -9999;

		[UnityEngine.SerializeField]
		private LanbeTix.Gfx.RawImageEx[] m_numberImageList;

		[UnityEngine.SerializeField]
		private LanbeTix.Gfx.RawImageEx[] m_commaImageList;

		[UnityEngine.SerializeField]
		private string m_textureNameFormat = string.Empty;

		[UnityEngine.SerializeField]
		protected string m_animationNameFormat = string.Empty;

		/// <summary>
		/// Maps a UV key to ten rectangles indexed by digit value 0 through 9.
		/// </summary>
		private System.Collections.Generic.Dictionary<int, UnityEngine.Rect[]> m_uvDic = new System.Collections.Generic.Dictionary<int, UnityEngine.Rect[]>();

		[UnityEngine.SerializeField]
		private System.Collections.Generic.List<string> m_paramList;

		private LanbeTix.Gfx.TexUVListManager m_texMgr;

		private System.Collections.Generic.List<int> m_digit = new System.Collections.Generic.List<int>(16);

		protected System.Text.StringBuilder m_label = new System.Text.StringBuilder(10);

		protected LanbeTix.Gfx.AbsoluteLayout m_absLyt;

		private LanbeTix.Gfx.ViewBase m_parentView;

		private int m_crntUVKey = -9999;

		public string[] ParamList
		{
			get
			{
				return m_paramList.ToArray();
			}
		}

		/// <summary>
		/// GetParentRuntime is expected to find a runtime, since its result is used without a
		/// check. With no texture format the parent view is hidden and no UVs are registered.
		/// </summary>
		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			m_texMgr = uvMan;
			UnityEngine.RectTransform rectTransform = base.transform as UnityEngine.RectTransform;
			LanbeTix.Gfx.LayoutUGUIRuntime parentRuntime = LanbeTix.Gfx.LayoutUGUIUtility.GetParentRuntime(rectTransform);
			m_absLyt = (parentRuntime.FindViewBase(rectTransform) as LanbeTix.Gfx.AbsoluteLayout);
			m_parentView = parentRuntime.FindViewBase(rectTransform.parent as UnityEngine.RectTransform);
			if (!string.IsNullOrEmpty(m_textureNameFormat))
			{
				RegistUVs(crntUVKey, m_textureNameFormat);
				SetNumber(0);
			}
			else
			{
				visible = false;
			}
			return true;
		}

		public int crntUVKey
		{
			get
			{
				return m_crntUVKey;
			}
		}

		/// <summary>
		/// Visibility lives on the parent view, and reads as false when there is none.
		/// </summary>
		public bool visible
		{
			get
			{
				return (m_parentView != null) ? m_parentView.enabled : false;
			}
			set
			{
				if (m_parentView != null)
				{
					m_parentView.enabled = value;
				}
			}
		}

		public bool GetEnable()
		{
			return visible;
		}

		public void SetEnable(bool isEnable)
		{
			visible = isEnable;
		}

		/// <summary>
		/// The format receives the digit as its first argument, giving one atlas name per digit 0
		/// through 9. Names not found in the atlas get an empty rectangle. A duplicate key or empty
		/// format returns false and keeps the existing set.
		/// </summary>
		public bool RegistUVs(int _key, string _format)
		{
			if (string.IsNullOrEmpty(_format))
			{
				return false;
			}
			if (m_uvDic.ContainsKey(_key))
			{
				return false;
			}
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(_format.Length + 8);
			UnityEngine.Rect[] uvRects = new UnityEngine.Rect[10];
			for (int i = 0; i < uvRects.Length; i++)
			{
				stringBuilder.Clear();
				stringBuilder.AppendFormat(_format, i);
				LanbeTix.Gfx.TexUVData uvData = m_texMgr.GetUVData(stringBuilder.ToString());
				if (uvData != null)
				{
					uvRects[i] = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect(uvData);
				}
				else
				{
					uvRects[i] = default(UnityEngine.Rect);
				}
			}
			m_uvDic.Add(_key, uvRects);
			return true;
		}

		public virtual void SetNumber(int _value, bool _fill_zero = false, bool enableAnim = true)
		{
			SetNumber(crntUVKey, _value, _fill_zero, enableAnim);
		}

		/// <param name="enableAnim">false のとき桁数のアニメーションを再生しない</param>
		public virtual void SetNumber(int _uvKey, int _value, bool _fill_zero = false, bool enableAnim = true)
		{
			m_crntUVKey = _uvKey;
			// Only the count of digits in m_digit is used below, to detect overflow and to name
			// the animation.
			LanbeTix.Utility.SepalateDigit(_value, m_digit);
			bool isOverflow = false;
			if (m_numberImageList.Length < m_digit.Count)
			{
				isOverflow = true;
				// Caps at the largest value the images can show; with 3 images, 12345 becomes 10^3
				// - 1 = 999.
				_value = (int)UnityEngine.Mathf.Pow(10f, (float)m_numberImageList.Length) - 1;
			}
			int digitCount = SetNumberDigit(m_crntUVKey, _value, _fill_zero);
			if (m_absLyt != null && enableAnim)
			{
				// On overflow the animations for the image count and for one more than it are
				// started in turn.
				if (isOverflow)
				{
					m_label.Clear();
					m_label.AppendFormat(m_animationNameFormat, m_numberImageList.Length);
					m_absLyt.StartSiblingAnimGoStop(m_label.ToString(), m_label.ToString());
					m_label.Clear();
					m_label.AppendFormat(m_animationNameFormat, m_numberImageList.Length + 1);
					m_absLyt.StartSiblingAnimGoStop(m_label.ToString(), m_label.ToString());
				}
				else
				{
					// Zero fill shows every image, so the animation follows the image count;
					// otherwise it follows the digit count.
					int animDigit = (!_fill_zero) ? m_digit.Count : m_numberImageList.Length;
					m_label.Clear();
					m_label.AppendFormat(m_animationNameFormat, animDigit);
					m_absLyt.StartSiblingAnimGoStop(m_label.ToString(), m_label.ToString());
				}
			}
		}

		/// <summary>
		/// Image 0 holds the ones digit. An unregistered key leaves the images unchanged and
		/// returns 0; otherwise the result equals the image count. Without zero fill, an image is
		/// shown while digits remain, and image 0 is shown so that zero reads as 0. With 4 images,
		/// 205 gives 5, 0, 2 and a hidden fourth image.
		/// </summary>
		protected int SetNumberDigit(int _uvKey, int _value, bool _fill_zero)
		{
			int result = 0;
			if (m_uvDic.TryGetValue(_uvKey, out UnityEngine.Rect[] uvRects))
			{
				int rest = _value;
				for (int i = 0; i < m_numberImageList.Length; i++)
				{
					if (_fill_zero)
					{
						m_numberImageList[i].enabled = true;
					}
					else
					{
						m_numberImageList[i].enabled = (rest != 0 || i == 0);
					}
					m_numberImageList[i].uvRect = uvRects[rest % 10];
					// Comma j sits before image 3(j+1) and is shown only when a higher digit
					// remains, even with zero fill. With 6 images, 1234 shows comma 0 but 234
					// hides it.
					if (m_commaImageList != null && 0 < i && i % 3 == 0)
					{
						int commaIndex = i / 3 - 1;
						if (commaIndex < m_commaImageList.Length)
						{
							m_commaImageList[commaIndex].enabled = (rest != 0);
						}
					}
					rest /= 10;
					result++;
				}
			}
			return result;
		}
	}
}
