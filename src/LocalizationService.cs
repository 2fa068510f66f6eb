using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The game's texts by key, from Resources/localization (a key and a text on each line, tab between).
/// </summary>
public class LocalizationService {
    private Dictionary<string, string> texts;

    /// <summary>
    /// The text under the key with {0}, {1}... filled from the arguments; a missing key gives the key.
    /// </summary>
    public string Text(string key, params object[] args) {
        if (texts == null) {
            var table = Resources.Load("localization") as TextAsset;
            texts = table.text.Split('\n')
                .Select(line => line.TrimEnd('\r').Split('\t'))
                .Where(cells => cells.Length >= 2)
                .ToDictionary(cells => cells[0], cells => cells[1]);
        }
        string text;
        return texts.TryGetValue(key, out text) ? string.Format(text, args) : key;
    }
}
