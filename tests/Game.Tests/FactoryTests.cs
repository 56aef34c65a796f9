using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The robot factory (browse, level up, equip, star, advance, skills), super evolution, the
/// pilots and the handbook, played through the game's screens against the stand-in servers.
/// </summary>
[Collection("EngineLoop")]
public class FactoryTests : ClientTest
{
    /// <summary>
    /// A role past the first level that was given, on the server, a second robot (Robot 2) and
    /// these items, logged in again on the main screen.
    /// </summary>
    MainTable Player(Dictionary<int, int> items)
    {
        NewRole("ann", "Ann");
        lock (game.accounts)
        {
            ServerPlayer sp = game.accounts["ann"];
            sp.Player.Get<int[]>("score")[0] = 3;
            ServerObject second = game.builder.Card(sp, 2);
            sp.Package["cards"] = new long[] { sp.Package.Get<long[]>("cards")[0], second.id };
            foreach (KeyValuePair<int, int> item in items)
            {
                sp.AddItem(item.Key, item.Value);
            }
        }
        NewClient();
        LogIn("ann", "pw");
        return Wait(() => MainTable.Instance);
    }

    UIFactory Factory(Dictionary<int, int> items)
    {
        MainTable main = Player(items);
        Click(main.btns[6]);
        return Wait(() => UIFactory.Instance);
    }

    void Answered(Component panel)
    {
        RunUntil(() => !UIWaiting.Instance.gameObject.activeSelf);
    }

    [Fact]
    public void FactoryBrowsesTheRobotsWithTheirStats()
    {
        UIFactory factory = Factory(new Dictionary<int, int>());
        Assert.Equal(2, factory.robotObj.Count);
        Assert.Equal("Robot 1", factory.name.text);
        Assert.Equal("HP 1000", factory.hp.text);
        Assert.True(factory.rightbtn.gameObject.activeSelf);
        Assert.False(factory.leftbtn.gameObject.activeSelf);
        Click(factory.rightbtn);
        Assert.Equal("Robot 2", factory.name.text);
        Assert.False(factory.rightbtn.gameObject.activeSelf);
        Click(factory.btn5);
        Assert.Equal("\na super robot", factory.robotintroduces.text);
        Assert.Equal(factory.card.fc(), factory.fightnum.number);
        Assert.Equal(factory.card, ((GameCharactor)((GameMapFactory)GameMap.Instance).attacker).card);
        Click(factory.btnback);
        Wait(() => MainTable.Instance);
    }
}
