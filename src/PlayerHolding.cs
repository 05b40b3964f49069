/// <summary>
/// The items in the player's hands; null for an empty hand.
/// </summary>
public class PlayerHolding
{
    public Item rightHand;
    public Item leftHand;

    public void SetRightHand(Item item)
    {
        rightHand = item;
    }

    public void SetLeftHand(Item item)
    {
        leftHand = item;
    }

    public void ApplyChanges(PlayerHolding other)
    {
        rightHand = other.rightHand;
        leftHand = other.leftHand;
    }
}
