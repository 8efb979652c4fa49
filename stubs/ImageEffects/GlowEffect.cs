// Stand-in for the GlowEffect image effect (not available): nothing is drawn; only whether it is enabled is kept.
using UnityEngine;

public class GlowEffect : MonoBehaviour
{
}
