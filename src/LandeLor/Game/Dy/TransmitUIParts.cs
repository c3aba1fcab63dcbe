/*
 * Transmit part that also exposes an inspector-assigned uGUI Graphic, typed to its root like other
 * parts.
 */
namespace LandeLor.Game.Dy
{
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// uGUIの部品を管理する為の基底クラス
	/// </summary>
	public class TransmitUIParts<RootType> : TransmitParts<RootType> 
		where RootType : TransmitObject
	{
		public Graphic uiComponent
		{
			get
			{
				return m_uiComponent;
			}
		}

		#region protected fields
		[SerializeField]
		protected Graphic m_uiComponent;
		#endregion

	}
}
