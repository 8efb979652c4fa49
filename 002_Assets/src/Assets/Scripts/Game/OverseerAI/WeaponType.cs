/// <summary> The Overseer's weapon in its chase animation (OverseerAI.AnimChaseSellerioType, LaserParticles). </summary>
public enum WeaponType
{
    None
}
