/*
 * Child node of the transmit tree that keeps an inspector-assigned reference to its root object,
 * typed as the root class.
 */
namespace LandeLor.Game.Dy
{
	using UnityEngine;
	using LanbeTix.Gfx;

	/// <summary>
	/// 親からメソッドを受ける為の基底クラス
	/// </summary>
	public class TransmitParts<RootType> : TransmitObject
		where RootType : TransmitObject
	{
		/// <summary>
		/// UI資源を管理する親
		/// </summary>
		public RootType root
		{
			get
			{
				return m_root;
			}
		}
		#region protected fields
		[SerializeField]
		protected RootType m_root;
		#endregion

	}
}
