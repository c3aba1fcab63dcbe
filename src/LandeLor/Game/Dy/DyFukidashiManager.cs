/*
 * Keeps a growing list of balloon instances that are loaded as prefabs and parented under this
 * object. It forwards each setting either to one balloon by index or to all of them. Load starts a
 * coroutine that requests one prefab, waits for the load callback to add it to the list, then
 * waits until that balloon's layout runtime reports ready before clearing IsLoading. AddFukidashi
 * requests further prefabs up to a target count. Indexed calls need the list to already hold that
 * index.
 */
namespace LandeLor.Game.Dy {
	/// <summary>
	/// 吹き出しの管理
	/// </summary>
	public class DyFukidashiManager : UnityEngine.MonoBehaviour {
		private UnityEngine.Transform m_transform = null;
		/// <summary>
		/// Set only when the coroutine finishes. Later Load calls then return at once.
		/// </summary>
		private bool m_isLoaded = false;

		/// <summary>
		/// 吹き出しのリスト
		/// </summary>
		private System.Collections.Generic.List<DyFukidashi> m_fukidashiList = new System.Collections.Generic.List<DyFukidashi>(8);

		/// <summary>
		/// アセット読み込み中フラグ
		/// </summary>
		public bool IsLoading { get; private set; }

		/// <summary>
		/// 初期化.
		/// </summary>
		private void Awake() {
			m_transform = transform;
		}

		/// <summary>
		/// 読み込み開始
		/// </summary>
		public void Load() {
			if (m_isLoaded) {
				return;
			}

			// Updateで処理できないのでコルーチンで
			StartCoroutine(CoroutineLoad());
		}

		/// <summary>
		/// 吹き出しを読み込みます
		/// </summary>
		private System.Collections.IEnumerator CoroutineLoad() {
			IsLoading = true;

			// 吹き出しプレハブ読み込み
			GameManager.Instance.uiAssetManager.LoadPrefab(Common.UIAssetManager.Type.Fukidashi, LoadCallback);

			// プレハブが読み込まれるまで待つ
			while (m_fukidashiList.Count <= 0) {
				// Count grows only inside LoadCallback, so this loop spins until the first prefab
				// arrives.
				yield return null;
			}

			// レイアウトの作成/シーンへの登録が終わるまで待つ
			var runtime = m_fukidashiList[0].GetComponent<LanbeTix.Gfx.LayoutUGUIRuntime>();
			// Only the first balloon's runtime is waited on.
			while (!runtime.IsReady) {
				yield return null;
			}

			IsLoading = false;
			m_isLoaded = true;
		}

		private void LoadCallback(UnityEngine.GameObject go) {
			// 自分の子に設定
			go.transform.SetParent(m_transform, false);

			DyFukidashi fukidashi = go.GetComponent<DyFukidashi>();
			// Append order sets the index that every fukidashiNo parameter refers to.
			m_fukidashiList.Add(fukidashi);
		}

		public void AddFukidashi(int size) {
			// Requests size minus Count prefabs. For example, Count 1 and size 3 give 2 requests.
			// Count rises only as each callback arrives.
			for (int i = m_fukidashiList.Count; i < size; i++) {
				GameManager.Instance.uiAssetManager.LoadPrefab(Common.UIAssetManager.Type.Fukidashi, LoadCallback);
			}
		}

		/// <summary>
		/// ウィンドウ位置のオフセット量を指定
		/// </summary>
		public void	SetScreenOffset(float xx, float yy, int fukidashiNo) {
			// Takes effect at that balloon's next SetTargetPos or SetScreenPos.
			m_fukidashiList[fukidashiNo].ScreenOffset	= new UnityEngine.Vector3(xx, yy);
		}
		public void SetScreenOffset(float xx, float yy) {
			var offset  = new UnityEngine.Vector3(xx, yy);
			int length  = m_fukidashiList.Count;

			// Only balloons already in the list are updated. Ones loaded later keep their own
			// defaults.
			for (int i = 0; i < length; ++i) {
				m_fukidashiList[i].ScreenOffset = offset;
			}
		}

		public void SetRotate(float xx, float yy, float zz, int fukidashiNo) {
			m_fukidashiList[fukidashiNo].Rotate = UnityEngine.Quaternion.Euler(xx, yy, zz);
		}
		public void SetRotate(float xx, float yy, float zz) {
			var rotate  = UnityEngine.Quaternion.Euler(xx, yy, zz);
			int length  = m_fukidashiList.Count;
			for (int i = 0; i < length; ++i) {
				m_fukidashiList[i].Rotate   = rotate;
			}
		}

		/// <summary>
		/// キャラクター名を指定
		/// </summary>
		public void SetDirectName(string name, int fukidashiNo) {
			m_fukidashiList[fukidashiNo].SetDirectName(name);
		}
		public void SetDirectName(string name) {
			int length  = m_fukidashiList.Count;
			for (int i = 0; i < length; ++i) {
				m_fukidashiList[i].SetDirectName(name);
			}
		}

		/// <summary>
		/// キャラクター名の指定をクリア
		/// </summary>
		public void ClearDirectName(int fukidashiNo) {
			m_fukidashiList[fukidashiNo].ClearDirectName();
		}
		public void ClearDirectName() {
			int length  = m_fukidashiList.Count;
			for (int i = 0; i < length; ++i) {
				m_fukidashiList[i].ClearDirectName();
			}
		}

		/// <summary>
		/// 矢印の指定方法を設定
		/// </summary>
		/// <param name="arrow"></param>
		public void SetArrow(DyFukidashi.eArrow arrow, int fukidashiNo) {
			m_fukidashiList[fukidashiNo].SetArrow(arrow);
		}
		public void SetArrow(DyFukidashi.eArrow arrow) {
			int length  = m_fukidashiList.Count;
			for (int i = 0; i < length; ++i) {
				m_fukidashiList[i].SetArrow(arrow);
			}
		}

		/// <summary>
		/// ターゲット位置を指定
		/// </summary>
		public void SetTargetPos(DyFukidashi.eType type, DyFukidashi.eSize size, int chara, UnityEngine.Vector3 targetPos, bool isInScreen, string text, bool isVoiceIcon, int fukidashiNo = 0) {
			// fukidashiNo defaults to the first balloon loaded.
			m_fukidashiList[fukidashiNo].SetTargetPos(type, size, chara, targetPos, isInScreen, text, isVoiceIcon);
		}

		/// <summary>
		/// 画面位置を指定
		/// </summary>
		public void SetScreenPos(DyFukidashi.eType type, DyFukidashi.eSize size, int chara, UnityEngine.Vector3 targetPos, string text, bool isVoiceIcon, int fukidashiNo = 0) {
			m_fukidashiList[fukidashiNo].SetScreenPos(type, size, chara, targetPos, text, isVoiceIcon);
		}

		/// <summary>
		/// 表示を消す
		/// </summary>
		public void Clear(bool isImmediate, int fukidashiNo) {
			m_fukidashiList[fukidashiNo].Clear(isImmediate);
		}
		/// <summary>
		/// Each balloon fades or hides according to its own state.
		/// </summary>
		public void Clear(bool isImmediate) {
			int length  = m_fukidashiList.Count;
			for (int i = 0; i < length; ++i) {
				m_fukidashiList[i].Clear(isImmediate);
			}
		}
	}
}
