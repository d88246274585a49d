/// <summary>
/// Implementers receive an upgrade kind and its new value through UpdateCallback.
/// </summary>
public interface IUpgradeable {
	void UpdateCallback(Upg type, float newValue);
}
