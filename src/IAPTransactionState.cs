/// <summary>
/// A finished purchase.
/// </summary>
public class IAPTransactionState {
    public IAPItem Item;

    public IAPTransactionState(IAPItem item) {
        Item = item;
    }
}
