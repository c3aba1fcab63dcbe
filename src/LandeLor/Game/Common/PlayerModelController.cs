/*
 * Keeps a high and a low PlayerModel as children of this object and forwards most calls to both
 * through RunAction, so the two stay in step whichever one is shown. Setup must run first to fill
 * the two slots. Switch then activates one variant, deactivates the other and records the choice
 * in isHigh. The model and animator properties read isHigh to pick a variant, as do the length and
 * end-of-animation queries, while the playback calls simply skip a variant whose GameObject is
 * inactive.
 */
namespace LandeLor.Game.Common
{
    public class PlayerModelController : UnityEngine.MonoBehaviour
    {
        public LandeLor.Game.Common.PlayerModel high { get; private set; }

        public LandeLor.Game.Common.PlayerModel low { get; private set; }

        /// <summary>
        /// Starts false, so model and animator refer to low until SwitchHigh or Switch is called;
        /// if Setup was given only a high model, model returns null until then.
        /// </summary>
        public bool isHigh { get; private set; }

        public LandeLor.Game.Common.PlayerModel model
        {
            get
            {
                if (isHigh)
                {
                    return this.high;
                }
                return this.low;
            }
        }

        public UnityEngine.Animator animator
        {
            get
            {
                if (isHigh)
                {
                    return high.bodyAnimator;
                }
                return low.bodyAnimator;
            }
        }

        /// <summary>
        /// A null argument leaves that slot as it was, so one variant can be replaced alone.
        /// SetParent with false keeps the model's local values, so localRotation is reset to line
        /// up with this object; local position and scale are not touched. Active state is not
        /// changed here, so both variants can stay visible until a Switch call.
        /// </summary>
        public void Setup(LandeLor.Game.Common.PlayerModel h_, LandeLor.Game.Common.PlayerModel l_)
        {
            if (null != h_)
            {
                high = h_;
                high.transform.SetParent(transform, false);
                high.transform.localRotation = UnityEngine.Quaternion.identity;
            }

            if (null != l_)
            {
                low = l_;
                low.transform.SetParent(transform, false);
                low.transform.localRotation = UnityEngine.Quaternion.identity;
            }
        }

        public void SetupWeaponModel(UnityEngine.GameObject prefab)
        {
            RunAction( (pm) => pm.SetupWeapon(prefab) );
        }
        /// <summary>
        /// Clones the prefab and moves each top-level child of the clone onto the joint named
        /// "JNT_" plus the child's name, after resetting the child's local transform. Replace
        /// strips every "_m" in that name, not only the suffix: "hand_R_m" gives "JNT_hand_R", and
        /// "arm_mid_m" gives "JNT_armid".
        /// </summary>
        private void SetupWeaponModel(PlayerModel pm, UnityEngine.GameObject prefab)
        {
            var parent = pm.transform;
            var weaponObj = UnityEngine.Object.Instantiate(prefab);
            foreach(UnityEngine.Transform t in weaponObj.transform ) {
                var name = t.name;
                var joint = "JNT_" + name;
                if( joint.EndsWith("_m") ) {
                    joint = joint.Replace("_m", string.Empty);
                }
                var parentJoint = LanbeTix.Utility.SearchComponentRecursively<UnityEngine.Transform>(joint , parent);
                var weaponPart = t;
                weaponPart.localPosition = UnityEngine.Vector3.zero;
                weaponPart.localRotation = UnityEngine.Quaternion.identity;
                weaponPart.localScale = UnityEngine.Vector3.one;
                weaponPart.SetParent(parentJoint, false);
            }
            // Only the emptied clone root is destroyed here; Unity defers Destroy to the end of
            // the frame.
            UnityEngine.Object.Destroy(weaponObj);
        }

        public void SetupFlyUnitModel(UnityEngine.GameObject prefab)
        {
            RunAction( (pm) => SetupFlyUnit(pm, prefab) );
        }
        /// <summary>
        /// Each call makes its own clone, so when both variants exist the prefab is instantiated
        /// twice. FindChild looks only at direct children of the clone root and returns null for a
        /// missing name; both results go straight to AttachFlyUnit.
        /// </summary>
        private void SetupFlyUnit(PlayerModel pm, UnityEngine.GameObject prefab)
        {
            var flyUnitObj = UnityEngine.Object.Instantiate(prefab);
            var leftObj = flyUnitObj.transform.FindChild("flyUnit_L");
            var rightObj = flyUnitObj.transform.FindChild("flyUnit_R");
            pm.AttachFlyUnit(leftObj, rightObj);
            UnityEngine.Object.Destroy(flyUnitObj);
        }

        public void DestroyMaterials()
        {
            RunAction((pm) => pm.DestroyMaterials());
        }
        public void DestroyFlyUnitModel()
        {
            RunAction((pm) => pm.DestroyFlyUnit());
        }
        public void DestroyWeaponModel()
        {
            RunAction((pm) => pm.DestroyWeapon());
        }

        public void SwitchHigh()
        {
            this.Switch(true);
        }

