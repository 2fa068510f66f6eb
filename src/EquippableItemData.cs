using System.Collections.Generic;

/// <summary>
/// A piece of clothing an avatar can wear, with the tags that give it stars.
/// </summary>
public class EquippableItemData {
    public string id;
    public Avatar.Gender gender;
    public List<string> tags = new List<string>();
}
