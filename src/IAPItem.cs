using System.Collections.Generic;

/// <summary>
/// A product of the store and the rewards it brings.
/// </summary>
public class IAPItem {
    public string ProductID;
    public string Price;
    public Reward Reward;
    public List<Reward> ExtraRewards = new List<Reward>();

    public Dictionary<string, string> asDictionary() {
        var values = new Dictionary<string, string> { { "ProductID", ProductID } };
        if (Price != null) {
            values["Price"] = Price;
        }
        return values;
    }
}
