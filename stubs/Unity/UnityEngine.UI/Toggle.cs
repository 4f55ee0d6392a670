// Stand-in for Unity's UnityEngine.UI.Toggle: setting isOn to a new value invokes onValueChanged; a click (the host
// calls OnPointerClick) flips it when the toggle is active and interactable.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool mIsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return mIsOn; }
            set
            {
                if (mIsOn == value)
                {
                    return;
                }
                mIsOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public void SetIsOnWithoutNotify(bool value)
        {
            mIsOn = value;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }
}
