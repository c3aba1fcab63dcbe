/*
 * Keeps a stack of open windows on this singleton and drives their opening and closing as
 * coroutines. Opening loads a prefab through the UI asset manager, parents it under the system or
 * menu object, runs the caller's setup callback, calls Open and waits out the window's transition.
 * Entries enter and leave the list only through Regist and Unregist, which this class never calls
 * itself, so the list holds whatever windows register themselves, and the newest entry counts as
 * current. Closing calls Close on the window, waits for its transition to end, then frees the
 * prefab.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// ウィンドウマネージャ.
	/// </summary>
	public class WindowManager : LanbeTix.SingletonMonoBehaviour<WindowManager>
	{

		//---------------------------------------------------------------
		// フィールド.
		//---------------------------------------------------------------
		/// <summary>
		/// ウィンドウの親オブジェクト（メニュー画面）.
		/// </summary>
		public Transform attachMenuObj;

		/// <summary>
		/// ウィンドウの親オブジェクト（システム画面）.
		/// </summary>
		public Transform attachSystemObj;

		//-----------------------------------------------------------
		// クラス.
		//-----------------------------------------------------------
		private class Elem
		{
			/// <summary>
			/// Pairs a registered window with the asset type copied from it at registration;
			/// Co_Close(Type) matches on this copy, not on the window's current field.
			/// </summary>
			public WindowBase window = null;
			public UIAssetManager.Type assetType = UIAssetManager.Type.UNDEFINED;
		}
		
		/// <summary>
		/// Kept in registration order, so the last element is the topmost window.
		/// </summary>
		private List<Elem> m_elemList = new List<Elem>(2);

		/// <summary>
		/// メニュー系のカメラ.
		/// </summary>
		public Camera menuWindowCamera
		{
			get
			{
				return GameManager.Instance.windowCanvasCamera;
			}
		}
		
		/// <summary>
		/// いずれかのウィンドウが遷移中かどうか.
		/// </summary>
		public bool isAnyTransition
		{
			get
			{
				// isAnyVisible only checks that the list is non-empty, so with no entries no
				// window is read.
				if (isAnyVisible == true)
				{
					for (int i = 0; i < m_elemList.Count; i++)
					{
						if (m_elemList[i].window.isTransition == true)
						{
							return true;
						}
					}
				}

				return false;
			}
		}

		/// <summary>
		/// 表示中のウィンドウが
		/// 一つでも表示しているかどうか.
		/// </summary>
		public bool isAnyVisible
		{
			get
			{
				return (0 < m_elemList.Count);
			}
		}

		/// <summary>
		/// 現在のウィンドウ.
		/// </summary>
		public WindowBase currentWindow
		{
			get
			{
				if ( 0 < m_elemList.Count )
				{
					// With windows A then B registered, this returns B until B unregisters.
					return m_elemList[ m_elemList.Count-1 ].window;
				}

				return null;
			}
		}

		//---------------------------------------------------------------
		// メソッド.
		//---------------------------------------------------------------
		/// <summary>
		/// ウィンドウを開く処理.
		/// </summary>
		public void Open(UIAssetManager.Type _type,System.Action<WindowBase> _callbackSetup = null)
		{
			// Open has no logic of its own: it opens over the current window and never closes it.
			OpenOver(_type, _callbackSetup);
		}

		/// <summary>
		/// ウィンドウを開く処理（前のウィンドウは開いたままで）.
		/// </summary>
		public void OpenOver(UIAssetManager.Type _type,System.Action<WindowBase> _callbackSetup = null)
		{
			StartCoroutine(Co_OpenOver(_type, _callbackSetup));
		}

		/// <summary>
		/// ウィンドウを開く処理（前のウィンドウは開いたままで）のコルーチン.
		/// </summary>
		System.Collections.IEnumerator Co_OpenOver(UIAssetManager.Type _type,System.Action<WindowBase> _callbackSetup = null)
		{
			WindowBase window = null;
			// Touch application is switched off only while the prefab loads and is switched back
			// on before the open transition starts.
			MenuTouchManager.Instance.SetEnableApply(1, false);
			// The loaded window comes back through the callback because a coroutine cannot return
			// a value; after this yield, window holds the instance.
			yield return StartCoroutine( Co_GetWindow( _type, (WindowBase loadWin)=>{window=loadWin;},_callbackSetup) );
			MenuTouchManager.Instance.SetEnableApply(1, true);

			// ウィンドウ起動.
			window.Open();
			// Waiting here lets Co_OpenSwap, which yields on this coroutine, finish only after the
			// open transition has ended.
			while( window.isTransition == true )
			{
				yield return null;
			}
		}
		
		/// <summary>
		/// ウィンドウを入れ替える処理.
		/// </summary>
		public void OpenSwap(UIAssetManager.Type _type,System.Action<WindowBase> _callbackSetup = null)
		{
			StartCoroutine(Co_OpenSwap(_type, _callbackSetup));
		}
		
		/// <summary>
		/// ウィンドウを入れ替える処理コルーチン.
		/// </summary>
		System.Collections.IEnumerator Co_OpenSwap(UIAssetManager.Type _type, System.Action<WindowBase> _callbackSetup = null)
		{
			// With no window open, currentWindow is null and Co_CloseImp does nothing, so a swap
			// on an empty stack just opens the new window.
			yield return StartCoroutine(Co_CloseImp(currentWindow));
			yield return StartCoroutine(Co_OpenOver(_type, _callbackSetup));
		}

		/// <summary>
		/// 全てのウィンドウを閉じる処理.
		/// </summary>
		public void CloseAll()
		{
			StartCoroutine(Co_CloseAll());
		}

		/// <summary>
		/// 全てのウィンドウを閉じる処理コルーチン.
		/// </summary>
		System.Collections.IEnumerator Co_CloseAll()
		{
			// The master switch stays off until every window has gone, not just until the closes
			// have started.
			MenuTouchManager.Instance.SetMasterEnable(1, false);
			
			// Each close is started without being awaited, so all windows run their close
			// transitions at the same time.
			for (int i = 0; i < m_elemList.Count; i++)
			{
				StartCoroutine(Co_CloseImp(m_elemList[i].window));
			}

			// Completion is detected only by the list becoming empty, which depends on each window
			// unregistering itself.
			while (isAnyVisible == true)
			{
				yield return null;
			}
			
			MenuTouchManager.Instance.SetMasterEnable(1, true);
		}
		
		/// <summary>
		/// 現在のウィンドウを閉じる処理.
		/// </summary>
		public void CloseCurrent()
		{
			Close(currentWindow);
		}

		/// <summary>
		/// ウィンドウを閉じる処理.
		/// </summary>
		public void Close(WindowBase _window)
		{
			if ( _window != null )
			{
				// Closing by id finds the entry whose window holds that id, rather than comparing
				// references.
				Close(_window.id);
			}
		}

		/// <summary>
		/// ウィンドウを閉じる処理.
		/// </summary>
		public void Close(UIAssetManager.Type _type)
		{
			StartCoroutine(Co_Close(_type));
		}

		/// <summary>
		/// ウィンドウを閉じる処理コルーチン.
		/// </summary>
		public System.Collections.IEnumerator Co_Close(UIAssetManager.Type _type)
		{
			Elem targetElem = null;
			
			// The search runs from the top, so with entries [A:X, B:Y, C:X], Close(X) closes C and
			// leaves A open.
			for (int i = m_elemList.Count - 1; 0 <= i; i--)
			{
				if (m_elemList[i].assetType == _type)
				{
					targetElem = m_elemList[i];
					break;
				}
			}
			
			// A type with no registered entry ends the coroutine at once without doing anything.
			if (targetElem != null)
			{
				yield return StartCoroutine(Co_CloseImp(targetElem.window));
			}
		}		
		
		/// <summary>
		/// ウィンドウを閉じる処理.
		/// </summary>
		public void Close(int _id)
		{
			StartCoroutine(Co_Close(_id));
		}

		/// <summary>
		/// ウィンドウを閉じる処理コルーチン.
		/// </summary>
		public System.Collections.IEnumerator Co_Close(int _id)
		{
			Elem targetElem = null;

			for( int i = m_elemList.Count-1; 0 <= i; i-- )
			{
				// Ids are unique because Regist gives each registration the next counter value.
				if ( m_elemList[i].window.id == _id )
				{
					targetElem = m_elemList[i];
					break;
				}
			}

			if ( targetElem != null )
			{
				yield return StartCoroutine(Co_CloseImp(targetElem.window));
			}
		}

		//---------------------------------------------------------------
		// プライベート.
		//---------------------------------------------------------------

		/// <summary>
		/// ウィンドウを取得.
		/// </summary>
		System.Collections.IEnumerator Co_GetWindow(UIAssetManager.Type _type,System.Action<WindowBase> _callback,System.Action<WindowBase> _callbackSetup = null)
		{
			GameObject go = null;

			// ウィンドウロード.
			GameManager.Instance.uiAssetManager.LoadPrefab(_type,(GameObject loadGO)=>{go=loadGO;});

			// LoadPrefab may call back later, so the coroutine polls once per frame until the
			// callback has set go.
			while (go == null)
			{
				yield return null;
			}

			WindowBase window = go.GetComponent<WindowBase>();

			// Stored on the window so that Regist can copy it and FreePrefab in Co_CloseImp can
			// release the prefab under the type it was loaded with.
			window.assetType = _type;

			// 親子付け処理.
			switch (window.windowType)
			{
				// System windows are attached with no camera and Menu windows with the window
				// canvas camera; any other window type is left unattached.
				case WindowBase.WindowType.System:
					window.SetAttachObj(attachSystemObj, null);
					break;
					
				case WindowBase.WindowType.Menu:
					window.SetAttachObj(attachMenuObj, menuWindowCamera);
					break;
			}

			// ウィンドウのセットアップ.
			if ( _callbackSetup != null )
			{
				// The setup callback runs before Co_OpenOver calls Open, so callers can configure
				// the window before its open transition.
				_callbackSetup(window);
			}

			_callback(window);
		}

		/// <summary>
		/// ウィンドウを閉じる処理内部本体.
		/// </summary>
		System.Collections.IEnumerator Co_CloseImp(WindowBase _window)
		{
			if ( _window != null )
			{
				// The prefab is freed only after the close transition ends, so the closing
				// animation plays out in full.
				_window.Close();

				while( _window.isTransition == true )
				{
					yield return null;
				}
				
				// ウィンドウ破棄.
				GameManager.Instance.uiAssetManager.FreePrefab(_window.assetType, _window.gameObject);
			}
		}

		//---------------------------------------------------------------
		// 登録.
		//---------------------------------------------------------------
		private int registID = 0;

		/// <summary>
		/// 登録.
		/// </summary>
		public void Regist( WindowBase _window )
		{
			if ( _window != null )
			{
				// Ids start at 0 and count up for the life of the manager and are never reused:
				// the first window gets 0, the next 1.
				_window.id = registID;

				Elem elem = new Elem();
				elem.assetType = _window.assetType;
				elem.window = _window;

				m_elemList.Add( elem );
				registID++;
			}
		}	

		/// <summary>
		/// 登録破棄.
		/// </summary>
		public void Unregist( WindowBase _window )
		{
			if ( _window != null )
			{
				Elem elem = null;
				
				// Regist does not reject duplicates; if a window was registered twice, only its
				// newest entry is removed here.
				for( int i =m_elemList.Count-1; 0 <= i; i-- )
				{
					Elem e = m_elemList[i];
					if ( e.window == _window )
					{
						elem = e;
						break;
					}
				}
				
				if ( elem != null )
				{
					// Elem is a class, so Remove matches this exact entry by reference.
					m_elemList.Remove( elem );
				}
			}
		}
	}
}
