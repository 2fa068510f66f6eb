/// <summary>
/// Kinds of cloth star; sorting by kind follows this declared order.
/// </summary>
public enum ClothStarsType {
    GeneralStars,
    GymStars,
    NightclubStars
}
