/*
 * Broadcasts a named event down a tree of objects, depth first. Each node first looks for one of
 * its inspector-assigned events whose persistent method name matches, then passes the event on to
 * every child in its parts list. The view for its RectTransform is looked up through the assigned
 * layout runtime on first access and cached.
 */
namespace LandeLor.Game.Dy
{
	using System.Collections.Generic;
	using UnityEngine;
	using LanbeTix.Gfx;

	/// <summary>
	/// 子供総出のリソース管理用オブジェクト
	/// </summary>
	public class TransmitObject : LayoutUGUIScriptBase
	{
		#region public methods
		public LayoutUGUIRuntime layoutRuntime
		{
			get
			{
				return m_layoutRuntime;
			}
		}
		public virtual ViewBase view
		{
			get
			{
				// Without a runtime the view stays null, and the lookup is retried on every
				// access.
				if (m_view == null && this.layoutRuntime != null)
				{
					m_view = this.layoutRuntime.FindViewBase(this.transform as RectTransform);
				}
				return m_view;
			}
		}	

		public void TransmitEvent(string method)
		{
			this.CallMethod(method, null);
			for(int index = 0; index < m_partsList.Count; ++index)
			{
				m_partsList[index].TransmitEvent(method);
			}
		}
		public void TransmitEvent(string method, object param)
		{
			// Even a null param is wrapped, so a matching one-argument event still fires and
			// receives null.
			object[] param_ = {param};
			this.CallMethod(method, param_);
			for (int index = 0; index < m_partsList.Count; ++index)
			{
				m_partsList[index].TransmitEvent(method, param);
			}
		}

		/// <summary>
		/// メソッドを実行する
		/// </summary>
		/// <param name="methodName">メソッド名</param>
		/// <param name="parameters">引数</param>
		protected void CallMethod(string methodName, object[] parameters)
		{
			if (methodName == null)
			{
				return;
			}

			//----------------
			// 引数なし用
			//----------------
			if(m_methodZeroList != null)
			{
				int count = m_methodZeroList.Count;
				for (int index = 0; index < count; ++index)
				{
					// Only the first persistent listener's name is compared, and the first match
					// ends the search, so a name present in both lists fires only the
					// zero-argument event.
					if (m_methodZeroList[index].GetPersistentMethodName(0).Equals(methodName))
					{
						m_methodZeroList[index].Invoke();
						return;
					}
				}
			}

			//----------------
			// 引数あり用
			//----------------
			if (m_methodOneList != null)
			{
				int count = m_methodOneList.Count;
				for (int index = 0; index < count; ++index)
				{
					if (m_methodOneList[index].GetPersistentMethodName(0).Equals(methodName))
					{
						if(parameters != null && 0 < parameters.Length)
						{
							m_methodOneList[index].Invoke(parameters[0]);
						}
						else
						{
							// Reached when the no-argument overload names a one-argument event,
							// and nothing is invoked in that case.
							Debug.LogWarning("parameter is invalid.");
						}
						return;
					}
				}
			}
		}
		#endregion

		#region private proterties
		[SerializeField]
		private LayoutUGUIRuntime m_layoutRuntime;
		[SerializeField]
		private List<TransmitEventZero> m_methodZeroList;
		[SerializeField]
		private List<TransmitEventOne> m_methodOneList;
		[SerializeField]
		private List<TransmitObject> m_partsList = new List<TransmitObject>();
		#endregion

		#region protected fields
		protected ViewBase m_view;
		#endregion

		#region MonoBehaviour methods
		protected virtual void Awake()
		{
		}

		protected virtual void Start()
		{
		}

		protected virtual void OnDestroy()
		{
		}
		#endregion
	}
}
