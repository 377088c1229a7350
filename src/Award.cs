/// <summary>
/// An award of the web portal; the portal names how a received award is shown.
/// </summary>
public class Award {
    /// <summary>
    /// Earned: the award was just won. Progress: the player came closer to it (progress points of
    /// required points).
    /// </summary>
    public enum RenderType {
        Earned = 0,
        Progress = 1
    }
}
