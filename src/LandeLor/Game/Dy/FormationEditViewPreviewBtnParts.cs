/*
 * Drives a two-state preview toggle button. Its animation clips come from one of two sets: names
 * ending in k01 while m_isPreviewShow is false, and names ending in k02 while it is true. Each
 * time the off animation finishes, the state goes to OffIdle and the flag is inverted. That
 * inversion makes the next wait, on, exit and decide clips use the other set. The inherited
 * state-change callback turns the Off to OffIdle transition into a call to the owner's
 * OnClick_Preview, passing the flag.
 */
using LandeLor.Net;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// プレビューボタン
	/// </summary>
	public class FormationEditViewPreviewBtnParts : AnimButtonBaseEx
	{
		/// <summary>
		/// パーツタイプ.
		/// </summary>
		public enum PartsType
		{
			/// <summary>不正</summary>
			Illegal,
			/// <summary>プレビュー表示切り替え.</summary>
			Preview,
		}
		[UnityEngine.SerializeField]
		PartsType m_partsType;		/// パーツタイプ.
		[UnityEngine.SerializeField]
		FormationEditView m_root;	/// オーナー.
		/// <summary>
		/// Selects the clip set and is the value handed to OnClick_Preview. Besides the public
		/// setter, the only change is the inversion in OnFinishOffAnim.
		/// </summary>
		private bool m_isPreviewShow = false;//渡されるデータを保持しておくためのメンバのため、決め打ち

		public PartsType partsType { get { return m_partsType; } }
		public bool isPreviewShow { 
			get{ return m_isPreviewShow;}
			set{m_isPreviewShow = value;}
		}

		/// <summary>
		/// 強制的に決定状態にする.
		/// </summary>
		public override void ForceOffIdle()
		{
			base.ForceOffIdle();

			//切り替えボタンの表示を切り替える（表示されているのはプレビュー非表示への切り替えか、スキン変更へのボタン）
			if(absLyt !=null) {
				// After the base class forces the decided state, shows the wait clip that matches
				// the current flag.
				if(!m_isPreviewShow) {
					absLyt.StartSiblingAnimGoStop("st_wait_k01");
				} else {
					absLyt.StartSiblingAnimGoStop("st_wait_k02");
				}
			}
			
		}


		// 表示の再生.
		protected override void PlayOnAnim()
		{
			if(absLyt !=null) {
				if(!m_isPreviewShow) {
					// In every Play method the two clip names share the same k01 or k02 suffix, so
					// a set is never mixed.
					absLyt.StartSiblingAnimGoStop("go_bot_on_k01","st_bot_on_k01");
				} else {
					absLyt.StartSiblingAnimGoStop("go_bot_on_k02","st_bot_on_k02");
				}
			}
		}

		// 消去の再生.
		protected override void PlayExitAnim()
		{
			if(absLyt !=null) {
				if(!m_isPreviewShow) {
					absLyt.StartSiblingAnimGoStop("go_bot_off_k01","st_bot_off_k01");
				} else {
					absLyt.StartSiblingAnimGoStop("go_bot_off_k02","st_bot_off_k02");
				}
			}
		}

		// 非表示の再生.
		protected override void PlayOffAnim()
		{
			if(absLyt !=null) {
				if(!m_isPreviewShow) {
					absLyt.StartSiblingAnimGoStop("go_bot_decide_k01","st_bot_decide_k01");
				} else {
					absLyt.StartSiblingAnimGoStop("go_bot_decide_k02","st_bot_decide_k02");
				}
			}
		}

		// 表示アニメ終了通知.
		protected override void OnFinishOnAnim()
		{
			// The state becomes OnIdle before the logo clips start, so they play while the button
			// already counts as idle.
			SetState(State.OnIdle);
			if(absLyt!=null) {
				if(!m_isPreviewShow) {
					//切り替え時には表示非表示の切り替え
					absLyt.StartSiblingAnimGoStop("logo_bot_k01","loen_bot_k01");
				} else {
					absLyt.StartSiblingAnimGoStop("logo_bot_k02","loen_bot_k02");
				}
			}
		}

		// 非表示アニメ終了通知.
		protected override void OnFinishOffAnim()
		{
			// The inversion comes after SetState(State.OffIdle) returns. Anything that call does
			// synchronously still sees the value from before the inversion.
			SetState(State.OffIdle);
			//フラグ入れ替え（表示かプレビューかの状態を決定：trueが表示）
			m_isPreviewShow = !m_isPreviewShow;
		}
		
		// 非アクティブ => 表示開始へ遷移.
		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			// 非アクティブ => 表示完了への遷移が決定対象
			if(preState == State.Off && nextState == State.OffIdle)
			{
				CallbackDecide();
			}
		}

		// 決定.
		void CallbackDecide()
		{
			if (m_root == null)
			{
				return;
			}

			switch (m_partsType)
			{
				// Only Preview forwards the flag; Illegal falls through the switch and does
				// nothing.
				case PartsType.Preview:
					m_root.OnClick_Preview(m_isPreviewShow);
					break;

			}
		}
	}
}
