/*
 * A wood log item: an Item plus the woodlog_type that OdysseyDBM reads from the woodlogs table.
 * Both constructors copy the base Item and fall back to WOODLOG_NULL when the source is null.
 * WOODLOG_COUNT equals the number of types listed before it.
 */
using UnityEngine;

public class WoodLog : Item
{
    public static readonly int WOODLOG_NULL = 0;
    public static readonly int WOODLOG_BASIC = 1;
    public static readonly int WOODLOG_COUNT = 2;

    public int woodlog_type;

    public WoodLog(WoodLog log) : base(log)
    {
        if (log == null)
        {
            this.woodlog_type = WOODLOG_NULL;
        }
        else
        {
            this.woodlog_type = log.woodlog_type;
        }
    }

    public WoodLog(int woodlog_type, Item i) : base(i)
    {
        if (i == null)
        {
            this.woodlog_type = WOODLOG_NULL;
        }
        else
        {
            this.woodlog_type = woodlog_type;
        }
    }

    public override string ToString()
    {
        return "[ WOODLOG: " + base.ToString() + " ]";
    }
}
