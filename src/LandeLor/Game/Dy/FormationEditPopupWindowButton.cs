/*
 * Drives one button of the formation edit popup. Its serialized parts type selects which popup
 * action it triggers, and its serialized index ties it to a page slot. ID carries the motion or
 * wallpaper id that the popup assigns. When the button's state moves from DownIdle to Off,
 * CallbackDecide forwards the tap to the popup held in m_root.
 */
namespace LandeLor.Game.Dy
{
	public class FormationEditPopupWindowButton : AnimButtonBaseEx
	{
		public enum PartsType
		{
			Illegal,
			Item1,
			Item2,
			Item3,
			Item4,
			Item5,
			Item6,
			Item7,
			Item8,
			Item9,
			Item10,
			BGItem1,
			BGItem2,
			BGItem3,
			BGItem4,
			Prev,
			Next,
			Cancel,
			Decide
		}

		[UnityEngine.SerializeField]
		private FormationEditPopupWindowButton.PartsType m_partsType;

		[UnityEngine.SerializeField]
		private FormationEditPopupView m_root;

		/// <summary>
		/// The popup finds item buttons by this value and matches taps against it, so it must equal
		/// the item offset: 3 for Item4 or for BGItem4.
		/// </summary>
		[UnityEngine.SerializeField]
		private int m_index = -1;

		public int buttonIndex
		{
			get;
			set;
		}

		public FormationEditPopupWindowButton.PartsType partsType
		{
			get
			{
				return this.m_partsType;
			}
		}

		public int index
		{
			get
			{
				return this.m_index;
			}
		}

		public int ID
		{
			get;
			set;
		}

		/// <summary>
		/// 表示設定 (_isImpossible が true のときは押せない表示にする)
		/// </summary>
		public void SetVisible(bool _visible, bool _isImpossible)
		{
			this.SetVisible(_visible);
			if (_isImpossible)
			{
				this.SetImpossibleTouch();
			}
		}

		protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState)
		{
			base.CallbackChangeState(preState, nextState);
			if (preState == AnimButtonBaseEx.State.DownIdle && nextState == AnimButtonBaseEx.State.Off)
			{
				this.CallbackDecide();
			}
		}

		/// <summary>
		/// Item offsets are measured from the first member of each group: Item4 gives 3 and BGItem2
		/// gives 1, covering slots 0 to 9 and 0 to 3. Illegal does nothing.
		/// </summary>
		private void CallbackDecide()
		{
			switch (this.m_partsType)
			{
			case FormationEditPopupWindowButton.PartsType.Item1:
			case FormationEditPopupWindowButton.PartsType.Item2:
			case FormationEditPopupWindowButton.PartsType.Item3:
			case FormationEditPopupWindowButton.PartsType.Item4:
			case FormationEditPopupWindowButton.PartsType.Item5:
			case FormationEditPopupWindowButton.PartsType.Item6:
			case FormationEditPopupWindowButton.PartsType.Item7:
			case FormationEditPopupWindowButton.PartsType.Item8:
			case FormationEditPopupWindowButton.PartsType.Item9:
			case FormationEditPopupWindowButton.PartsType.Item10:
			{
				int num = (int)(this.m_partsType - FormationEditPopupWindowButton.PartsType.Item1);
				this.m_root.OnClick_MotionItem(num);
				break;
			}
			case FormationEditPopupWindowButton.PartsType.BGItem1:
			case FormationEditPopupWindowButton.PartsType.BGItem2:
			case FormationEditPopupWindowButton.PartsType.BGItem3:
			case FormationEditPopupWindowButton.PartsType.BGItem4:
			{
				int num = (int)(this.m_partsType - FormationEditPopupWindowButton.PartsType.BGItem1);
				this.m_root.OnClick_BGItem(num);
				break;
			}
			case FormationEditPopupWindowButton.PartsType.Prev:
				this.m_root.OnClick_Prev();
				break;
			case FormationEditPopupWindowButton.PartsType.Next:
				this.m_root.OnClick_Next();
				break;
			case FormationEditPopupWindowButton.PartsType.Cancel:
				this.m_root.OnClick_Cancel();
				break;
			case FormationEditPopupWindowButton.PartsType.Decide:
				this.m_root.OnClick_Decide();
				break;
			}
		}
	}
}
