// Stand-in for TextMesh Pro's TMPro.TMP_InputField: setting text to a new value invokes onValueChanged (the host
// types by setting text).
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string mText = "";
        private OnChangeEvent mOnValueChanged = new OnChangeEvent();

        public string text
        {
            get { return mText; }
            set
            {
                string newText = value ?? "";
                if (mText == newText)
                {
                    return;
                }
                mText = newText;
                mOnValueChanged.Invoke(newText);
            }
        }

        public OnChangeEvent onValueChanged
        {
            get { return mOnValueChanged; }
            set { mOnValueChanged = value; }
        }
    }
}
