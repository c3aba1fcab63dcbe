/*
 * A menu button that, when its state moves from Off to OffIdle, passes its serialized category to
 * the serialized RootMenuView's execute or description handler, picked by its parts type. Illegal,
 * or a root that is not set, does nothing.
 */
namespace LandeLor.Game.Dy.EventBig1021
{
	public class RootMenuViewBtnParts : AnimButtonBaseEx
	{
		public enum PartsType
		{
			Illegal,
			Execute,
			Description,
		}
		public enum CategoryType
		{
			MainStage,
			SpStage,
			SubStage,
			Weapon,
			Costume,
			Detail,
		}

		[UnityEngine.SerializeField]
		private PartsType m_partsType;
		[UnityEngine.SerializeField]
		private CategoryType m_catType;
		[UnityEngine.SerializeField]
		private RootMenuView m_root;

		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);
			if(preState == State.Off && nextState == State.OffIdle)
			{
				CallbackDecide();
			}
		}

		private void CallbackDecide()
		{
			if(m_root == null)
			{
				return;
			}
			switch (m_partsType)
			{
			case PartsType.Execute:
				m_root.OnClick_Execute(m_catType);
				break;
			case PartsType.Description:
				m_root.OnClick_Desc(m_catType);
				break;
			}
		}
	}
}
