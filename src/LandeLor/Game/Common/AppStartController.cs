/*
 * Runs the app start-up sequence as a chain of phases, each one a coroutine. ExecStart,
 * ExecStartFirst and ExecStartTransfer choose the first phase by mode and reset the flags, but
 * they start nothing themselves. The caller then calls MoveNextPhase again and again; it runs the
 * pending phase only when no phase is running and the sequence is neither finished nor completed.
 * Each phase sets m_nextPhase and clears m_workPhase when it is done, so the caller polls
 * isExecutingPhase, isFinished and isCompleted. A first start goes ConfirmTerms, Start1,
 * MinimumDownload, Start2, Start3, Start4, Login; a transfer goes InputShiftCode, Login.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Net;
using LandeLor.Core;
using LandeLor.Game.Dy;
using LandeLor.Net;

namespace LandeLor.Game.Common
{
	public class AppStartController : MonoBehaviour
	{
		/// <summary>
		/// Cached singleton. It is null until Instance first finds or creates the component, and
		/// Release sets it back to null.
		/// </summary>
		private static AppStartController m_instance = null;

		public static AppStartController Instance
		{
			get
			{
				// Looks up an existing component first. If there is none, it creates a new
				// GameObject carrying the component and names it after ToString(). The result is
				// kept across scene loads.
				if (m_instance == null)
				{
					m_instance = (AppStartController)FindObjectOfType(typeof(AppStartController));
					// When more than one component exists, the first one found is returned early,
					// before DontDestroyOnLoad is applied.
					if (1 < FindObjectsOfType(typeof(AppStartController)).Length)
					{
						return m_instance;
					}

					if (null == m_instance)
					{
						GameObject go = new GameObject();
						m_instance = go.AddComponent<AppStartController>();
						m_instance.name = m_instance.ToString();
					}
					DontDestroyOnLoad(m_instance);
				}
				return m_instance;
			}
		}

		/// <summary>
		/// Destroys the whole GameObject and clears the cache, so the next Instance access searches
		/// or creates again.
		/// </summary>
		public static void Release()
		{
			if( m_instance != null )
			{
				Destroy( m_instance.gameObject );
				m_instance = null;
			}
		}

//==============================================================================
// 
//==============================================================================
		private AppStart.Mode			m_mode		= default(AppStart.Mode);
		/// <summary>
		/// Phase now running or last run. Ilegal means no phase has run since the last ExecStart
		/// call.
		/// </summary>
		private AppStart.Phase			m_phase		= AppStart.Phase.Ilegal;
		/// <summary>
		/// Phase that the next MoveNextPhase will run. Each phase coroutine writes it;
		/// MoveNextPhase resets it to Ilegal once it has consumed it.
		/// </summary>
		private AppStart.Phase			m_nextPhase	= AppStart.Phase.Ilegal;
		/// <summary>
		/// Enumerator of the running phase. It is non-null exactly while a phase is executing,
		/// because each phase coroutine nulls it when it ends.
		/// </summary>
		private IEnumerator				m_workPhase	= null;
		private List<System.Func<IEnumerator>>	m_phaseWorkList = null;
		/// <summary>
		/// Set when the sequence stops without success: terms declined, download failed, or
		/// transfer cancelled or rejected.
		/// </summary>
		private bool					m_isFinished	= false;
		private bool					m_isCompleted	= false;
		/// <summary>
		/// When true, Co_Login skips the NetAuthLogin request.
		/// </summary>
		private bool					m_IsLogined	= false;
//------------------------------------------------------------------------------
		private void Awake()
		{
			// Entries are indexed by (int)AppStart.Phase in MoveNextPhase, so this order must
			// match the enum values noted on each line. Reordering the entries would run the wrong
			// phase.
			this.m_phaseWorkList = new List<System.Func<IEnumerator>>();
			this.m_phaseWorkList.Add( this.Co_Login );						// Login		= 0
			this.m_phaseWorkList.Add( this.Co_ConfirmTerms );				// ConfirmTerms	= 1
			this.m_phaseWorkList.Add( this.Co_MinimumDownload );			// MinimumDownload	= 2
			this.m_phaseWorkList.Add( this.Co_InputName );					// InputName	= 3
			this.m_phaseWorkList.Add( this.Co_InputShiftCode );				// InputShiftCode = 4
			this.m_phaseWorkList.Add( this.Co_Start1 );						// Start1		= 5
			this.m_phaseWorkList.Add( this.Co_Start2 );						// Start2		= 6
			this.m_phaseWorkList.Add( this.Co_Start3 );						// Start3		= 7
			this.m_phaseWorkList.Add( this.Co_Start4 );						// Start4		= 8
		}
//------------------------------------------------------------------------------
		private void OnEnable()
		{
			// Deactivating the object stops its coroutines. Restarting the stored enumerator
			// resumes the phase from its last yield.
			if( this.m_workPhase != null )
			{
				StartCoroutine( this.m_workPhase );
			}
		}
//------------------------------------------------------------------------------
		public void ExecStart()
		{
			this.ExecStartImp( AppStart.Mode.Normal );
		}
//------------------------------------------------------------------------------
		public void ExecStartFirst()
		{
			this.ExecStartImp( AppStart.Mode.FirstStart );
		}
//------------------------------------------------------------------------------
		public void ExecStartTransfer()
		{
			this.ExecStartImp( AppStart.Mode.Transfer );
		}
//------------------------------------------------------------------------------
		private void ExecStartImp( AppStart.Mode _mode )
		{
			// Only prepares the run. MoveNextPhase must be called to start the first phase. For
			// example, Transfer mode sets m_nextPhase to InputShiftCode.
			this.m_mode	= _mode;
			this.m_phase	= AppStart.Phase.Ilegal;
			switch( this.m_mode )
			{
			case AppStart.Mode.Normal:
				this.m_nextPhase	= AppStart.Phase.Login;
				break;
			case AppStart.Mode.FirstStart:
				this.m_nextPhase	= AppStart.Phase.ConfirmTerms;
				break;
			case AppStart.Mode.Transfer:
				this.m_nextPhase	= AppStart.Phase.InputShiftCode;
				break;
			}
			// Stops any phase still running, so that a restart never leaves two phases driving the
			// same fields.
			if( this.m_workPhase != null )
			{
				StopCoroutine( this.m_workPhase );
				this.m_workPhase	= null;
			}
			this.m_isFinished	= false;
			this.m_isCompleted	= false;
		}
//------------------------------------------------------------------------------
		public void MoveNextPhase()
		{
			// A call made while a phase runs, or after the sequence has ended, is ignored.
			if( this.isExecutingPhase == true )		{return;}
			if( this.m_isFinished == true )			{return;}
			if( this.m_isCompleted == true )		{return;}
			
			// The pending phase is consumed and reset. A phase that never sets a new one leaves
			// Ilegal behind.
			this.m_phase	= this.m_nextPhase;
			this.m_nextPhase	= AppStart.Phase.Ilegal;
			// The enum value picks the coroutine factory. For example, Start1 = 5 calls Co_Start1.
			IEnumerator co	= this.m_phaseWorkList[ (int)this.m_phase ]();
			this.m_workPhase	= co;
			StartCoroutine( co );
		}
//------------------------------------------------------------------------------
		public bool			isFinished		{get{return this.m_isFinished || this.isCompleted;}}
		public bool			isCompleted		{get{return this.m_isCompleted;}}
		public bool			isExecutingPhase{get{return this.m_workPhase != null;}}
		public AppStart.Phase	currentPhase	{get{return this.m_phase;}}

		public void SetLogined(bool sw){ m_IsLogined = sw; }

//------------------------------------------------------------------------------
		// ログイン
		private IEnumerator Co_Login()
		{
			// The indicator stays up while the requests below run one after another. Each request
			// waits for the previous one to finish.
			Singleton<IndicatorController>.Instance.Show();

			if (!m_IsLogined) {
				yield return StartCoroutine (SingletonBehaviour<NetController>.Instance.CoroutineRequest (new NetAuthLogin ()));
			}

			yield return StartCoroutine( SingletonBehaviour<NetController>.Instance.CoroutineRequest( new NetAuthGetAccountShiftCode() ) );	// アカウント引き継ぎコード取得
			yield return StartCoroutine( SingletonBehaviour<NetController>.Instance.CoroutineRequest( new NetUserStatus() ) );
			yield return StartCoroutine( SingletonBehaviour<NetController>.Instance.CoroutineRequest( new NetUserGetItemList() ) );
			yield return StartCoroutine( SingletonBehaviour<NetController>.Instance.CoroutineRequest( new NetClosetGetCharacterList() ) );
			yield return StartCoroutine( SingletonBehaviour<NetController>.Instance.CoroutineRequest( new NetClosetGetCharacterConditionList() ) );
			yield return StartCoroutine( SingletonBehaviour<NetController>.Instance.CoroutineRequest( new NetFormationGetTeamList() ) );
			yield return StartCoroutine( SingletonBehaviour<NetController>.Instance.CoroutineRequest( new NetClosetGetCharacterRelation() ) );
			Singleton<IndicatorController>.Instance.Hide();

			UserData udb	= SingletonBehaviour<Database>.Instance.user;
			// A non-empty nickname is treated as an existing user: asset bundles are downloaded,
			// and the sequence then completes or finishes. An empty nickname leads to the name
			// prompt instead.
			if( 0 < udb.nickname.Length )
			{
				//ハテナ式アセットバンドル取得
				List<FileUpdateManager.InstallType> install_list = new List<FileUpdateManager.InstallType>(21);
				// The start bundle goes first, then one install entry for each character whose id
				// is 2 or higher.
				install_list.Add(FileUpdateManager.InstallType.start);
				CharacterDatabase chara_database = SingletonBehaviour<Database>.Instance.chara;
				for(int i = 0; i < chara_database.GetDataNum_();i++ )
				{
					CharacterData chara_data = chara_database.GetDataByIndex_(i);
					if (chara_data.id < 2)
						continue;
					install_list.Add(FileUpdateManager.GetInstallCharacter(chara_data.id));
				}
				bool isSuccess = false;
				// The loading callback records the outcome. Success marks the sequence completed;
				// failure marks it finished.
				yield return StartCoroutine(DisplayLoading.Coroutine(install_list.ToArray(), (success)=>{ isSuccess = success;}));

				if (isSuccess)
				{
					m_isCompleted = true;
				}
				else
				{
					m_isFinished = true;
				}
			}
			else
			{
				// Runs the name input inline. Co_InputName itself sets m_isCompleted.
				yield return StartCoroutine( Co_InputName() );
			}
			// Clearing this lets isExecutingPhase report false, so the caller can see that the
			// phase has ended.
			m_workPhase	= null;
		}
//------------------------------------------------------------------------------
		// 規約同意
		private IEnumerator Co_ConfirmTerms()
		{
			// 規約UI
			DyScene.Instance.ChildMenuOverTransition(UIAssetManager.Type.StartTermsWindow, null, true);
			// The window opened by the transition may not be registered at once. It is polled
			// every frame until Get returns it, and then the opening transition is awaited.
			StartTermsWindow window = null;
			while (window == null)
			{
				window = TransitionManager.Get(UIAssetManager.Type.StartTermsWindow) as StartTermsWindow;
				yield return null;
			}
			while (window.IsExecTransition)
			{
				yield return null;
			}
			//*****入力
			bool isAgree = false;
			// Both buttons close the window. Only agreeing sets the flag that is checked once the
			// window is gone.
			window.onClickAgree = () =>
			{
				isAgree = true;
				DyScene.Instance.PrevTransition(true);
			};
			window.onClickNotAgree = () =>
			{
				DyScene.Instance.PrevTransition(true);
			};
			window.onClickReadTerms = ()=>
			{
				GameManager.OpenURL(NetController.termsURL);
			};
			while (window.IsVisible || window.IsExecTransition)
			{
				yield return null;
			}
			//*****終わり
			m_isFinished	= !isAgree;
			if( this.m_isFinished == false )
			{
				this.m_nextPhase	= AppStart.Phase.Start1;
			}
			m_workPhase	= null;
		}

//------------------------------------------------------------------------------
		// 最低限アセットバンドルダウンロード
		private IEnumerator Co_MinimumDownload()
		{
			//プログレス
			bool isShow = Singleton<IndicatorController>.Instance.IsShow();
			// The indicator is hidden while the loading display runs and is shown again afterwards
			// only if it was visible before.
			Singleton<IndicatorController>.Instance.Hide();

			//アセットバンドルチェック
			yield return StartCoroutine(DisplayLoading.Coroutine(FileUpdateManager.InstallType.start, (success) =>
			{
				// A failed download ends the sequence. On success the sequence moves on to Start2.
				m_isFinished = !success;
			}));

			if (!m_isFinished)
			{
				m_nextPhase = AppStart.Phase.Start2;
			}

			//プログレス
			if (isShow)
			{
				Singleton<IndicatorController>.Instance.Show();
			}
			m_workPhase	= null;
		}
//------------------------------------------------------------------------------
		// 認証システム１段目
		private IEnumerator Co_Start1()
		{
			yield return StartCoroutine( SingletonBehaviour<NetController>.Instance.CoroutineRequest( new NetAuthStart1() ) );
			// The minimum download sits between the first and second auth steps.
			this.m_nextPhase	= AppStart.Phase.MinimumDownload;
			m_workPhase	= null;
		}
//------------------------------------------------------------------------------
		// 認証システム２段目
		private IEnumerator Co_Start2()
		{
			yield return StartCoroutine( SingletonBehaviour<NetController>.Instance.CoroutineRequest( new NetAuthStart2() ) );
			this.m_nextPhase	= AppStart.Phase.Start3;
			m_workPhase	= null;
		}
//------------------------------------------------------------------------------
		// 認証システム３段目
		private IEnumerator Co_Start3()
		{
			yield return StartCoroutine( SingletonBehaviour<NetController>.Instance.CoroutineRequest( new NetAuthStart3() ) );
			this.m_nextPhase	= AppStart.Phase.Start4;
			m_workPhase	= null;
		}
//------------------------------------------------------------------------------
		// 認証システム４段目
		private IEnumerator Co_Start4()
		{
			yield return StartCoroutine( SingletonBehaviour<NetController>.Instance.CoroutineRequest( new NetAuthStart4() ) );
			// The last auth step hands over to Login, which loads the user data.
			this.m_nextPhase	= AppStart.Phase.Login;
			m_workPhase	= null;
		}
//------------------------------------------------------------------------------
		// nicname登録
		private string mNickName = null;
		private IEnumerator Co_InputName()
		{
			// Repeats the prompt until a name passes both checks. The NG-word check runs first.
			// After either warning the name is set to null, which keeps the loop going.
			do
			{
				yield return StartCoroutine(Co_InputName_Pop());
				//文字チェック
				if (Singleton<NGWordManager>.Instance.Check(mNickName))
				{
					yield return StartCoroutine(Co_InputName_Warning(GameConst.MSG_LABEL_NGWORD));
					mNickName = null;
				}
				else if (mNickName.IsNullOrWhiteSpace())
				{
					yield return StartCoroutine(Co_InputName_Warning(GameConst.MSG_LABEL_BLANK));
					mNickName = null;
				}
			} while (mNickName == null);
			//ネットへ送る
			yield return StartCoroutine(Co_InputName_Net());
			//終了処理
			m_nextPhase = AppStart.Phase.Ilegal;
			m_isCompleted = true;
		}
		//UI出力
		private IEnumerator Co_InputName_Pop()
		{
			//nicknameリセット
			mNickName = string.Empty;
			//ポップ
			DyScene.Instance.ChildMenuOverTransition(UIAssetManager.Type.StartNameWindow, null, true);
			StartNameWindow window = null;
			while (window == null)
			{
				window = TransitionManager.Get(UIAssetManager.Type.StartNameWindow) as StartNameWindow;
				yield return null;
			}
			while (window.IsExecTransition)
			{
				yield return null;
			}
			//*****入力
			window.onClickOK = (_inputNickname) =>
			{
				mNickName = _inputNickname;
				// The stored name is the one after ReplaceRichTextTag has processed it in place.
				Utility.ReplaceRichTextTag(ref mNickName);
				DyScene.Instance.PrevTransition(true);
			};
			while (window.IsVisible || window.IsExecTransition)
			{
				yield return null;
			}
			//*****終わり
		}
		//ワーニング
		private IEnumerator Co_InputName_Warning(string label)
		{
			PopupWindow popup = GameManager.Instance.systemPopup;
			// The warning text is looked up by label in the "day" message bank.
			MessageBank bank = Singleton<MessageManager>.Instance.GetBank("day");
			string message = bank.GetMessageByLabel(label);
			popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
			popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
			popup.SetupText(string.Empty, message);
			// The close handler clears itself so it does not stay attached to the shared system
			// popup.
			popup.onClosed = () => { popup.onClosed = null; };
			popup.Open();
			// Blocks the name loop until the user closes the warning.
			while (popup.visible)
			{
				yield return null;
			}
		}
		//ネットへ送る
		private IEnumerator Co_InputName_Net()
		{
			// Sends the name that passed both checks in Co_InputName.
			NetUserRegistNickname net = new NetUserRegistNickname();
			net.reqNickname = mNickName;
			yield return StartCoroutine(SingletonBehaviour<NetController>.Instance.CoroutineRequest(net));
		}
//------------------------------------------------------------------------------
		// 引き継ぎ
		private IEnumerator Co_InputShiftCode()
		{
			DyScene.Instance.ChildMenuOverTransition(UIAssetManager.Type.StartTakeoverWindow, null, true);
			StartTakeoverWindow window = null;
			while (window == null)
			{
				window = TransitionManager.Get(UIAssetManager.Type.StartTakeoverWindow) as StartTakeoverWindow;
				yield return null;
			}
			while (window.IsExecTransition)
			{
				yield return null;
			}
			//*****入力
			bool doTransfer = false;
			string inputCode = string.Empty;
			string inputPassword = string.Empty;
			// OK captures the code and password and closes the window. Back only closes it, which
			// leaves doTransfer false.
			window.onClickOK = (_inpCode, _inpPass) =>
			{
				doTransfer = true;
				inputCode = _inpCode;
				inputPassword = _inpPass;
				DyScene.Instance.PrevTransition(true);
			};
			window.onClickBack = () =>
			{
				DyScene.Instance.PrevTransition(true);
			};
			while (window.IsVisible || window.IsExecTransition)
			{
				yield return null;
			}
			//*****終わり
			if( doTransfer == true )
			{
				NetAuthAccountShift net = new NetAuthAccountShift();
				net.reqShiftCode		= inputCode;
				net.reqShiftPassword	= inputPassword;
				// Request failures are routed to OnCallback_NetExceptionFail, which shows a popup
				// for one specific return code.
				net.exceptionFailCallback	= OnCallback_NetExceptionFail;
				yield return StartCoroutine(SingletonBehaviour<NetController>.Instance.CoroutineRequest(net));

				// A return code of 0 continues to Login. Any other code ends the sequence as
				// finished.
				if( net.returnCode == 0L )
				{
					this.m_nextPhase	= AppStart.Phase.Login;
				}
				else
				{
					//最初から
					this.m_nextPhase	= AppStart.Phase.Ilegal;
					m_isFinished		= true;
				}
			}
			else
			{
				//最初から
				this.m_nextPhase	= AppStart.Phase.Ilegal;
				m_isFinished		= true;
			}
			m_workPhase	= null;
		}
//------------------------------------------------------------------------------
		//ネット通信エラー
		//引き継ぎのみ（指定のエラーを画面へ出力）
		private IEnumerator Co_NetExceptionFail(NetBase net)
		{
			// Only ACCOUNT_SHIFT_DATA_NOT_FOUND produces a popup. Any other return code leaves
			// this coroutine with no effect.
			switch ((NetConst.ReturnCode)net.returnCode)
			{
				case NetConst.ReturnCode.ACCOUNT_SHIFT_DATA_NOT_FOUND:
					{
						// Touch apply for index 1 is turned off while the popup is open and turned
						// back on after it closes.
						SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
						PopupWindow popup = GameManager.Instance.systemPopup;
						MessageBank msgBank = Singleton<MessageManager>.Instance.GetBank("system");
						string message = msgBank.GetMessageByLabel("transfer_message_error");
						string title = msgBank.GetMessageByLabel("transfer_message_error_title");

						popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
						popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
						popup.SetupText(title, message);
						popup.Open();
						while (popup.visible)
						{
							// onClick is cleared on every frame the popup stays visible, so no
							// click handler remains attached.
							popup.onClick = null;
							yield return null;
						}
						SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
						break;
					}
			}
		}
		/// <summary>
		/// Starts the popup coroutine on this component and returns without waiting for it.
		/// </summary>
		public void OnCallback_NetExceptionFail(UrlRequest request)
		{
			// コールバックメソッドデータ型のシグニチャをUrlRequest型（NetBaseクラスの親クラス）としているので
			// キャストして渡す処理を挟む。
			this.StartCoroutine(Co_NetExceptionFail(request as NetBase));
		}
	}
}
