/*
 * Wraps the GameObject that jumped; handleJumped receives it as its argument.
 */
using UnityEngine;

public class PlatformJumpInfo
{
    public GameObject Jumper;
    public PlatformJumpInfo(GameObject Jumper)
    {
        this.Jumper = Jumper;
    }
}
