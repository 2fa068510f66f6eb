/// <summary>
/// How hard a boss is to beat, easiest first.
/// </summary>
public enum BossDifficulty {
    veryEasy,
    easy,
    normal,
    hard,
    impossible
}
