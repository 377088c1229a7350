/// <summary>
/// A pickup that is worth points when a player collects it.
/// </summary>
public interface ItemWithScore {
	int Score { get; }
}
