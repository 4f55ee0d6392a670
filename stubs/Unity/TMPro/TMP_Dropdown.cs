// Stand-in for TextMesh Pro's TMPro.TMP_Dropdown: options and the chosen index; setting value to a new index invokes
// onValueChanged (the host picks by setting value).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public OptionData()
            {
            }

            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; set; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        private List<OptionData> mOptions = new List<OptionData>();
        private int mValue;
        private DropdownEvent mOnValueChanged = new DropdownEvent();

        public List<OptionData> options
        {
            get { return mOptions; }
            set { mOptions = value ?? new List<OptionData>(); }
        }

        public DropdownEvent onValueChanged
        {
            get { return mOnValueChanged; }
            set { mOnValueChanged = value; }
        }

        public int value
        {
            get { return mValue; }
            set { Set(value, true); }
        }

        public void SetValueWithoutNotify(int input)
        {
            Set(input, false);
        }

        private void Set(int input, bool sendCallback)
        {
            // Unlike TMP, which returns on an empty list and tests the raw index, this sets 0 when
            // empty and tests after clamping. With three options and 2 chosen, setting 9 fires
            // only in TMP.
            int clamped = mOptions.Count == 0 ? 0 : Math.Clamp(input, 0, mOptions.Count - 1);
            if (clamped == mValue)
            {
                return;
            }
            mValue = clamped;
            if (sendCallback)
            {
                mOnValueChanged.Invoke(mValue);
            }
        }

        public void AddOptions(List<string> options)
        {
            foreach (string option in options)
            {
                mOptions.Add(new OptionData(option));
            }
        }
    }
}
