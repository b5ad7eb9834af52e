/// <summary>
/// Supported languages; NONE, value 0, is the default.
/// </summary>
public enum Language {
	NONE,
	EN,
	FR,
	RU,
	DE,
	IT,
	ES,
}
