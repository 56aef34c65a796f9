/*
 * Holds the pilot that the breakthrough panel reads when it wakes.
 */
using UnityEngine;


public class DiverBreakGameDriver
{
    public static GameDriver Pilot;
}
