/// <summary>
/// Base of the performance counters: a counter belongs to the class it was created for.
/// </summary>
public class RenraVelPerformanceCounter {

	protected readonly string className;

	public RenraVelPerformanceCounter(string className)
	{
		this.className = className;
	}
}
