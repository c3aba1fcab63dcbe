/*
 * Drives the formation toggle button. OnClick runs a chain of game-state and touch guards, fires
 * the onClick callback, and asks ShUIFormationController to switch modes, swapping the sprite only
 * when that call reports success. The current sprite doubles as the mode state: m_spriteToGame is
 * shown while the formation screen is open, and the SpMode flag selects the alternative sprite and
 * effect for the other state. ShUIFormationChangeInfo is a separate holder for two position IDs
 * with their players.
 */
using UnityEngine;
using UnityEngine.UI;

using LandeLor.Game.Common;

namespace LandeLor.Game.Sh
{
    public class ShUIFormationButton : MonoBehaviour
    {
    	[SerializeField]
    	private Sprite m_spriteToGame;
    	[SerializeField]
    	private Sprite m_spriteToForm;
        [SerializeField]
        private Sprite m_spriteToFormSpMode;
        [SerializeField]
        private Image m_imageSpEffect;

        private Image mImageButton;

        public bool isSpMode { get; private set; }
    	public bool enabledDown { get; set; }

        void Awake()
        {
            mImageButton = GetComponent<Image>();
            
            SetSpMode( false );

            enabledDown = true;
        }

        public System.Action onClick { get; set; }

    	public void OnClick()
    	{
            if( !enabledDown ){ return; }

            if( !ShScene.Instance.inGame ){ return; }

            if( ShMissionEventController.Instance.IsAllEnemyDestroied() ){ return; }

            if( ShPlayerController.Instance.IsFormChainging() )
            {
                return;
            }

            if( ShCutSceneController.Instance.isPlaying ){ return; }

            if( LanbeTix.InputManager.isTouchEmpty ){ return; }

            // Goes on only when the touch with ID 0 is the single one present.
            if( LanbeTix.InputManager.Instance.ExistOnlyTouchID( 0 ) == false ){ return; }
            
            // The callback fires before the tutorial check, so it runs even when the tutorial then
            // blocks the switch.
            if( onClick != null ){ onClick(); }

            if(( mImageButton.sprite == m_spriteToGame )&&
               ( ShScene.Instance.tutorial.CheckFormationEnd() == false )){ return; }

    		if(ShUIFormationController.Instance.OnClick_FormationButton()){ SwapImage(); }
    	}

        public void SwapImage()
        {
            // The sprite is the state: the game sprite means the formation screen is open, so the
            // button returns to the form sprite, and the other way round.
            if( mImageButton.sprite == m_spriteToGame ){ SetInGameImage(); }
            else{ SetInFormImage(); }
        }

        public void SetInGameImage()
        {
            // Reapplies the stored SpMode to pick the plain or SpMode form sprite and its effect.
            // The size always comes from the plain form sprite's rect.
            SetSpMode( isSpMode );
            mImageButton.rectTransform.SetSizeWithCurrentAnchors( RectTransform.Axis.Horizontal , m_spriteToForm.rect.width );
            mImageButton.rectTransform.SetSizeWithCurrentAnchors( RectTransform.Axis.Vertical   , m_spriteToForm.rect.height );
        }
        public void SetInFormImage()
        {
            mImageButton.sprite = m_spriteToGame;
            mImageButton.rectTransform.SetSizeWithCurrentAnchors( RectTransform.Axis.Horizontal , m_spriteToGame.rect.width );
            mImageButton.rectTransform.SetSizeWithCurrentAnchors( RectTransform.Axis.Vertical   , m_spriteToGame.rect.height );
            m_imageSpEffect.gameObject.SetActive( false );
        }

        public void SetSpMode( bool spmode )
        {
            isSpMode = spmode;
            if( spmode ) 
            {
                mImageButton.sprite = m_spriteToFormSpMode;
                m_imageSpEffect.gameObject.SetActive( true );
            }
            else
            {
                mImageButton.sprite = m_spriteToForm;
                m_imageSpEffect.gameObject.SetActive( false );
            }
        }
    }

    public class ShUIFormationChangeInfo
    {
        public ShUIFormationChangeInfo()
        {
            // -1 and null mark a slot that has not been set yet.
            positionID1 = -1;
            positionID2 = -1;
            player1 = null;
            player2 = null;
        }

        public int positionID1 { get; private set; }
        public int positionID2 { get; private set; }

        public ShPlayer player1 { get; private set; }
        public ShPlayer player2 { get; private set; }

        public void SetPlayer1(int posiId, ShPlayer player)
        {
            positionID1 = posiId;
            player1 = player;
        }
        public void SetPlayer2(int posiId, ShPlayer player)
        {
            positionID2 = posiId;
            player2 = player;
        }
    }
}
