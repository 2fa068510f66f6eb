/// <summary>
/// The state of one tap skill.
/// </summary>
public class SkillState {
}
