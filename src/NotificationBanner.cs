using UnityEngine;

/// <summary>
/// A message shown in the notification banner, with an optional icon.
/// </summary>
public class NotificationBanner {
    public string Text;
    public Sprite Icon;

    public NotificationBanner(string text, Sprite icon) {
        Text = text;
        Icon = icon;
    }
}
