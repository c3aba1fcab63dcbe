namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 詳細情報リストアイテムのボタンパーツ.
	/// </summary>
	public class CmnEquipStatusItemBtnParts : AnimButtonBaseEx
	{
		/// <summary> パーツの種別.</summary>
		[UnityEngine.SerializeField] PartsType m_partsType;
		/// <summary> パーツの種別.</summary>
		public enum PartsType
		{
			Illegal		,
			Detail		,	// 詳細情報.
		}

		/// <summary> 親オブジェクト. </summary>
		[UnityEngine.SerializeField] CmnEquipStatusItem m_root;

		/// <summary> パーツの種別. </summary>
		public PartsType partsType { get { return m_partsType; } }

		/// <summary>
		/// 初期化.
		/// </summary>
		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			return true;
		}

		/// <summary>
		/// CallbackChangeState cb.
		/// (OnAnimEventはリストビューの特殊なアサイン制限でいまいち動きがおかしいので代わり).
		/// </summary>
		protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			// ボタン押下.
			if (preState == AnimButtonBaseEx.State.Off && nextState == AnimButtonBaseEx.State.OffIdle)
			{
				// Only the Off-to-OffIdle transition counts as a press; every other transition
				// stops at the base handling.
				CallbackDecide();
			}
		}

		/// <summary>
		/// 決定時の処理.
		/// </summary>
		private void CallbackDecide()
		{
			// Without an assigned root, the press is ignored.
			if (m_root == null)
			{	return;	}

			// Only Detail dispatches; Illegal and any other value do nothing.
			switch (m_partsType)
			{
				case PartsType.Detail:	m_root.OnClick_Detail();	break;
			}
		}
	}
}
