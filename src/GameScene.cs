/*
 * Network object for the scene that only reports its CT_GAMESCENE class type.
 */
using UnityEngine;

public class GameScene : NetObject {
	

	public GameScene()
	{
		
	}
	
	

	public override int GetClassType()
	{
		return (int)CLASSTYPE.CT_GAMESCENE;
	}
}
