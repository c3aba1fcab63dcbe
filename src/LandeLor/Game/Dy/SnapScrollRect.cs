/*
 * A scroll view divided into a grid of pages that snaps to a page after a drag and eases toward a
 * target normalized position. Page i of n sits at i/(n-1). Scrolling to a page or ending a drag
 * sets the target and turns snapping on. Update lerps toward the target while not dragging, and
 * every frame derives the current pages from the position, reporting each change with the old and
 * new page.
 */
namespace LandeLor.Game.Dy
{
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;
	using System;

	public class SnapScrollRect : ScrollRect 
	{
		public int horizontalPages = 1;
		public int verticalPages = 1;
		public float smooth = 10f;

		private bool m_isDragging;
		public bool isDragging
		{
			get { return m_isDragging; }
			private set { m_isDragging = value; }
		}

		public bool isScrolling
		{
			get
			{
				// Uses the inertia velocity kept by ScrollRect, and any nonzero speed counts as
				// scrolling.
				float sp = velocity.magnitude;
				return 0 < sp;
			}
		}

		private bool m_isSnapping;
		private Vector2 m_targetPosition;

		public int currentHorizontalPage { get; private set; }
		public int currentVerticalPage { get; private set; }

		/// <summary>
		/// 現在のページが変化したときに呼ばれる
		/// </summary>
		public System.Action<int, int> onStepOverHorizontal { get; set; }
		public System.Action<int, int> onStepOverVertical { get; set; }

		public void ScrollToPage(int targetPageH, int targetPageV)
		{
			ScrollToPageHorizontal(targetPageH);
			ScrollToPageVertical(targetPageV);
		}

		public void ScrollToPageHorizontal(int targetPage)
		{
			if(horizontal)
			{
				// With one page or fewer there is nowhere to snap, so the target is left
				// unchanged.
				if (1 < horizontalPages)
				{
					targetPage = Mathf.Clamp(targetPage, 0, horizontalPages - 1);
					// For example, with 5 pages, page 3 maps to 3/4 = 0.75.
					m_targetPosition.x = targetPage / (horizontalPages - 1f);
					m_isSnapping = true;
				}
			}
			else
			{
				// A disabled axis keeps its current position as its target, so snapping never
				// moves it.
				m_targetPosition.x = normalizedPosition.x;
			}
		}
		public void ScrollToPageVertical(int targetPage)
		{
			if(vertical)
			{
				if (1 < verticalPages)
				{
					targetPage = Mathf.Clamp(targetPage, 0, verticalPages - 1);
					m_targetPosition.y = targetPage / (verticalPages - 1f);
					m_isSnapping = true;
				}
			}
			else
			{
				m_targetPosition.y = normalizedPosition.y;
			}
		}
		
		public void SetNormalizedPosition(Vector2 pos)
		{
			normalizedPosition = pos;
			// Setting the target as well stops Update from pulling the view back to an older
			// target.
			m_targetPosition = pos;
		}
		
		#region EventTrggers

		public override void OnBeginDrag (PointerEventData pointerEventData)
		{
			base.OnBeginDrag (pointerEventData);
			{
				isDragging = true;
			}
		}

	    public override void OnDrag (PointerEventData pointerEventData)
		{
			base.OnDrag (pointerEventData);
	    }

		public override void OnEndDrag (PointerEventData pointerEventData)
		{
			base.OnEndDrag (pointerEventData);

			isDragging = false;
			
			m_isSnapping = true;
			UpdateSnapPosition();
		}
		
		#endregion
	
		
		protected override void Start() 
		{
			base.Start();

			m_targetPosition = normalizedPosition;

			int toPage = (int)Math.Ceiling(normalizedPosition.y * horizontalPages) - 1;
			if (toPage < 0)
			{
				toPage = 0;
			}

			int toPageV = (int)Math.Ceiling( normalizedPosition.x * verticalPages) - 1;
			if(toPageV < 0)
			{
				toPageV = 0;
			}

		}

		void Update () 
		{
			if(m_isSnapping && !isDragging)
			{
				if (normalizedPosition != m_targetPosition)
				{
					// Each frame covers smooth*deltaTime of the remaining distance, and within
					// 0.002 it jumps to the target so the motion ends.
					if (0.002f < Vector2.Distance(normalizedPosition, m_targetPosition))
					{
						normalizedPosition = Vector2.Lerp(normalizedPosition, m_targetPosition, smooth * Time.deltaTime);
					}
					else
					{
						normalizedPosition = m_targetPosition;
					}
				}
			}

			UpdatePage();
		}

		void UpdatePage()
		{
			// ページ移動のイベント
			int page = (int)Math.Ceiling(normalizedPosition.x * horizontalPages) - 1;
			// With 4 pages, x = 0.6 gives ceil(2.4)-1 = 2, while x = 0 gives -1, which is clamped
			// to 0.
			page = Mathf.Clamp(page, 0, horizontalPages - 1);

			if (page != currentHorizontalPage)
			{
				if(onStepOverHorizontal != null)
				{
					onStepOverHorizontal(currentHorizontalPage, page);
				}
			}
			currentHorizontalPage = page;

			int pageV = (int)Math.Ceiling(normalizedPosition.y * verticalPages) - 1;
			pageV = Mathf.Clamp(pageV, 0, verticalPages - 1);

			if(pageV != currentVerticalPage)
			{
				if(onStepOverVertical != null)
				{
					onStepOverVertical(currentVerticalPage, pageV);
				}
			}
			currentVerticalPage = pageV;
		}

		void UpdateSnapPosition()
		{
			m_targetPosition = Vector2.zero;

			if(horizontal)
			{
				if (1 < horizontalPages)
				{
					for (int i = 0; i < horizontalPages; ++i)
					{
						// Page i's threshold is the midpoint (i-0.5)/(n-1), and the last threshold
						// passed wins. For example, with 3 pages and x = 0.3, the thresholds are
						// -0.25, 0.25 and 0.75, so the target becomes 0.5.
						if ((2f * i - 1f) / ((horizontalPages - 1f) * 2f) <= normalizedPosition.x)
						{
							m_targetPosition.x = i / (horizontalPages - 1f);
						}
					}
				}
			}
			else
			{
				m_targetPosition.x = normalizedPosition.x;
			}

			if(vertical)
			{
				if (1 < verticalPages)
				{
					for (int i = 0; i < verticalPages; ++i)
					{
						if (normalizedPosition.y >= (2f * i - 1f) / ((verticalPages - 1f) * 2f))
						{
							m_targetPosition.y = i / (verticalPages - 1f);
						}
					}
				}
			}
			else
			{
				m_targetPosition.y = normalizedPosition.y;
			}
		}
    }
}
