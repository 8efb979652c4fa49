/*
 * Empty component with no behaviour in Start or Update.
 */
using UnityEngine;

namespace Assets.Scripts.GUI
{
    public class MainMenuV3 : MonoBehaviour
    {
        void Start()
        {

        }

        void Update()
        {

        }
    }
}
