using UnityEngine;
using UnityEngine.UI;

namespace LandeLor.Game.Sh
{
	/// <summary>
	/// カットシーン字幕
	/// </summary>
	/// <remarks>
	/// １シーン分
	/// </remarks>
	public class ShUICutSceneCaption : MonoBehaviour
	{
		[SerializeField]
		Text			m_Text;			//	字幕テキスト

		public void SetText( string txt)
		{
			// Does nothing when no Text is assigned in the inspector, instead of throwing.
			if( null == m_Text )
			{
				return;
			}
			
			m_Text.text = txt;
		}
	}

}
