// Stand-in for UnityEngine.EventSystems.UIBehaviour (Unity engine UI): the base of every UI component.
namespace UnityEngine.EventSystems
{
	/// <summary>
	/// A MonoBehaviour whose lifecycle methods are virtual, so UI components and their subclasses can extend them.
	/// </summary>
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake()
		{
		}

		protected virtual void OnEnable()
		{
		}

		protected virtual void Start()
		{
		}

		protected virtual void OnDisable()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		/// <summary>True while the component is enabled on an active game object.</summary>
		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}

		/// <summary>True once the component has been destroyed.</summary>
		public bool IsDestroyed()
		{
			return this == null;
		}
	}
}
