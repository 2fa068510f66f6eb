/// <summary>
/// Stars of one kind that a cloth gives.
/// </summary>
public class ClothStars {
    public ClothStarsType Type;
    public int Amount;

    public ClothStars(ClothStarsType type, int amount) {
        Type = type;
        Amount = amount;
    }
}
