/*
 * Pairs a crystal item with a drag-and-drop box and can slide the whole object to a new anchored
 * position over time. Co_Restart loads and parents the item, then the box, while Co_Clear frees
 * both. StartTransition replaces any running move, and isTransition reports true until the move
 * coroutine reaches its end.
 */
using System.Collections;
using LandeLor.Game.Common;
using LanbeTix;
using static LanbeTix.Math;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// クリスタルボックステアクラス
	/// </summary>
	public class CryChngCrystalBoxPair : UIObject
	{
		/// <summary>
		/// 移動ワーク
		/// </summary>
		private IEnumerator m_workEnumerator;

		/// <summary>
		/// DragDropBoxの取得
		/// </summary>
		public DragDropBox dragDropBox
		{
			get; private set;
		}

		/// <summary>
		///	クリスタルアイテムの取得
		/// </summary>
		public CrystalItem crystalItem
		{
			get; private set;
		}

		/// <summary>
		///	移動中か
		/// </summary>
		public bool isTransition
		{
			get { return m_workEnumerator != null; }
		}

		/// <summary>
		/// 再構築
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			// アイコンのセット
			yield return StartCoroutine(Co_SetupCrystalItem());

			// DragDropBoxのセット
			yield return StartCoroutine(Co_SetupDragDropBox());

			SubRefreshCount();
		}

		/// <summary>
		///	クリア
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			// クリスタルアイテムの開放
			if (crystalItem != null)
			{
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.Crystal, crystalItem.gameObject));
				crystalItem = null;
			}
			// DragDropBoxの開放
			if (dragDropBox != null)
			{
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.DragDropBox, dragDropBox.gameObject));
				dragDropBox = null;
			}

			SubRefreshCount();
		}

		/// <summary>
		///	クリスタルアイテムのセット
		/// </summary>
		IEnumerator Co_SetupCrystalItem()
		{
			// アイコンのロード
			yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.Crystal, loadObj =>
			{
				crystalItem = loadObj.GetComponent<CrystalItem>();
			}, true));
			crystalItem.UpdateDisplay();

			DyUtility.SetParent(transform, crystalItem.transform, false);
		}

		/// <summary>
		/// DragDropBoxのセット
		/// </summary>
		IEnumerator Co_SetupDragDropBox()
		{
			// アイコンのロード
			yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.DragDropBox, loadObj =>
			{
				dragDropBox = loadObj.GetComponent<DragDropBox>();
			}, true));
			dragDropBox.Reset();
			dragDropBox.rectTransform.anchoredPosition = new UnityEngine.Vector2(size.x * -0.5f, size.y * 0.5f);
			dragDropBox.rectTransform.sizeDelta = size;

			DyUtility.SetParent(transform, dragDropBox.transform, false);
		}

		/// <summary>
		/// 現在位置からの移動
		/// </summary>
		/// <param name="target">到達位置</param>
		/// <param name="time">移動時間</param>
		public void StartTransition(UnityEngine.Vector3 target, float time)
		{
			// The move starts from the current anchored position, whose z component becomes 0 when
			// converted to a Vector3.
			StartTransition(rectTransform.anchoredPosition, target, time);
		}

		/// <summary>
		/// 移動
		/// </summary>
		/// <param name="start">開始位置</param>
		/// <param name="target">到達位置</param>
		/// <param name="time">移動時間</param>
		public void StartTransition(UnityEngine.Vector3 start, UnityEngine.Vector3 target, float time)
		{
			// Stopping the previous move first keeps two coroutines from writing the position at
			// once. The stopped move never clears the field, so isTransition stays tied to the new
			// move.
			if (m_workEnumerator != null)
			{
				StopCoroutine(m_workEnumerator);
			}
			m_workEnumerator = Co_Transition(start, target, time);
			StartCoroutine(m_workEnumerator);

		}

		/// <summary>
		/// 移動
		/// </summary>
		/// <param name="start">開始位置</param>
		/// <param name="target">到達位置</param>
		/// <param name="time">移動時間</param>
		private IEnumerator Co_Transition(UnityEngine.Vector3 start, UnityEngine.Vector3 target, float time)
		{
			float delta = 0.0f;
			var distance = target - start;
			var currentPos = start;

			UnityEngine.RectTransform rt = transform as UnityEngine.RectTransform;

			// When time is 0 or less, the loop is skipped and the object snaps to the target at
			// once.
			while (delta < time)
			{
				// バックイーズ
				var timeRate = Tween.EasingOutBack(0.0f, 1.0f, delta / time);

				// Each frame recomputes the position from start rather than accumulating it, so
				// only x and y move and z stays at start.z. Example: start (0,0), target (100,0)
				// and a rate of 0.5 give x = 50.
				currentPos = start;
				currentPos.x += distance.x * timeRate;
				currentPos.y += distance.y * timeRate;

				rt.anchoredPosition = currentPos;

				yield return null;
				// Time is added after the yield, so the first frame is drawn with a rate computed
				// from zero elapsed time.
				delta += UnityEngine.Time.deltaTime;
			}
			// The final assignment places the object exactly on the target, whatever the last
			// eased rate was.
			rt.anchoredPosition = target;

			m_workEnumerator = null;
		}
	}
}
