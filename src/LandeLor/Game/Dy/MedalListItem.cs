/*
 * Shows one earned-title entry in a list. A caller assigns titleData and calls UpdateDisplay,
 * which loads the small title image and writes the event name and the title name. The title name
 * is looked up by ID through DyUtility.GetItemName. Without titleData the ID reads -1 and both
 * texts read empty. Co_Clear releases the loaded image between the paired refresh-count calls.
 */
namespace LandeLor.Game.Dy {
	public class MedalListItem : UIObject {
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
		public LandeLor.Net.NetTitleData titleData;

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
			// 称号画像の解除
			if (m_uiImage != null) {
				m_uiImage.RemoveImage();
			}

			SubRefreshCount();
			yield break;
		}

		// 称号ID
		public int titleID {
			get {
				if(titleData != null) {
					return titleData.titleID;
				}
				// Here -1 marks missing data, unlike the 0 used by ClassListItem; UpdateDisplay
				// still passes it on to SetTitleImage.
				return -1;
			}
		}

		// イベント名
		public string eventName {
			get {
				if(titleData != null) {
					return titleData.eventName;
				}
				return string.Empty;
			}
		}

		// 称号名
		public string titleName {
			get {
				if (titleData != null) {
					// The name is not stored in titleData; it is resolved from titleID on every
					// read.
					return DyUtility.GetItemName(titleData.titleID);
				}
				return string.Empty;
			}
		}

		//表示内容を更新する
		public void UpdateDisplay() {
			if (m_uiImage != null) {
				m_uiImage.SetTitleImage(titleID, LandeLor.Game.Common.TextureLoader.PachType.S);
			}
			if (m_uiEventName != null) {
				m_uiEventName.text = eventName;
			}
			if (m_uiTitleName != null) {
				m_uiTitleName.text = titleName;
			}
		}
	}
}
