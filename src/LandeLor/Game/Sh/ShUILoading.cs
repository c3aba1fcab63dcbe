/*
 * Runs a loading screen: a "loading" image whose alpha loops over a curve, and character images
 * that appear one at a time, fall under 2D physics and can be dragged and flung by touch. Show
 * picks MAX_DROP_COUNT images through RandomUtil, and Update reveals the next one every
 * m_charaNextTime seconds with a random rotation. Gravity is set every frame from the device's
 * filtered acceleration, and touch handling switches between an idle and a drag step through
 * mTouchUpdate.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LanbeTix;

namespace LandeLor.Game.Sh
{
    /// <summary>
    /// ローディング表示用.
    /// </summary>
    public class ShUILoading : MonoBehaviour
    {
        /// <summary>
        /// One sampled drag position in canvas world space with the Time.time it was taken.
        /// </summary>
        private class PosiInfo
        {
            public Vector2 posi;
            public float time;

            public PosiInfo(Vector2 p, float t)
            {
                posi = p;
                time = t;
            }
        }

        /// <summary>
        /// 同時出現最大数.
        /// </summary>
        private const int MAX_DROP_COUNT = 8;

        /// <summary>
        /// 読み込み中文字列.
        /// </summary>
        [SerializeField]
        private Image m_loading;

        /// <summary>
        /// Loading文字列のアルファ値カーブ.
        /// </summary>
        [SerializeField]
        private AnimationCurve m_loadingAlphaCurve;

        /// <summary>
        /// 次のキャラを出現させるまでの間隔.
        /// </summary>
        [SerializeField]
        private float m_charaNextTime;

        /// <summary>
        /// キャラクター画像リスト.
        /// </summary>
        private List<Image> mCharaImageList;

        /// <summary>
        /// Nearest Canvas up the parent chain, found in Start and used as the plane for converting
        /// touch points.
        /// </summary>
        private Canvas mCanvas;

        /// <summary>
        /// Count of images already revealed from mCurrentDropList, and the countdown to the next
        /// reveal; the next two hold the position inside the alpha curve and the curve's length.
        /// </summary>
        private int mActiveCharas;
        private float mNextCharaTime;
        private float mLoadingAlphaTime;
        private float mLoadingAlphaDuration;
        private System.Action mTouchUpdate;

        /// <summary>
        /// mInitPosiList holds each image's local position from Awake, by image index;
        /// mCurrentDropList holds the images chosen by Show in reveal order.
        /// </summary>
        private List<Vector3> mInitPosiList;
        private List<Image> mCurrentDropList;

        /// <summary>
        /// Offset from the touch point to the dragged object, so it keeps its place under the
        /// finger, and up to the last ten touch samples.
        /// </summary>
        private Vector3 mDragBeginWorldOffset;
        private Collider2D mDraggingCollider;
        private LinkedList<PosiInfo> mDragPosiList;

        private void Awake()
        {
            Transform charaRoot = Utility.SearchContainsTransformRecursively("Chara", transform);

            Image[] images = charaRoot.GetComponentsInChildren<Image>(true);
            mCharaImageList = new List<Image>(images);

            mCurrentDropList = new List<Image>( MAX_DROP_COUNT );

            mInitPosiList = new List<Vector3>();
            for ( int i = 0; i < mCharaImageList.Count; ++i )
            {
                mInitPosiList.Add(mCharaImageList[i].transform.localPosition);
            }

            {
                // The curve needs at least one key; its last key's time sets the loop length.
                Keyframe kf = m_loadingAlphaCurve[m_loadingAlphaCurve.length - 1];

                mLoadingAlphaDuration = kf.time;
            }

            ResetState();
            gameObject.SetActive(false);
        }

        private void Start()
        {
            // 親を辿ってCanvasを探す.
            bool isSearch = true;
            // The search starts at the parent, so the object needs one; if no ancestor has a
            // Canvas, mCanvas stays null.
            Transform canvasTransform = transform.parent;
            do
            {
                Canvas canvas = canvasTransform.GetComponent<Canvas>();
                if ( null == canvas )
                {
                    canvasTransform = canvasTransform.parent;
                    if ( null == canvasTransform )
                    {
                        isSearch = false;
                    }
                }else{
                    mCanvas = canvas;
                    isSearch = false;
                }
            }while( isSearch );
        }

        private void Update()
        {
            ControlGravity();

            // 画像表示のタイミング.
            if (MAX_DROP_COUNT > mActiveCharas)
            {
                // Counting stops once MAX_DROP_COUNT images are out; the timer is reset to the
                // full interval rather than carrying the overshoot.
                mNextCharaTime -= Time.deltaTime;

                if (0f > mNextCharaTime)
                {
                    mNextCharaTime = m_charaNextTime;

                    Image img = mCurrentDropList[mActiveCharas];

                    // キャラクター画像を表示する.
                    img.gameObject.SetActive(true);
                    // Each revealed image gets a random rotation of 0 to 360 degrees around z.
                    img.transform.localRotation = Quaternion.AngleAxis(Random.value * 360f, Vector3.forward);

                    ++mActiveCharas;
                }
            }

            // Loading文字列のアルファ値更新.
            mLoadingAlphaTime += Time.deltaTime;
            if (mLoadingAlphaTime >= mLoadingAlphaDuration)
            {
                // Wraps the time back into the curve; for example with a length of 1.0, 0.95 plus
                // a 0.1 frame gives 0.05.
                mLoadingAlphaTime -= mLoadingAlphaDuration;
            }

            Color col = m_loading.color;
            col.a = m_loadingAlphaCurve.Evaluate(mLoadingAlphaTime);
            m_loading.color = col;

            mTouchUpdate();
        }

        /// <summary>
        /// 状態のリセット.
        /// </summary>
        public void ResetState()
        {
            // Loading文字列のアルファ値更新.
            mLoadingAlphaTime = 0f;

            mActiveCharas = 0;
            mNextCharaTime = m_charaNextTime;

            mTouchUpdate = TouchUpdateIdle;

            // Hides every image and puts each back at its own initial position.
            for (int i = 0; i < mCharaImageList.Count; ++i)
            {
                Image img = mCharaImageList[i];

                img.gameObject.SetActive(false);
                img.transform.localPosition = mInitPosiList[i];
            }
        }

        /// <summary>
        /// 表示用プレーンのタッチ関連の更新.
        /// </summary>
        private void TouchUpdateIdle()
        {
            if (0 >= InputManager.touchCount)
            {
                return;
            }

            // Only the first touch is used, and only the frame it begins can start a drag.
            TouchInfo touch = InputManager.Instance.GetTouchInfo(0);

            // 触った瞬間でBodyコンポーネントを持つヒットしたオブジェクトを保存.
            if (touch.isBegan)
            {
                Vector3 worldTouchPosi;
                RectTransformUtility.ScreenPointToWorldPointInRectangle(
                        mCanvas.transform as RectTransform,
                        touch.nativePosition,
                        null,
                        out worldTouchPosi);

                Collider2D col = Physics2D.OverlapPoint(worldTouchPosi);
                if( null != col )
                {
                    // Only colliders whose names start with "Chara_" can be dragged.
                    if( false == col.name.StartsWith("Chara_") )
                    {
                        return;
                    }

                    mDraggingCollider = col;

                    // ドラッグ時にRigidbodyのkinematicの設定を切り替えて物理演算を停止する.
                    Rigidbody2D rigidbody = col.GetComponent<Rigidbody2D>();
                    // Kinematic stops physics from moving the body while the touch moves it.
                    rigidbody.isKinematic = true;

                    mDragBeginWorldOffset = col.transform.position - worldTouchPosi;

                    // ドラッグ中の画像の最終位置を保持しておく.
                    mDragPosiList = new LinkedList<PosiInfo>();
                    mDragPosiList.AddLast(new PosiInfo(worldTouchPosi, Time.time));

                    mTouchUpdate = TouchUpdateDrag;
                }
            }
        }

        /// <summary>
        /// 表示用プレーンのタッチ関連の更新(ドラッグ中).
        /// </summary>
        private void TouchUpdateDrag()
        {
            if (0 >= InputManager.touchCount)
            {
                EndDrag();
                return;
            }

            TouchInfo touch = InputManager.Instance.GetTouchInfo(0);

            Vector3 worldTouchPosi;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(
                    mCanvas.transform as RectTransform,
                    touch.nativePosition,
                    null,
                    out worldTouchPosi);

            // ドラッグ中の画像の最終位置を保持しておく.
            mDragPosiList.AddLast(new PosiInfo(worldTouchPosi, Time.time));
            // Only the last ten samples are kept, so the fling speed reflects the end of the drag.
            if (mDragPosiList.Count > 10)
            {
                mDragPosiList.RemoveFirst();
            }

            worldTouchPosi += mDragBeginWorldOffset;
            mDraggingCollider.transform.position = worldTouchPosi;

            if (touch.isEnded)
            {
                EndDrag();
                return;
            }
        }

        /// <summary>
        /// ドラッグ終了.
        /// </summary>
        private void EndDrag()
        {
            mTouchUpdate = TouchUpdateIdle;

            if (null != mDraggingCollider)
            {
                Rigidbody2D rigidbody = mDraggingCollider.GetComponent<Rigidbody2D>();
                rigidbody.isKinematic = false;

                // 慣性速度 = ドラッグ最終位置 - ドラッグ初期位置 / ドラッグ時間
                Vector2 dragVector = (mDragPosiList.Last.Value.posi - mDragPosiList.First.Value.posi);
                // Fling velocity is the distance between the oldest and newest samples over their
                // time gap, capped at 500; for example 200 units in 0.1 s gives 2000, cut to 500
                // in the same direction. A zero time gap gives no velocity.
                float dragTime = mDragPosiList.Last.Value.time - mDragPosiList.First.Value.time;
                mDragPosiList.Clear();
                Vector2 velocity = (dragTime > 0f) ? (dragVector * 1 / dragTime) : Vector2.zero;
                const float VELOCITY_MAG = 500;
                if (velocity.magnitude > VELOCITY_MAG)
                {
                    velocity = velocity.normalized * VELOCITY_MAG;
                }

                rigidbody.velocity = velocity;
            }
        }

        private void ControlGravity()
        {
            // Physics2D.gravity is global, so this tilt-based gravity applies to every 2D body; a
            // zero acceleration normalizes to zero and gives no gravity.
            Vector2 grav = (Vector2)InputManager.Instance.GetLowPassAcceleration();
            grav.Normalize();
            Physics2D.gravity = grav * 9.8f;
        }

        /// <summary>
        /// 表示開始.
        /// </summary>
        public void Show()
        {
            ResetState();

            // 表示開始時点でのランダムなキャラクター画像配列.
            int[] randomCharas = RandomUtil.MakeArray(0, mCharaImageList.Count);
            // The first MAX_DROP_COUNT entries of the RandomUtil array choose the images, so at
            // least eight images are needed; each chosen image is placed at the initial position
            // of its slot i rather than its own.
            mCurrentDropList.Clear();
            for ( int i = 0 ; i < MAX_DROP_COUNT ; ++i )
            {
                Image img = mCharaImageList[randomCharas[i]];

                img.transform.localPosition = mInitPosiList[i];

                mCurrentDropList.Add(img);
            }

            gameObject.SetActive(true);
        }

        /// <summary>
        /// 表示終了.
        /// </summary>
        public void Hide()
        {
            // Only deactivates; state is reset on the next Show.
            gameObject.SetActive(false);
        }
    }
}
