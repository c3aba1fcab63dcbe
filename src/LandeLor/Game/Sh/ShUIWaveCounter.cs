/*
 * Wave counter with a left and a right number, each drawn with up to two digit images. Awake
 * collects the Image of each child under the transforms named "Left" and "Right" and shows 1 and 9
 * at first. A count of 10 or more is split into tens and ones. The right side can instead show a
 * "?" when ShMissionEventController reports the RightQuestion wave display type.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LandeLor.Game.Sh
{
    public class ShUIWaveCounter : MonoBehaviour
    /// <summary>
    /// Waveカウンターを管理する.
    /// </summary>
    {
        #region Field
        /// <summary>
        /// 数値画像.
        /// </summary>
        [SerializeField] Sprite[] m_numberSprites = null;

        /// <summary>
        /// 「？」の画像.
        /// </summary>
        [SerializeField] Sprite m_questionSprite = null;

        private List<Image> mLeft = null;
        private List<Image> mRight = null;
        #endregion

        #region Unity
        /// <summary>
        /// Unity,Awake()
        /// </summary>
        private void Awake()
        {
            mLeft = new List<Image>(2);
            mRight = new List<Image>(2);

            // Children are taken in hierarchy order: index 0 holds the first digit and index 1 the
            // second.
            Transform left = LanbeTix.Utility.SearchComponentRecursively<Transform>("Left", transform);
            for (int i = 0; i < left.childCount; i++)
            {
                Transform child = left.GetChild(i);
                mLeft.Add(child.GetComponent<Image>());
            }

            Transform right = LanbeTix.Utility.SearchComponentRecursively<Transform>("Right", transform);
            for (int i = 0; i < right.childCount; i++)
            {
                Transform child = right.GetChild(i);
                mRight.Add(child.GetComponent<Image>());
            }
            SetLeftCount(1);
            SetRightCount(9);
        }
        #endregion

        #region public func
        private void SetCount(List<Image> list, int count)
        {
            // For example, 12 puts 1 in the first image and 2 in the second.
            if (10 <= count)
            {
                // 桁上がり時.
                int left = count / 10;
                int right = count % 10;

                list[0].sprite = m_numberSprites[left];
                list[0].enabled = true;

                list[1].sprite = m_numberSprites[right];
                list[1].enabled = true;
            }
            else
            {
                // 桁上がり無し.
                list[0].sprite = m_numberSprites[count];
                list[0].enabled = true;
                // A single digit uses only the first image; for example, 7 shows "7" and hides the
                // second image.
                list[1].enabled = false;
            }
        }

        /// <summary>
        /// ウエーブ数設定.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        public void SetCount(int left, int right)
        {
            SetLeftCount(left);
            SetRightCount(right);
        }

        /// <summary>
        /// 左側のカウンターの表示を設定する.
        /// </summary>
        /// <param name="leftCount"></param>
        public void SetLeftCount(int leftCount)
        {
            SetCount(mLeft, leftCount);
        }

        /// <summary>
        /// 右側のカウンターの表示を設定する.
        /// </summary>
        /// <param name="rightCount"></param>
        public void SetRightCount(int rightCount)
        {
	        // The display type is read on every call, so while RightQuestion is active every right
	        // count shows "?" and rightCount is ignored.
	        var displayType = LanbeTix.SingletonBehaviour<ShMissionEventController>.Instance.waveDisplayType;
	        switch (displayType)
	        {
		        // 右を「？」表示.
		        // ギミックによるミッション発生する(ほぼハードクエスト).
		        case ShMissionEventGenerator.WaveDisplayType.RightQuestion:
			        mRight[0].sprite = m_questionSprite;
			        mRight[0].enabled = true;
			        mRight[1].enabled = false;
			        break;
		        
		        // 通常表示.
				default:  // Normal.  
			        SetCount(mRight, rightCount);
			        break;
	        }

        }
        #endregion
    }
}
