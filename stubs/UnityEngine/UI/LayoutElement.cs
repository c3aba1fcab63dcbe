// Stand-in for UnityEngine.UI.LayoutElement (Unity engine UI): the sizes an element asks of its layout group.
namespace UnityEngine.UI
{
	/// <summary>Minimum sizes for layout (-1: not set).</summary>
	[RequireComponent(typeof(RectTransform))]
	public class LayoutElement : EventSystems.UIBehaviour
	{
		[SerializeField]
		float m_MinWidth = -1f;

		[SerializeField]
		float m_MinHeight = -1f;

		protected LayoutElement()
		{
		}

		public virtual float minWidth
		{
			get { return m_MinWidth; }
			set { m_MinWidth = value; }
		}

		public virtual float minHeight
		{
			get { return m_MinHeight; }
			set { m_MinHeight = value; }
		}
	}
}
