using System;

public static class HudManager {
    /// <summary>
    /// Seconds as H:MM:SS, or MM:SS under an hour.
    /// </summary>
    public static string formatSeconds(float seconds) {
        TimeSpan time = TimeSpan.FromSeconds(Math.Ceiling(Math.Max(0, seconds)));
        return time.TotalHours >= 1 ? string.Format("{0}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds)
                                    : string.Format("{0:00}:{1:00}", time.Minutes, time.Seconds);
    }
}
