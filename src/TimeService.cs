using System;

/// <summary>
/// The current time, in UTC ticks.
/// </summary>
public class TimeService {
    public long NowTicks() {
        return DateTime.UtcNow.Ticks;
    }
}
