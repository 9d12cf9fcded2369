using UnityEngine;

/// <summary>
/// Turns the local player's touches into actions of the controlled racer. A tap jumps, or builds a
/// platform under the feet in mid-air; a downward swipe breaks an enemy platform along its path.
/// </summary>
public class PlayerInput : MonoBehaviour
{
    private static PlayerInput s_Instance;

    public NetworkPlatformer ControlledPlatformer;
    public bool InputEnabledPlatformer;

    [Tooltip("Pixels a touch has to move down before its release counts as a swipe")]
    public float swipeDistance = 50f;

    private Vector3 pressPosition;

    /// <summary>
    /// Lazy lookup: a cached instance first, then one found in the scene, and only if neither
    /// exists a new one.
    /// </summary>
    public static PlayerInput Instance
    {
        get
        {
            if (s_Instance != null)
            {
                return s_Instance;
            }

            s_Instance = FindObjectOfType<PlayerInput>();

            if (s_Instance != null)
            {
                return s_Instance;
            }

            s_Instance = new GameObject("PlayerInput").AddComponent<PlayerInput>();
            return s_Instance;
        }
    }

    void Update()
    {
        if (!InputEnabledPlatformer)
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            pressPosition = Input.mousePosition;
        }

        // A touch acts when it is released, once it is known whether it was a tap or a swipe.
        if (!Input.GetMouseButtonUp(0))
        {
            return;
        }

        if (pressPosition.y - Input.mousePosition.y > swipeDistance)
        {
            ControlledPlatformer.SendDestroyPlatform(Camera.main.ScreenToWorldPoint(pressPosition), Camera.main.ScreenToWorldPoint(Input.mousePosition));
        }
        else if (ControlledPlatformer.Physics.inMidAirMobile())
        {
            ControlledPlatformer.SendCreatePlatform(ControlledPlatformer.Physics.Bottom.position);
        }
        else
        {
            ControlledPlatformer.photonView.RPC("DoJump", PhotonTargets.MasterClient);
        }
    }
}
