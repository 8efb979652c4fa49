/*
 * Scene singleton that exposes the Credits reference set on the component.
 */
using UnityEngine;
using Assets.Scripts.GUI;

public class ReferencesHelper : Singleton<ReferencesHelper>
{
    [SerializeField]
    private Credits credits;

    public Credits Credits
    {
        get { return credits; }
    }
}
