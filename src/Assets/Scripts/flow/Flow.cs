/*
 * Mechanics subclass carrying only a vertical-flow flag and a maximum velocity defaulting to 7.
 */
using UnityEngine;

public class Flow : Mechanics
{
    public bool verticalFlow = false;

    public float maxVelocity = 7;
}
