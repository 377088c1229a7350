/// <summary>
/// One counted object of a PerformanceCounterClass.
/// </summary>
public class PerformanceCounterInstance {
}
