/*
 * An ore item: an Item plus the ore_type that OdysseyDBM reads from the ores table. Both
 * constructors copy the base Item and set ore_type to 0 when the source is null.
 */
using UnityEngine;

public class Ore : Item
{
    public int ore_type;

    public Ore(Ore ore) : base(ore)
    {
        if (ore == null)
        {
            this.ore_type = 0;
        }
        else
        {
            this.ore_type = ore.ore_type;
        }
    }

    public Ore(int ore_type, Item i) : base(i)
    {
        if (i == null)
        {
            this.ore_type = 0;
        }
        else
        {
            this.ore_type = ore_type;
        }
    }

    public override string ToString()
    {
        return "[ ORE: " + base.ToString() + " ]";
    }
}
