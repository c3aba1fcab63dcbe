// Stand-in for UnityEngine.EventSystems.BaseRaycaster (Unity engine UI): what finds the objects under a pointer.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	/// <summary>
	/// A raycaster registers itself while enabled; EventSystem.RaycastAll asks every registered one.
	/// </summary>
	public abstract class BaseRaycaster : UIBehaviour
	{
		internal static readonly List<BaseRaycaster> s_Raycasters = new List<BaseRaycaster>();

		/// <summary>Adds the objects under the pointer to resultAppendList.</summary>
		public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

		/// <summary>The camera the raycaster sees through (null for an overlay canvas).</summary>
		public abstract Camera eventCamera { get; }

		/// <summary>Sorts this raycaster's hits before those of raycasters with a lower value.</summary>
		public virtual int sortOrderPriority
		{
			get { return int.MinValue; }
		}

		/// <summary>Sorts this raycaster's hits before those of raycasters with a lower value, after sortOrderPriority.</summary>
		public virtual int renderOrderPriority
		{
			get { return int.MinValue; }
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (!s_Raycasters.Contains(this))
			{
				s_Raycasters.Add(this);
			}
		}

		protected override void OnDisable()
		{
			s_Raycasters.Remove(this);
			base.OnDisable();
		}

		public override string ToString()
		{
			return "Name: " + gameObject + "\neventCamera: " + eventCamera + "\nsortOrderPriority: " + sortOrderPriority
				+ "\nrenderOrderPriority: " + renderOrderPriority;
		}
	}
}
