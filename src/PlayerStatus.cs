/// <summary>
/// The player's status; it holds nothing yet.
/// </summary>
public class PlayerStatus
{
}
