/*
 * Pairs a label with an input field and keeps the field's content as a string in value.
 * ExecuteInEditMode makes Update copy titleText into the label in the editor as well.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace LandeLor.Test
{
    /// <summary>
    /// インプットフィールドを独自追加.
    /// </summary>
    [ExecuteInEditMode]
    public class TestUGUIInputItem : MonoBehaviour
    {
        /// <summary>タイトルラベル</summary>
        [SerializeField]
        private Text m_titleText;

        /// <summary>インプットフィールド</summary>
        [SerializeField]
        private InputField m_inputField;

        /// <summary>項目名</summary>
        public string titleText = "title";
        /// <summary>値</summary>
        public string value = "123";

        private void Update()
        {
            if ( null != m_titleText )
            {
                m_titleText.text = titleText;
            }
        }

        public void OnEndEdit(string v)
        {
            SetValue(v);
        }

        /// <summary>
        /// Stores the number's text form in value and shows it in the field.
        /// </summary>
        public void SetValue(int v)
        {
            value = v.ToString();
            m_inputField.text = value;
        }

        public void SetValue(string v)
        {
            value = v;
            m_inputField.text = v;
        }



        /// <summary>
        /// A value that does not parse returns 0, so "abc" gives 0 while "123" gives 123.
        /// </summary>
        public int GetValue()
        {
            int v;
            int.TryParse(value , out v);
            return v;
        }
    }
}
