using UnityEngine;

public class Weapon : Item
{
    public Weapon() : base()
    {
    }

    public Weapon(Item i) : base(i)
    {
    }
}
