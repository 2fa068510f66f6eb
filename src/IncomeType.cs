/// <summary>
/// Where a reward came from.
/// </summary>
public enum IncomeType {
    StageCompleted,
    BossCompleted,
    Purchase
}
