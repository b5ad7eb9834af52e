// Holds the result of a generator coroutine (coroutines have no out parameters).
public class Boxed
{
    public object otherValue;
    public bool boolValue;
    public int intValue;
}
