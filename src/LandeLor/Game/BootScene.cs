/*
 * Runs the startup steps in a fixed order and then requests the "Day" scene. Each step starts an
 * asynchronous setup on a shared singleton and polls its ready flag once per frame. Co_Boot yields
 * on each nested coroutine, so loading messages, common UI, the system popup, the indicator and
 * the tips never overlap. The letterbox change and the scene request come only after all five
 * finish.
 */
using System.Collections;
using LanbeTix;
using LandeLor.Game;
using LandeLor.Game.Common;

namespace LandeLor.Game
{
	/// <summary>
	/// Boot scene.
	/// </summary>
	public class BootScene : LandeLor.Core.MainSceneBase
	{
        protected override void DoAwake()
        {
            enableFade = false;
        }
        protected override void DoStart()
		{
            StartCoroutine(Co_Boot());
        }

        IEnumerator Co_Boot()
        {
            yield return StartCoroutine(Co_LoadMessage());
            yield return StartCoroutine(Co_LoadCommonUI());
            yield return StartCoroutine(Co_SetupSystemWindow());
            yield return StartCoroutine(Co_SetupIndicator());
            yield return StartCoroutine(Co_SetupTips());

            GameManager.Instance.letterbox.SetMode(LanbeTix.uGUI.UGUILetterBoxController.Mode.Tiled,true);
            NextScene("Day");
        }

        IEnumerator Co_LoadMessage()
        {
            MessageLoader.Instance.Request(MessageLoader.eSheet.system);
            while (MessageLoader.Instance.IsLoading)
            {
                yield return null;
            }
        }

        IEnumerator Co_LoadCommonUI()
        {
            bool isLoading = true;
            // The callback clears the captured local flag that the loop below polls; if it never
            // fires, this step waits forever.
            GameManager.Instance.uiAssetManager.LoadCommon(() =>
            {
                isLoading = false;
            });
            while (isLoading)
            {
                yield return null;
            }
        }

        IEnumerator Co_SetupSystemWindow()
        {
            GameManager.Instance.systemPopup.Setup();
            while (GameManager.Instance.systemPopup.IsSetupping)
            {
                yield return null;
            }
        }

        IEnumerator Co_SetupIndicator()
        {
            GameManager.Instance.SetupIndicator();
            while (!GameManager.Instance.isReadyIndicator)
            {
                yield return null;
            }
        }

        IEnumerator Co_SetupTips()
        {
            GameManager.Instance.SetupTips();
            while (!GameManager.Instance.isReadyTips)
            {
                yield return null;
            }
        }
    }
}
