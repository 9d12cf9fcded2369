using UnityEngine;

/// <summary>
/// Predicts the jump arc of the racer it belongs to (its parent) for PlatformerAI, from the feet's
/// position, the velocity and the gravity at the start of the jump.
/// </summary>
public class PredictionDummy : MonoBehaviour
{
    private Vector2 start;
    private Vector2 velocity;
    private float gravity;

    public void PredictJump()
    {
        PlatformerPhysics physics = transform.parent.GetComponent<PlatformerPhysics>();
        start = physics.Bottom.position;
        velocity = physics.body.velocity;
        gravity = Physics2D.gravity.y * physics.body.gravityScale;
    }

    /// <summary>
    /// The point of the arc where its heading has come down to angle degrees, if the racer gets
    /// there within time seconds of the jump; otherwise y = -1000, which means no prediction yet.
    /// </summary>
    public Vector3 GetPositionByAngle(float angle, float time)
    {
        // The heading is atan(vy / vx), with vy = velocity.y + gravity * t.
        float t = Mathf.Max(0f, (velocity.x * Mathf.Tan(angle * Mathf.Deg2Rad) - velocity.y) / gravity);
        if (float.IsNaN(t) || t > time)
        {
            return new Vector3(start.x, -1000f, 0f);
        }
        return start + velocity * t + Vector2.up * (gravity * t * t / 2f);
    }
}
