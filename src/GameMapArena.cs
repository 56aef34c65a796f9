/*
 * An arena battle map that adds little to GameMap beyond its background sound, the path back to
 * the main scene and the result screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameMapArena : GameMap
{
	public override void Start()
	{
        base.Start();
	}

    public override string GetBGS() { return DataSet.world.arena_bgs; }

    public override int GetClassType() { return ClassType.GameMapArena; }

	private void OnLoadFinish()
	{
        // The first open state decides whether the arena panel or the main table opens once Main
        // has loaded.
        if (GamePlayer.LocalPlayer.open_states[0] == true)
        {
            UIJJC.Open();
        }
        else
        {
            MainTable.Open();
        }
    }
    public override void OnReturnToMainScene()
    {
        Engine.Instance.LoadLevelAsync("Main", OnLoadFinish);
    }
    public override void OnShowBattleResult(battle.BattleResultAction action)
    {
        base.OnShowBattleResult(action);
        // A replay ends on the video panel (play again, exit) instead of the result.
        if (IsPlayVideo && UIPanelBattleVideo.Instance != null)
        {
            if (UIPanelBattleSuccess.Instance != null) UIPanelBattleSuccess.Instance.gameObject.SetActive(false);
            if (UIPanelBattleFailed.Instance != null) UIPanelBattleFailed.Instance.gameObject.SetActive(false);
            UIPanelBattleVideo.Instance.gameObject.SetActive(true);
            return;
        }
        // On a normal end, the reward panel gets no exp, the items held in PopOpponentPanel.item_b
        // and the card ids of every character on the map.
        if( UIPanelBattleSuccess.Instance != null )
        {
            List<long> charactors = new List<long>();
            foreach (GameActor a in aStar._actors)
            {
                GameCharactor c = a as GameCharactor;
                if (c != null && c.card != null)
                {
                    charactors.Add(c.card.GetID());
                }
            }

            UIPanelBattleSuccess.Instance.InitReward(3, 0, 0, PopOpponentPanel.item_b, charactors.ToArray(), 0);
        }
    }

}
