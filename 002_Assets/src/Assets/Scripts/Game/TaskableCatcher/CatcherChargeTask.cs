/*
 * Catcher task that adds only the Charger the catcher should use.
 */
using UnityEngine;

public class CatcherChargeTask : CatcherTask
{
    [SerializeField]
    private Charger chargerToUse;
    public Charger ChargerToUse { get { return chargerToUse; } }
}
