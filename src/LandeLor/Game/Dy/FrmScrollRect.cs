/*
 * A ScrollRect that snaps to pages on a grid of horizontalPages by verticalPages. After a drag
 * ends, or after ScrollToPage, a target normalized position is set. While no drag is active,
 * Update eases the view toward that target, updates the current page indexes and fires the
 * step-over callbacks whenever a page index changes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using System;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 表示枠のスクロールバー
	/// </summary>
	public class FrmScrollRect : ScrollRect
	{
		// ======================================================
		// variable

		bool m_isDragging;
		/// <summary>
		/// The normalized position Update moves toward. Each coordinate runs from 0 to 1, and page
		/// p of n sits at p / (n - 1).
		/// </summary>
		Vector2 m_targetPosition;
		
		public int horizontalPages = 3;
		public int verticalPages = 5;
		
		/// <summary>
		/// スムージング値
		/// </summary>
		public float smooth = 10f;

		// ======================================================
		// accessor

		/// <summary>
		/// ドラッグ中かどうか
		/// </summary>
		public bool isDragging { get { return m_isDragging; } private set{ m_isDragging = value; } }
		
		/// <summary>
		/// スクロール中かどうか
		/// </summary>
		public bool isScrolling { get { return 0f < velocity.magnitude; } }
		
		/// <summary>
		/// ページ数
		/// </summary>
		public int currentHorizontalPage { get; private set; }
		public int currentVerticalPage { get; private set; }
		
		/// <summary>
		/// スクロールステップオーバー時のコールバック
		/// </summary>
		public Action<int/*page */, int/*page */> onStepOverHorizontal { get; set; }
		/// <summary>
		/// Called with the old page and then the new one, before currentHorizontalPage or
		/// currentVerticalPage is updated.
		/// </summary>
		public Action<int/*page */, int/*page */> onStepOverVertical { get; set; }

		// ======================================================
		// public

		/// <summary>
		/// 指定ページにスクロール
		/// </summary>
		public void ScrollToPage( int targetPageH, int targetPageV )
		{
			// Only sets the target position, and Update then animates toward it over the frames
			// that follow.
			ScrollToPageHorizontal( targetPageH );
			ScrollToPageVertical( targetPageV );
		}

		/// <summary>
		/// 指定ページにスクロール（横方向）
		/// </summary>
		public void ScrollToPageHorizontal( int targetPage )
		{
			if( this.horizontal ) {
				if( 1 < this.horizontalPages ) {
					// For example, with five pages a target of 7 is clamped to 4, which gives x =
					// 1.0, and page 1 gives x = 0.25. With one page or fewer the target is left as
					// it is, which avoids dividing by zero.
					targetPage = Mathf.Clamp( targetPage, 0, (this.horizontalPages - 1) );
					
					// スクロール位置をページ数に合わせて更新
					m_targetPosition.x = (float)targetPage / ( this.horizontalPages - 1f );
				}
			} else {
				// スクロールバーが無い場合の微調整
				// ゴミ位置にスクロールバーが残るのを防ぐ
				m_targetPosition.x = this.normalizedPosition.x;
			}
		}

		/// <summary>
		/// 指定ページにスクロール（縦方向）
		/// </summary>
		public void ScrollToPageVertical( int targetPage )
		{
			if( this.vertical ) {
				if( 1 < this.verticalPages ) {
					targetPage = Mathf.Clamp( targetPage, 0, (this.verticalPages - 1) );
					
					// スクロール位置をページ数に合わせて更新
					m_targetPosition.y = (float)targetPage / ( this.verticalPages - 1f );
				}
			} else {
				// スクロールバーが無い場合の微調整
				// ゴミ位置にスクロールバーが残るのを防ぐ
				m_targetPosition.y = this.normalizedPosition.y;
			}
		}

		/// <summary>
		/// ドラッグ開始
		/// </summary>
		public override void OnBeginDrag( PointerEventData pointerEventData )
		{
			base.OnBeginDrag( pointerEventData );
			
			// This flag stops Update from fighting the user's drag.
			isDragging = true;
		}

		/// <summary>
		/// ドラッグ
		/// </summary>
		public override void OnDrag( PointerEventData pointerEventData )
		{
			base.OnDrag( pointerEventData );
		}

		/// <summary>
		/// ドラッグ終了
		/// </summary>
		public override void OnEndDrag( PointerEventData pointerEventData )
		{
			base.OnEndDrag( pointerEventData );
			
			// The flag has to be cleared so that Update starts easing again toward the snapped
			// target computed next.
			isDragging = false;
			
			// 位置補正
			UpdateSnapPosition();
		}

		/// <summary>
		/// 初期化
		/// </summary>
		protected override void Start()
		{
			base.Start();
			
			// 位置補正
			UpdateSnapPosition();
			
			// 現在のページ
			var page = (int)System.Math.Ceiling( normalizedPosition.y * horizontalPages ) - 1;
			
			if( page < 0 ) { page = 0; }
			
			// 現在のページ
			var page2 = (int)System.Math.Ceiling( normalizedPosition.x * verticalPages ) - 1;
			
			if( page2 < 0 ) { page2 = 0; }
		}

		/// <summary>
		/// 更新
		/// </summary>
		void Update()
		{
			// スクロールがなければ何もしない
			if( isDragging == false ) {
				// Lerp only covers part of the distance each frame. Once the gap is 0.002 or less
				// the position is set exactly, which ends the movement, since the values then
				// compare equal.
				if( normalizedPosition != m_targetPosition ) {
					if( 0.002f < Vector2.Distance( normalizedPosition, m_targetPosition ) ) {
						// スクロール中
						normalizedPosition = Vector2.Lerp( normalizedPosition, m_targetPosition, smooth * Time.deltaTime );
					} else {
						// 補正完了
						normalizedPosition = m_targetPosition;
					}
					
					// 現在のページ更新
					UpdatePage();
				}
			}
		}

		/// <summary>
		/// 現在のページ更新
		/// </summary>
		void UpdatePage()
		{
			// With three pages, x = 0 gives -1, which is clamped to 0, x = 0.5 gives ceil(1.5) - 1
			// = 1, and x = 1 gives 2.
			var page = (int)System.Math.Ceiling( normalizedPosition.x * horizontalPages ) - 1;
			page = Mathf.Clamp( page, 0, horizontalPages - 1 );
			if( page != currentHorizontalPage ) {
				// ページ割り込み
				if( onStepOverHorizontal != null ) {
					onStepOverHorizontal( currentHorizontalPage, page );
				}
			}
			currentHorizontalPage = page;
			var page2 = (int)System.Math.Ceiling( normalizedPosition.y * verticalPages ) - 1;
			page2 = Mathf.Clamp( page2, 0, verticalPages - 1 );
			if( page2 != currentVerticalPage ) {
				// ページ割り込み
				if( onStepOverVertical != null ) {
					onStepOverVertical( currentVerticalPage, page2 );
				}
			}
			currentVerticalPage = page2;
		}

		/// <summary>
		/// 指定ページにスクロール
		/// </summary>
		void UpdateSnapPosition()
		{
			// An axis that is enabled but has one page or fewer keeps a target of 0 on that axis.
			m_targetPosition = Vector2.zero;
			if( this.horizontal ) {
				if( 1 < this.horizontalPages ) {
					for( int i = 0; i < this.horizontalPages; i++ ) {
						// Picks the last page whose midpoint to the page before it is at or below
						// the current position. With three pages the thresholds are -0.25, 0.25
						// and 0.75, so x = 0.6 snaps to page 1, which is x = 0.5.
						if( ( ( 2 * i ) - 1.0f ) / ( (this.horizontalPages - 1) * 2 ) <= this.normalizedPosition.x ) {
							m_targetPosition.x = (float)i / ( this.horizontalPages - 1f );
						}
					}
				}
			} else {
				// スクロールバーが無い場合の微調整
				// ゴミ位置にスクロールバーが残るのを防ぐ
				m_targetPosition.x = this.normalizedPosition.x;
			}
			
			if( this.vertical ) {
				if( 1 < this.verticalPages ) {
					for( int i = 0; i < this.verticalPages; i++ ) {
						// With five pages the thresholds are -0.125, 0.125, 0.375, 0.625 and
						// 0.875, so y = 0.4 snaps to y = 0.5.
						if( this.normalizedPosition.y >= ( ( 2 * i ) - 1 ) / (float)( (this.verticalPages - 1) * 2 ) ) {
							m_targetPosition.y = (float)i / ( this.verticalPages - 1f );
						}
					}
				}
			} else {
				// スクロールバーが無い場合の微調整
				// ゴミ位置にスクロールバーが残るのを防ぐ
				m_targetPosition.y = this.normalizedPosition.y;
			}
		}
	}
}
