/*
 * Holds how a player looks and is named. Clone builds a new name property and a new item list, so
 * changing the copy leaves the original untouched.
 */
using System.Collections.Generic;
using UniRx;

/// <summary>
/// How a player looks and is named.
/// </summary>
public class Avatar {
    public enum Gender { MALE, FEMALE }

    public StringReactiveProperty DisplayName = new StringReactiveProperty("");
    public Gender gender = Gender.MALE;
    public string CountryCode = "";
    public List<string> EquippedItemIDs = new List<string>();

    public Avatar Clone() {
        return new Avatar {
            DisplayName = new StringReactiveProperty(DisplayName.Value),
            gender = gender,
            CountryCode = CountryCode,
            EquippedItemIDs = new List<string>(EquippedItemIDs)
        };
    }
}
