// Stand-in for Unity's UnityEngine.Renderer: material gives this renderer its own copy of the material, as in Unity.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material mMaterial;
        private Renderer mMaterialOwner;

        public bool enabled { get; set; } = true;

        public Material material
        {
            get
            {
                if (!ReferenceEquals(mMaterialOwner, this))
                {
                    mMaterial = mMaterial == null ? new Material() : new Material(mMaterial);
                    mMaterialOwner = this;
                }
                return mMaterial;
            }
            set
            {
                mMaterial = value;
                mMaterialOwner = this;
            }
        }
    }
}
