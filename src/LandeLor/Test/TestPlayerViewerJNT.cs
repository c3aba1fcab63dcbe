/*
 * Lets a user pick one joint by name under a character root and edit its local position or scale
 * through paired sliders and input fields, with a camera that frames either the whole model or the
 * chosen joint. StartEdit must run before Start, because it sets the joint root and snapshots
 * every listed joint, and Start reads the selected joint's Transform to fill the sliders. The
 * joint slider gives an index into m_jointNameList, and the matching Transform is cached in
 * mEditTform. Every slider and field callback writes straight into that Transform. Undo puts all
 * joints back to the snapshot taken by StartEdit.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LanbeTix;

namespace LandeLor.Test
{
    /// <summary>
    /// 骨編集クラス.
    /// </summary>
    public class TestPlayerViewerJNT : MonoBehaviour
    {
        /// <summary>
        /// Edit modes; each value is also an index into m_editTypeRoot, so the enum order must
        /// match that array.
        /// </summary>
        private enum EditType
        {
            Position=0,
            Scale,
        }

        /// <summary> カメラ.</summary>
        [SerializeField] private Camera m_camera;
        /// <summary> 骨名リスト.</summary>
        [SerializeField] private string[] m_jointNameList;
        /// <summary> 骨名を選択肢.</summary>
        [SerializeField] private Slider m_sliderJNT;
        /// <summary> 骨名ラベル.</summary>
        [SerializeField] private Text m_textJNT;
        /// <summary> 編集操作切り替えボタン.</summary>
        [SerializeField] private Button m_editTypeButton;
        /// <summary> 位置入力フィールド.</summary>
        [SerializeField] private InputField[] m_PosiField;
        /// <summary> 位置スライダ.</summary>
        [SerializeField] private Slider[] m_PosiSlider;
        /// <summary> スケール入力フィールド.</summary>
        [SerializeField] private InputField[] m_ScaleField;
        /// <summary> スケールスライダ.</summary>
        [SerializeField] private Slider[] m_ScaleSlider;
        /// <summary> 編集ルート.</summary>
        [SerializeField] private GameObject[] m_editTypeRoot;
        /// <summary> 注視先変更ボタン.</summary>
        [SerializeField] private Button m_cameraTargetButton;

        /// <summary> 編集する骨ルートトランスフォーム.</summary>
        private Transform mEditJointRoot  = null;
        /// <summary> 編集個所トランスフォーム.</summary>
        private Transform mEditTform = null;

        /// <summary> 元に戻す情報.</summary>
        List<UndoInfo> mUndoList;

        /// <summary> 説明変数（編集切り替え）.</summary>
        private EditType mEditType;

        /// <summary> 説明変数（カメラ注視先.</summary>
        private bool mCameraTargetAll;

        /// <summary>
        /// The joint slider's value indexes m_jointNameList, so its range is 0 to Length-1; with
        /// three names it runs from 0 to 2.
        /// </summary>
        private void Awake()
        {
            m_sliderJNT.minValue = 0.0f;
            m_sliderJNT.maxValue = m_jointNameList.Length-1;
            // Created here because StartEdit clears and fills it, so StartEdit relies on Awake
            // having run.
            mUndoList = new List<UndoInfo>();
        }

        private void Start()
        {
            // 選択骨を更新.
            OnValueChanged_SlinderJNT();
            // 編集切り替え.
            mEditType = EditType.Position;
            UpdateEditTypeText();


            // Scale sliders span 0 to 5 and position sliders span -2 to 2. A value typed into a
            // field outside these ranges still reaches the Transform, but the slider can only show
            // it clamped to its range.
            for(int i=0;i<m_ScaleSlider.Length;++i)
            {
                m_ScaleSlider[i].minValue = 0.0f;
                m_ScaleSlider[i].maxValue = 5.0f;
            }
            // Reading mEditTform here needs the joint chosen by the selection call above, which
            // only finds one when StartEdit has already set the root.
            m_ScaleSlider[0].value = mEditTform.localScale.x;
            m_ScaleSlider[1].value = mEditTform.localScale.y;
            m_ScaleSlider[2].value = mEditTform.localScale.z;

            for(int i=0; i<m_PosiSlider.Length;++i)
            {
                m_PosiSlider[i].minValue = -2.0f;
                m_PosiSlider[i].maxValue = 2.0f;
            }
            m_PosiSlider[0].value = mEditTform.localPosition.x;
            m_PosiSlider[1].value = mEditTform.localPosition.y;
            m_PosiSlider[2].value = mEditTform.localPosition.z;

        }
        /// <summary>
        /// 編集開始設定.
        /// </summary>
        /// <param name="root"></param>
        public void StartEdit(Transform root)
        {
            // Only the flag is set here; the camera moves the next time LookTarget runs, such as
            // on the next joint selection.
            mCameraTargetAll = true;    //一旦デフォで全体注視に
            // 編集骨ルートを設定.
            mEditJointRoot = root;

            // 元に戻すバッファクリア.
            mUndoList.Clear();
            // One UndoInfo per name, in list order, so mUndoList[i] belongs to m_jointNameList[i];
            // OnClick_Undo and OnClick_PrintLog walk this list.
            for(int i=0;i<m_jointNameList.Length;++i)
            {
                Transform t = Utility.SearchComponentRecursively<Transform>(m_jointNameList[i], mEditJointRoot);

                // 元に戻すの為に、位置情報を保存しておく.
                UndoInfo undo = new UndoInfo(t);
                mUndoList.Add(undo);
            }
        }


        /// <summary>
        /// ノード名の選択肢が変更されたら呼びだす.
        /// </summary>
        public void OnValueChanged_SlinderJNT()
        {
            // 骨名を更新して、位置情報も更新.
            m_textJNT.text = m_jointNameList[(int)m_sliderJNT.value];
            // Before StartEdit only the label changes; no Transform is looked up, so mEditTform
            // keeps its previous value.
            if(null != mEditJointRoot)
            {
                // The label text doubles as the search name, so the joint found is the one whose
                // name is shown. The slider value is truncated by the cast, so 1.7 selects index
                // 1.
                Transform t = Utility.SearchComponentRecursively<Transform>(m_textJNT.text, mEditJointRoot);
                mEditTform = t;
                // Fields, sliders and camera are refreshed from the newly selected Transform, so
                // every control shows that joint's current values.
                UpdateField();
                UpdateSlider();
                LookTarget();
            }
        }


        /// <summary>
        /// スライダー表示更新.
        /// </summary>
        private void UpdateSlider()
        {
            // Indexes 0, 1 and 2 map to x, y and z through Vector3's indexer, so both slider
            // arrays need at least three entries.
            for(int i=0;i<3;++i)
            {
                // （更新した値をOnValueEditbaleやOnValueCancelを呼ばない為、一旦無効にしています）
                m_PosiSlider[i].enabled = false;
                m_PosiSlider[i].value = mEditTform.localPosition[i];
                m_PosiSlider[i].enabled = true;
                m_ScaleSlider[i].value= mEditTform.localScale[i];
            }
        }
        /// <summary>
        /// インプットフィールドのオンエンドが呼ばれたらこっちを呼ぶ.
        /// 3fxxy  fxx:操作箇所  y:xyz図
        /// </summary>
        /// <param name="target"></param>
        public void OnEndEdit_InputField(int target)
        {
            // target packs two digits: the tens digit picks position (0) or scale (any other
            // value), and the ones digit picks the axis. For example, 12 gives type 1 and axis 2,
            // the scale z field, while 1 gives position x.
            int type   = target / 10;
            int axis   = target % 10;
            InputField inputField;
            if(0 == type)
            {
                inputField = m_PosiField[axis];
            }
            else
            {
                inputField = m_ScaleField[axis];
            }

            float v = 0.0f;
            // When parsing fails, TryParse sets v to 0, so unreadable text writes 0 to that axis.
            // Only the Transform is changed here; the sliders are not updated.
            float.TryParse(inputField.text, out v);
            if(0 == type)
            {
                // 位置
                Vector3 pos = mEditTform.localPosition;
                // localPosition returns a copy of the struct, so the changed copy has to be
                // assigned back for the edit to take effect.
                pos[axis] = v;
                mEditTform.localPosition = pos;
            }
            else
            {
                // サイズ
                Vector3 scale = mEditTform.localScale;
                scale[axis] = v;
                mEditTform.localScale = scale;
            }
        }
        /// <summary>
        /// 編集切り替えが押されたら呼びだす.
        /// </summary>
        public void OnClick_EditType()
        {
            // ボタンを押すたびに移動、拡大を切り替える.
            int type = (int)mEditType;
            ++type;
            // Wraps to 0 after the last mode, so with two modes the button alternates Position,
            // Scale, Position.
            if(type >= Utility.EnumCount<EditType>())
            {
                type = 0;
            }
            mEditType = (EditType)type;
            UpdateEditTypeText();
        }
        /// <summary>
        /// 切り替えボタン表示更新.
        /// </summary>
        private void UpdateEditTypeText()
        {
            // ボタンのテキスト変更.
            var text = m_editTypeButton.GetComponentInChildren<Text>();
            text.text = mEditType.ToString();
            // 編集切り替え.
            for(int i=0;i<Utility.EnumCount<EditType>();++i)
            {
                // Every root is hidden first and then only the one for the current mode is shown;
                // m_editTypeRoot needs one entry per mode.
                m_editTypeRoot[i].SetActive(false);
            }
            m_editTypeRoot[(int)mEditType].SetActive(true);
        }
        /// <summary>
        /// インプットフィールドの表記を更新.
        /// </summary>
        /// <param name="inputField"></param>
        /// <param name="v"></param>
        private void UpdateFieldValue(InputField inputField,float v)
        {
            // F4 keeps four decimals, for example 1.23456 becomes "1.2346".
            inputField.text = v.ToString("F4");
        }

        /// <summary>
        /// インプットフィールドの表記更新.
        /// </summary>
        private void UpdateField()
        {
            for(int i=0;i<3;++i)
            {
                UpdateFieldValue(m_PosiField[i] , mEditTform.localPosition[i]);
                UpdateFieldValue(m_ScaleField[i], mEditTform.localScale[i]);    
            }
        }


        /// <summary>
        /// 位置のスライダー周り.
        /// </summary>
        /// <param name="axis"></param>
        public void OnValueChanged_PosiSlider(int axis)
        {
            // Updates only the moved axis and mirrors it into its input field. The copy, modify
            // and assign steps are needed because localPosition is a struct value.
            Vector3 pos = mEditTform.localPosition;
            pos[axis] = m_PosiSlider[axis].value;
            // インプットフィールドも更新
            UpdateFieldValue(m_PosiField[axis], pos[axis]);
            mEditTform.localPosition = pos;
        }
        public void OnValueChanged_ScaleSlider(int axis)
        {
            Vector3 scale = mEditTform.localScale;
            scale[axis] = m_ScaleSlider[axis].value;
            // インプットフィールドも更新
            UpdateFieldValue(m_ScaleField[axis], scale[axis]);
            mEditTform.localScale = scale;
        }

        /// <summary>
        /// カメラ注視先変更.
        /// </summary>
        public void OnClick_CameraTarget()
        {
            mCameraTargetAll = mCameraTargetAll ? false : true;
            LookTarget();
        }
        /// <summary>
        /// カメラ更新.
        /// </summary>
        private void LookTarget()
        {
            // The whole-model view places the camera at a fixed point 5 units back on z and aims
            // it at height 0.5.
            if(mCameraTargetAll)
            {
                // 全体注視.
                m_camera.transform.position = new Vector3(0.0f,0.5f,-5.0f);
                m_camera.transform.LookAt(new Vector3(0.0f,0.5f,0.0f));
            }
            else
            {
                // 個体注視.
                Vector3 pos = mEditTform.transform.position;
                pos.z -= 1.5f;
                // In joint view only the camera's rotation changes, turning it toward the joint's
                // world position; its position stays wherever the last view left it.
                m_camera.transform.LookAt(mEditTform.transform.position);
            }
            // ボタンのテキスト変更.
            var text = m_cameraTargetButton.GetComponentInChildren<Text>();
            text.text = "注視先：\n" + (mCameraTargetAll ? "全体" : "JNT");
        }


        /// <summary>
        /// 元に戻すボタン.
        /// </summary>
        public void OnClick_Undo()
        {
            // Restores every snapshotted joint, not just the selected one. The snapshot itself is
            // kept, so repeated undos return to the same state until StartEdit takes a new one.
            for(int i=0;i<mUndoList.Count;++i)
            {
                var undo = mUndoList[i];
                undo.transform.localPosition = undo.position;
                undo.transform.localScale = undo.scale;
            }
            // Afterwards the fields and sliders are refreshed for the selected joint, whose values
            // may have just changed.
            UpdateFieldValue(m_PosiField[0], mEditTform.localPosition.x);
            UpdateFieldValue(m_PosiField[1], mEditTform.localPosition.y);
            UpdateFieldValue(m_PosiField[2], mEditTform.localPosition.z);
            UpdateFieldValue(m_ScaleField[0], mEditTform.localScale.x);
            UpdateFieldValue(m_ScaleField[1], mEditTform.localScale.y);
            UpdateFieldValue(m_ScaleField[2], mEditTform.localScale.z);
            // スライダーも更新.
            UpdateSlider();
        }


        /// <summary>
        /// 編集結果を表示.
        /// </summary>
        public void OnClick_PrintLog()
        {
            // Builds a green-tagged report with one block per snapshotted joint: a two-digit index
            // (3 becomes "03"), the joint name, and its current local position and scale at four
            // decimals.
            string s = "<color=#" + ColorUtility.ToHtmlStringRGBA(new Color ( 0f,1f,0f,1f))+">\n";
            s += "---- JNT 編集結果 ----\n";
            for(int i=0;i<mUndoList.Count;++i)
            {
                var undo = mUndoList[i];
                s += i.ToString("D2") +":" +undo.transform.name +"\n";
                s +="   position : " +undo.transform.localPosition.ToString("F4") +"\n";
                s +="   scale : " +undo.transform.localScale.ToString("F4") +"\n";
            }
            s += "</color>";
        }



        /// <summary>
        /// パラメーター戻そう君.
        /// </summary>
        private class UndoInfo
        {
            public Transform transform  = null;
            public Vector3 position     = Vector3.zero;
            public Vector3 scale        = Vector3.zero;

            /// <summary>
            /// Captures the joint's local position and scale when constructed; Vector3 is a struct,
            /// so later edits to the Transform leave these stored values unchanged.
            /// </summary>
            public UndoInfo(Transform t)
            {
                transform= t;
                position = t.localPosition;
                scale = t.localScale;
            }
        }
    }
}
