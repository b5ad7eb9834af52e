/// <summary>
/// Writable setting of type T with an Update call.
/// </summary>
public interface ISettingWriter<T> {
	T val { get; set; }
	void Update ();
}
