using System.Diagnostics;

/// <summary>
/// One timed call, started by RenraVelProfiler.StartCallStopWatch. CallIsFinished stops the
/// stopwatch and records the duration with the profiler; a second call records nothing more.
/// </summary>
public class RenraVelProfilerMethod
{
    private readonly RenraVelProfiler profiler;
    private readonly string className;
    private readonly string objectName;
    private readonly string methodName;
    private readonly Stopwatch stopwatch;

    public RenraVelProfilerMethod(RenraVelProfiler profiler, string className, string objectName, string methodName)
    {
        this.profiler = profiler;
        this.className = className;
        this.objectName = objectName;
        this.methodName = methodName;
        stopwatch = Stopwatch.StartNew();
    }

    public string ClassName
    {
        get { return className; }
    }

    public string ObjectName
    {
        get { return objectName; }
    }

    public string MethodName
    {
        get { return methodName; }
    }

    public double ElapsedMilliseconds
    {
        get { return stopwatch.Elapsed.TotalMilliseconds; }
    }

    public void CallIsFinished()
    {
        if (stopwatch.IsRunning)
        {
            stopwatch.Stop();
            profiler.RecordCall(this);
        }
    }
}
