/*
 * Holds one scheduled turn: start and turn positions, start and end times, a turn delay and a
 * direction, all fixed at construction, plus an active flag and before/after model rotations that
 * callers read and set later. The short constructor numbers each command from a counter shared by
 * all instances and passes everything on to the full constructor.
 */
using UnityEngine;

public class TracerTurnCommand {
    /// <summary>
    /// Post-increment in the short constructor means the first auto-numbered command gets 0, the
    /// next 1, and so on.
    /// </summary>
    static int currentSequenceNumber = 0;

    private int sequenceNumber;
    private Vector3 startPosition;
    private Vector3 turnPosition;
    private float startTime;
    private float endTime;
    private float turnDelaySeconds;
    private MoveCycleDigitally.Direction direction;
    /// <summary>
    /// Starts false and changes only through the IsActive setter.
    /// </summary>
    private bool isActive = false;

    public TracerTurnCommand(Vector3 startPosition, Vector3 turnPosition, float startTime, float endTime, float turnDelaySeconds, MoveCycleDigitally.Direction direction)
        : this(currentSequenceNumber++, startPosition, turnPosition, startTime, endTime, turnDelaySeconds, direction) {
    }

    /// <summary>
    /// Both rotations stay identity until a caller sets them, because field initializers run before
    /// either constructor body.
    /// </summary>
    Quaternion modelRotationBeforeTurn = Quaternion.identity;
    Quaternion modelRotationAfterTurn = Quaternion.identity;

    /// <summary>
    /// Uses the given number without advancing the shared counter, so it can equal a number the
    /// counter hands out. No argument is checked.
    /// </summary>
    public TracerTurnCommand(int sequenceNumber, Vector3 startPosition, Vector3 turnPosition, float startTime, float endTime, float turnDelaySeconds, MoveCycleDigitally.Direction direction) {
        this.sequenceNumber = sequenceNumber;
        this.startPosition = startPosition;
        this.turnPosition = turnPosition;
        this.startTime = startTime;
        this.endTime = endTime;
        this.turnDelaySeconds = turnDelaySeconds;
        this.direction = direction;
    }

    public int SequenceNumber {
        get {
            return sequenceNumber;
        }
    }

    public Vector3 StartPosition {
        get {
            return startPosition;
        }
    }

    public Vector3 TurnPosition {
        get {
            return turnPosition;
        }
    }

    public float StartTime {
        get {
            return startTime;
        }
    }

    public float EndTime {
        get {
            return endTime;
        }
    }

    public float TurnDelaySeconds {
        get {
            return turnDelaySeconds;
        }
    }

    public MoveCycleDigitally.Direction Direction {
        get {
            return direction;
        }
    }

    public bool IsActive {
        get {
            return isActive;
        }

        set {
            isActive = value;
        }
    }

    public Quaternion ModelRotationBeforeTurn {
        get {
            return modelRotationBeforeTurn;
        }

        set {
            modelRotationBeforeTurn = value;
        }
    }

    public Quaternion ModelRotationAfterTurn {
        get {
            return modelRotationAfterTurn;
        }

        set {
            modelRotationAfterTurn = value;
        }
    }
}
