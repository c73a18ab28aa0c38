/// <summary>
/// None until the game ends.
/// </summary>
public enum EndState
{
    None,
    Win,
    Lose
}
