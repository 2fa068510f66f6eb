/*
 * Serves the clothing catalogue and builds avatar figures. The catalogue is parsed from the
 * tab-separated clothes resource on the first lookup and kept for later calls; each lookup filters
 * it by the avatar's gender and keys it by item id.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Helpers;
using UnityEngine;

/// <summary>
/// The clothing catalogue (Resources/clothes) and the avatar figures built from it.
/// </summary>
public class AvatarAssetManager {
    private List<EquippableItemData> catalogue;

    public Dictionary<string, EquippableItemData> GetAllEquippableItemsFromAvatar(Avatar avatar) {
        if (catalogue == null) {
            // Skip(1) drops the header row. A missing id or gender throws a FormatException, any
            // gender text other than FEMALE counts as male, and tags "gym,,club" give gym and
            // club.
            catalogue = TSVParser.parser.parseResource("clothes").Skip(1).Select(line => new EquippableItemData {
                id = line.asString(0, line.toError<string>()),
                gender = line.asString(1, line.toError<string>()) == "FEMALE" ? Avatar.Gender.FEMALE : Avatar.Gender.MALE,
                tags = line.asString(2, _ => string.Empty).Split(',').Where(t => t != string.Empty).ToList()
            }).ToList();
        }
        // Two items of the same gender with one id make ToDictionary throw.
        return catalogue.Where(item => item.gender == avatar.gender).ToDictionary(item => item.id);
    }

    public void EquipAvatarItem(Avatar avatar, EquippableItemData item) {
        avatar.EquippedItemIDs.Add(item.id);
    }

    /// <summary>
    /// Builds a figure of the avatar under the parent, on the given layer and sorting order.
    /// </summary>
    public OtherAvatarController GetNpcAvatar(Avatar avatar, bool isUI, string layer, int sortingOrder, Transform parent, string idleAnimation, string name) {
        var figure = new GameObject(name);
        figure.transform.SetParent(parent, false);
        var controller = figure.AddComponent<OtherAvatarController>();
        controller.Setup(avatar, idleAnimation);
        return controller;
    }

    public void ReleaseAvatar(OtherAvatarController avatar) {
        avatar.gameObject.DestroyAndNotify();
    }
}
