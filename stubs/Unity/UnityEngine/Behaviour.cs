// Stand-in for Unity's UnityEngine.Behaviour: a component that can be enabled and disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        private bool mEnabled = true;

        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (value == mEnabled)
                {
                    return;
                }
                mEnabled = value;
                SceneObjects.EnabledChanged(this);
            }
        }

        /// <summary>
        /// Internal here; Unity's equivalent is the public isActiveAndEnabled property.
        /// </summary>
        internal bool IsActiveAndEnabled
        {
            get { return mEnabled && !IsDestroyed && gameObject.activeInHierarchy; }
        }
    }
}
