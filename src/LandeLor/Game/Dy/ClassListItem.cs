/*
 * Shows one PvP class entry in a list. A caller assigns classData and then calls UpdateDisplay,
 * which loads the large class image and writes the event name and class name into the serialized
 * UI fields. While classData is null, the getters return empty text or ID 0, so the display can be
 * refreshed before data arrives. Co_Clear releases the loaded class image between a paired
 * AddRefreshCount and SubRefreshCount.
 */
namespace LandeLor.Game.Dy {
	public class ClassListItem : UIObject {
		//================================================
		// シリアライズメンバ
		//================================================
		[UnityEngine.SerializeField]
		private LoadImageIcon m_uiImage;
		[UnityEngine.SerializeField]
		private UnityEngine.UI.Text m_uiEventName;
		[UnityEngine.SerializeField]
		private UnityEngine.UI.Text m_uiTitleName;

		//================================================
		// プロパティ
		//================================================
		public LandeLor.Net.NetPvpClassData classData;

		//================================================
		// パブリック
		//================================================
		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan) {
			base.InitializeFromLayout(layout, uvMan);
			return true;
		}
		public override System.Collections.IEnumerator Co_Restart() {
			AddRefreshCount();
			
			SubRefreshCount();

			yield break;
		}
		public override System.Collections.IEnumerator Co_Clear() {
			AddRefreshCount();
			// クラス画像の解除
			if (m_uiImage != null) {
				m_uiImage.RemoveImage();
			}

			SubRefreshCount();
			yield break;
		}

		// イベント名
		public string eventName {
			get {
				if(classData != null) {
					return classData.eventName;
				}
				return string.Empty;
			}
		}

		// クラスID
		public int classID {
			// Returns 0 when there is no data, and UpdateDisplay still passes that 0 to
			// SetPvpClassImage rather than skipping the image.
			get {
				if (classData != null) {
					return classData.classID;
				}
				return 0;
			}
		}

		// クラス名
		public string className {
			get {
				if (classData != null) {
					return classData.className;
				}
				return string.Empty;
			}
		}

		//表示内容を更新する
		public void UpdateDisplay() {
			// Each UI reference is null-checked on its own, so a prefab missing one of the three
			// fields still updates the others.
			if (null != m_uiImage) {
				m_uiImage.SetPvpClassImage(classID, LandeLor.Game.Common.TextureLoader.PachType.L);
			}
			if (null != m_uiEventName) {
				m_uiEventName.text = eventName;
			}
			if (null != m_uiTitleName) {
				m_uiTitleName.text = className;
			}
		}
	}
}
