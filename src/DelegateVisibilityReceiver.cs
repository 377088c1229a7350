/// <summary>
/// Receives the visibility messages that DelegateVisibilityEvents forwards from a renderer's object.
/// </summary>
public interface DelegateVisibilityReceiver {
	void OnBecameVisible();
	void OnBecameInvisible();
}
