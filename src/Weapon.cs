/*
 * An Item with nothing added, built by OdysseyDBM.GetWeapon.
 */
using UnityEngine;

public class Weapon : Item
{
    public Weapon(Item i) : base(i)
    {
    }
}
