using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The main screen on return (J46): its buttons by the player's level, its badges and the notice.
/// </summary>
[Collection("EngineLoop")]
public class MainScreenTests : ClientTest
{
    [Fact]
    public void ButtonsOpenByLevelAndTheNoticeOpensFromItsButton()
    {
        MainTable main = PastFirstLevel("amy", "Amy");
        // At level 1 the handbook is open; the arena and the friends are not.
        Assert.False(main.btns[2].isEnabled);
        Assert.Equal(string.Empty, main.btns[2].transform.Find("Label").GetComponent<UILabel>().text);
        Assert.True(main.handbookbtn.gameObject.activeSelf);
        Assert.False(main.friendsbtn.gameObject.activeSelf);

        Click(main.relicsbtn);
        Assert.Equal("Opens at level 24", UIDialog.Instance.labelText.text);
        Assert.Same(main, MainTable.Instance);

        Click(main.transform.Find("Panel/Front/ParallelUniverse"));
        UIUpDateLogPanel log = Wait(() => UIUpDateLogPanel.Instance);
        Assert.Equal("notice", log.content.text);
        Click(log.btnclose);
        Assert.False(log.gameObject.activeSelf);

        Click(main.btns[1]);
        Assert.Null(MainTable.Instance);
        Wait(() => UIFighting.Instance);
    }

    [Fact]
    public void BadgesFollowTheServersState()
    {
        MainTable main = PastFirstLevel("ben", "Ben");
        // The marks that Update refreshes each second.
        for (int i = 0; i < 60; i++)
        {
            EngineLoop.Step();
        }
        Assert.False(main.emailmark.gameObject.activeSelf);
        Assert.False(main.firsttopupmark.gameObject.activeSelf);

        lock (game.accounts)
        {
            ServerPlayer sp = game.accounts["ben"];
            ServerObject box = sp.Get(sp.Player.Link("MailBox"));
            ServerObject mail = sp.Create(ClassType.GameMail);
            mail["box"] = box.id;
            mail["title"] = "welcome";
            mail["state"] = 0;
            mail["items"] = new List<object>();
            box["mails"] = new long[] { mail.id };
            // A payment, which only a test can make.
            sp.Player["vipExp"] = 10;
        }
        NewClient();
        LogIn("ben", "pw");
        main = Wait(() => MainTable.Instance);
        Assert.True(main.emailmark.gameObject.activeSelf);
        RunUntil(() => main.firsttopupmark.gameObject.activeSelf);
    }
}
