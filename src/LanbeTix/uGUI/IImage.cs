using UnityEngine;

namespace LanbeTix.uGUI
{
	/// <summary>
	/// UGUIFader が色を変える画像
	/// </summary>
	public interface IImage
	{
		Color color { get; set; }
		bool enabled { get; set; }
	}
}
