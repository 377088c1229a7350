using UnityEngine;

/// <summary>
/// One delayed turn of a tracer: it starts at StartPosition at StartTime and is carried out at
/// TurnPosition once TurnDelaySeconds have passed (EndTime). Commands made locally number
/// themselves; commands received from the network keep the sender's number.
/// </summary>
public class TracerTurnCommand
{
    private static int lastSequenceNumber;

    private readonly int sequenceNumber;
    private readonly Vector3 startPosition;
    private readonly Vector3 turnPosition;
    private readonly float startTime;
    private readonly float endTime;
    private readonly float turnDelaySeconds;
    private readonly MoveCycleDigitally.Direction direction;
    private bool isActive;
    private Quaternion modelRotationBeforeTurn = Quaternion.identity;
    private Quaternion modelRotationAfterTurn = Quaternion.identity;

    public TracerTurnCommand(Vector3 startPosition, Vector3 turnPosition, float startTime, float endTime,
        float turnDelaySeconds, MoveCycleDigitally.Direction direction)
        : this(++lastSequenceNumber, startPosition, turnPosition, startTime, endTime, turnDelaySeconds, direction)
    {
    }

    public TracerTurnCommand(int sequenceNumber, Vector3 startPosition, Vector3 turnPosition, float startTime,
        float endTime, float turnDelaySeconds, MoveCycleDigitally.Direction direction)
    {
        this.sequenceNumber = sequenceNumber;
        this.startPosition = startPosition;
        this.turnPosition = turnPosition;
        this.startTime = startTime;
        this.endTime = endTime;
        this.turnDelaySeconds = turnDelaySeconds;
        this.direction = direction;
    }

    public int SequenceNumber
    {
        get { return sequenceNumber; }
    }

    public Vector3 StartPosition
    {
        get { return startPosition; }
    }

    public Vector3 TurnPosition
    {
        get { return turnPosition; }
    }

    public float StartTime
    {
        get { return startTime; }
    }

    public float EndTime
    {
        get { return endTime; }
    }

    public float TurnDelaySeconds
    {
        get { return turnDelaySeconds; }
    }

    public MoveCycleDigitally.Direction Direction
    {
        get { return direction; }
    }

    /// <summary> Set on the first frame the command is carried out. </summary>
    public bool IsActive
    {
        get { return isActive; }
        set { isActive = value; }
    }

    public Quaternion ModelRotationBeforeTurn
    {
        get { return modelRotationBeforeTurn; }
        set { modelRotationBeforeTurn = value; }
    }

    public Quaternion ModelRotationAfterTurn
    {
        get { return modelRotationAfterTurn; }
        set { modelRotationAfterTurn = value; }
    }
}
