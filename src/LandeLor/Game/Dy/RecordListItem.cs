/*
 * Displays one past event record as an event image plus up to three labelled value slots for high
 * score, event points and rank. InitializeFromLayout must run first, because it looks up the title
 * and frame UV rectangles that UpdateDisplay later assigns to the slot images. UpdateDisplay packs
 * the items to show into the leading slots and hides any slot left over. The value getters read
 * straight from historyData, which must be set before UpdateDisplay is called.
 */
using System.Collections.Generic;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix.Gfx;
using LanbeTix;

namespace LandeLor.Game.Dy {
	public class RecordListItem : UIObject {
		private enum KetaImage {
			Pt,
			Rank,
		}

		//================================================
		// パブリック
		//================================================
		//--- プロパティ
		public NetEventRecordData historyData { get; set; }
		public int HighScore {
			get {
				return this.historyData.highScore;
			}
		}
		public int Point {
			get {
				return this.historyData.point;
			}
		}
		public int Rank {
			get {
				return this.historyData.rank;
			}
		}
		public int eventID {
			get {
				return this.historyData.eventID;
			}
		}

		//================================================
		// パブリック
		//================================================
		public override System.Collections.IEnumerator Co_Clear() {
			// Waits for the event image's own clear to finish before lowering the refresh count,
			// so the count stays raised for the whole clear.
			this.AddRefreshCount();

			if(this.m_eventImage != null) {
				yield return StartCoroutine(this.m_eventImage.Co_Clear());
			}

			this.SubRefreshCount();
		}

		/// <summary>
		/// Pulls the UV rectangles by name from uvMan. The {0:D2} format with i + 1 gives the
		/// suffixes 01, 02 and 03 for titles, and 01 and 02 for number frames.
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan) {
			base.InitializeFromLayout(layout, uvMan);

			const string TITLE_UV_NAME = "menu_p_pastrecord_title_{0:D2}";
			const string KETA_UV_NAME = "menu_p_pastrecord_keta_{0:D2}";
			string name;

			System.Text.StringBuilder sb = new System.Text.StringBuilder(TITLE_UV_NAME.Length + 8);

			// イベントポイントなどのタイトル
			this.m_titleUVs = new UnityEngine.Rect[3];
			for(int i = 0; i < this.m_titleUVs.Length; ++i) {
				sb.Clear();
				sb.AppendFormat(TITLE_UV_NAME, i + 1);
				name = sb.ToString();
				TexUVData uvData = uvMan.GetUVData(name);
				this.m_titleUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
			}

			// 数値の下丸枠
			this.m_ketaUVs = new UnityEngine.Rect[2];
			for(int i = 0; i < this.m_ketaUVs.Length; ++i) {
				sb.Clear();
				sb.AppendFormat(KETA_UV_NAME, i + 1);
				name = sb.ToString();
				TexUVData uvData = uvMan.GetUVData(name);
				this.m_ketaUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
			}

			return true;
		}

		// データを適用する
		public void UpdateDisplay() {
			// リクエストイベントの画像
			if(this.m_eventImage != null) {
				this.m_eventImage.SetImage(TextureLoader.TextureType.RecordEventImage, this.eventID);
			}

			// データ表示する項目リスト作成
			List<Koumoku> koumokuList = new List<Koumoku>();
			{
				koumokuList.Clear();
				// Three slots always exist, matching the three title UVs. Each slot starts as
				// Illegal so that unused slots are hidden below.
				for(int i = 0; i < 3; ++i) {
					koumokuList.Add(Koumoku.Illegal);
				}
				int koumokuCount = 0;
				// A negative value skips its item and later items move up. For example, HighScore
				// -1 and Point 50 give EventPt, Rank, Illegal.
				if(this.HighScore >= 0) {
					koumokuList[koumokuCount++] = Koumoku.HighScore;
				}
				if(this.Point >= 0) {
					koumokuList[koumokuCount++] = Koumoku.EventPt;
				}
				// 順位は無条件で表示する
				koumokuList[koumokuCount++] = Koumoku.Rank;
			}

			// Slot i drives element i of m_uiText, m_uiTitleImage, m_uiKetaImage and m_uiBase, so
			// each of those lists needs at least three entries.
			for(int i = 0; i < koumokuList.Count; ++i) {
				if(koumokuList[i] == Koumoku.Illegal) {
					// テキストの無効化
					this.m_uiText[i].enabled = false;
					// タイトル画像の無効化
					this.m_uiTitleImage[i].enabled = false;
					// 数値枠画像の無効化
					this.m_uiKetaImage[i].enabled = false;
					// ベース画像の無効化
					this.m_uiBase[i].enabled = false;
				} else {
					bool ketaEnabled = true;

					switch(koumokuList[i]) {
						case Koumoku.Rank:
							// A rank of 0 or less shows the out-of-rank text instead of a number
							// and hides the number frame.
							if(this.Rank <= 0) {
								// 圏外メッセージ
								// 日替わりのメッセージを使う
								MessageBank bank = null;
								if(LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.IsExistBank("day")) {
									bank = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetBank("day");
								}
								// Falls back to the literal text when the day message bank is not
								// loaded.
								if(bank != null) {
									this.m_uiText[i].text = bank.GetMessageByLabel("event_record_rank_empty", 0);
								} else {
									this.m_uiText[i].text = "圏外";
								}
								ketaEnabled = false;
							} else {
								this.m_uiText[i].text = this.Rank.ToString();
							}
							// UV indices by item: rank uses title 1 and frame 1, high score uses
							// title 2 and frame 0, and event points use title 0 and frame 0.
							this.m_uiTitleImage[i].uvRect = this.m_titleUVs[1];
							this.m_uiKetaImage[i].uvRect = this.m_ketaUVs[1];
							break;
						case Koumoku.HighScore:
							this.m_uiText[i].text = this.HighScore.ToString();
							this.m_uiTitleImage[i].uvRect = this.m_titleUVs[2];
							this.m_uiKetaImage[i].uvRect = this.m_ketaUVs[0];
							break;
						case Koumoku.EventPt:
							this.m_uiText[i].text = this.Point.ToString();
							this.m_uiTitleImage[i].uvRect = this.m_titleUVs[0];
							this.m_uiKetaImage[i].uvRect = this.m_ketaUVs[0];
							break;
					}
					// テキストの有効化
					this.m_uiText[i].enabled = true;
					// タイトル画像の有効化
					this.m_uiTitleImage[i].enabled = true;
					// 数値枠画像の有効化
					this.m_uiKetaImage[i].enabled = ketaEnabled;
					// ベース画像の有効化
					this.m_uiBase[i].enabled = true;
				}
			}
		}

		//================================================
		// プライベート
		//================================================
		//--- エディタ登録
		[UnityEngine.SerializeField]
		LoadImageIcon m_eventImage;
		[UnityEngine.SerializeField]
		List<UnityEngine.UI.Text> m_uiText;
		[UnityEngine.SerializeField]
		List<RawImageEx> m_uiTitleImage;
		[UnityEngine.SerializeField]
		List<RawImageEx> m_uiKetaImage;
		[UnityEngine.SerializeField]
		List<RawImageEx> m_uiBase;

		//--- プログラム
		private enum Koumoku {
			EventPt,
			Rank,
			HighScore,

			Illegal
		}
		// 項目用単位画像UVリスト
		private UnityEngine.Rect[] m_titleUVs = null;
		// 数値の下に敷く丸画像のUV
		private UnityEngine.Rect[] m_ketaUVs = null;
	}
}
