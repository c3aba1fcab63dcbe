/*
 * Button part of the internal view. When its state goes from Off to OffIdle, it calls the root
 * view's Law or Shop handler, chosen by the serialized parts type. The Law variant also points
 * child images whose name contains "btn_law_tc" at the "btn_law_02" texture region when
 * initialized.
 */
using UnityEngine;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    public class ShpMCInternalViewBtnParts : AnimButtonBaseEx
    {
		public enum PartsType
		{
			Illegal = 0,
			Law,			// 特定商取引
			Shop,			// ショップ
		}

		[SerializeField]
		private PartsType m_partsType;
		public PartsType partsType { get { return m_partsType; } }


		[SerializeField]
		private ShpMCInternalView m_root;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// 「特定商取引」の文字テクスチャの切り替え
			if(m_partsType == PartsType.Law)
			{
				// The true argument includes inactive children.
				RawImageEx[] texList = base.GetComponentsInChildren<RawImageEx>(true);
				foreach(RawImageEx tex in texList)
				{
					if(tex.name.Contains("btn_law_tc"))
					{
						TexUVData uv = uvMan.GetUVData("btn_law_02");
						tex.uvRect = LayoutUGUIUtility.MakeUnityUVRect(uv);
					}
				}
			}

			return true;
		}

		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			// Only the Off to OffIdle change counts as a press; every other change does nothing
			// beyond the base handling.
			switch(preState)
			{
				case State.Off:
					// 無効からオフ中に切り替わったとき、ボタンの処理を行う
					if(nextState == State.OffIdle)
					{
						CallbackDecide();
					}
					break;
			}
		}

		private void CallbackDecide()
		{
			if(m_root == null)
			{
				return;
			}

			// Illegal, or a missing root, does nothing.
			switch(m_partsType)
			{
				// 特定商取引
				case PartsType.Law:
					m_root.OnClick_Law();
					break;

				// ショップ
				case PartsType.Shop:
					m_root.OnClick_Shop();
					break;
			}
		}
	}
}
