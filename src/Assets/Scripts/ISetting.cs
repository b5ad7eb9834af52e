/*
 * Read-only setting of type T with a change signal carrying T.
 */
using strange.extensions.signal.impl;

public interface ISetting<T> {
	Signal<T> onChange { get; }
	T val { get; }
}
