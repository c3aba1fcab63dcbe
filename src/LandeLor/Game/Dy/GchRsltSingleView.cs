/*
 * Drives the result screen for a single gacha pull by sequencing the animation steps of one
 * GchRsltSnglResultItem, which it loads in Co_Restart and returns to the asset manager in
 * OnDestroy. Co_Refresh stores the server results and has the item show the first entry. The base
 * class then runs Co_DirectPrior, which loads the character model into buffer slot 0, then
 * Co_DrectCoverSetup, Co_DirectCover and Co_DirectItem. Each step waits on the item's
 * isPlayTransition and the base isSkip flag; when isSkip is set, the step switches to the item's
 * Skip variant and waits for that instead.
 */
namespace LandeLor.Game.Dy
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using LandeLor.Game.Common;
    using LandeLor.Net;
    using LanbeTix;

    public class GchRsltSingleView : GchRsltViewBase
    {
        /// <summary>
        /// Set by the load callback in Co_Restart; it stays null until that load completes, which
        /// is why isPlayTransition and Co_Clear check it.
        /// </summary>
        private GchRsltSnglResultItem m_resultItem;
        /// <summary>
        /// Kept from Co_Refresh so that Co_DirectPrior can load the model for entry 0, so a refresh
        /// has to happen before the prior step runs.
        /// </summary>
        private List<NetGachaGetData> m_getDataList;

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (this.m_resultItem != null)
            {
                if (this.m_resultItem.gameObject != null)
                {
                    // Hands the object back with the same asset type it was loaded with in
                    // Co_Restart.
                    GameManager.Instance.uiAssetManager.FreePrefab(UIAssetManager.Type.GchRsltSnglResultItem, this.m_resultItem.gameObject);
                }
                this.m_resultItem = null;
            }
        }

        protected override IEnumerator Co_DirectCover()
        {
            GameSound.PlayJingle(base.gachaSetting.resultJingleID);
            // The rarity is compared as an int, and the voice plays only for values of 4 or above.
            // When the item has no result data, its rarity reads as D.
            if (4 <= (int) this.m_resultItem.rarity)
            {
                GachaResult.CallGachaVoice(this.m_resultItem.execCharaID);
            }
            this.m_resultItem.AppearDirect();
            // Runs until the appear transition ends or the user skips. On a skip, the item is
            // switched to the instant variant, and that transition is waited for before the step
            // returns.
            while (!base.isSkip && this.m_resultItem.isPlayTransition)
            {
                yield return null;
            }
            if (base.isSkip)
            {
                this.m_resultItem.SkipAppearDirect();
                while (this.m_resultItem.isPlayTransition)
                {
                    yield return null;
                }
            }
            yield break;
        }

        protected override IEnumerator Co_DirectItem()
        {
            this.m_resultItem.AppearItem();
            while (!base.isSkip && this.m_resultItem.isPlayTransition)
            {
                yield return null;
            }
            // The item step also holds until the jingle and the voice on the setting's channel
            // finish, unless skipped, in which case both are stopped after the item reaches its
            // final pose.
            while (!base.isSkip && GameSound.IsPlayingJingle())
            {
                yield return null;
            }
            while (!base.isSkip && GameSound.IsPlayingVoice(base.gachaSetting.voiceChannel))
            {
                yield return null;
            }
            if (base.isSkip)
            {
                this.m_resultItem.SkipAppearItem();
                while (this.m_resultItem.isPlayTransition)
                {
                    yield return null;
                }
                GameSound.StopJingle();
                GameSound.StopVoice(base.gachaSetting.voiceChannel);
            }
            yield break;
        }

        protected override IEnumerator Co_DirectPrior()
        {
            GameSound.PlayJingle(base.gachaSetting.directJingleID);
            // The short talk event runs alongside the model load so that the load time is covered
            // by the event.
            DyTalkManager talkMgr = DyScene.Instance.TalkManager;
            talkMgr.StartShortEvent();
            GachaResult.LoadModelToBuffer(0, this.m_getDataList[0]);
            // Both conditions must hold to keep waiting. If the event ends first while the model
            // is still loading, the loading indicator is shown below until the buffer is filled.
            while (GachaResult.IsLoading && talkMgr.IsInShortEvent)
            {
                yield return null;
            }
            if (GachaResult.IsLoading)
            {
                Singleton<IndicatorController>.Instance.Show();
                while (GachaResult.IsLoading)
                {
                    yield return null;
                }
                Singleton<IndicatorController>.Instance.Hide();
            }
            // Skipping is enabled only after the model is in buffer slot 0, which Co_DirectCover
            // and the item's appear coroutines read.
            base.isValidSkip = true;
            while (!base.isSkip && talkMgr.IsInShortEvent)
            {
                yield return null;
            }
            if (base.isSkip)
            {
                talkMgr.SkipShortEvent();
                while (talkMgr.IsInShortEvent)
                {
                    yield return null;
                }
                GameSound.StopJingle();
            }
            base.isSkipStep = false;
            yield break;
        }

        protected override IEnumerator Co_DrectCoverSetup()
        {
            // Makes the item's layout visible again after Co_Restart and Co_Clear hid it, and
            // shows its skip button.
            DyUtility.SetEnableChildView(this.m_resultItem.layoutRuntime.Layout.Root, true);
            this.m_resultItem.SetEnabelSkip(true);
            yield break;
        }

        public override IEnumerator Co_Clear()
        {
            // The refresh count is held for the duration of the item's teardown, so the view
            // reports itself as refreshing until the item's Clear finishes.
            this.AddRefreshCount();
            if (this.m_resultItem != null)
            {
                // Dropping the setting makes the next Co_Restart assign a fresh one before the
                // item is used again.
                this.m_resultItem.gachaSetting = null;
                this.m_resultItem.ResetTransition();
                this.m_resultItem.Clear();
                while (this.m_resultItem.doRefreshing)
                {
                    yield return null;
                }
                DyUtility.SetEnableChildView(this.m_resultItem.layoutRuntime.Layout.Root, false);
            }
            this.SubRefreshCount();
            yield return base.StartCoroutine(base.Co_Clear());
            yield break;
        }

        public override IEnumerator Co_Restart()
        {
            this.AddRefreshCount();
            // The callback assigns m_resultItem when the prefab is ready. Every line after this
            // depends on that assignment.
            yield return base.StartCoroutine(base.Co_LoadUIObjectPref(UIAssetManager.Type.GchRsltSnglResultItem, delegate (GameObject loadObj) {
                this.m_resultItem = loadObj.GetComponent<GchRsltSnglResultItem>();
            }, true));
            this.m_resultItem.gachaSetting = base.gachaSetting;
            this.m_resultItem.onClickBack = new Action(this.OnClick_Back);
            this.m_resultItem.onClickGacha = new Action<int>(this.OnClick_Gacha);
            this.m_resultItem.onClickSkillDetail = new Action<int, int>(this.OnClick_SkillDetail);
            this.m_resultItem.onClickTrainingDetail = new Action<int, int>(this.OnClick_TrainingDetail);
            // The item stays hidden until Co_DrectCoverSetup enables it. Passing false to
            // SetParent keeps its local transform rather than its world placement.
            DyUtility.SetEnableChildView(this.m_resultItem.layoutRuntime.Layout.Root, false);
            this.m_resultItem.transform.SetParent(base.transform, false);
            this.SubRefreshCount();
            yield break;
        }

        public override void RefreshHaveCost()
        {
            this.m_resultItem.RefreshHaveCost();
        }

        protected override IEnumerator Co_Refresh(GchTempDatabase _tempDatabase, List<NetGachaGetData> _getDataList)
        {
            // The base refresh runs first, then only the first entry of the list is shown, so the
            // list must hold at least one element.
            yield return base.StartCoroutine(base.Co_Refresh(_tempDatabase, _getDataList));
            this.m_isRefreshing = true;
            this.m_getDataList = _getDataList;
            this.m_resultItem.Refresh(_tempDatabase, _getDataList[0]);
            while (this.m_resultItem.isRefreshing)
            {
                yield return null;
            }
            this.m_isRefreshing = false;
        }

        public override bool isPlayTransition
        {
            get
            {
                // Safe to poll before Co_Restart has loaded the item; it reads as not playing in
                // that case.
                return ((this.m_resultItem != null) && this.m_resultItem.isPlayTransition);
            }
        }

        public override void LeaveMain()
        {
            // Returns at once. Callers learn that the leave has finished by polling
            // isPlayTransition.
            base.StartCoroutine(this.Co_Leave());
        }

        private IEnumerator Co_Leave()
        {
            this.m_resultItem.Leave();
            while (this.m_resultItem.isPlayTransition)
            {
                yield return null;
            }
            // Children are deactivated only after the out animation has finished, so the animation
            // is not cut off.
            this.m_resultItem.layoutRuntime.SetActiveChildren(false);
            yield break;
        }
    }
}
