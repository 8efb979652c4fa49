using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one icon on the IconQuad child, chosen by Type. InitActorIcon must run before setting Type
/// has any effect.
/// </summary>
public class ActorIcon : GameBaseBehaviour
{
    //- Public Enumerators ----------------------------------------------------------------------------------------------

    public enum IconType
    {
        /// <summary>
        /// Values index Materials directly, so Materials needs exactly Count entries in this order.
        /// Count is a sentinel, not an icon.
        /// </summary>
        None,
        Search,
        Pursue,

        Charge000,
        Charge033,
        Charge066,
        Charge100,

        Visible,
        Hidden,

        Count
    }

    //- Serialized Variables --------------------------------------------------------------------------------------------

    [SerializeThis]
    private IconType _type;    // Actor's icon type.

    //- Private Variables -----------------------------------------------------------------------------------------------

    private Transform _iconQuad;                                  // Icon Quad gameobject.

    //- Public Variables ------------------------------------------------------------------------------------------------

    public List<Material> Materials;             // Icon types materials.

    //- Public Properties -----------------------------------------------------------------------------------------------

    public IconType Type
    {
        get { return _type; }

        set
        {
            // Null protection.
            if (_iconQuad == null || Materials.Count != (int) IconType.Count)
                return;

            _type = value;
            switch (_type)
            {
                case IconType.Search:
                case IconType.Pursue:
                case IconType.Charge000:
                case IconType.Charge033:
                case IconType.Charge066:
                case IconType.Charge100:
                case IconType.Visible:
                case IconType.Hidden: 
                    _iconQuad.localScale = new Vector3(1, 1, 1); 
                    _iconQuad.renderer.material = Materials[(int) _type]; 
                    break;
                case IconType.None:
                case IconType.Count:
                default:              
                    // None, Count and out-of-range values hide the quad by scaling it to zero and
                    // leave its material as it was.
                    _iconQuad.localScale = new Vector3(0, 0, 0); 
                    break;
                                    
            }
        }
    }

    //- Public Functions ------------------------------------------------------------------------------------------------

    // Get references of childs, set icons to index none.
    public void InitActorIcon()
    {
        // Get references of child signs.
        _iconQuad = FindChildRecursive("IconQuad");

        // If doesnt need to update.
        if (this.IsBeingDeserialized())
            return;

        // If not doing anything while deserializing, set to default (none).
        if (_iconQuad != null && Materials.Count == (int) IconType.Count)
            Type = IconType.None;
    }
}
