// Stand-in for UnityEngine.EventSystems.StandaloneInputModule (Unity engine UI): turns the touches (else the
// left mouse button) of Input into pointer events on the UI objects under them, as Unity's module does:
// enter/exit, down, up, click, potential drag, begin drag (past the event system's threshold), drag, drop,
// end drag.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	/// <summary>Sends UI events from Input each frame (a host feeds Input with touches or the mouse).</summary>
	public class StandaloneInputModule : BaseInputModule
	{
		/// <summary>The pointer id of the left mouse button.</summary>
		public const int kMouseLeftId = -1;

		Dictionary<int, PointerEventData> m_PointerData = new Dictionary<int, PointerEventData>();

		protected StandaloneInputModule()
		{
		}

		internal override void ResetRuntimeState(GameObject owner)
		{
			base.ResetRuntimeState(owner);
			m_PointerData = new Dictionary<int, PointerEventData>();
		}

		/// <summary>
		/// This stub handles only touches, or else the left mouse button; Unity's Process also
		/// sends update, move, submit and cancel events to the selected object, and handles the
		/// right and middle buttons and the scroll wheel.
		/// </summary>
		public override void Process()
		{
			if (!ProcessTouchEvents())
			{
				ProcessMouseEvent();
			}
		}

		public override void DeactivateModule()
		{
			base.DeactivateModule();
			foreach (PointerEventData data in new List<PointerEventData>(m_PointerData.Values))
			{
				HandlePointerExitAndEnter(data, null);
			}
			m_PointerData.Clear();
		}

		public override bool IsPointerOverGameObject(int pointerId)
		{
			PointerEventData data;
			return m_PointerData.TryGetValue(pointerId, out data) && data.pointerEnter != null;
		}

		bool GetPointerData(int id, out PointerEventData data, bool create)
		{
			if (!m_PointerData.TryGetValue(id, out data) && create)
			{
				data = new PointerEventData(eventSystem);
				data.pointerId = id;
				m_PointerData.Add(id, data);
				return true;
			}
			return false;
		}

		bool ProcessTouchEvents()
		{
			int count = Input.touchCount;
			for (int i = 0; i < count; i++)
			{
				Touch touch = Input.GetTouch(i);
				bool pressed;
				bool released;
				PointerEventData pointer = GetTouchPointerEventData(touch, out pressed, out released);
				ProcessPress(pointer, pressed, released, true);
				if (!released)
				{
					ProcessMove(pointer);
					ProcessDrag(pointer);
				}
				else
				{
					m_PointerData.Remove(pointer.pointerId);
				}
			}
			return count > 0;
		}

		PointerEventData GetTouchPointerEventData(Touch input, out bool pressed, out bool released)
		{
			PointerEventData data;
			bool created = GetPointerData(input.fingerId, out data, true);
			data.Reset();
			pressed = created || input.phase == TouchPhase.Began;
			released = input.phase == TouchPhase.Canceled || input.phase == TouchPhase.Ended;
			if (created)
			{
				data.position = input.position;
			}
			data.delta = pressed ? Vector2.zero : input.position - data.position;
			data.position = input.position;
			data.button = PointerEventData.InputButton.Left;
			if (input.phase == TouchPhase.Canceled)
			{
				data.pointerCurrentRaycast = new RaycastResult();
			}
			else
			{
				Raycast(data);
			}
			return data;
		}

		void ProcessMouseEvent()
		{
			PointerEventData data;
			bool created = GetPointerData(kMouseLeftId, out data, true);
			data.Reset();
			Vector2 pos = Input.mousePosition;
			if (created)
			{
				data.position = pos;
			}
			data.delta = pos - data.position;
			data.position = pos;
			data.button = PointerEventData.InputButton.Left;
			Raycast(data);
			ProcessPress(data, Input.GetMouseButtonDown(0), Input.GetMouseButtonUp(0), false);
			ProcessMove(data);
			ProcessDrag(data);
		}

		void Raycast(PointerEventData data)
		{
			eventSystem.RaycastAll(data, m_RaycastResultCache);
			data.pointerCurrentRaycast = FindFirstRaycast(m_RaycastResultCache);
			m_RaycastResultCache.Clear();
		}

		/// <summary>A press clears the selection unless it lands on the selected control (Unity's deselect on press).</summary>
		void DeselectIfSelectionChanged(GameObject currentOverGo, BaseEventData pointerEvent)
		{
			Selectable selectable = currentOverGo != null ? currentOverGo.GetComponentInParent<Selectable>() : null;
			GameObject selectHandler = selectable != null ? selectable.gameObject : null;
			if (selectHandler != eventSystem.currentSelectedGameObject)
			{
				eventSystem.SetSelectedGameObject(null, pointerEvent);
			}
		}

		void ProcessPress(PointerEventData pointerEvent, bool pressed, bool released, bool isTouch)
		{
			GameObject currentOverGo = pointerEvent.pointerCurrentRaycast.gameObject;
			if (pressed)
			{
				pointerEvent.eligibleForClick = true;
				pointerEvent.delta = Vector2.zero;
				pointerEvent.dragging = false;
				pointerEvent.useDragThreshold = true;
				pointerEvent.pressPosition = pointerEvent.position;
				pointerEvent.pointerPressRaycast = pointerEvent.pointerCurrentRaycast;
				DeselectIfSelectionChanged(currentOverGo, pointerEvent);
				if (isTouch && pointerEvent.pointerEnter != currentOverGo)
				{
					HandlePointerExitAndEnter(pointerEvent, currentOverGo);
					pointerEvent.pointerEnter = currentOverGo;
				}
				GameObject newPressed = ExecuteEvents.ExecuteHierarchy(currentOverGo, pointerEvent, ExecuteEvents.pointerDownHandler);
				if (newPressed == null)
				{
					newPressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(currentOverGo);
				}
				float time = Time.unscaledTime;
				if (newPressed == pointerEvent.lastPress)
				{
					pointerEvent.clickCount = time - pointerEvent.clickTime < 0.3f ? pointerEvent.clickCount + 1 : 1;
				}
				else
				{
					pointerEvent.clickCount = 1;
				}
				pointerEvent.pointerPress = newPressed;
				pointerEvent.rawPointerPress = currentOverGo;
				pointerEvent.clickTime = time;
				pointerEvent.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(currentOverGo);
				if (pointerEvent.pointerDrag != null)
				{
					ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.initializePotentialDrag);
				}
			}
			if (released)
			{
				ExecuteEvents.Execute(pointerEvent.pointerPress, pointerEvent, ExecuteEvents.pointerUpHandler);
				GameObject pointerUpHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(currentOverGo);
				if (pointerEvent.pointerPress == pointerUpHandler && pointerEvent.eligibleForClick)
				{
					ExecuteEvents.Execute(pointerEvent.pointerPress, pointerEvent, ExecuteEvents.pointerClickHandler);
				}
				else if (pointerEvent.pointerDrag != null && pointerEvent.dragging)
				{
					ExecuteEvents.ExecuteHierarchy(currentOverGo, pointerEvent, ExecuteEvents.dropHandler);
				}
				pointerEvent.eligibleForClick = false;
				pointerEvent.pointerPress = null;
				pointerEvent.rawPointerPress = null;
				if (pointerEvent.pointerDrag != null && pointerEvent.dragging)
				{
					ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.endDragHandler);
				}
				pointerEvent.dragging = false;
				pointerEvent.pointerDrag = null;
				if (isTouch)
				{
					ExecuteEvents.ExecuteHierarchy(pointerEvent.pointerEnter, pointerEvent, ExecuteEvents.pointerExitHandler);
					pointerEvent.pointerEnter = null;
				}
				else if (currentOverGo != pointerEvent.pointerEnter)
				{
					HandlePointerExitAndEnter(pointerEvent, null);
					HandlePointerExitAndEnter(pointerEvent, currentOverGo);
				}
			}
		}

		void ProcessMove(PointerEventData pointerEvent)
		{
			// This stub always uses the raycast hit; Unity treats the pointer as over nothing
			// while the cursor is locked.
			HandlePointerExitAndEnter(pointerEvent, pointerEvent.pointerCurrentRaycast.gameObject);
		}

		void ProcessDrag(PointerEventData pointerEvent)
		{
			// This stub does not check the cursor lock; Unity also skips dragging while the cursor
			// is locked.
			if (!pointerEvent.IsPointerMoving() || pointerEvent.pointerDrag == null)
			{
				return;
			}
			if (!pointerEvent.dragging && ShouldStartDrag(pointerEvent.pressPosition, pointerEvent.position, eventSystem.pixelDragThreshold, pointerEvent.useDragThreshold))
			{
				ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.beginDragHandler);
				pointerEvent.dragging = true;
			}
			if (pointerEvent.dragging)
			{
				if (pointerEvent.pointerPress != pointerEvent.pointerDrag)
				{
					ExecuteEvents.Execute(pointerEvent.pointerPress, pointerEvent, ExecuteEvents.pointerUpHandler);
					pointerEvent.eligibleForClick = false;
					pointerEvent.pointerPress = null;
					pointerEvent.rawPointerPress = null;
				}
				ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.dragHandler);
			}
		}

		static bool ShouldStartDrag(Vector2 pressPos, Vector2 currentPos, float threshold, bool useDragThreshold)
		{
			return !useDragThreshold || (pressPos - currentPos).sqrMagnitude >= threshold * threshold;
		}
	}
}
