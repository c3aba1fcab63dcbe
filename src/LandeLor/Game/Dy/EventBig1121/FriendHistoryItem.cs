/*
 * One row of a friend-history list. InitializeFromLayout caches the medal view and two background
 * UV rects. The owner sets itemIndex, userName, TitleID and DateValue, then calls UpdateDisplay.
 * UpdateDisplay fills the texts, alternates the background by row parity, shows the medal only for
 * a positive title ID, and finally enables the layout root. Restart and Clear hide the root; Clear
 * also removes the medal image.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1121 {
	public class FriendHistoryItem : UIObject {
		/// <summary> 対象のユーザ名 </summary>
		[SerializeField] Text m_txtUserName;
		/// <summary> 日付テキスト </summary>
		[SerializeField] Text m_txtDate;
		/// <summary> 称号アイコン </summary>
		[SerializeField] LoadImageIcon m_ldimgMedal;
		/// <summary> 背景画像 </summary>
		[SerializeField] RawImageEx m_imgBG;

		/// <summary> 背景UV情報 </summary>
		Rect[] m_BGTexUVs;

		/// <summary> 称号の表示非表示 </summary>
		ViewBase m_vbMedal;

		/// <summary> 日時の値 </summary>
		long m_date;

		/// <summary>
		/// Starts at -1, which keeps the medal hidden until a positive ID is set.
		/// </summary>
		int titleID = -1;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan) {
			base.InitializeFromLayout(layout, uvMan);

			m_vbMedal = layout.FindViewById("medal_tc");

			// 背景画像UV情報の取得
			StringBuilder sb = new StringBuilder();
			// Two backgrounds are used for alternating rows.
			m_BGTexUVs = new Rect[2];
			for(int i = 0; i < m_BGTexUVs.Length; i++) {
				sb.Clear();
				// D2 formatting gives "list_friend_base_other_01" for i = 0 and "_02" for i = 1.
				sb.AppendFormat("list_friend_base_other_{0:D2}", i + 1);
				TexUVData uvData = uvMan.GetUVData(sb.ToString());
				m_BGTexUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
			}

			return true;
		}

		/// <summary>
		/// リストデータのインデックス
		/// </summary>
		public int itemIndex { get; set; }

		/// <summary>
		/// 対象ユーザの名前
		/// </summary>
		public string userName { get; set; }

		/// <summary>
		/// 称号のID
		/// </summary>
		public int TitleID {
			get {
				return titleID;
			}
			set {
				titleID = value;
			}
		}


		/// <summary>
		/// 通知日時の表示用文字列
		/// </summary>
		string dateString {
			get {
				// Formats the stored raw value each time it is read; it is only used by
				// UpdateDisplay.
				return DyUtility.GetDateFormatText_mmdd_hhMM(this.m_date);
			}
		}
		/// <summary>
		/// 通知日時のセット
		/// </summary>
		public long DateValue {
			set {
				m_date = value;
			}
		}

		/// <summary>
		/// 再リビルド前の表示設定
		/// </summary>
		public override void Restart() {
			// Hides the row until UpdateDisplay turns it back on.
			m_layoutRuntime.Layout.Root.enabled = false;
		}
		/// <summary>
		/// 前データのクリア
		/// </summary>
		public override void Clear() {
			// Clears the old medal so a reused row does not show the previous user's title.
			m_ldimgMedal.RemoveImage();

			m_vbMedal.enabled = false;
			m_layoutRuntime.Layout.Root.enabled = false;
		}

		/// <summary>
		/// 表示データを指定して表示させる
		/// </summary>
		public void UpdateDisplay() {
			// 項目表示
			if(null != m_txtUserName) {
				m_txtUserName.text = userName;
			}
			if(null != m_txtDate) {
				m_txtDate.text = dateString;
			}
			if(null != m_imgBG) {
				// 背景画像の設定
				m_imgBG.uvRect = m_BGTexUVs[itemIndex % 2];
			}
			// 称号
			if(null != m_vbMedal) {
				// Zero and negative IDs hide the medal.
				m_vbMedal.enabled = 0 < titleID ? true : false;
			}

			if(null != m_ldimgMedal && 0 < titleID) {
				// The image is loaded only for a positive ID; otherwise the image removed in Clear
				// stays empty.
				m_ldimgMedal.SetTitleImage(titleID, global::LandeLor.Game.Common.TextureLoader.PachType.S);
				
			}

			// Showing the root is the last step, so the row appears only after every field is
			// filled.
			m_layoutRuntime.Layout.Root.enabled = true;
		}
	}
}
