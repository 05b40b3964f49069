/// <summary>
/// Gathering experience; every EXP_PER_LEVEL points is one more level, starting at level 1.
/// </summary>
public class PlayerExperience
{
    public static readonly int EXP_PER_LEVEL = 10;

    public int exp_mining;
    public int exp_lumberjacking;

    public int GetMiningSkill()
    {
        return 1 + exp_mining / EXP_PER_LEVEL;
    }

    public int GetLumberjackingSkill()
    {
        return 1 + exp_lumberjacking / EXP_PER_LEVEL;
    }

    public void ApplyChanges(PlayerExperience other)
    {
        exp_mining = other.exp_mining;
        exp_lumberjacking = other.exp_lumberjacking;
    }
}
