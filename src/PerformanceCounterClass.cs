/// <summary>
/// Groups PerformanceCounterInstance objects under a class name passed to the base, keeping them in
/// insertion order in an exposed, mutable list.
/// </summary>
public class PerformanceCounterClass : RenraVelPerformanceCounter {

	private System.Collections.IList instances = new System.Collections.ArrayList(1);

	public PerformanceCounterClass(string className)
		: base(className) { }
	
	public void AddInstance(PerformanceCounterInstance instance)
	{
		instances.Add(instance);
	}
	
	public System.Collections.IList Instances
	{
		get { return instances; }
	}
}
