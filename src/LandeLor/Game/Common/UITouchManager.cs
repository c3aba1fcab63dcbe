/*
 * Each frame, raycasts the first touch through the current EventSystem and stores the hit objects
 * in one of three lists, for the latest began, moved and ended frames. It then passes the matching
 * list to every registered listener. The lists are reused, so their contents hold only until the
 * next frame of the same phase. IsClickHierarchy compares the began and ended lists to decide
 * whether a touch both started and finished inside a given hierarchy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using LandeLor.Game.Dy;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// UIのタッチイベントを管理するクラス。
	/// カメラコンポーネントが付いているオブジェクトのレイヤーが「UI」のオブジェクトをレイキャストで当たり判定します。
	/// </summary>
	public class UITouchManager
		: LanbeTix.SingletonBehaviour<UITouchManager>
	{
		/// <summary>
		/// タッチステート情報。
		/// </summary>
		public enum State
		{
			On,
			Move,
			End,
			Click,
		}

		/// <summary>
		/// Listeners are called in registration order, and RegistListener keeps each one at most
		/// once.
		/// </summary>
		private List<IUITouchListener> m_listener = new List<IUITouchListener>();

		// 最新のBeginフレームで当たったUIオブジェクトのリスト。
		public List<GameObject> latestBeginList { get; private set; }
		// 最新のMoveフレームで当たったUIオブジェクトのリスト。
		public List<GameObject> latestMoveList { get; private set; }
		// 最新のEndフレームで当たったUIオブジェクトのリスト。
		public List<GameObject> latestEndList { get; private set; }

		/// <summary>
		/// Reused buffer that is cleared and refilled on each frame that has a touch.
		/// </summary>
		private List<UnityEngine.EventSystems.RaycastResult> m_raycastResults = new List<RaycastResult>();

		protected override void Awake()
		{
			base.Awake();

			// 初期化。
			latestBeginList = new List<GameObject>();
			latestMoveList = new List<GameObject>();
			latestEndList = new List<GameObject>();
		}

		// Update is called once per frame
		void Update()
		{
			if (EventSystem.current != null)
			{
				// Only touch index 0 is examined; a frame with no touch info leaves all three
				// lists unchanged.
				LanbeTix.TouchInfo touchInfo = LanbeTix.InputManager.Instance.GetTouchInfo(0);
				if (touchInfo != null)
				{
					var ped = new PointerEventData(EventSystem.current)
					{
						position = touchInfo.nativePosition
					};

					// RaycastAllメソッドの戻り値を返さない理由は、
					// 返すと不要なGCが発生するため。
					m_raycastResults.Clear();
					EventSystem.current.RaycastAll(ped, m_raycastResults);

					// Any other touch state sends no notification and leaves the lists as they
					// were.
					switch (touchInfo.state)
					{
					case LanbeTix.TouchState.BEGAN:
						// 初期化。
						latestBeginList.Clear();
						for (int i = 0; i < m_raycastResults.Count; i++)
						{
							latestBeginList.Add(m_raycastResults[i].gameObject);
						}

						// Beginを通知
						CallbackToListener(UITouchManager.State.On, touchInfo, latestBeginList);
						break;
					case LanbeTix.TouchState.MOVED:
						// 初期化。
						latestMoveList.Clear();
						for (int i = 0; i < m_raycastResults.Count; i++)
						{
							latestMoveList.Add(m_raycastResults[i].gameObject);
						}

						// Moveを通知
						CallbackToListener(UITouchManager.State.Move, touchInfo, latestMoveList);
						break;
					case LanbeTix.TouchState.ENDED:
						// 初期化。
						latestEndList.Clear();
						for (int i = 0; i < m_raycastResults.Count; i++)
						{
							latestEndList.Add(m_raycastResults[i].gameObject);
						}

						// Endを通知
						CallbackToListener(UITouchManager.State.End, touchInfo, latestEndList);
						break;
					}
				}
			}
		}

		/// <summary>
		/// リスナー追加処理。
		/// </summary>
		public bool RegistListener(IUITouchListener _listener)
		{
			// 重複はスルーする。
			if (m_listener.Contains(_listener) == false)
			{
				m_listener.Add(_listener);
				return true;
			}
			return false;
		}

		/// <summary>
		/// リスナー削除処理。
		/// </summary>
		public bool UnregistListener(IUITouchListener _listener)
		{
			// Removal is attempted only when the listener is present, so the result tells whether
			// it was registered.
			if (m_listener.Contains(_listener))
			{
				m_listener.Remove(_listener);
				return true;
			}
			return false;
		}

		private void CallbackToListener(State _state, LanbeTix.TouchInfo _touchInfo, List<GameObject> _results)
		{
			for (int i = 0; i < m_listener.Count; i++)
			{
				m_listener[i].CallbackTouch(_state, _touchInfo, _results);
			}
		}

		/// <summary>
		/// 指定オブジェクトが指定階層に属しているかどうか調べます。
		/// </summary>
		public static bool CheckHierarchy(GameObject _root, List<GameObject> _hitObjList)
		{
			for (int i = 0; i < _hitObjList.Count; ++i)
			{
				Transform temp = _hitObjList[i].transform;

				// 指定階層に属していたら終わる。
				if (DyUtility.IsExistHierarchy(_root.transform, temp))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True only when some object from the latest began frame and some object from the latest
		/// ended frame both lie under _root. A touch that starts on a child and ends outside gives
		/// false. With no manager instance, the result is false. Because the lists keep their last
		/// values, the result can reflect an earlier touch.
		/// </summary>
		public static bool IsClickHierarchy(Transform _root)
		{
			if (UITouchManager.Instance == null)
			{
				return false;
			}

			bool isBegan = false;
			bool isEnded = false;

			// Beginで当たったオブジェクトを調査
			for (int i = 0; i < UITouchManager.Instance.latestBeginList.Count; ++i)
			{
				Transform temp = UITouchManager.Instance.latestBeginList[i].transform;

				// 指定階層に属していたら終わる。
				if (DyUtility.IsExistHierarchy(_root, temp))
				{
					isBegan = true;
					break;
				}
			}

			// Endで当たったオブジェクトを調査
			for (int i = 0; i < UITouchManager.Instance.latestEndList.Count; ++i)
			{
				Transform temp = UITouchManager.Instance.latestEndList[i].transform;

				// 指定階層に属していたら終わる。
				if (DyUtility.IsExistHierarchy(_root, temp))
				{
					isEnded = true;
					break;
				}
			}

			return isBegan && isEnded;
		}
	}
}
