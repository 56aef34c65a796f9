/*
 * Keeps a boss's transform in step with its data: each change moves it to its map cell plus half a
 * cell on x and z, keeping its position without a map, resets scale, and yaws it d times 90
 * degrees.
 */
using UnityEngine;

public class GameBoss : GameCharactor
{
    public GameBoss()
    {

    }
    public override int GetClassType()
    {
        return ClassType.GameBoss;
    }
    public void Awake()
    {

    }
    public override void OnDataChanged()
    {
        transform.localPosition = map == null ? transform.localPosition : map.GetPosition(x, y) + new Vector3(0.5f, 0, 0.5f);
        transform.localScale = Vector3.one;
        transform.localRotation = Quaternion.Euler(new Vector3(0, d * 90, 0));
    }
}
