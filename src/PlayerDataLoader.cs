using System;
using System.Collections.Generic;
using System.Linq;

public static class PlayerDataLoader {
    /// <summary>
    /// A fresh state for every skill slot.
    /// </summary>
    public static Dictionary<SkillSlot, SkillState> InitSkillStates() {
        return Enum.GetValues(typeof(SkillSlot)).Cast<SkillSlot>().ToDictionary(s => s, s => new SkillState());
    }
}
