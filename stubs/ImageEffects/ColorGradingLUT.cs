// Stand-in for the ColorGradingLUT image effect (not available): nothing is drawn; only whether it is enabled is kept.
using UnityEngine;

public class ColorGradingLUT : MonoBehaviour
{
}
