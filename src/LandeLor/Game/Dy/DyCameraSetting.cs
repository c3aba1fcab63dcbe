/*
 * Holds eight inspector-serialized angle limits, a move and a roll angle for each of top, bottom,
 * left and right, and exposes each through a read-write property. The defaults put top and left on
 * the negative side and bottom and right on the positive side, for example move -30 to 10
 * vertically and -90 to 90 horizontally. Nothing here clamps the values or checks that each
 * negative limit stays below its positive one.
 */
namespace LandeLor.Game.Dy
{
    using UnityEngine;
    using LandeLor.Game.Common;
    using LanbeTix;

    /// <summary>
    ///     カメラ情報クラス.
    /// </summary>
    public class DyCameraSetting : MonoBehaviour
    {
        #region Fields

        /// <summary>上の移動角度.</summary>
        [SerializeField]
        private float m_topMoveAngle = -30;

        /// <summary>下の移動角度.</summary>
        [SerializeField]
        private float m_bottomMoveAngle = 10;

        /// <summary>左の移動角度.</summary>
        [SerializeField]
        private float m_leftMoveAngle = -90;

        /// <summary>右の移動角度.</summary>
        [SerializeField]
        private float m_rightMoveAngle = 90;

        /// <summary>上の回転角度.</summary>
        [SerializeField]
        private float m_topRollAngle = -10;

        /// <summary>下の回転角度.</summary>
        [SerializeField]
        private float m_bottomRollAngle = 10;

        /// <summary>左の回転角度.</summary>
        [SerializeField]
        private float m_leftRollAngle = -20;

        /// <summary>右の回転角度.</summary>
        [SerializeField]
        private float m_rightRollAngle = 20;

        #endregion Fields

        #region Properties

        /// <summary>
        ///     上の移動角度式を取得します.
        /// </summary>
        public float TopMoveAngle
        {
            // Each setter stores the given value unchanged, replacing the serialized value for
            // this instance.
            get { return this.m_topMoveAngle; }
            set { this.m_topMoveAngle = value; }
        }

        /// <summary>
        ///     下の移動角度式を取得します.
        /// </summary>
        public float BottomMoveAngle
        {
            get { return this.m_bottomMoveAngle; }
            set { this.m_bottomMoveAngle = value; }
        }

        /// <summary>
        ///     左の移動角度式を取得します.
        /// </summary>
        public float LeftMoveAngle
        {
            get { return this.m_leftMoveAngle; }
            set { this.m_leftMoveAngle = value; }
        }

        /// <summary>
        ///     右の移動角度式を取得します.
        /// </summary>
        public float RightMoveAngle
        {
            get { return this.m_rightMoveAngle; }
            set { this.m_rightMoveAngle = value; }
        }

        /// <summary>
        ///     上の回転角度式を取得します.
        /// </summary>
        public float TopRollAngle
        {
            // The roll defaults are narrower than the move ones: -10 to 10 vertically and -20 to
            // 20 horizontally.
            get { return this.m_topRollAngle; }
            set { this.m_topRollAngle = value; }
        }

        /// <summary>
        ///     下の回転角度式を取得します.
        /// </summary>
        public float BottomRollAngle
        {
            get { return this.m_bottomRollAngle; }
            set { this.m_bottomRollAngle = value; }
        }

        /// <summary>
        ///     左の回転角度式を取得します.
        /// </summary>
        public float LeftRollAngle
        {
            get { return this.m_leftRollAngle; }
            set { this.m_leftRollAngle = value; }
        }

        /// <summary>
        ///     右の回転角度式を取得します.
        /// </summary>
        public float RightRollAngle
        {
            get { return this.m_rightRollAngle; }
            set { this.m_rightRollAngle = value; }
        }

        #endregion Properties
    }
}
