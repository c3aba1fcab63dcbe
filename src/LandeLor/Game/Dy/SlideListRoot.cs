/*
 * Extends QuestListRoot with a slide that opens or closes a vertical list below its baseParent.
 * Appear and Leave start a tween from the current offset toward the full list size or toward zero.
 * Each frame DoUpdate advances the tween, writes the offset into contentSize and reports a change,
 * so the owning controller recomputes the scroll size. While sliding, the tween also moves this
 * object, pushes down the siblings after baseParent in parentList, and turns off children past the
 * current offset.
 */
using System;
using UnityEngine;
using LanbeTix;
using static LanbeTix.Math;

namespace LandeLor.Game.Dy
{
	/// <summary>リスト用ルートオブジェクト.</summary>
	public class SlideListRoot : QuestListRoot
	{
		// スライド時間.
		[SerializeField]
		private float m_time = 0.5f;

		// スライド中フラグ.
		public bool isSliding { get { return m_updater != null; } }

		// スライド時間の取得.
		public float SlideTime { get { return m_time; } }

		//--------------------------------------------------------------
		// プライベート.
		// 座標差分.
		private Vector2 m_tweenBase = Vector2.zero;
		private Vector2 m_tweenTarget = Vector2.zero;
		private Vector2 m_tweenNow = Vector2.zero;

		// Tween実行用.
		private float m_tweenTime = 0.0f;
		private float m_deltaTime = 0.0f;
		// トランジション更新.
		private Action m_updater = null;

		// レクトトランスフォーム、使いやすいように.
		private RectTransform m_rectTransform = null;
		private RectTransform rectTransform
		{
			get
			{
				if (m_rectTransform == null)
				{
					m_rectTransform = transform as RectTransform;
				}
				return m_rectTransform;
			}
		}

		//--------------------------------------------------------------
		// パブリック.
		/// <summary>座標と差分をゼロクリア.</summary>
		public void Reset()
		{
			m_tweenTime = 0.0f;
			m_deltaTime = 0.0f;
			m_tweenBase = Vector2.zero;
			m_tweenTarget = Vector2.zero;
			m_tweenNow = Vector2.zero;
		}
		/// <summary>展開スライド開始.</summary>
		public void Appear(float time)
		{
			m_tweenTime = time;
			CalcListSize();
			m_deltaTime = 0.0f;
			m_tweenBase = m_tweenNow;
			// Appear measures listSize first and starts from m_tweenNow rather than zero, so
			// reversing a half-finished Leave continues from where it stopped.
			m_tweenTarget = listSize;
			m_updater = UpdateTween;
		}
		public void Appear()
		{
			Appear(m_time);
		}
		//--------------------------------------------------------------
		public void Leave(float time)
		{
			m_tweenTime = time;
			m_deltaTime = 0.0f;
			m_tweenBase = m_tweenNow;
			m_tweenTarget = Vector2.zero;
			m_updater = UpdateTween;
		}
		public void Leave()
		{
			Leave(m_time);
		}

		// 更新処理.
		public override bool DoUpdate()
		{
			bool isUpdateCorrect = base.DoUpdate();
			if (m_updater != null)
			{
				m_updater();
				contentSize = m_tweenNow;
				isUpdateCorrect = true;
			}
			return isUpdateCorrect;
		}
		// コンテントサイズ再計算.
		protected override void CalcContentSize()
		{
			base.CalcContentSize();
		}
		// 表示順序再計算.
		protected override void ReplaceChild()
		{
			int size = transform.childCount;
			// 表示順.
			for( int cnt = 0; cnt < size; cnt ++ ){
				// オフセットを計算.
				Vector2 offset = Vector2.zero;
				offset.x = 0;
				// Children stack downward from the top-left corner, each centred in its cell. With
				// childSize 400x100, the third child (cnt 2) lands at 200,-250.
				offset.y = -cnt * childSize.y;
				// 子オブジェクトの座標算出.
				var p = transform.GetChild(cnt) as RectTransform;
				p.anchorMin = new Vector2( 0, 1 );
				p.anchorMax = p.anchorMin;
				p.pivot = p.anchorMin;
				p.anchoredPosition = new Vector2(
					(childSize.x * 0.5f) + offset.x,
					(-childSize.y * 0.5f) + offset.y
				);
			}
		}

		/// <summary>Tween実行用.</summary>
		private void UpdateTween()
		{
			// 経過時間の加算.
			m_deltaTime += Time.deltaTime;
			if (m_tweenTime <= m_deltaTime)
			{
				// Clamping keeps the easing ratio at 1 or below, so the final frame lands exactly
				// on m_tweenTarget.
				m_deltaTime = m_tweenTime;
			}

			// 座標の更新.
			m_tweenNow.x = Tween.EasingInOutSine(m_tweenBase.x, m_tweenTarget.x, m_deltaTime / m_tweenTime);
			m_tweenNow.y = Tween.EasingInOutSine(m_tweenBase.y, m_tweenTarget.y, m_deltaTime / m_tweenTime);

			// 先頭の子と高さを同期.
			var childHeight = Vector2.zero;
			if (0 < parentList.childCount)
			{
				var firstChild = parentList.GetChild(0);
				// The first child's size is the row height used to offset this list and the
				// following siblings. With no children the height is zero.
				childHeight = firstChild.GetComponent<UIObject>().size;
			}

			// 自分の位置を追従.
			rectTransform.anchoredPosition = new Vector2(
				  rectTransform.anchoredPosition.x
				, baseParent.anchoredPosition.y - (childHeight.y * 0.5f) + listSize.y - m_tweenNow.y
			);
			// 後続の子を追従.
			for (int cnt = 0; cnt < parentList.childCount; cnt++)
			{
				var child = parentList.GetChild(cnt);

				// Siblings after baseParent move down by their distance in rows plus the current
				// slide offset. A sibling two places after baseParent sits two row heights and
				// m_tweenNow.y below it.
				if( baseParent.GetSiblingIndex() < child.GetSiblingIndex() ){
					var height = child.GetSiblingIndex() - baseParent.GetSiblingIndex();
					child.anchoredPosition = new Vector2(
						child.anchoredPosition.x,
						baseParent.anchoredPosition.y - (height * childHeight.y) - m_tweenNow.y
					);
				}
			}

			// 表示状態更新.
			for (int cnt = 0; cnt < transform.childCount; cnt ++)
			{
				var go = transform.GetChild(cnt);
				// Only children at or past sibling index spos are shown. With 5 children, a row
				// height of 100 and an offset of 250, spos is 4 - 2 = 2, so three children are
				// active.
				var spos = transform.childCount - 1 - (int)(m_tweenNow.y / childSize.y);
				var s = go.GetSiblingIndex();
				go.gameObject.SetActive( (spos <= s));
			}

			// 終了処理.
			if (m_tweenTime <= m_deltaTime)
			{
				// Clearing m_updater ends the slide and makes isSliding false. From then on
				// DoUpdate reports changes only from the base class.
				m_deltaTime = 0.0f;
				m_updater = null;
			}
		}
	}
}
