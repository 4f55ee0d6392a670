// Stand-in for Unity's UnityEngine.UI.Scrollbar: a value from 0 to 1.
namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        private float mValue;

        public float value
        {
            get { return mValue; }
            set { mValue = Mathf.Clamp01(value); }
        }
    }
}
