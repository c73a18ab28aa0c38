/// <summary>
/// Order matters: LevelController compares states against ShowScore.
/// </summary>
public enum LevelState
{
    Loading,
    InProgress,
    ShowScore,
    Ended
}
