/// <summary>
/// Receiver for a fire input, delivered as an InputEvent.
/// </summary>
public interface IFireable
{
    void OnFire(InputEvent evt);
}
