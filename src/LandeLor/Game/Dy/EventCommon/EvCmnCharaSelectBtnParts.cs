namespace LandeLor.Game.Dy.EventCommon {
	using LandeLor.Game.Common;
	using LanbeTix.Gfx;
	using UnityEngine;

	/// <summary>
	/// パーツ.
	/// </summary>
	public class EvCmnCharaSelectBtnParts : AnimButtonBaseEx
	{

		/// <summary>
		/// パーツ種別.
		/// </summary>
		public enum PartsType
		{
			/// <summary>
			/// 指定なし.
			/// </summary>
			Illegal = 0,
			
			/// <summary>
			/// タップ.
			/// </summary>
			Execute,
		}

		/// <summary>
		/// カテゴリ.
		/// </summary>
		public enum CategoryType
		{
			/// <summary>
			/// 指定なし.
			/// </summary>
			Illegal = 0,

			/// <summary>
			/// 選択.
			/// </summary>
			SelChara = 1,

			/// <summary>
			/// 選択キャンセル.
			/// </summary>
			SelCancel = 2,

			/// <summary>
			/// 探しに行く.
			/// </summary>
			GoSearch = 3,

			/// <summary>
			/// 治療(複数).
			/// </summary>
			ModeCureMulti = 4,

			/// <summary>
			/// 治療キャンセル(複数).
			/// </summary>
			ModeCancelCureMulti = 5,

		}
		
		/// <summary>
		/// ボタン種別.
		/// </summary>
		[SerializeField]
		PartsType m_partsType;

		/// <summary>
		/// カテゴリ.
		/// </summary>
		[SerializeField]
		CategoryType m_CategoryType;

		/// <summary>
		/// 種別.
		/// </summary>
		public PartsType Parts { get { return m_partsType; } }

		/// <summary>
		/// カテゴリ.
		/// </summary>
		public CategoryType Category { get { return m_CategoryType; } }

		/// <summary>
		/// ボタンのインデックス.
		/// </summary>
		public int BtnIndex { get; set; }
		
		/// <summary>
		/// 状態変更時のコールバック.
		/// </summary>
		/// <param name="preState">変更前の状態.</param>
		/// <param name="nextState">変更後の状態.</param>
		protected override void CallbackChangeState(State preState, State nextState) {

			// The base state handling runs first, so the decide step sees the button's state
			// already switched.
			base.CallbackChangeState(preState, nextState);

			// オフ状態へ移行を確定した時.
			if (preState == State.Off && nextState == State.OffIdle) { 
				// Only the Off to OffIdle step fires a decide, so one press and release sends at
				// most one click.
				this.CallbackDecide();
			}
		}

		/// <summary>
		/// 決定処理.
		/// </summary>
		protected virtual void CallbackDecide() {
			EvCmnCharaSelectWindow parentWindow = LayoutUGUIUtility.GetParentComponent<EvCmnCharaSelectWindow>(this.transform);

			// 親がEvCmnCharaSelectItemなら有効状態を確認.
			EvCmnCharaSelectItem parentItem = LayoutUGUIUtility.GetParentComponent<EvCmnCharaSelectItem>(this.transform);
			// Inside an item, only an enabled item forwards the click. A button with no item
			// parent always forwards. With no window above it, nothing happens.
			if (parentItem != null && parentWindow != null) {
				if (parentItem.IsEnable) {
					// Only Execute forwards the click; Illegal does nothing.
					switch (this.m_partsType) {
						case PartsType.Execute: parentWindow.OnClick_Execute(this.m_CategoryType, this.BtnIndex); break;
					}
				}
			} else if (parentWindow != null) {
				switch (this.m_partsType) {
					case PartsType.Execute: parentWindow.OnClick_Execute(this.m_CategoryType, this.BtnIndex); break;
				}
			}
		}
	}
}
