/*
 * A button that, once its state moves from Off to OffIdle, finds the nearest parent BaseStgView
 * and passes its AreaIndex to that view's area or reward click handler, picked by the serialized
 * parts type.
 */
namespace LandeLor.Game.Dy.EventBig1021
{
	public class CommonStgBtnParts : AnimButtonBaseEx
	{
		public enum PartsType
		{
			Illegal,
			Area,
			Reward,
		}

		[UnityEngine.SerializeField]
		private PartsType m_partsType;
		[UnityEngine.SerializeField]
		public ManualNumberDigit m_uiScore;
		[UnityEngine.SerializeField]
		public LanbeTix.Gfx.RawImageEx m_imgRank;
		[UnityEngine.SerializeField]
		public UnityEngine.UI.Text m_txtStageName;

		public int AreaIndex { get; set; }

		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);
			// The Off to OffIdle change is the decide event; other changes get only the base
			// handling.
			if (preState == State.Off && nextState == State.OffIdle)
			{
				CallbackDecide();
			}
		}

		private void CallbackDecide()
		{
			BaseStgView parentComponent = LanbeTix.Gfx.LayoutUGUIUtility.GetParentComponent<BaseStgView>(base.transform);
			if (parentComponent == null)
			{
				return;
			}
			// Illegal matches no case, so such a button does nothing.
			switch (m_partsType)
			{
			case PartsType.Area:
				parentComponent.OnClick_Area(AreaIndex);
				break;
			case PartsType.Reward:
				parentComponent.OnClick_Reward(AreaIndex);
				break;
			}
		}
	}
}
