using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Clothes give stars by their tags: "gym" gym stars, "nightclub" nightclub stars, any other tag a
/// general star. Stars raise the likes.
/// </summary>
public class ClothStarsService {
    public const float LIKE_BONUS_PER_STAR = 0.05f;

    /// <summary>
    /// One entry a kind of star, with the count of its tags; sorted by kind when asked.
    /// </summary>
    public List<ClothStars> getClothesStarsForTags(List<string> tags, bool sorted) {
        var stars = tags.GroupBy(StarsTypeOf).Select(g => new ClothStars(g.Key, g.Count()));
        return (sorted ? stars.OrderBy(s => s.Type) : stars).ToList();
    }

    private static ClothStarsType StarsTypeOf(string tag) {
        return tag == "gym" ? ClothStarsType.GymStars : tag == "nightclub" ? ClothStarsType.NightclubStars : ClothStarsType.GeneralStars;
    }

    /// <summary>
    /// The like multiplier of so many stars: 1.25 for five.
    /// </summary>
    public float StarsToLikeBonus(int stars) {
        return 1f + LIKE_BONUS_PER_STAR * stars;
    }
}
