using System.Collections.Generic;

/// <summary>
/// Times calls of the game's methods: StartCallStopWatch starts a stopwatch for one call, and
/// RenraVelProfilerMethod.CallIsFinished records its duration here, summed per class and method.
/// It lives without a scene object, so Instance is always there.
/// </summary>
public class RenraVelProfiler
{
    private static readonly LoggingFacade log = new LoggingFacade(typeof(RenraVelProfiler));

    private static readonly RenraVelProfiler instance = new RenraVelProfiler();

    private readonly Dictionary<string, double> totalMilliseconds = new Dictionary<string, double>();
    private readonly Dictionary<string, int> callCounts = new Dictionary<string, int>();

    public static RenraVelProfiler Instance
    {
        get { return instance; }
    }

    /// <summary> Starts timing one call of method on the object objectName of class className. </summary>
    public RenraVelProfilerMethod StartCallStopWatch(string className, string objectName, string methodName)
    {
        return new RenraVelProfilerMethod(this, className, objectName, methodName);
    }

    /// <summary> Adds a finished call to the totals of its class and method. </summary>
    public void RecordCall(RenraVelProfilerMethod method)
    {
        string key = string.Format("{0}.{1}", method.ClassName, method.MethodName);
        double total;
        int count;
        totalMilliseconds.TryGetValue(key, out total);
        callCounts.TryGetValue(key, out count);
        totalMilliseconds[key] = total + method.ElapsedMilliseconds;
        callCounts[key] = count + 1;
        log.TraceFormat("{0} on {1} took {2} ms (calls: {3}, total: {4} ms)", key, method.ObjectName,
            method.ElapsedMilliseconds, count + 1, total + method.ElapsedMilliseconds);
    }
}
