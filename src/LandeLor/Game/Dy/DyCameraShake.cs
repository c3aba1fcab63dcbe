/*
 * Shakes the object in LateUpdate by adding a sine offset along its local X and Y axes. SetShake
 * stores the settings, picks random phases and enables the component, which Awake disables until
 * then. Each frame restores the base position unless something else moved the object, which makes
 * that position the new base. The shake stops when a non-negative time limit passes or both
 * amplitudes fall below 0.001.
 */
namespace LandeLor.Game.Dy
{
    using LanbeTix;
    using UnityEngine;

    public class DyCameraShake : MonoBehaviour
    {
        #region Constants

        private const float STROKE_MIN = 0.001f;

        #endregion Constants

        #region Fields

        private Transform m_transform;

        private float m_strokeX;
        private float m_strokeY;
        private float m_cycle;
        private float m_scale;
        private float m_timeLimit;

        private float m_startX;
        private float m_startY;
        private float m_timer;
        private Vector3 m_basePos;
        private Vector3 m_prevPos;

        #endregion Fields

        #region Methods

        private void Awake()
        {
            this.m_transform = this.transform;
            this.enabled = false;
        }

        /// <summary>
        ///     シェイクのセット.
        /// </summary>
        public void SetShake(float strokeX, float strokeY, float cycle, float time, float scale = 1.0f)
        {
            this.m_strokeX = strokeX;
            this.m_strokeY = strokeY;
            this.m_cycle = cycle;
            this.m_scale = scale;
            this.m_timeLimit = time;

            this.m_startX = Random.Range(0.0f, this.m_cycle);
            this.m_startY = Random.Range(0.0f, this.m_cycle);

            this.m_basePos = this.m_transform.position;
            this.m_prevPos = this.m_transform.position;

            this.m_timer = 0.0f;
            this.enabled = true;
        }

        /// <summary>
        ///     シェイク開始.
        /// </summary>
        public void StartShake(float strokeX, float strokeY, float cycle, float scale = 1.0f)
        {
            // A negative limit never times out, so the shake runs until EndShake is called or
            // decay stops it.
            this.SetShake(strokeX, strokeY, cycle, -1.0f, scale);
        }

        /// <summary>
        ///     シェイク終了.
        /// </summary>
        public void EndShake()
        {
            // With a zero limit, the next LateUpdate finds the timer above it, restores the base
            // position and disables the component.
            this.m_timeLimit = 0.0f;
        }

        /// <summary>
        ///     シェイク更新.
        /// </summary>
        private void LateUpdate()
        {
            this.m_timer += TimeWrapper.deltaTime;
            bool isTimeOut = this.m_timer > this.m_timeLimit && this.m_timeLimit >= 0.0f;
            bool isStrokeZero = this.m_strokeX < STROKE_MIN && m_strokeY < STROKE_MIN;

            if (this.m_prevPos == this.m_transform.position)
            {
                // 誰にも動かされていなければ戻す
                this.m_transform.position = this.m_basePos;
            }
            else
            {
                // 動いたことを検知したら基底座標に
                this.m_basePos = this.m_transform.position;
            }

            if (isTimeOut || isStrokeZero)
            {
                this.enabled = false;
                return;
            }

            float rad;
            // Example: cycle 0.5, timer 0.05 and phase 0.075 give 2π × 0.125 / 0.5 = π/2, so x is
            // the full strokeX.
            rad = 2.0f * Mathf.PI * (this.m_timer + this.m_startX) / this.m_cycle;
            float x = Mathf.Sin(rad) * this.m_strokeX;

            rad = 2.0f * Mathf.PI * (this.m_timer + this.m_startY) / this.m_cycle;
            float y = Mathf.Sin(rad) * this.m_strokeY;

            // A scale below 1 decays the shake: with 0.9, an amplitude of 1 drops below 0.001
            // after 66 frames and the shake stops.
            this.m_strokeX *= m_scale;
            this.m_strokeY *= m_scale;

            Vector3 pos = new Vector3(x, y, 0.0f);
            // TransformVector applies the object's rotation and scale, so the offset follows its
            // local axes.
            pos = this.m_transform.TransformVector(pos);
            this.m_transform.position += pos;
            this.m_prevPos = this.m_transform.position;
        }

        #endregion Methods
    }
}