        public void SwitchLow()
        {
            this.Switch(false);
        }

        /// <summary>
        /// Toggles between the variants based on isHigh. If neither model is set, the flag still
        /// flips.
        /// </summary>
        public void Switch()
        {
            if (isHigh)
            {
                Switch(false);
            }
            else
            {
                Switch(true);
            }
        }

        /// <summary>
        /// isHigh is set before the null checks, so the flag changes even when one or both slots
        /// are empty.
        /// </summary>
        private void Switch(bool activeHigh)
        {
            isHigh = activeHigh;
            if (null != high) high.gameObject.SetActive(activeHigh);
            if (null != low) low.gameObject.SetActive(!activeHigh);
        }

        public void SetupAnimationController(UnityEngine.RuntimeAnimatorController rac)
        {
            RunAction((pm) => pm.SetAnimationController(rac));
        }
        public void PushAnimationController(UnityEngine.RuntimeAnimatorController rac)
        {
            RunAction((pm) => pm.PushAnimationController(rac));
        }
        public void PopAnimationController()
        {
            RunAction((pm) => pm.PopAnimationController());
        }
        
        public void SetLayer(int layer)
        {
            RunAction((pm) => LanbeTix.Utility.SetLayerRecursively(pm.gameObject, layer));
        }

        public void ChangeBodySize(int clothSize)
        {
            RunAction((pm) => pm.ChangeBodySize(clothSize));
        }
        public void ChangeDefaultBodySize()
        {
            RunAction((pm) => pm.ChangeBodySize(-1));
        }
        public void ChangeCharacterBodySize()
        {
            // Each variant passes its own clothSize, so the high and low models may receive
            // different values.
            RunAction((pm) => pm.ChangeBodySize(pm.clothSize));
        }

        public void SetDisplayFlyUnit(bool displayed)
        {
            RunAction((pm) => pm.SetDisplayFlyUnit(displayed));
        }

        public void SetDisplayMesh(bool displayed)
        {
            RunAction((pm) => pm.SetDisplayMesh(displayed));
        }

        public void SetDisplayOnOffMesh(bool displayed)
        {
            RunAction((pm) => pm.SetDisplayOnOffMesh(displayed));
        }

        public void SetDisplayWeapon(bool displayed)
        {
            RunAction((pm) => pm.SetDisplayWeapon(displayed));
        }

        public void SetDisplayOutline(bool displayed)
        {
            RunAction((pm) => pm.SetDisplayOutline(displayed));
        }

        /// <summary>
        /// The check uses activeSelf, which is the flag that Switch sets on the model itself, so
        /// only the shown variant plays. A layer of -1 tells Unity's Animator.Play to use the first
        /// state with that name on any layer.
        /// </summary>
        public void PlayAnimation(string state, int layer=-1, float normalizedTime=0)
        {
            RunAction((pm) =>
            {
                if ( ! pm.gameObject.activeSelf)
                {
                    return;
                }
                pm.bodyAnimator.Play(state, layer, normalizedTime);
            });
        }
        public void PlayCurrentAnimation(int layerIndex=0, float normalizedTime=0)
        {
            RunAction((pm) =>
            {
                if ( ! pm.gameObject.activeSelf)
                {
                    return;
                }
                LanbeTix.AnimatorExtension.PlayCurrent(pm.bodyAnimator, layerIndex, normalizedTime);
            });
        }

        public void CrossFadeAnimation(string state, float transition, int layer=-1, float normalizedTime=0)
        {
            RunAction((pm) =>
            {
                if ( ! pm.gameObject.activeSelf)
                {
                    return;
                }

                pm.bodyAnimator.CrossFade(state, transition, layer, normalizedTime);
            });
        }

        /// <summary>
        /// Reads the clips of the variant that isHigh selects and compares clip names, not state
        /// names, returning the first match's length in seconds. A state whose clip has a different
        /// name yields -1.
        /// </summary>
        public float GetAnimationLength(string state)
        {
            var clips = animator.runtimeAnimatorController.animationClips;
            for(int i=0; i<clips.Length; ++i)
            {
                if (clips[i].name == state)
                {
                    return clips[i].length;
                }
            }
            return -1; // not found
        }

        /// <summary>
        /// Checks layer 0 of the selected variant only. normalizedTime keeps counting across loops,
        /// so a looping state reports true once its first pass is done, for example at 1.3.
        /// </summary>
        public bool IsEndCurrentAnimation()
        {
            var state = animator.GetCurrentAnimatorStateInfo(0);
            if (0 >= state.length)
            {
                return true; // 再生するモーションが無い扱い
            }
            if (1 <= state.normalizedTime)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Calls the action on high first and then on low, once for each slot that is set, whether
        /// or not that slot is active.
        /// </summary>
        public void RunAction(System.Action<PlayerModel> action)
        {
            if (null == action) { return; }

            if (null != high) { action(high); }
            if (null != low) { action(low); }
        }

        public void SetMainColor(UnityEngine.Color color)
        {
            RunAction((pm) => pm.SetMainColor(color));
        }
    }
}
