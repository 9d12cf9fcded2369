/*
 * A Unity event whose listeners each receive two float values.
 */
using UnityEngine.Events;
public class JumpEvent : UnityEvent<float, float> { }
