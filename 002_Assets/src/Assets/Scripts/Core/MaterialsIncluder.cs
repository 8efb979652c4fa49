/*
 * Keeps a public list of materials on a component and does nothing else.
 */
using System.Collections.Generic;
using UnityEngine;

public class MaterialsIncluder : GameBaseBehaviour
{
    public List<Material> Materials;
}
