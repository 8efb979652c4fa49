// Stand-in for Unity's Vector4: a 4-component vector (a Color converts to one).
namespace UnityEngine
{
    public struct Vector4
    {
        public float x, y, z, w;

        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public override bool Equals(object other) { return other is Vector4 v && x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z) && w.Equals(v.w); }
        public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2 ^ w.GetHashCode() >> 1; }
        public override string ToString() { return "(" + Mathf.Str(x, "F1") + ", " + Mathf.Str(y, "F1") + ", " + Mathf.Str(z, "F1") + ", " + Mathf.Str(w, "F1") + ")"; }
    }
}
