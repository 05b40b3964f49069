/// <summary>
/// The armor a player has equipped, one piece for each Armor.ARMOR_* type.
/// </summary>
public class PlayerArmor
{
    public Armor[] equipped = new Armor[Armor.ARMOR_NECKLACE + 1];

    public void ApplyChanges(PlayerArmor other)
    {
        equipped = (Armor[])other.equipped.Clone();
    }
}
