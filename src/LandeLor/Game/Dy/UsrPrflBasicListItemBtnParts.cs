/*
 * A button part of the profile block that turns a completed press into a call on its owning
 * UsrPrflBasicListItem. The animated base button reports its state changes to CallbackChangeState,
 * which treats the move from Off to OffIdle as the decision. CallbackDecide then picks the owner's
 * OnClick_ method according to the serialized part type.
 */
namespace LandeLor.Game.Dy {
	public class UsrPrflBasicListItemBtnParts : AnimButtonBaseEx {
		//================================================
		// 型
		//================================================
		public enum PartsType {
			Illegal = 0,

			EditName,
			EditComment,
			Record,
			Title,
			Class,
		};

		//================================================
		// シリアライズメンバ
		//================================================
		[UnityEngine.SerializeField]
		PartsType m_partsType;
		[UnityEngine.SerializeField]
		UsrPrflBasicListItem m_root;
		//================================================
		// プロパティ
		//================================================
#region	Property
		public UsrPrflBasicListItemBtnParts.PartsType partsType {
			get {
				return m_partsType;
			}
		}
#endregion	Property

		//================================================
		// オーバーライド用コールバック関数
		//================================================
		protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState) {
			base.CallbackChangeState(preState, nextState);
			// Only the move from Off to OffIdle fires a decision; every other pair of states just
			// runs the base handling.
			switch (preState) {
			case AnimButtonBaseEx.State.Off:
				switch (nextState) {
				case AnimButtonBaseEx.State.OffIdle:
					// 決定
					CallbackDecide();
					break;
				}
				break;
			}
		}

		//================================================
		// プライベート
		//================================================
		// 決定
		void CallbackDecide() {
			// With no owner, or with part type Illegal (which no case matches), the press does
			// nothing.
			if (m_root == null) {
				return;
			}
			switch(m_partsType) {
				case PartsType.EditName:
					m_root.OnClick_EditName();
					break;
				case PartsType.EditComment:
					m_root.OnClick_EditComment();
					break;
				case PartsType.Record:
					m_root.OnClick_Record();
					break;
				case PartsType.Title:
					m_root.OnClick_Title();
					break;
				case PartsType.Class:
					m_root.OnClick_Class();
					break;
			}
		}
	}
}
