/// <summary>
/// Implementers receive the replacement text through LocaleChanged when the locale changes.
/// </summary>
public interface ILocalised {
	void LocaleChanged(string newText);
}
