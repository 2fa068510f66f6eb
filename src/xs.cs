/// <summary>
/// The open menu and the current offers, carried together.
/// </summary>
public class xs<TMenu, TOffers> {
    public TMenu m;
    public TOffers od;

    public xs(TMenu m, TOffers od) {
        this.m = m;
        this.od = od;
    }
}
