/*
 * Empty class deriving PureSingleton; it adds no members of its own.
 */
using System.Net.Sockets;

using UnityEngine;

public class HMyIAP : PureSingleton<HMyIAP>
{
}
