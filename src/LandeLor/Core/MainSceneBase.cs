/*
 * Base for a scene root that runs a fixed state machine in Update. An enter phase repeats until
 * DoUpdateEnter returns true, then comes an optional fade-in, then the main phase. After NextScene
 * come an optional fade-out and a leave phase that repeats until DoUpdateLeave returns true, and
 * then the chosen scene is loaded. Subclasses override the Do* hooks, while the Update* methods
 * only move mStep forward and poll GameManager.IsFading.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using LandeLor.Game;

namespace LandeLor.Core
{
	/// <summary>
	/// シーンのルート.
	/// Awake/Start/Update/OnGUI を DoAwake/DoStart/DoUpdate*/DoOnGUI に振り分け、
	/// 入場(DoUpdateEnter → フェードイン) → メイン(DoUpdateMain) → NextScene → フェードアウト → 退場(DoUpdateLeave) → 次のシーンの読み込み
	/// の順に進める。フェードは GameManager の全画面フェーダーで行う.
	/// </summary>
	public class MainSceneBase : MonoBehaviour, IScene
	{
		enum Step
		{
			Enter,
			EnterFadeIn,
			Main,
			LeaveFadeOut,
			Leave,
			End,
		}

		/// <summary>
		/// The order of the Step values matters: NextScene compares with LeaveFadeOut to tell
		/// whether leaving has begun. End has no case in Update, so nothing runs once loading is
		/// requested.
		/// </summary>
		Step mStep = Step.Enter;
		string mNextSceneName;
		bool mEnableFade = true;

		/// <summary>入場時のフェードイン・退場時のフェードアウトを行うか(既定は行う).</summary>
		public bool enableFade
		{
			get { return mEnableFade; }
			set { mEnableFade = value; }
		}

		void Awake()
		{
			DoAwake();
		}

		void Start()
		{
			DoStart();
		}

		void Update()
		{
			switch (mStep)
			{
				case Step.Enter:			UpdateEnter();			break;
				case Step.EnterFadeIn:		UpdateEnterFadeIn();	break;
				case Step.Main:				UpdateMain();			break;
				case Step.LeaveFadeOut:		UpdateLeaveFadeOut();	break;
				case Step.Leave:			UpdateLeave();			break;
			}
		}

		void OnGUI()
		{
			DoOnGUI();
		}

		/// <summary>
		/// 次のシーンへ移る. 退場処理(フェードアウト、DoUpdateLeave)の後に読み込む.
		/// 退場処理中に呼ばれた時は行き先だけを差し替える.
		/// </summary>
		public void NextScene(string sceneName)
		{
			mNextSceneName = sceneName;
			// Once leaving has started only the target changes, so a second call never restarts
			// the fade; a call during Enter jumps straight to leaving.
			if (mStep >= Step.LeaveFadeOut)
			{
				return;
			}
			if (enableFade)
			{
				GameManager.FadeOut();
				mStep = Step.LeaveFadeOut;
			}
			else
			{
				mStep = Step.Leave;
			}
		}

		public void UpdateEnter()
		{
			if (!DoUpdateEnter())
			{
				return;
			}
			if (enableFade)
			{
				GameManager.FadeIn();
				mStep = Step.EnterFadeIn;
			}
			else
			{
				mStep = Step.Main;
			}
		}

		public void UpdateEnterFadeIn()
		{
			if (!GameManager.IsFading())
			{
				mStep = Step.Main;
			}
		}

		public void UpdateMain()
		{
			DoUpdateMain();
		}

		public void UpdateLeaveFadeOut()
		{
			if (!GameManager.IsFading())
			{
				mStep = Step.Leave;
			}
		}

		public void UpdateLeave()
		{
			if (!DoUpdateLeave())
			{
				return;
			}
			mStep = Step.End;
			SceneManager.LoadScene(mNextSceneName);
		}

		/// <summary>Awake 時の処理.</summary>
		protected virtual void DoAwake()
		{
		}

		/// <summary>Start 時の処理.</summary>
		protected virtual void DoStart()
		{
		}

		/// <summary>入場処理. true を返すと入場完了.</summary>
		protected virtual bool DoUpdateEnter()
		{
			return true;
		}

		/// <summary>メインの毎フレーム処理.</summary>
		protected virtual void DoUpdateMain()
		{
		}

		/// <summary>退場処理. true を返すと次のシーンを読み込む.</summary>
		protected virtual bool DoUpdateLeave()
		{
			return true;
		}

		/// <summary>OnGUI 時の処理.</summary>
		protected virtual void DoOnGUI()
		{
		}
	}
}
