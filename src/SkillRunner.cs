using UniRx;

/// <summary>
/// Whether tap skills are running. The skills themselves lie outside this part.
/// </summary>
public class SkillRunner {
    public BoolReactiveProperty AnySkillActive = new BoolReactiveProperty(false);
    public BoolReactiveProperty CriticalSkillActive = new BoolReactiveProperty(false);
}
