/*
 * Runs a tree of UI menus through coroutine phases (enter, exit, show, hide, stop, resume) and
 * keeps back-navigation histories for them. Static state holds the current and previous top-level
 * menu, a top-level history stack and a global count of phases in progress. Each instance holds
 * its child menus, a child history stack and a pending next target. A transition stores that
 * target and then starts an exit or stop coroutine; once the hooks finish, the coroutine creates
 * the next menu through TransitionManager and starts its entry or resume. Touch stays blocked
 * while any phase is counted, and subclasses supply the actual work by overriding the empty
 * Execute* hooks.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// Each menu is identified by its UIAssetManager.Type. Equals compares against that type, and
	/// TransitionManager.Create and Delete are called with it.
	/// </summary>
	public class TransitionRoot : MonoBehaviour
	{
		//	Transitionの名前
		[SerializeField]
		private UIAssetManager.Type m_transitionName = UIAssetManager.Type.UNDEFINED;

		public UIAssetManager.Type transitionName
		{
			get { return m_transitionName; }
			set { m_transitionName = value; }
		}

		//	Transition中に開く追加のメニュー
		[SerializeField]
		private List<UIAssetManager.Type> m_additionalMenus;

		private bool m_isInLoadChild;

		public void AddAdditionalMenus( UIAssetManager.Type type ){
			if( m_additionalMenus == null ){
				// The serialized list can be null when nothing was assigned, so it is created here
				// on first use. Menus listed here are created during the next entry and become
				// children of this menu.
				m_additionalMenus = new List<UIAssetManager.Type>();
			}
			m_additionalMenus.Add( type );
		}

		//	子供のメニューリスト
		private List<TransitionRoot> m_childMenus = new List<TransitionRoot>();

		public List<TransitionRoot> childMenus {
			// Returns the live list, not a copy. Entry adds to it, exit removes from it, and Reset
			// clears it when the object is disabled.
			get { return m_childMenus; }
		}

		//	直前のメニュー
		public static TransitionRoot prev {
			// Set only when a top-level entry replaces crnt; child entries leave both prev and
			// crnt unchanged.
			get;
			private set;
		}

		//	現在のメニュー
		public static TransitionRoot crnt {
			// The top-level menu that most recently began entry. It is cleared by Initialize, or
			// when a top-level exit has no follow-up menu. The static helpers act on it and return
			// early when it is null.
			get;
			private set;
		}

		//	トランジションメニュー数
		public static int TransitionMenuCount {
			// Each phase coroutine adds one at its start and subtracts one at its end, so this
			// counts phases running across all menus at once.
			get;
			private set;
		}

		// メニュー履歴
		private static Stack<UIAssetManager.Type> s_transitionHistory = new Stack<UIAssetManager.Type>();
		/// <summary>
		/// The top of the stack is the current top-level menu. Exits of menus without a parent
		/// resolve PREV against this stack.
		/// </summary>
		public static Stack<UIAssetManager.Type> transitionHistory {
			get { return s_transitionHistory; }
			set { s_transitionHistory = value; }
		}

		// メニュー履歴
		private Stack<UIAssetManager.Type> m_childTransitionHistory = new Stack<UIAssetManager.Type>();
		/// <summary>
		/// The top is the child currently shown under this menu. Children whose parent is this menu
		/// resolve PREV against this stack.
		/// </summary>
		public Stack<UIAssetManager.Type> childTransitionHistory {
			get { return m_childTransitionHistory; }
		}

		// 親元メニュー
		public TransitionRoot parent { 
			// Set to crnt when the menu entered as an added child and null for top-level entries.
			// Menus created from m_additionalMenus get this menu as their parent on each entry.
			get;
			private set;
		}

		//	自身のRectTransform
		public RectTransform rectTransform { 
			get;
			private set;
		}

		/// <summary>
		/// Reused by every phase: it is cleared, then filled with coroutines for this menu and its
		/// children started together, then each one is awaited in turn. All of them run in
		/// parallel, and the phase ends when the slowest one finishes.
		/// </summary>
		private List<Coroutine> m_coroutineList = new List<Coroutine>( 8 );

		//	トランジションフィールド
		public bool IsBackTrans {
			// Set on the next menu before its entry starts; it is true when that menu was reached
			// through PREV.
			get;
			private set;
		}

		public bool IsTransition {
			get;
			private set;
		}

		public bool IsVisible {
			get;
			private set;
		}

		/// <summary>
		/// True for the whole phase coroutine. IsTransition, by contrast, is cleared before the
		/// final bookkeeping.
		/// </summary>
		public bool IsExecTransition {
			get;
			private set;
		}

		/// <summary>
		/// Once true, ExecutePreTransition is skipped on every later entry of this instance; Reset
		/// does not clear it.
		/// </summary>
		public bool IsFirstTransition {
			get;
			private set;
		}

		/// <summary>
		/// Decides whether exit ends in deletion through TransitionManager or in deactivation.
		/// CoroutineExitTree copies it down to every child.
		/// </summary>
		public bool IsDestroyAfter{ 
			get;
			private set;
		}

		/// <summary>
		/// Read when an exit or stop finishes. UNDEFINED means no follow-up menu, and PREV means
		/// return to the top entry of the history stack that applies.
		/// </summary>
		public UIAssetManager.Type nextTransition {
			get;
			private set;
		}

		public object[] nextTransitionArgs {
			get;
			private set;
		}

		/// <summary>
		/// Reset to true after every hand-off, so spreading the mask is the default for the next
		/// menu.
		/// </summary>
		public bool nextTransitionIsSpreadMask {
			get;
			private set;
		}
		
		/// <summary>
		/// Compares by menu type only. This is an overload, not an override of object.Equals.
		/// </summary>
		public bool Equals( UIAssetManager.Type type ){
			return ( m_transitionName == type );
		}

		/// <summary>
		/// 外部参照用LayoutUGUIRuntime.
		/// </summary>
		public LayoutUGUIRuntime LURuntime
		{
			get;
			private set;
		}
		
		// 表示完了フラグ
		public bool IsReady{
			// False from the start of entry until the additional menus and the mask exist.
			// IsFinishChangeTransition treats false as still changing.
			get;
			private set;
		}

		// メニューマスク
		public CmnMenuMask menuMask {
			// Obtained on an added-child entry when IsSpreadMask is set, and handed back through
			// FreeMenuMask at the end of exit.
			get;
			private set;
		}

		//	遷移引数
		public object[] TransitionArgs {
			// Arguments supplied by whoever started the transition, or null when there are none;
			// Reset clears them on disable.
			get;
			protected set;
		}

		// マスク展開するかどうか
		public bool IsSpreadMask {
			// Read only by entries with isAdd true. It stays false until a caller sets it.
			get;
			private set;
		}

		//	大枠初期化
		public static void Initialize()
		{
			//	現在と直前のメニューを却下
			crnt = prev = null;

			//	トランジション中のメニュー数
			TransitionMenuCount = 0;

			// メニュー履歴を削除
			s_transitionHistory.Clear();
		}

		/// <summary>
		/// 直接現在のメニューをルートに追加する
		/// </summary>
		public void EntryTransition()
		{
			// 表示してルートに追加
			EntryTransitionInner( false, false );
		}

		/// <summary>
		/// 現在表示されているメニューの子供として追加
		/// </summary>
		public void EntryTransitionAddChild()
		{
			// 表示して子供に追加
			EntryTransitionInner( true, true );
		}

		/// <summary>
		/// 開始トランジション
		/// </summary>
		/// <param name="isChild">追加時に子供として追加するか</param>
		protected void EntryTransitionInner( bool isChild, bool isAdd )
		{
			// Activation comes first because Unity cannot start a coroutine on an inactive
			// GameObject.
			gameObject.SetActive( true );

			IsReady = false;

			//	前回のメニューの決定
			//	変更時のみ前回のメニューを設定する
			if( !isChild ){
				// Only top-level entries replace crnt. A child entry keeps the parent as crnt, and
				// the later isAdd step reads crnt to attach itself.
				prev = crnt;

				//	現在のメニューを自分に変更
				crnt = this;
			}
		
			//	表示を開始
			StartCoroutine( CoroutineEntryTransition( isChild, isAdd ) );
		}

		/// <summary>
		/// 開始トランジション
		/// </summary>
		protected IEnumerator CoroutineEntryTransition( bool isChild, bool isAdd )
		{
			// A freshly entered menu starts with no pending follow-up and with mask spreading on
			// by default.
			nextTransition = UIAssetManager.Type.UNDEFINED;
			nextTransitionArgs = null;
			nextTransitionIsSpreadMask = true;

			//	トランザクション開始
			IsExecTransition = true;
			// Counted before any waiting, so touch is also blocked while additional menus and the
			// mask are being obtained.
			AddTransMenuCount();
			UpdateEnableTouch();

			// 追加メニューを作る
			if( m_additionalMenus != null ) {
				for( int i = 0; i < m_additionalMenus.Count; i++ ) {
					TransitionRoot menu = null;
					// Menus are created one at a time: the loop below polls every frame until the
					// callback supplies the menu, even when that takes several frames.
					TransitionManager.Create( m_additionalMenus[ i ], ( TransitionRoot retTr ) => {
						menu = retTr;
					} );
					while( menu == null ) {
						yield return null;
					}
					menu.gameObject.SetActive( true );
					m_childMenus.Add( menu );
				}
			}

			// Only added children request a mask. Top-level entries, and entries with IsSpreadMask
			// false, continue with menuMask still null because Awake and Reset null it.
			if( isAdd && IsSpreadMask ) {
				// マスクを生成
				TransitionManager.GetUnuseMenuMask( (CmnMenuMask mask) => {
					menuMask = mask;
				} );
				while( menuMask == null ) {
					yield return null;
				}
			}

			// Ready as soon as the dependencies exist, before placement and the animation phases.
			IsReady = true;

			//	子供として追加する場合の親プロパティを追加
			if( !isChild || isAdd ) {
				// ルートノード探す
				if( !isChild && m_transitionName != UIAssetManager.Type.Title ) {
					// Top-level menus other than Title are placed under the menu node. Title and
					// added children are detached and put under the canvas instead. Child entries
					// without isAdd skip placement.
					TransitionManager.TrySetMenuNode( gameObject );
					for( int i = 0; i < m_childMenus.Count; i++ ) {
						TransitionRoot menu = m_childMenus[ i ];
						TransitionManager.TrySetMenuNode( menu.gameObject );
					}
				} else {
					// Each object is moved to the scene root with its local position, rotation and
					// scale values kept, and SetCanvas is then applied to it.
					transform.SetParent( null, false );
					for( int i = 0; i < m_childMenus.Count; i++ ) {
						m_childMenus[ i ].transform.SetParent( null, false );
					}
					TransitionManager.SetCanvas( gameObject );
					for( int i = 0; i < m_childMenus.Count; i++ ) {
						TransitionRoot menu = m_childMenus[ i ];
						TransitionManager.SetCanvas( menu.gameObject );
					}
				}
			}

			// マスクを親にセットして裏側に展開する
			if( menuMask != null ) {
				int addIndex = 0;
				// The mask is placed at this menu's sibling index under the same parent, so it
				// draws behind the menu. The index is taken one lower when the mask is already an
				// earlier sibling there, and it is clamped to zero. Example: with the mask
				// elsewhere and the menu at index 3, the mask goes to index 3 and the menu shifts
				// to 4.
				if( menuMask.transform.parent == transform.parent && menuMask.transform.GetSiblingIndex() < transform.GetSiblingIndex() ) {
					addIndex = -1;
				}
				menuMask.transform.SetParent( transform.parent, false );
				int maskIndex = transform.GetSiblingIndex() + addIndex;
				if( maskIndex < 0 ) maskIndex = 0;
				menuMask.transform.SetSiblingIndex( maskIndex );
			}

			//	親メニューの決定
			if( isAdd ){
				//	親メニューを保存
				parent = crnt;

				//	親メニューに子供として登録する
				crnt.childMenus.Add( this );
			}else{
				//	親なしに切り替え
				parent = null;
			}
			// Every child, including the additional menus, is rebound to this instance on each
			// entry.
			for( int i = 0; i < m_childMenus.Count; i++ ) {
				m_childMenus[ i ].parent = this;
			}

			//	表示しています
			IsTransition = true;
			// IsTransition stays true until the entry hooks finish. IsVisible stays true until
			// exit or hide.
			IsVisible = true;

			//	トランジション前のセットアップ
			if( !IsFirstTransition ){
				// Pre-transition hooks run only on the first entry of this instance. Because Reset
				// leaves IsFirstTransition set, a reused menu skips them later.
				m_coroutineList.Clear();
				//	親
				m_coroutineList.Add( StartCoroutine( ExecutePreTransition() ) );
				//	子
				for( int i = 0; i < m_childMenus.Count; i++ ) {
					TransitionRoot menu = m_childMenus[ i ];
					m_coroutineList.Add( StartCoroutine( menu.ExecutePreTransition() ) );
				}
				//	終了待ち
				for( int i = 0; i < m_coroutineList.Count; i++ ) {
					// Yielding a Coroutine waits for it to finish. All of them were started above,
					// so they run at the same time and this loop ends with the slowest.
					yield return m_coroutineList[ i ];
				}
		
				//	トランジションが実行された
				IsFirstTransition = true;
			}

			//	開始
			m_coroutineList.Clear();
			//	親
			m_coroutineList.Add( StartCoroutine( ExecuteStart() ) );
			//	子
			for( int i = 0; i < m_childMenus.Count; i++ ) {
				// Same fan-out pattern: ExecuteStart must finish for this menu and every child
				// before the entry hooks begin.
				TransitionRoot menu = m_childMenus[ i ];
				m_coroutineList.Add( StartCoroutine( menu.ExecuteStart() ) );
			}
			//	終了待ち
			for( int i = 0; i < m_coroutineList.Count; i++ ) {
				yield return m_coroutineList[ i ];
			}

			//	開始トランジション
			m_coroutineList.Clear();
			//	親
			m_coroutineList.Add( StartCoroutine( ExecuteEntryTransition() ) );
			//	子
			for( int i = 0; i < m_childMenus.Count; i++ ) {
				TransitionRoot menu = m_childMenus[ i ];
				m_coroutineList.Add( StartCoroutine( menu.ExecuteEntryTransition() ) );
			}
			if( menuMask != null ) {
				// The mask's appear animation starts alongside the entry hooks and is not awaited.
				menuMask.AppearMain();
			}
			//	終了待ち
			for( int i = 0; i < m_coroutineList.Count; i++ ) {
				yield return m_coroutineList[ i ];
			}

			//	トランジションが実行された
			IsTransition = false;

			//	トランザクション終了
			SubTransMenuCount();
			// Touch is re-enabled only if no other menu still has a phase running.
			UpdateEnableTouch();
			IsExecTransition = false;
		}
		
		/// <summary>
		/// 終了トランジション
		/// </summary>
		public void ExitTransition()
		{
			//	終了を開始
			ExitTransition( IsDestroyAfter );
		}

		/// <summary>
		/// 終了トランジション
		/// </summary>
		public void ExitTransition( bool isDestroy )
		{
			//	メニュー破棄フラグを保存
			IsDestroyAfter = isDestroy;

			//	終了を開始
			StartCoroutine( CoroutineExitTransition() );
		}

		/// <summary>
		/// 終了トランジション
		/// </summary>
		/// <param name="isParent">親自身かどうか</param>
		private IEnumerator CoroutineExitOne( bool isParent ) {
			// メニューマスク
			if( menuMask != null ) {
				// The mask's leave animation starts without waiting. After that come the exit
				// hook, the end hook and, only when destroying, the post-transition hook.
				menuMask.LeaveMain();
			}
			//	閉じる
			yield return StartCoroutine( ExecuteExitTransition() );

			//	メニューを終了
			yield return StartCoroutine( ExecuteEnd() );

			//	破棄するかどうか
			if( IsDestroyAfter ) {
				//	終了（破棄）通知
				yield return StartCoroutine( ExecutePostTransition() );
			}

			//	表示フラグを変更
			IsVisible = false;
			// The menu is now hidden, and it unregisters from its parent so later parent fan-outs
			// no longer include it.
			IsTransition = false;

			//	追加されているメニューを削除する
			if( parent != null ) {
				//	親のメニューから削除
				parent.childMenus.Remove( this );
			}

			// Captured before deactivation, because OnDisable runs Reset, which nulls menuMask.
			CmnMenuMask exitMask = menuMask;

			//	親自身でない場合
			if( !isParent ) {
				// Only descendants are deleted or deactivated here. The root of the exit (isParent
				// true) is handled later by CoroutineExitTransition, after the next menu exists.
				if( IsDestroyAfter ) {
					//	親を切り離す
					parent = null;

					//	メニューを破棄
					TransitionManager.Delete( m_transitionName );
				} else {
					//	オフにする
					gameObject.SetActive( false );
				}
			}

			if( exitMask != null ) {
				TransitionManager.FreeMenuMask( exitMask );
			}
		}
		/// <summary>
		/// Exits this menu and, recursively, each active child in parallel, passing the destroy
		/// choice down the tree.
		/// </summary>
		private IEnumerator CoroutineExitTree( bool isParent ) {
			m_coroutineList.Clear();
			m_coroutineList.Add( StartCoroutine( CoroutineExitOne( isParent ) ) );
			for( int i = 0; i < m_childMenus.Count; i++ ) {
				TransitionRoot menu = m_childMenus[ i ];
				menu.IsDestroyAfter = IsDestroyAfter;
				if( menu.gameObject.activeSelf ) {
					// The child's coroutine runs on this object, not on the child, so it keeps
					// running after the child deactivates itself. The recursion uses the child's
					// own coroutine list.
					m_coroutineList.Add( StartCoroutine( menu.CoroutineExitTree( false ) ) );
				} else {
					// Inactive children run no hooks; when destroying, they are deleted directly.
					if( IsDestroyAfter ) {
						//	親を切り離す
						menu.parent = null;

						//	メニューを破棄
						TransitionManager.Delete( menu.m_transitionName );
					}
				}
			}
			for( int i = 0; i < m_coroutineList.Count; i++ ) {
				yield return m_coroutineList[ i ];
			}
		}

		/// <summary>
		/// Sequence for the menu that owns the exit: exit the tree, resolve and create the next
		/// menu, delete or deactivate this menu, and then start the next menu's entry or resume.
		/// </summary>
		protected IEnumerator CoroutineExitTransition(){
			//	トランザクション開始
			IsExecTransition = true;
			AddTransMenuCount();
			UpdateEnableTouch();

			//	終了トランジション開始
			IsTransition = true;
			// isParent true keeps this root active, so the rest of this coroutine still runs.
			yield return StartCoroutine( CoroutineExitTree( true ) );

			//	次のトランジション
			bool isBackTransition = false;
			TransitionRoot nextMenu = null;
			if( nextTransition != UIAssetManager.Type.UNDEFINED ){
				Stack<UIAssetManager.Type> historyStack = null;
				// The history stack follows this menu's level: top-level menus use the static
				// stack, and children use their parent's child stack.
				if( parent == null ){
					historyStack = transitionHistory;
				}else{
					historyStack = parent.childTransitionHistory;
				}
				// 前のメニューを呼び出した時はその前のメニューを生成する
				isBackTransition = ( nextTransition == UIAssetManager.Type.PREV );
				// For PREV the target is read from the top without popping, because callers such
				// as PrevTransition pop the current entry first; Peek needs a non-empty stack.
				// Example: history B, A with B on top; after the pop, A is on top and A is
				// created. Any other target goes through PushHistory.
				if( nextTransition == UIAssetManager.Type.PREV ){
					nextTransition = historyStack.Peek();
				}else{
					PushHistory( historyStack, nextTransition );
				}
				//	メニューを生成
				//	メニュー直後の自動生成を指定した場合
				TransitionManager.Create( nextTransition, ( TransitionRoot retTr ) => {
					nextMenu = retTr;
				});
				// Creation is awaited while this object is still active. Unity stops an inactive
				// object's coroutines at their next yield, and no yield follows the deactivation
				// below.
				while( nextMenu == null ) {
					yield return null;
				}
			}

			//	メニューを非表示や破棄する前に次のメニューを生成する
			//	破棄するかどうか
			if( IsDestroyAfter ){
				//	メニューを破棄
				TransitionManager.Delete( m_transitionName );
			}
			else {
				//	オフにする
				gameObject.SetActive( false );
			}

			//	次のメニューがある
			if( nextMenu != null ){
				//	バックトランジションかどうか
				nextMenu.IsBackTrans = isBackTransition;

				//	引数の設定
				nextMenu.TransitionArgs = nextTransitionArgs;

				// マスクするかどうか
				nextMenu.IsSpreadMask = nextTransitionIsSpreadMask;

				//	まだ表示していない
				if( !nextMenu.IsVisible ){
					//	開始トランジション
					if( parent == null ){
						// The next menu enters at this menu's level: top-level when this menu had
						// no parent, otherwise as a child of the current top-level menu. A target
						// that is already visible is resumed instead of entered.
						nextMenu.EntryTransition();
					}else{
						nextMenu.EntryTransitionAddChild();
					}
				} else {
					//	表示に戻す
					nextMenu.ResumeTransition();
				}

				//	次のメニュー登録をお掃除
				nextTransition = UIAssetManager.Type.UNDEFINED;
				// The values were already copied to nextMenu, so the pending target is cleared.
				nextTransitionArgs = null;
				nextTransitionIsSpreadMask = true;
			} else {
				//	最上位の場合はCrntを切る
				if( parent == null ){
					// With no follow-up, a top-level exit leaves no current menu, and the static
					// helpers then do nothing.
					crnt = null;
				}
			}

			//	トランザクション終了
			SubTransMenuCount();
			UpdateEnableTouch();
			IsExecTransition = false;
		}

		/// <summary>
		/// 表示トランジション
		/// </summary>
		public void ShowTransition( bool isWithChild = false )
		{
			// Show runs only the show hooks, with no placement, mask or history change. Children
			// join only when isWithChild is set.
			StartCoroutine( CoroutineShowTransition( isWithChild ) );
		}

		protected IEnumerator CoroutineShowTransition( bool isWithChild  ){
			//	トランザクション開始
			IsExecTransition = true;
			AddTransMenuCount();
			UpdateEnableTouch();

			//	終了トランジション開始
			IsTransition = true;
			// IsVisible is set at the start here, whereas hide clears it only after its hooks
			// finish.
			IsVisible = true;
		
			//	表示の終了を待つ終了
			m_coroutineList.Clear();
			m_coroutineList.Add( StartCoroutine( ExecuteShowTransition() ) );
			if( isWithChild ) {
				for( int i = 0; i < m_childMenus.Count; i++ ) {
					TransitionRoot menu = m_childMenus[ i ];
					m_coroutineList.Add( StartCoroutine( menu.ExecuteShowTransition() ) );
				}
			}
			for( int i = 0; i < m_coroutineList.Count; i++ ) {
				yield return m_coroutineList[ i ];
			}

			//	終了トランジションが終了した
			IsTransition = false;

			//	トランザクション終了
			SubTransMenuCount();
			UpdateEnableTouch();

			IsExecTransition = false;
		}

		/// <summary>
		/// 表示トランジション
		/// </summary>
		public void HideTransition( bool isWithChild = false )
		{
			// Hides without deactivating or deleting the object.
			StartCoroutine( CoroutineHideTransition( isWithChild ) );
		}

		protected IEnumerator CoroutineHideTransition( bool isWithChild )
		{
			//	トランザクション開始
			IsExecTransition = true;
			AddTransMenuCount();
			UpdateEnableTouch();

			//	終了トランジション開始
			IsTransition = true;
		
			//	表示の終了を待つ終了
			m_coroutineList.Clear();
			m_coroutineList.Add( StartCoroutine( ExecuteHideTransition() ) );
			if( isWithChild ) {
				for( int i = 0; i < m_childMenus.Count; i++ ) {
					TransitionRoot menu = m_childMenus[ i ];
					m_coroutineList.Add( StartCoroutine( menu.ExecuteHideTransition() ) );
				}
			}
			for( int i = 0; i < m_coroutineList.Count; i++ ) {
				yield return m_coroutineList[ i ];
			}

			//	表示フラグを更新
			IsVisible = false;

			//	終了トランジションが終了した
			IsTransition = false;
		
			//	トランザクション終了
			SubTransMenuCount();
			UpdateEnableTouch();

			IsExecTransition = false;
		}

		/// <summary>
		/// リジュームトランジション
		/// </summary>
		public void ResumeTransition()
		{
			// Runs the resume hook on this menu and on every child; there is no option to leave
			// the children out. Exit and stop use it when the target is already visible.
			StartCoroutine( CoroutineResumeTransition() );
		}

		protected IEnumerator CoroutineResumeTransition()
		{
			//	トランザクション開始
			IsExecTransition = true;
			AddTransMenuCount();
			UpdateEnableTouch();

			//	終了トランジション開始
			IsTransition = true;
		
			//	表示の終了を待つ終了
			m_coroutineList.Clear();
			m_coroutineList.Add( StartCoroutine( ExecuteResumeTransition() ) );
			for( int i = 0; i < m_childMenus.Count; i++ ) {
				TransitionRoot menu = m_childMenus[ i ];
				m_coroutineList.Add( StartCoroutine( menu.ExecuteResumeTransition() ) );
			}
			for( int i = 0; i < m_coroutineList.Count; i++ ) {
				yield return m_coroutineList[ i ];
			}

			//	終了トランジションが終了した
			IsTransition = false;

			//	トランザクション終了
			SubTransMenuCount();
			UpdateEnableTouch();
			IsExecTransition = false;
		}

		/// <summary>
		/// 一時的に中断するトランジション
		/// メニュー完全破棄ではない
		/// </summary>
		public void StopTransition()
		{
			// Pauses without hiding, deleting or deactivating the menu, so it stays in its
			// parent's child list, and then opens any pending target.
			StartCoroutine( CoroutineStopTransition() );
		}

		protected IEnumerator CoroutineStopTransition()
		{
			//	トランザクション開始
			IsExecTransition = true;
			AddTransMenuCount();
			UpdateEnableTouch();

			//	終了トランジション開始
			IsTransition = true;
		
			//	表示の終了を待つ終了
			m_coroutineList.Clear();
			m_coroutineList.Add( StartCoroutine( ExecuteStopTransition() ) );
			for( int i = 0; i < m_childMenus.Count; i++ ) {
				TransitionRoot menu = m_childMenus[ i ];
				m_coroutineList.Add( StartCoroutine( menu.ExecuteStopTransition() ) );
			}
			for( int i = 0; i < m_coroutineList.Count; i++ ) {
				yield return m_coroutineList[ i ];
			}

			//	終了トランジションが終了した
			IsTransition = false;

			//	1フレーム待つ
			yield return null;

			//	次のトランジション
			bool isBackTransition = false;
			// After one extra frame, the pending target is resolved the same way as in exit.
			// Unlike exit, an absent target leaves crnt untouched.
			TransitionRoot nextMenu = null;
			if( nextTransition != UIAssetManager.Type.UNDEFINED ){
				Stack<UIAssetManager.Type> historyStack = null;
				if( parent == null ){
					historyStack = transitionHistory;
				}else{
					historyStack = parent.childTransitionHistory;
				}

				// 前のメニューを呼び出した時はその前のメニューを生成する
				isBackTransition = ( nextTransition == UIAssetManager.Type.PREV );
				if( nextTransition == UIAssetManager.Type.PREV ){
					nextTransition = historyStack.Peek();
				}else{
					PushHistory( historyStack, nextTransition );
				}
				//	メニューを生成
				//	メニュー直後の自動生成を指定した場合
				TransitionManager.Create( nextTransition, ( TransitionRoot retTr ) => {
					nextMenu = retTr;
				});
				while( nextMenu == null ) {
					yield return null;
				}
			}

			//	次のメニューがある
			if( nextMenu != null ){
				//	バックトランジションかどうか
				nextMenu.IsBackTrans = isBackTransition;

				//	引数の設定
				nextMenu.TransitionArgs = nextTransitionArgs;

				// マスクするかどうか
				nextMenu.IsSpreadMask = nextTransitionIsSpreadMask;

				//	まだ表示していない
				if( !nextMenu.IsVisible ){
					//	開始トランジション
					if( parent == null ){
						nextMenu.EntryTransition();
					}else{
						nextMenu.EntryTransitionAddChild();
					}
				} else {
					//	表示に戻す
					nextMenu.ResumeTransition();
				}

				//	次のメニュー登録をお掃除
				nextTransition = UIAssetManager.Type.UNDEFINED;
				nextTransitionArgs = null;
				nextTransitionIsSpreadMask = true;
			}

			//	トランザクション終了
			SubTransMenuCount();
			UpdateEnableTouch();
			IsExecTransition = false;
		}
		
		/// <summary>
		/// 次のメニューへの遷移登録
		/// </summary>
		/// <param name="transition">登録する遷移先</param>
		public void NextTransition(UIAssetManager.Type transition, bool isDestroy, object[] args = null )
		{
			// The target is stored before the exit starts, so CoroutineExitTransition finds it
			// once the hooks finish. Mask spreading keeps its current value.
			nextTransition = transition;
			nextTransitionArgs = args;
			ExitTransition( isDestroy );
		}

		/// <summary>
		/// 子供メニューを次に起動
		/// </summary>
		/// <param name="transition">子供として遷移するメニュー</param>
		/// <param name="isDestroy">子供メニューが現在の子メニューのとき、大切にするか破棄するか</param>
		public void NextChildTransition( UIAssetManager.Type transition, bool isDestroy = true, object[] args = null, bool isSpreadMask = true )
		{
			// Finds the child currently shown, which is the first child whose type matches the top
			// of this menu's child history.
			TransitionRoot next = null;
			if( 0 < childTransitionHistory.Count ){
				for( int i = 0; i < childMenus.Count; i++ ){
					if( childMenus[ i ].transitionName == childTransitionHistory.Peek() ){
						next = childMenus[ i ];
						break;
					}
				}
			}
			// With no shown child, the target is created and entered directly as a child, and it
			// is pushed onto the history only inside the creation callback. Otherwise the shown
			// child exits, and its exit opens the target as a child of crnt.
			if( next == null ){
				TransitionManager.Create( transition, ( TransitionRoot trRoot ) => {
					PushHistory( childTransitionHistory, transition );
					trRoot.TransitionArgs = args;
					trRoot.IsSpreadMask = isSpreadMask;
					trRoot.EntryTransitionAddChild();
				} );
			}else{
				next.nextTransition = transition;
				next.nextTransitionArgs = args;
				next.nextTransitionIsSpreadMask = isSpreadMask;
				// isDestroy decides whether the replaced child is deleted or kept inactive for
				// reuse.
				next.ExitTransition( isDestroy );
			}
		}

		/// <summary>
		/// 子供メニューを次に起動しすぐに閉じる
		/// </summary>
		/// <param name="transition">子供として遷移するメニュー</param>
		public void OverChildTransition( UIAssetManager.Type transition, object[] args = null, bool isSpreadMask = true )
		{
			TransitionRoot next = null;
			if( 0 < childTransitionHistory.Count ){
				for( int i = 0; i < childMenus.Count; i++ ){
					if( childMenus[ i ].transitionName == childTransitionHistory.Peek() ){
						next = childMenus[ i ];
						break;
					}
				}
			}
			//	現在の子供メニューが設定されていないとき生成
			if( next == null ){
				//	新しい子供メニュー生成
				TransitionManager.Create( transition, ( TransitionRoot trRoot ) => {
					PushHistory( childTransitionHistory, transition );
					trRoot.TransitionArgs = args;
					trRoot.IsSpreadMask = isSpreadMask;
					trRoot.EntryTransitionAddChild();
				} );
			}else{
				next.nextTransition = transition;
				next.nextTransitionArgs = args;
				next.nextTransitionIsSpreadMask = isSpreadMask;
				// Differs from NextChildTransition only here: the shown child is stopped rather
				// than exited, so it stays active beneath the new child.
				next.StopTransition();
			}
		}
		
		/// <summary>
		/// 現在々の子供メニュー
		/// </summary>
		/// <returns>The child history crnt.</returns>
		public UIAssetManager.Type GetChildHistoryCrnt()
		{
			// Top of the child history, or UNDEFINED when the history is empty.
			return GetChildHistory( 0 );
		}
		
		/// <summary>
		/// 現在々の子供メニューの直前のメニュー
		/// </summary>
		/// <returns>The child history prev.</returns>
		public UIAssetManager.Type GetChildHistoryPrev()
		{
			// Second entry from the top, or UNDEFINED when there are fewer than two entries.
			return GetChildHistory( 1 );
		}

		/// <summary>
		/// 履歴数を取得
		/// </summary>
		public int GetChildHistoryCount()
		{
			return childTransitionHistory.Count;
		}

		/// <summary>
		/// 指定呼び出し元呼び出しメニュー
		/// </summary>
		/// <returns>The history prev n.</returns>
		/// <param name="prevCount">Prev count.</param>
		public UIAssetManager.Type GetChildHistory( int prevCount )
		{
			// A stack enumerates from top to bottom, so index 0 is the latest push. Example:
			// pushes A, B, C give C at 0, B at 1, A at 2, and UNDEFINED for 3 or more.
			int i = 0;
			foreach( UIAssetManager.Type child in childTransitionHistory ){
				if( i == prevCount ){
					return child;
				}
				i++;
			}
			return UIAssetManager.Type.UNDEFINED;
		}

		/// <summary>
		/// 履歴をクリアして現在地だけ登録
		/// </summary>
		public void ClearChildHistory()
		{
			// Keeps only the current child entry; an empty history stays empty.
			UIAssetManager.Type crnt = GetChildHistoryCrnt();
			childTransitionHistory.Clear();
			if( crnt != UIAssetManager.Type.UNDEFINED ){
				PushHistory( childTransitionHistory, crnt );
			}
		}
		
		/// <summary>
		/// 現在と同じだった場合は何もしない
		/// </summary>
		/// <param name="transition">Transition.</param>
		public static void ChangeTransition( UIAssetManager.Type transition, bool isDestroy, object[] args = null )
		{
			// 現在と同じだったら処理しない
			if( crnt != null && crnt.Equals( transition ) )
				return;
			// Skips only when the current top-level menu already has that type; otherwise it
			// behaves like ForceTransition.
			ForceTransition( transition, isDestroy, args );
		}
		
		/// <summary>
		/// あらゆる状況か現在と同じだったら更新
		/// </summary>
		/// <param name="transition">Transition.</param>
		public static void ForceTransition( UIAssetManager.Type transition, bool isDestroy, object[] args = null ){
			if( crnt == null ){
				// 表示されていない
				TransitionManager.Create( transition, ( TransitionRoot trRoot ) => {
					// With nothing shown, the menu is created and entered directly, and pushed
					// onto the top-level history in the callback.
					PushHistory( transitionHistory, transition );
					trRoot.TransitionArgs = args;
					trRoot.EntryTransition();
				} );
			}else{
				// 同じメニューだったら残す
				if( crnt.transitionName == transition ){
					// Requesting the menu already shown never destroys it, whatever the caller
					// passed. Its history entry is not duplicated, because PushHistory truncates
					// to an existing entry instead of pushing.
					isDestroy = false;
				}
				crnt.NextTransition( transition, isDestroy, args );
			}
		}
		
		/// <summary>
		/// 現在表示中のメニューに対して子供として追加する
		/// </summary>
		/// <param name="transition">Transition.</param>
		public static void ChangeChildNextTransition( UIAssetManager.Type transition, bool isDestroy, object[] args = null, bool spreadMask = true ){
			// Does nothing when no top-level menu is current.
			if( crnt == null ){
				return;
			}
			crnt.NextChildTransition( transition, isDestroy, args, spreadMask );
		}
		
		/// <summary>
		/// 子供を閉じてメニュートランジションを開始
		/// </summary>
		/// <param name="transition">Transition.</param>
		/// <param name="args">Arguments.</param>
		public static void ChangeChildOverTransition( UIAssetManager.Type transition, object[] args = null, bool spreadMask = true ){
			if( crnt == null ){
				return;
			}
			crnt.OverChildTransition( transition, args, spreadMask );
		}
		
		/// <summary>
		/// 次のメニューが呼び出されるようにフラグを立てて閉じる
		/// </summary>
		public void ExitTransitionByChild()
		{
			//	トランジション開始
			ExitTransition( true );
			// Destroys this menu and pops its parent's child history. parent must be set and its
			// history non-empty, otherwise the call throws.
			PopHistory( parent.childTransitionHistory );
		}

		/// <summary>
		/// 以下、履歴管理用のstaticメソッド
		/// </summary>
		public static void PrevTransition( bool isDestroy = true, object[] args = null )
		{
			// Going back among crnt's children comes first: the shown child's entry is popped and
			// the child exits, with PREV as the follow-up only when an earlier entry remains.
			// Example: child history C, B with C on top; the pop leaves B, so C exits with PREV
			// and its exit peeks B. With C alone, the history empties and C exits with no
			// follow-up.
			if( crnt == null ){
				return;
			}
			if( 0 < crnt.childTransitionHistory.Count ){
				for( int i = 0; i < crnt.childMenus.Count; i++ ){
					TransitionRoot child = crnt.childMenus[ i ];
					if( child.transitionName == crnt.childTransitionHistory.Peek() ){
						child.nextTransition = UIAssetManager.Type.UNDEFINED;
						child.nextTransitionArgs = null;
						// 親の履歴が２以上=次の子履歴があり得る
						if( 1 < crnt.childTransitionHistory.Count ){
							child.nextTransition = UIAssetManager.Type.PREV;
							child.nextTransitionArgs = args;
						}
						// 子履歴をポップ
						PopHistory( crnt.childTransitionHistory );
						child.ExitTransition( isDestroy );
						return;
					}
				}
			}else if( 1 < transitionHistory.Count ){
				// 現在履歴をポップ
				PopHistory( transitionHistory );
				// Top-level back: the pop leaves the previous entry on top, and the exit then
				// peeks it. At least two entries are needed so one remains after the pop.
				crnt.NextTransition( UIAssetManager.Type.PREV, isDestroy, args );
				return;
			}
			// Reached when no earlier entry exists, or when the child history names a type that
			// none of crnt's children has.
			Debug.LogWarning( "not exist prev transition menu." );
		}

		/// <summary>
		/// 直近の親への戻るメニュー
		/// </summary>
		/// <param name="isDestroy">If set to <c>true</c> is destroy.</param>
		/// <param name="args">Arguments.</param>
		public static void PrevTransitionParent( bool isDestroy = true, object[] args = null )
		{
			if( crnt == null ){
				return;
			}
			// Ignores the child history and goes back one top-level menu.
			if( 1 < transitionHistory.Count ){
				// 現在履歴をポップ
				PopHistory( transitionHistory );
				crnt.NextTransition( UIAssetManager.Type.PREV, isDestroy, args );
				return;
			}
			Debug.LogWarning( "not exist prev transition menu." );
		}

		/// <summary>
		///
		/// 現在呼び出し元から呼び出されているトランジションメニューを取得
		/// 
		/// </summary>
		public static UIAssetManager.Type GetCrntParentTransition()
		{
			
			return GetHistoryCrnt();
		}

		/// <summary>
		///
		/// 現在呼び出し元から呼び出されているトランジションメニューを取得
		/// 
		/// </summary>
		public static UIAssetManager.Type GetCrntTransition()
		{
			// Returns the shown child's type when crnt has child history; otherwise it falls back
			// to the top of the top-level history.
			UIAssetManager.Type type = UIAssetManager.Type.UNDEFINED;
			if( crnt != null ){
				type = crnt.GetChildHistoryCrnt();
			}
			if( type == UIAssetManager.Type.UNDEFINED ){
				type = GetCrntParentTransition();
			}
			return type;
		}
		
		/// <summary>
		/// 指定呼び出し元から呼び出されているトランジションメニューを取得
		/// 
		/// </summary>
		public static UIAssetManager.Type GetPrevTransition()
		{
			// With child history, the entry below the shown child is preferred, then the top-level
			// current entry. Without child history, the top-level previous entry is used. Example:
			// top-level B, A with B on top and child history C gives B; with no child history it
			// gives A.
			UIAssetManager.Type type = UIAssetManager.Type.UNDEFINED;
			if( crnt != null && 0 < crnt.childTransitionHistory.Count ){
				type = crnt.GetChildHistoryPrev();
				if( type == UIAssetManager.Type.UNDEFINED ){
					type = GetHistoryCrnt();
				}
			}
			if( type == UIAssetManager.Type.UNDEFINED ){
				type = GetHistoryPrev();
			}
			return type;
		}
		
		/// <summary>
		/// 履歴に合わせてメニューをpushする
		/// </summary>
		/// <param name="_historyStack"></param>
		/// <param name="_menu"></param>
		public static void PushHistory( Stack<UIAssetManager.Type> _historyStack, UIAssetManager.Type _menu )
		{
			
			// 既に履歴に存在しているか
			if( _historyStack.Contains( _menu ) ) {

				// 履歴スタックからの位置
				int pos = 0;

				// 一致する所までの履歴をpopで削除
				foreach( UIAssetManager.Type menu in _historyStack ) {
					// 当該の履歴発見
					if( menu == _menu )
						break;
					// Counts the entries that lie above the first match, counting from the top.
					pos++;
				}

				// ポジションで削除
				for( int i = 0; i < pos; i++ ) {
					// Pops exactly those entries, leaving the match on top, so pushing an existing
					// type never adds a duplicate. Example: stack C, B, A (top first): pushing A
					// gives pos 2 and leaves A alone, while pushing D gives D, C, B, A.
					_historyStack.Pop();
				}

			} else {
				// 履歴にpush
				_historyStack.Push( _menu );
			}
		}

		/// <summary>
		/// 履歴から直近をpopする
		/// </summary>
		/// <param name="_historyStack"></param>
		/// <returns></returns>
		public static UIAssetManager.Type PopHistory( Stack<UIAssetManager.Type> _historyStack )
		{
			// Stack.Pop throws InvalidOperationException on an empty stack, so callers check the
			// count first.
			return _historyStack.Pop();
		}
		
		/// <summary>
		/// トランジション切り替えが終了したか
		/// </summary>
		/// <returns></returns>
		public static bool IsFinishChangeTransition()
		{
			// No current menu counts as finished. Otherwise the change is finished only when crnt
			// has no pending target, is not mid-transition and is ready; the first false entry
			// ends the scan.
			if( crnt == null ){
				return true;
			}
			bool[] isFinishList = new bool[]{
				crnt.nextTransition == UIAssetManager.Type.UNDEFINED,
				!(crnt.IsTransition),
				crnt.IsReady,
			};
			bool isFinish = true;
			foreach( bool item in isFinishList ){
				if( !item ){
					isFinish = false;
					break;
				}
			}
			return isFinish;
		}
		
		/// <summary>
		/// 履歴の当該呼び出し
		/// </summary>
		/// <returns>The history crnt.</returns>
		public static UIAssetManager.Type GetHistoryCrnt()
		{
			return GetHistory( 0 );
		}
		
		/// <summary>
		/// 履歴の当該呼び出し
		/// </summary>
		/// <returns>The history crnt.</returns>
		public static UIAssetManager.Type GetHistoryPrev()
		{
			return GetHistory( 1 );
		}
		
		/// <summary>
		/// 指定呼び出し元呼び出しメニュー
		/// </summary>
		/// <returns>The history prev n.</returns>
		/// <param name="prevCount">Prev count.</param>
		public static UIAssetManager.Type GetHistory( int prevCount )
		{
			// Same top-down indexing as GetChildHistory, applied to the static stack.
			int i = 0;
			foreach( UIAssetManager.Type child in transitionHistory ){
				if( i == prevCount ){
					return child;
				}
				i++;
			}
			return UIAssetManager.Type.UNDEFINED;
		}
		
		/// <summary>
		/// 遷移中メニュー数を１増加する
		/// </summary>
		private void AddTransMenuCount() {
			TransitionMenuCount++;
		}

		/// <summary>
		/// 遷移中メニュー数を１減少する。0以下にはしない
		/// </summary>
		private void SubTransMenuCount() {
			TransitionMenuCount--;
			// Clamping matters because a negative count would enable touch, and the next increment
			// would then reach only zero and fail to block it.
			if( TransitionMenuCount < 0 ) {
				TransitionMenuCount = 0;
			}
		}

		/// <summary>
		/// 遷移中メニュー数を初期化する
		/// </summary>
		public static void ClearTransMenuCount() {
			TransitionMenuCount = 0;
		}

		/// <summary>
		/// 遷移中メニュー数を更新する
		/// </summary>
		private static void UpdateEnableTouch() {
			// Called after every increment and decrement. Touch is enabled only when no phase is
			// counted.
			MenuTouchManager.Instance.SetEnableApply( MenuTouchManager.NotEnableBit.TRANSITION_MENU, TransitionMenuCount <= 0 );
		}

		/// <summary>
		/// セットアップされたかどうか.
		/// </summary>
		public bool IsSetuped
		{
			get;
			private set;
		}

		/// <summary>
		/// 処理中かどうか.
		/// </summary>
		public bool IsPreparing
		{
			get;
			private set;
		}

		/// <summary>
		/// セットアップ処理
		/// </summary>
		public void Setup()
		{
			// Setup is separate from the transition phases and runs until IsSetuped is set.
			if (this.IsSetuped == false)
			{
				StartCoroutine(ExecuteSetupImp());
			}
		}

		/// <summary>
		/// セットアップ実行.
		/// </summary>
		/// <returns>The setup imp.</returns>
		private IEnumerator ExecuteSetupImp()
		{
			// IsPreparing brackets the subclass setup, and IsSetuped is set only after that setup
			// completes.
			this.IsPreparing = true;

			yield return this.StartCoroutine(this.ExecuteSetup());
			
			this.IsPreparing = false;
			this.IsSetuped = true;

			yield break;
		}

		/// <summary>
		/// セットアップ実行.
		/// </summary>
		/// <returns>The setup.</returns>
		protected virtual IEnumerator ExecuteSetup()
		{
			yield break;
		}

		//	継承先で使用するトランジション用コルーチン
		protected virtual IEnumerator ExecuteStart()
		{
			// Each hook is started as a coroutine and awaited by its phase, so an override may
			// span frames. Entry order is PreTransition (first entry only), Start,
			// EntryTransition; exit order is ExitTransition, End, then PostTransition only when
			// destroying.
			yield break;
		}

		protected virtual IEnumerator ExecuteEnd()
		{
			yield break;
		}

		protected virtual IEnumerator ExecutePreTransition()
		{
			yield break;
		}

		protected virtual IEnumerator ExecutePostTransition()
		{
			yield break;
		}

		protected virtual IEnumerator ExecuteEntryTransition()
		{
			yield break;
		}

		protected virtual IEnumerator ExecuteExitTransition()
		{
			yield break;
		}

		/// <summary>
		/// Show, hide, resume and stop each run a single hook on its own in their phase.
		/// </summary>
		protected virtual IEnumerator ExecuteShowTransition()
		{
			yield break;
		}

		protected virtual IEnumerator ExecuteHideTransition()
		{
			yield break;
		}

		protected virtual IEnumerator ExecuteResumeTransition()
		{
			yield break;
		}

		protected virtual IEnumerator ExecuteStopTransition()
		{
			yield break;
		}


		// 初期化処理
		protected virtual void Awake(){
			IsTransition = false;
			IsDestroyAfter = false;
			IsReady = false;
			nextTransition = UIAssetManager.Type.UNDEFINED;
			// GetComponent returns null when the component is absent, so both cached references
			// may be null.
			rectTransform = gameObject.GetComponent<RectTransform>();
			nextTransitionArgs = null;
			TransitionArgs = null;
			menuMask = null;
			LURuntime = gameObject.GetComponent<LayoutUGUIRuntime>();
		}

		// Use this for initialization
		void Start()
		{
		}

		protected virtual void OnEnable(){
		}

		protected virtual void OnDisable(){
			// Disabling the object, which includes an exit without destruction, wipes the child
			// lists, child history, arguments and mask reference.
			Reset();
		}

		/// <summary>
		/// IsFirstTransition, IsReady, parent and the pending target survive this reset. The name
		/// matches Unity's editor Reset message, so the editor also calls it when the component is
		/// added or reset.
		/// </summary>
		protected void Reset(){
			TransitionArgs = null;
			menuMask = null;
			childTransitionHistory.Clear();
			m_childMenus.Clear();
			IsVisible = false;
			IsTransition = false;
			IsExecTransition = false;
			IsBackTrans = false;
		}

		// Update is called once per frame
		void Update()
		{

		}

		//	直前破棄対応
		/// <summary>
		/// メニューが破棄される直前にコールされる
		/// このメソッドで使用できるのはAttachObjectの
		/// OnLoadで登録したデータのみ利用可能
		/// 適宜使用しておくとメモリリークを防止しやすくなります
		/// </summary>
		public virtual void PreDelete(){
			
		}
	}
}
