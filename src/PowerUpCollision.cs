using UnityEngine;

/// <summary>
/// The PowerUpCollision class checks for collisions between power-ups and cycles or the level.
/// </summary>
[RequireComponent(typeof (Rigidbody))]
public class PowerUpCollision : MonoBehaviour, ItemWithScore
{
    private static readonly LoggingFacade log = new LoggingFacade(typeof(PowerUpCollision));

    /// <summary> The sound played after a collision with a texture game object </summary>
    public AudioSource powerUpBounce;

    /// <summary> The power object's score, given if a user collects it </summary>
    public int score = 333;

    public int Score
    {
        get { return score; }
    }

    /// <summary> Check whether the power-up has collided with a texture game object </summary>
    /// <param name="collision"> the collision event </param>
    private void OnCollisionEnter(Collision collision)
    {
        // Soft contacts at 1 unit/s or less make no sound. Volume follows impact speed and is
        // capped at 4, so 2.5 units/s plays at 2.5.
        if (collision.relativeVelocity.magnitude > 1)
        {
            powerUpBounce.volume = Mathf.Min(4, collision.relativeVelocity.magnitude);
            SoundManager.Instance.PlayEffect(powerUpBounce);
        }
    }

    /// <summary> Check whether the power-up has collided with a zone or cycle </summary>
    /// <param name="collider"> the collider </param>
    private void OnTriggerEnter(Collider collider)
    {
        if (collider.GetComponent<MoveCycleDigitally>() != null)
        {
            log.Debug("Collision with Cycle");
            // A cycle hit always plays at a fixed volume of 5, louder than any ground bounce.
            powerUpBounce.volume = 5;
            SoundManager.Instance.PlayEffect(powerUpBounce);
        }
    }
}
