namespace Assets.Scripts.Helpers
{
    using UnityEngine;

    internal class BoundaryExtender : MonoBehaviour
    {
        // Bounding box vars
        public Vector3 Center = new Vector3(0, 0, 0);
        public Vector3 Size = new Vector3(1, 1, 1);

        // Called once at the start
        public void Start()
        {
            // Extend the SkinnedMeshRenderer so it doesnt cull the object if the center is moved farther than its original bounding box
            SkinnedMeshRenderer s = gameObject.GetComponent<SkinnedMeshRenderer>();
            // Needs a SkinnedMeshRenderer on this object. The bounds are in its local space and
            // replace the original box.
            s.localBounds = new Bounds(this.Center, this.Size);
        }
    }
}
