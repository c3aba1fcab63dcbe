/*
 * Button part for the episode view that reports a Back, Episode or Play press to the AlbmEpsdView
 * in m_root, passing m_episodeIndex along for Episode buttons. For Episode buttons the base on and
 * off press animations are suppressed. Their look is driven instead by sibling animation pairs
 * that Lock, Select, ForceOffIdle and the exit animation start on absLyt. Other part types keep
 * the base button animations. InitializeFromLayout also points m_replaceImage, when it is set, at
 * a UV entry chosen by the episode index.
 */
namespace LandeLor.Game.Dy
{
	/// <summary>
	/// エピソード閲覧ボタン
	/// </summary>
	public class AlbmEpsdViewBtnParts : AnimButtonBaseEx
	{
		public enum PartsType
		{
			Illegal,	// 不正

			Back,
			Episode,
			Play,
		}

		[UnityEngine.SerializeField]
		private PartsType			m_partsType;
		[UnityEngine.SerializeField]
		private int					m_episodeIndex;

		[UnityEngine.SerializeField]
		private AlbmEpsdView		m_root;
		[UnityEngine.SerializeField]
		private LanbeTix.Gfx.RawImageEx m_replaceImage;


		public PartsType partsType { get { return m_partsType; } }
		public int episodeIndex { get { return m_episodeIndex; } }

		/// <summary>
		/// layout から初期化
		/// </summary>
		/// <param name="layout"></param>
		/// <returns></returns>
		public override bool InitializeFromLayout( LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan )
		{
			base.InitializeFromLayout( layout, uvMan );
			if( m_replaceImage != null ) {
				// Episode indexes start at zero but the UV names are one-based and two-digit, so
				// index 0 looks up "ep_btn_play_txt_01" and index 11 looks up
				// "ep_btn_play_txt_12".
				string uvName = string.Format( "ep_btn_play_txt_{0:D2}", m_episodeIndex + 1 );
				var uvData = uvMan.GetUVData( uvName );
				m_replaceImage.uvRect = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect( uvData );
			}
			return	true;
		}


		/// <summary>
		/// ロック状態にする
		/// </summary>
		public void					Lock()
		{
			// Only Episode parts react, and nothing happens while absLyt is null; Lock,
			// ForceOffIdle and Select each start a different sibling pair (0, 1 and 2).
			if( m_partsType == PartsType.Episode ) {
				if( absLyt != null ) {
					absLyt.StartSiblingAnimGoStop( 0, 0 );
				}
			}
		}
		/// <summary>
		/// 選択状態にする
		/// </summary>
		public void					Select()
		{
			if( m_partsType == PartsType.Episode ) {
				if( absLyt != null ) {
					absLyt.StartSiblingAnimGoStop( 2, 2 );
				}
			}
		}

		/// <summary>
		/// 状態を取った瞬間に強制的に Off 状態にする
		/// </summary>
		public override void ForceOffIdle()
		{
			// The base reset runs first, so the sibling pair below is the last animation started.
			base.ForceOffIdle();
			if( m_partsType == PartsType.Episode ) {
				if( absLyt != null ) {
					absLyt.StartSiblingAnimGoStop( 1, 1 );
				}
			}
		}

		/// <summary>
		/// Returning before the base call keeps the base on animation from replacing the sibling
		/// state an Episode button was put in.
		/// </summary>
		protected override void		PlayOnAnim()
		{
			if( m_partsType == PartsType.Episode ) {
				return;
			}

			base.PlayOnAnim();
		}
		protected override void		PlayExitAnim()
		{
			// Exiting an Episode button starts the same pair as Select, so it ends in the selected
			// look.
			if( m_partsType == PartsType.Episode ) {
				if( absLyt != null ) {
					absLyt.StartSiblingAnimGoStop( 2, 2 );
				}
			} else {
				base.PlayExitAnim();
			}
		}
		protected override void		PlayOffAnim()
		{
			if( m_partsType == PartsType.Episode ) {
				return;
			}

			base.PlayOffAnim();
		}

		/// <summary>
		/// 状態遷移のコールバック
		/// </summary>
		/// <param name="preState"></param>
		/// <param name="nextState"></param>
		protected override void		CallbackChangeState( State preState, State nextState )
		{
			base.CallbackChangeState( preState, nextState );
			// The decide action runs only on a direct Off to OffIdle change; every other
			// transition is handled by the base class alone.
			if( preState == State.Off && nextState == State.OffIdle ) {
				CallbackDecide();
			}
		}

		private void			CallbackDecide()
		{
			if( m_root == null ) {
				return;
			}

			// Illegal or any other value falls through without calling m_root.
			switch( m_partsType ) {
				case PartsType.Back:		m_root.OnClick_Bakc();							break;
				case PartsType.Episode:	m_root.OnClick_Episode( m_episodeIndex );	break;
				case PartsType.Play:		m_root.OnClick_Play();							break;
			}
		}
	}
}
