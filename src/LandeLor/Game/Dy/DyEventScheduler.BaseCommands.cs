using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Dy
{
    public partial class DyEventScheduler : MonoBehaviour
    {
        #region Classes
        private class ScriptData
        {
            public SchedulerBaseManager m_main;
            public SchedulerBaseManager[] m_chara = new SchedulerBaseManager[21];

            public ScriptData() { }

            /// <summary>
            /// m_main must be set before Clear is called, while empty character slots are allowed.
            /// </summary>
            public void Clear()
            {
                m_main.Clear();
                m_main = null;
                for (int i = 0; i < m_chara.Length; i++)
                {
                    if (m_chara[i] != null)
                    {
                        m_chara[i].Clear();
                        m_chara[i] = null;
                    }
                }
            }
        }

        private class FixWeapon
        {
            public int charaID;
            public int weaponID;
            public List<Transform> weaponList;

            public FixWeapon() { }
        }

        private class FlyUnit
        {
            public int charaID;
            public int modelID;

            public FlyUnit() { }
        }

        public class ProgressInfo
        {
            public string section;
            public int actionPos;

            public ProgressInfo() { }

            /// <summary>
            /// A negative actionPos marks the progress as finished.
            /// </summary>
            public bool IsFinish { get { return actionPos < 0; } }

            /// <summary>
            /// Copies this object's values into dest. The copy does not go the other way.
            /// </summary>
            public void Copy(ProgressInfo dest)
            {
                dest.section = section;
                dest.actionPos = actionPos;
            }
        }

        private class SchedulerBaseManager
        {
            public const string DEFAULT_SECTION_NAME = "";

            public class SectionData
            {
                public SchedulerBase[] schedulerList;
                public string name;
                public int skipEndCount;
                public int sectionJumpCount;

                public SectionData(SchedulerBase[] sbList, string name, int skipEndCount, int sectionJumpCount)
                {
                    schedulerList = sbList;
                    this.name = name;
                    this.skipEndCount = skipEndCount;
                    this.sectionJumpCount = sectionJumpCount;
                }
            }

            private Dictionary<string, SectionData> m_dicSection = new Dictionary<string, SectionData>(16);

            public SchedulerBaseManager() { }

            public SectionData GetSection(string section = DEFAULT_SECTION_NAME)
            {
                return m_dicSection[section];
            }

            public int GetSectionCount { get { return m_dicSection.Count; } }

            public bool IsExistSection(string section)
            {
                return m_dicSection.ContainsKey(section);
            }

            private static SchedulerBase CreateSchebulerBase(DbEventScript es)
            {
                // The action name must match a class nested in DyEventScheduler that has a public
                // constructor taking string[].
                System.Type classType = System.Type.GetType("LandeLor.Game.Dy.DyEventScheduler+" + es.Action);
                // Parameters are comma-separated, and list values use '_' inside one parameter.
                // For example, "1.5,0_0_0" gives ["1.5", "0_0_0"].
                string[] param = es.Parameter.Split(',');
                SchedulerBase si = null;

                try
                {
                   // A missing type or a constructor that throws ends up here, and the method
                   // returns null.
                   si = System.Activator.CreateInstance(classType, new object[] { param }) as SchedulerBase;
                }
                catch (System.Exception)
                {
                }

                return si;
            }

            /// <summary>
            /// Reads records until the byte array is used up. A "Section" record closes the current
            /// section and names the next one. Actions before the first marker go into the section
            /// named "", which is DEFAULT_SECTION_NAME.
            /// </summary>
            public void Create(DyEventScheduler es, byte[] bytes)
            {
                int pos = 0;
                List<SchedulerBase> sbList = new List<SchedulerBase>(128);
                string currentSection = string.Empty;
                // The count is reset before parsing and after each stored section, so the value
                // saved in each SectionData covers only that section.
                es.m_skipEndCount = 0;
                int sectionJumpCount = 0;
                while (pos < bytes.Length)
                {
                    DbEventScript dbes = new DbEventScript();
                    dbes.Make(bytes, ref pos);
                    if (dbes.Action == "Section")
                    {
                        // A section with no surviving actions is never stored, and GetSection on
                        // its name throws KeyNotFoundException. A repeated section name makes
                        // Dictionary.Add throw.
                        if (sbList.Count > 0)
                        {
                            SectionData sd = new SectionData(sbList.ToArray(), currentSection, es.m_skipEndCount, sectionJumpCount);
                            m_dicSection.Add(currentSection, sd);
                            sbList.Clear();
                            es.m_skipEndCount = 0;
                            sectionJumpCount = 0;
                        }
                        currentSection = dbes.Parameter;
                        continue;
                    }

                    // Jump records are counted before creation, so a jump whose Initialize fails
                    // is still counted.
                    if (dbes.Action == "GotoSection" || dbes.Action == "SetSelection")
                    {
                        sectionJumpCount++;
                    }

                    SchedulerBase si = CreateSchebulerBase(dbes);
                    // Actions whose Initialize returns false are dropped at load time.
                    if (si.Initialize(es) == true)
                    {
                        List<SchedulerBase> simpleActionList = si.GetSimpleActionList();
                        // A composite action is replaced by its simple actions. Each is
                        // initialised on its own, and the composite itself is never stored.
                        if (simpleActionList == null)
                        {
                            sbList.Add(si);
                        }
                        else
                        {
                            for (int i = 0; i < simpleActionList.Count; i++)
                            {
                                if (simpleActionList[i].Initialize(es) == true)
                                {
                                    sbList.Add(simpleActionList[i]);
                                }
                            }
                        }
                    }
                }

                if (sbList.Count > 0)
                {
                    SectionData sd = new SectionData(sbList.ToArray(), currentSection, es.m_skipEndCount, sectionJumpCount);
                    m_dicSection.Add(currentSection, sd);
                    sbList.Clear();
                }
            }

            /// <summary>
            /// True only when no action in the section is a coroutine, so the whole section can run
            /// in one call.
            /// </summary>
            public bool IsImmediateSection(string section)
            {
                SectionData sd = m_dicSection[section];
                for (int i = 0; i < sd.schedulerList.Length; i++)
                {
                    SchedulerBase si = sd.schedulerList[i];
                    if (si.IsCoroutine == true)
                    {
                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// Runs synchronously in order and applies the same IsAction filter. m_nextSection is
            /// not checked here.
            /// </summary>
            public void ImmediateExecute(string section, DyEventScheduler es)
            {
                SectionData sd = m_dicSection[section];
                for (int i = 0; i < sd.schedulerList.Length; i++)
                {
                    SchedulerBase si = sd.schedulerList[i];
                    if (si.IsAction(es) == false)
                    {
                        continue;
                    }

                    si.Execute(es);
                }
            }

            public void Clear()
            {
                m_dicSection.Clear();
            }
        }

        public abstract class SchedulerBase
        {
            public enum eType
            {
                None = 0,
                Fade,
                Camera,
                CameraCtrl,
                CameraShake,
                Message,
                Motion,
                Facial,
                Mouth,
                CharaPos,
                CharaMove,
                CharaLook,
                Place,
                BGM,
                Jingle,
                Always,
                ItemMotion
            }

            public const int TYPEINDEX_ALL = -1;
            public const int TYPEINDEX_NONE = -2;

            protected SchedulerBase() { }

            public virtual eType GetSkipType { get { return eType.None; } }

            public virtual int GetTypeIndex { get { return TYPEINDEX_NONE; } }


            /// <summary>
            /// This is asymmetric. TYPEINDEX_ALL on the receiver matches any index of the other
            /// action. Always-type actions never match.
            /// </summary>
            public bool IsSkipMatch(SchedulerBase action)
            {
                if (GetSkipType == action.GetSkipType && GetSkipType != eType.Always &&
                    ((GetTypeIndex == TYPEINDEX_ALL) || (GetTypeIndex == action.GetTypeIndex)))
                {
                    return true;
                }

                return false;
            }

            public virtual List<SchedulerBase> GetSimpleActionList()
            {
                return null;
            }

            public virtual bool Initialize(DyEventScheduler es) { return true; }

            public virtual IEnumerator ExecuteCoroutine(DyEventScheduler es)
            {
                yield break;
            }

            public virtual void Execute(DyEventScheduler es) { }

            public virtual void Skip(DyEventScheduler es) { Execute(es); }

            public virtual IEnumerator SkipCoroutine(DyEventScheduler es)
            {
                yield break;
            }

            public virtual bool IsCoroutine { get { return false; } }

            public virtual bool IsSkipCoroutine { get { return false; } }

            public virtual bool IsAction(DyEventScheduler es) { return es.IsAction(); }

            protected static int[] ParseIntList(string param)
            {
                string[] para = param.Split('_');
                int[] intPara = new int[para.Length];
                for (int i = 0; i < intPara.Length; i++)
                {
                    intPara[i] = int.Parse(para[i]);
                }

                return intPara;
            }

            protected static float[] ParseFloatList(string param)
            {
                string[] para = param.Split('_');
                float[] floatPara = new float[para.Length];
                for (int i = 0; i < floatPara.Length; i++)
                {
                    floatPara[i] = float.Parse(para[i]);
                }

                return floatPara;
            }

            protected static Vector3 ParseVector3(string param)
            {
                float[] paraList = ParseFloatList(param);
                return new Vector3(paraList[0], paraList[1], paraList[2]);
            }

            protected static Color ParseColor(string param)
            {
                float[] paraList = ParseFloatList(param);
                // Only three values are read, and Unity's three-argument Color sets alpha to 1.
                return new Color(paraList[0], paraList[1], paraList[2]);
            }

            protected static bool ParseBool(string param)
            {
                // Only "1" gives true. Any other integer gives false, and text that is not an
                // integer throws FormatException.
                bool val = int.Parse(param) == 1;
                return val;
            }

            protected static Character.Enum[] ParseCharacterList(string param)
            {
                string[] para = param.Split('_');
                Character.Enum[] charaArray = new Character.Enum[para.Length];
                for (int i = 0; i < charaArray.Length; i++)
                {
                    int id = int.Parse(para[i]);
                    charaArray[i] = (Character.Enum)id;
                }

                return charaArray;
            }

            protected bool IsParamStringEmpty(ref string param)
            {
                // A single space marks a parameter as empty.
                return param.Equals(" ");
            }
        }

        public class PartChecker
        {
            private int m_part;

            public PartChecker(int part)
            {
                m_part = part;
            }

            /// <summary>
            /// Actions for a part that is not valid are dropped at load and skipped at run time.
            /// </summary>
            public bool Initialize(DyEventScheduler es)
            {
                return es.IsValidPart(m_part);
            }

            public bool IsAction(DyEventScheduler es)
            {
                return es.IsValidPart(m_part);
            }

            public int Get()
            {
                return m_part;
            }
        }

        public class SchedulerBaseWithPart : SchedulerBase
        {
            protected PartChecker m_part;

            public SchedulerBaseWithPart(int part)
            {
                m_part = new PartChecker(part);
            }

            public override bool Initialize(DyEventScheduler es)
            {
                return m_part.Initialize(es);
            }

            public override bool IsAction(DyEventScheduler es)
            {
                // Both the scheduler-wide check and the part check must pass.
                bool res = (base.IsAction(es) && m_part.IsAction(es));
                return res;
            }
        }

        public class WaitSecond : SchedulerBase
        {
            protected float m_second;

            public WaitSecond(float second)
            {
                m_second = second;
            }

            public WaitSecond(string[] param) : this(float.Parse(param[0])) { }

            public override IEnumerator ExecuteCoroutine(DyEventScheduler es)
            {
                float startTime = LanbeTix.TimeWrapper.time;
                // A negative time waits until a tap skip. The tap check runs after a yield, so
                // every wait lasts at least one frame.
                bool isNeverEnd = (m_second < 0.0f);
                while ((LanbeTix.TimeWrapper.time - startTime) < m_second || isNeverEnd)
                {
                    yield return null;
                    if (es.IsTapSkip() == true)
                    {
                        es.SkipMouth();
                        yield break;
                    }
                }
            }

            public override bool IsCoroutine { get { return true; } }
        }

        public class WaitSecondNoSkip : WaitSecond
        {
            public WaitSecondNoSkip(float second) : base(second) { }

            public WaitSecondNoSkip(string[] param) : base(param) { }

            public override IEnumerator ExecuteCoroutine(DyEventScheduler es)
            {
                float startTime = LanbeTix.TimeWrapper.time;
                // Tap skips are ignored, and only a rapid skip ends the wait early. A negative
                // time does not wait at all, because elapsed time is never below it.
                while ((LanbeTix.TimeWrapper.time - startTime) < m_second)
                {
                    if (es.m_isInRapidSkip == true)
                    {
                        yield break;
                    }
                    yield return null;
                }
            }
        }

        public class WaitMessage : WaitSecond
        {
            private PartChecker m_part;
            private string m_label;
            private float m_baseSecond;

            public WaitMessage(int part, string label, float baseSecond) : base(0)
            {
                m_part = new PartChecker(part);
                m_label = label;
                m_baseSecond = baseSecond;
            }

            public WaitMessage(string[] param) : this(int.Parse(param[0]), param[1], float.Parse(param[2])) { }

            public override IEnumerator ExecuteCoroutine(DyEventScheduler es)
            {
                string message;
                // A negative part reuses the previous message. WaitMessageAuto passes -1 for this.
                if (m_part.Get() < 0)
                {
                    message = es.m_prevMessage;
                }
                else
                {
                    int index = es.GetCharacterIndex(m_part.Get());
                    string bankSet = es.GetMessageBank(index);
                    message = MessageManager.Instance.GetMessage(bankSet, m_label);
                }
                int length = DyUtility.GetLengthRichText(message);
                // The wait scales with the visible length. For example, 20 characters at 0.05
                // seconds each gives 1.0 second. A negative base time waits until a tap.
                m_second = length * m_baseSecond;

                // This method is not an iterator. The message is looked up when it is called, and
                // the base coroutine does the waiting.
                return base.ExecuteCoroutine(es);
            }

            public override bool Initialize(DyEventScheduler es)
            {
                return m_part.Initialize(es);
            }

            public override bool IsAction(DyEventScheduler es)
            {
                bool res = (base.IsAction(es) && m_part.IsAction(es));
                return res;
            }
        }

        public class WaitMessageAuto : WaitMessage
        {
            public WaitMessageAuto(float baseSecond) : base(-1, string.Empty, baseSecond) { }

            public WaitMessageAuto(string[] param) : this(float.Parse(param[0])) { }
        }

        public abstract class FadeBase : SchedulerBase
        {
            private float m_time;
            protected float m_skipTime;
            private Color m_colorStart;
            private Color m_colorEnd;

            public FadeBase(float time, float[] color, float startAlpha, float endAlpha) : base()
            {
                m_time = time;
                m_colorStart = new Color(color[0], color[1], color[2], startAlpha);
                m_colorEnd = new Color(color[0], color[1], color[2], endAlpha);
            }

            private void DoExecute(DyEventScheduler es, float time)
            {
                GameManager.Instance.fullscreenFader.Fade(time, m_colorStart, m_colorEnd);
            }

            public override void Execute(DyEventScheduler es)
            {
                DoExecute(es, m_time);
            }

            public override void Skip(DyEventScheduler es)
            {
                // With the scheduler's own rapid-skip fade active, fades are not replayed at all.
                if (es.m_isRapidSkipFade == false)
                {
                    DoExecute(es, m_skipTime);
                }
            }

            public override eType GetSkipType
            {
                get
                {
                    return eType.Fade;
                }
            }
        }

        public class SetFadeIn : FadeBase
        {
            /// <summary>
            /// Fades alpha from 1 to 0, and a skip finishes it in 0.01 seconds. The colour
            /// parameter is written as "r_g_b".
            /// </summary>
            public SetFadeIn(float time, float[] color) : base(time, color, 1.0f, 0.0f) { m_skipTime = 0.01f; }

            public SetFadeIn(string[] param) : this(float.Parse(param[0]), ParseFloatList(param[1])) { }
        }

        public class SetFadeOut : FadeBase
        {
            /// <summary>
            /// Fades alpha from 0 to 1, and a skip jumps straight to the end.
            /// </summary>
            public SetFadeOut(float time, float[] color) : base(time, color, 0.0f, 1.0f) { m_skipTime = 0.0f; }

            public SetFadeOut(string[] param) : this(float.Parse(param[0]), ParseFloatList(param[1])) { }
        }

        public class WaitFade : SchedulerBase
        {
            public WaitFade() { }

            public WaitFade(string[] param) { }

            public override IEnumerator ExecuteCoroutine(DyEventScheduler es)
            {
                // Also stops waiting once a rapid skip is under way.
                while (GameManager.Instance.fullscreenFader.isFading == true && es.m_isInRapidSkip == false)
                {
                    yield return null;
                }
            }

            public override bool IsCoroutine { get { return true; } }
        }

        public class SetCamera : SchedulerBase
        {
            private int m_point;

            public SetCamera(int point)
            {
                m_point = point;
            }

            public SetCamera(string[] param) : this(int.Parse(param[0])) { }

            public override void Execute(DyEventScheduler es)
            {
                // A running camera motion is stopped first, so it does not override the fixed
                // point.
                es.DisableCameraMotion();
                Transform tr = es.GetCameraPoint(m_point);
                es.m_cameraControl.SetFixCamera(tr);
            }

            public override eType GetSkipType
            {
                get
                {
                    return eType.Camera;
                }
            }
        }

        public class MoveCamera : SchedulerBase
        {
            private int m_point;
            private float m_second;
            private bool m_isLinear;

            public MoveCamera(int point, float second, bool isLinear)
            {
                m_point = point;
                m_second = second;
                m_isLinear = isLinear;
            }

            public MoveCamera(string[] param) : this(int.Parse(param[0]), float.Parse(param[1]), ParseBool(param[2])) { }

            private void DoExecute(DyEventScheduler es, float second)
            {
                es.DisableCameraMotion();
                Transform tr = es.GetCameraPoint(m_point);
                es.m_cameraControl.MoveCamera(tr, second, m_isLinear);
            }

            public override void Execute(DyEventScheduler es)
            {
                DoExecute(es, m_second);
            }

            public override void Skip(DyEventScheduler es)
            {
                // A zero duration puts the camera straight onto the target.
                DoExecute(es, 0.0f);
            }

            public override eType GetSkipType
            {
                get
                {
                    return eType.Camera;
                }
            }
        }

        public class CameraLookAtPoint : SchedulerBase
        {
            private int m_point;
            private float m_second;
            private bool m_isLinear;

            public CameraLookAtPoint(int point, float second, bool isLinear)
            {
                m_point = point;
                m_second = second;
                m_isLinear = isLinear;
            }

            public CameraLookAtPoint(string[] param) : this(int.Parse(param[0]), float.Parse(param[1]), ParseBool(param[2])) { }

            private void DoExecute(DyEventScheduler es, float second)
            {
                es.DisableCameraMotion();
                Transform tr = es.GetCameraPoint(m_point);
                es.m_cameraControl.MoveLookAt(tr.position, second, m_isLinear);
            }

            public override void Execute(DyEventScheduler es)
            {
                DoExecute(es, m_second);
            }

            public override void Skip(DyEventScheduler es)
            {
                DoExecute(es, 0.0f);
            }

            public override eType GetSkipType
            {
                get
                {
                    return eType.Camera;
                }
            }
        }

        public class CameraLookAtCharacter : SchedulerBaseWithPart
        {
            private float m_second;
            private bool m_isLinear;

            public CameraLookAtCharacter(int part, float second, bool isLinear) : base(part)
            {
                m_second = second;
                m_isLinear = isLinear;
            }

            public CameraLookAtCharacter(string[] param) : this(int.Parse(param[0]), float.Parse(param[1]), ParseBool(param[2])) { }

            private void DoExecute(DyEventScheduler es, float second)
            {
                es.DisableCameraMotion();
                DyPlayerBase chara = es.GetCharacterCommonScript(m_part.Get());
                Vector3 pos = chara.GetLookAtTargetPosition();
                es.m_cameraControl.MoveLookAt(pos, second, m_isLinear);
            }

            public override void Execute(DyEventScheduler es)
            {
                DoExecute(es, m_second);
            }

            public override void Skip(DyEventScheduler es)
            {
                DoExecute(es, 0.0f);
            }

            public override eType GetSkipType
            {
                get
                {
                    return eType.Camera;
                }
            }
        }

        public class SetCameraFov : SchedulerBase
        {
            private float m_fov;

            public SetCameraFov(float fov)
            {
                m_fov = fov;
            }

            public SetCameraFov(string[] param) : this(float.Parse(param[0])) { }

            public override void Execute(DyEventScheduler es)
            {
                es.m_cameraControl.SetCameraFov(m_fov);
            }

            public override eType GetSkipType
            {
                get
                {
                    // Always-type actions are never cancelled by later actions of the same type,
                    // so every FOV change is replayed in order.
                    return eType.Always;
                }
            }
        }

        public class MoveCameraFov : SchedulerBase
        {
            private float m_fov;
            private float m_second;
            private bool m_isLinear;

            public MoveCameraFov(float fov, float second, bool isLinear)
            {
                m_fov = fov;
                m_second = second;
                m_isLinear = isLinear;
            }

            public MoveCameraFov(string[] param) : this(float.Parse(param[0]), float.Parse(param[1]), ParseBool(param[2])) { }

            public override void Execute(DyEventScheduler es)
            {
                es.m_cameraControl.MoveCameraFov(m_fov, m_second, m_isLinear);
            }

            public override void Skip(DyEventScheduler es)
            {
                // A skip applies the final FOV without animation.
                es.m_cameraControl.SetCameraFov(m_fov);
            }

            public override eType GetSkipType
            {
                get
                {
                    return eType.Always;
                }
            }
        }

        public class SetCameraShake : SchedulerBase
        {
            private float m_strokeX;
            private float m_strokeY;
            private float m_cycle;
            private float m_scale;
            private float m_timeLimit;

            public SetCameraShake(float strokeX, float strokeY, float cycle, float time, float scale) : base()
            {
                m_strokeX = strokeX;
                m_strokeY = strokeY;
                m_cycle = cycle;
                m_scale = scale;
                m_timeLimit = time;
            }

            public SetCameraShake(string[] param) : this(float.Parse(param[0]), float.Parse(param[1]), float.Parse(param[2]), float.Parse(param[3]), float.Parse(param[4])) { }

            /// <summary>
            /// This action keeps the default skip type None, so a rapid skip does not replay it.
            /// </summary>
            public override void Execute(DyEventScheduler es)
            {
                es.m_cameraControl.CameraShake.SetShake(m_strokeX, m_strokeY, m_cycle, m_timeLimit, m_scale);
            }
        }

        public class StartCameraShake : SchedulerBase
        {
            private float m_strokeX;
            private float m_strokeY;
            private float m_cycle;
            private float m_scale;

            public StartCameraShake(float strokeX, float strokeY, float cycle, float scale)
            {
                m_strokeX = strokeX;
                m_strokeY = strokeY;
                m_cycle = cycle;
                m_scale = scale;
            }

            public StartCameraShake(string[] param) : this(float.Parse(param[0]), float.Parse(param[1]), float.Parse(param[2]), float.Parse(param[3])) { }

            public override void Execute(DyEventScheduler es)
            {
                es.m_cameraControl.CameraShake.StartShake(m_strokeX, m_strokeY, m_cycle, m_scale);
            }

            /// <summary>
            /// Start and end share one type, so only the latest shake change survives settling.
            /// </summary>
            public override eType GetSkipType
            {
                get
                {
                    return eType.CameraShake;
                }
            }
        }

        public class EndCameraShake : SchedulerBase
        {
            public EndCameraShake() { }

            public EndCameraShake(string[] param) { }

            public override void Execute(DyEventScheduler es)
            {
                es.m_cameraControl.CameraShake.EndShake();
            }

            public override eType GetSkipType
            {
                get
                {
                    return eType.CameraShake;
                }
            }
        }

        public partial class StartCameraControl : SchedulerBase
        {
            private float m_top;
            private float m_bottom;
            private float m_left;
            private float m_right;
        }
        #endregion

        private IEnumerator CoroutineExecute(SchedulerBaseManager sbm, string sectionName)
        {
            SchedulerBaseManager.SectionData section = sbm.GetSection(sectionName);
            int actionCount = section.schedulerList.Length;
            m_skipEndCount = section.skipEndCount;
            m_sectionJumpCount = section.sectionJumpCount;
            m_skipEndProgress = 0;

            List<SchedulerBase> skipActionList = null;
            List<SchedulerBase> skipActionFixList = null;
            List<SchedulerBase> removeActionList = null;
            // The lists exist only when a rapid skip is possible. When IsRapidSkip is false,
            // Skip() takes the CoroutineSkip path and never sets m_isInRapidSkip, so the null
            // lists are never reached.
            if (IsRapidSkip || m_isInRapidSkip)
            {
                skipActionList = new List<SchedulerBase>(actionCount);
                skipActionFixList = new List<SchedulerBase>(actionCount);
                removeActionList = new List<SchedulerBase>(actionCount);
            }

            // -1 means this is not a restart. Otherwise it is the action index saved in the input
            // progress info.
            int restartPos = -1;
            if (m_inputProgressInfo != null)
            {
                restartPos = m_inputProgressInfo.actionPos;
            }

            for (int i = 0; i < actionCount; i++)
            {
                SchedulerBase action = section.schedulerList[i];
                if (action.IsAction(this) == false)
                {
                    continue;
                }

                if (m_isInRapidSkip == false)
                {
                    if (action.IsCoroutine == true)
                    {
                        // Unity runs the nested coroutine to completion before the next action
                        // starts.
                        yield return action.ExecuteCoroutine(this);
                    }
                    else
                    {
                        action.Execute(this);
                    }

                    // An action may pick a next section. Control passes to it at once, and the
                    // rest of this section is not run.
                    if (m_nextSection != null)
                    {
                        Execute(sbm, m_nextSection, m_isInRapidSkip);
                        yield break;
                    }
                }
                else
                {
                    if (action.GetSkipType != SchedulerBase.eType.None)
                    {
                        // A skip coroutine clears earlier matching entries as soon as it is
                        // queued. This means a coroutine is never preceded in the list by an
                        // action of its own kind.
                        if (action.GetSkipType != SchedulerBase.eType.Always && action.IsSkipCoroutine == true)
                        {
                            removeActionList.Clear();
                            for (int j = 0; j < skipActionList.Count; j++)
                            {
                                SchedulerBase skipAction = skipActionList[j];
                                if (action.IsSkipMatch(skipAction) == true)
                                {
                                    removeActionList.Add(skipAction);
                                }
                            }
                            for (int j = 0; j < removeActionList.Count; j++)
                            {
                                skipActionList.Remove(removeActionList[j]);
                            }
                        }
                        // Actions whose skip type is None are never queued, so they are not
                        // replayed by a rapid skip.
                        skipActionList.Add(action);
                    }

                    bool isRestart = restartPos >= 0;
                    bool isSkipEnd = (action is SkipEnd) && !isRestart;
                    bool isLastOfRestart = (i == actionCount - 1) && isRestart;
                    // The pending list is settled and replayed at three points. One is a SkipEnd
                    // during a plain skip. Another is the saved position during a restart. The
                    // last is the final action of the section when the restart position was never
                    // reached.
                    if (isSkipEnd || restartPos == i || isLastOfRestart)
                    {
                        // Settle the pending skip actions into their final execution order
                        skipActionFixList.Clear();
                        // Puts the pending skip actions into their final order. Each skip
                        // coroutine closes a batch: it and everything before it move to the fix
                        // list, so they run before anything that came later.
                        for (int j = 1; j < skipActionList.Count; j++)
                        {
                            SchedulerBase currentAction = skipActionList[j];
                            if (currentAction.IsSkipCoroutine == true)
                            {
                                // Moves items 0..j, the coroutine included. For example, with [A,
                                // B, C(coroutine), D] and j = 2, A, B and C move and [D] is left.
                                int moveCount = j + 1;
                                for (int k = 0; k < moveCount; k++)
                                {
                                    skipActionFixList.Add(skipActionList[0]);
                                    skipActionList.RemoveAt(0);
                                }
                                // After the batch is moved, the loop's j++ makes this 1. Scanning
                                // starts again with the second item left, and the new head is
                                // never tested as a coroutine itself.
                                j = 0;
                            }
                            else if (currentAction.GetSkipType != SchedulerBase.eType.Always)
                            {
                                // A non-Always action cancels any earlier action in the same batch
                                // that it matches, so only the latest of a kind is replayed.
                                removeActionList.Clear();
                                for (int k = 0; k < j; k++)
                                {
                                    SchedulerBase skipAction = skipActionList[k];
                                    if (currentAction.IsSkipMatch(skipAction) == true)
                                    {
                                        removeActionList.Add(skipAction);
                                    }
                                }
                                for (int k = 0; k < removeActionList.Count; k++)
                                {
                                    skipActionList.Remove(removeActionList[k]);
                                }
                                // Keeps j pointing at the current action after earlier entries are
                                // removed. For example, [CamA, Fade, CamB] with CamB matching CamA
                                // drops CamA, and j goes from 2 to 1, which is where CamB now
                                // sits.
                                j -= removeActionList.Count;
                            }
                        }
                        skipActionFixList.AddRange(skipActionList);

                        // Only a fresh skip with m_isRapidSkipFade covers the screen in black
                        // first. A restart from saved progress skips this fade.
                        if (m_inputProgressInfo == null && m_isRapidSkipFade == true)
                        {
                            GameManager.Instance.fullscreenFader.Fade(0.5f, new Color(0.0f, 0.0f, 0.0f, 1.0f));
                            while (GameManager.Instance.fullscreenFader.isFading == true)
                            {
                                yield return null;
                            }
                        }

                        // Negative entries are empty slots and are ignored. Neck roll speed is
                        // raised only while the skipped actions replay.
                        for (int ch = 0; ch < m_charaList.Count; ch++)
                        {
                            int chara = m_charaList[ch];
                            if (chara < 0)
                            {
                                continue;
                            }

                            DyPlayerBase playerBase = m_playerManager.GetPlayerScriptBase(chara);
                            if (playerBase.IsActive == true)
                            {
                                playerBase.SkipMove();
                                playerBase.SkipCurrentMotion();
                            }
                            if (playerBase is DyPlayer)
                            {
                                ((DyPlayer)playerBase).NeckRoll.RollSpeedRate = RAPID_NECK_SPEED;
                            }
                        }

                        foreach (KeyValuePair<string, DyEventItem> keyValue in m_dicItem)
                        {
                            if (keyValue.Value != null)
                            {
                                keyValue.Value.SkipMove();
                                keyValue.Value.SkipMotion();
                            }
                        }

                        SkipCameraMotion();

                        for (int j = 0; j < skipActionFixList.Count; j++)
                        {
                            SchedulerBase skipAction = skipActionFixList[j];
                            if (skipAction.IsSkipCoroutine == true)
                            {
                                yield return skipAction.SkipCoroutine(this);
                            }
                            else
                            {
                                skipAction.Skip(this);
                            }

                            // A skipped action may also jump. The jump keeps rapid skip on, so the
                            // target section keeps skipping.
                            if (m_nextSection != null)
                            {
                                Execute(sbm, m_nextSection, true);
                                yield break;
                            }
                        }

                        // Lets one frame pass after the replay before neck speed is restored and
                        // the screen is revealed.
                        yield return null;

                        for (int ch = 0; ch < m_charaList.Count; ch++)
                        {
                            int chara = m_charaList[ch];
                            if (chara < 0)
                            {
                                continue;
                            }

                            DyPlayer player = m_playerManager.GetPlayerScript(chara);
                            if (player != null)
                            {
                                player.NeckRoll.RollSpeedRate = 1.0f;
                            }
                        }

                        // A restart ends here. Loading is cleared, and the progress info is
                        // dropped so that later sections run normally.
                        if (m_inputProgressInfo != null)
                        {
                            IsLoading = false;
                            m_inputProgressInfo = null;
                        }
                        else if (m_isRapidSkipFade == true)
                        {
                            GameManager.Instance.fullscreenFader.Fade(0.5f, 0.0f);
                            while (GameManager.Instance.fullscreenFader.isFading == true)
                            {
                                yield return null;
                            }
                        }

                        // Actions after the settle point run normally again.
                        m_isInRapidSkip = false;
                    }
                }

                // Written only for actions that passed IsAction. Actions filtered out above do not
                // move the saved position.
                m_progressInfo.actionPos = i;
            }

            // The section ended inside a rapid skip without reaching a settle point. The scheduler
            // falls back to the plain skip, which fades out and ends execution.
            if (m_isInRapidSkip == true)
            {
                StopAllCoroutines();
                StartCoroutine(CoroutineSkip());
            }
            else
            {
                m_coroutineExecute = null;
                m_isExecuting = false;
            }
        }

        public bool IsExecuting { get { return m_isExecuting; } }

        /// <summary>
        /// Ignored while a place change is under way, while a rapid skip is already running, while
        /// skipping is disabled, or when nothing is executing.
        /// </summary>
        public void Skip()
        {
            if (m_isPlaceChange || m_isInRapidSkip || m_isSkipInvalid || m_isExecuting == false)
            {
                return;
            }

            GameSound.StopAllVoice();
            // Without rapid skip, all coroutines are stopped and execution ends after a short
            // fade. With it, the flag is picked up by CoroutineExecute on its next action.
            if (IsRapidSkip == false)
            {
                StopAllCoroutines();
                StartCoroutine(CoroutineSkip());
            }
            else
            {
                m_isInRapidSkip = true;
            }
        }

        private IEnumerator CoroutineSkip()
        {
            // Resets the fader to transparent black at once, then fades for 0.1 seconds.
            // m_isExecuting stays true until that wait has passed.
            GameManager.Instance.fullscreenFader.Fade(0.0f, new Color(0.0f, 0.0f, 0.0f, 0.0f));
            GameManager.Instance.fullscreenFader.Fade(0.1f, 1.0f);
            yield return new WaitForSeconds(0.1f);
            m_isExecuting = false;
        }

        public void Stop()
        {
            StopAllCoroutines();
        }

        public void RegisterOuterObject(int index, GameObject obj)
        {
            m_cameraNullCopy.AddNullNode(index + 1);
            // Adding an index that is already registered throws ArgumentException.
            m_dicOuterObject.Add(index, obj);
        }

        private void SetCameraNullOuterObject()
        {
            foreach (int index in m_dicOuterObject.Keys)
            {
                GameObject obj = m_dicOuterObject[index];
                m_cameraNullCopy.SetDestTransform(index, obj.transform);
                obj.SetActive(true);
            }
        }

        /// <summary>
        /// Returns 0 when the main script has its own reaction section, and otherwise the script
        /// mapped to the member. Returns -1 when there is neither.
        /// </summary>
        public int IsExistReactionSection(int charaID)
        {
            if (m_charaList == null)
            {
                return -1;
            }

            int memberIndex = m_group.Member.IndexOf(charaID);
            if (memberIndex >= 0)
            {
                // The member index is written as two digits. For example, member 3 gives
                // "REACTION_03".
                string sectionName = string.Format("REACTION_{0:D2}", memberIndex);
                if (m_scriptData[0].m_main.IsExistSection(sectionName) == true)
                {
                    return 0;
                }

                if (memberIndex < m_memberToScript.Count && m_memberToScript[memberIndex] >= 0)
                {
                    return m_memberToScript[memberIndex];
                }
            }

            return -1;
        }

        public void StartReactionSection(int charaID, int scriptData)
        {
            int memberIndex = m_group.Member.IndexOf(charaID);
            m_currentScriptData = scriptData;
            ClearUseEffect();
            if (scriptData == 0)
            {
                string sectionName = string.Format("REACTION_{0:D2}", memberIndex);
                Execute(m_scriptData[scriptData].m_main, sectionName, false);
            }
            else
            {
                // Puts the reacting character first, followed by the other members in group order,
                // before the script's default section runs.
                List<int> charaList = new List<int>(m_group.Member.Count);
                charaList.Add(charaID);
                for (int i = 0; i < m_group.Member.Count; i++)
                {
                    if (m_group.Member[i] == charaID)
                    {
                        continue;
                    }
                    charaList.Add(m_group.Member[i]);
                }
                m_charaList = charaList;
                Execute(m_scriptData[scriptData].m_main, string.Empty, false);
            }
        }

        public void SetCameraMotionEffectCallback(int index, System.Action callback)
        {
            m_cameraNullCopy.SetEffectNodeCallback(index, callback);
        }
    }
}
