using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Friends, chat, mail, the trade caravan, settings and account, exit (J32-J36, J44, J47). The
/// other player is a raw client speaking the frames.
/// </summary>
[Collection("EngineLoop")]
public class SocialTests : ClientTest
{
    string Operator(string line)
    {
        lock (game.accounts)
        {
            return SocialRequests.Command(game, line);
        }
    }

    [Fact]
    public void MailIsReadAndItsAttachmentsTaken()
    {
        MainTable main = PastFirstLevel("mia", "Mia");
        Assert.Equal("mail sent to mia", Operator("mail mia Gift \"for you\" 1 500 7 3"));
        RunUntil(() => GamePlayer.LocalPlayer.MailBox.mails.Count == 1);
        Click(main.btns[10]);
        UIPanelMailBox box = Wait(() => UIPanelMailBox.Instance);
        Assert.Equal("Gift", box.title.text);
        Assert.Equal("for you", box.text.text);
        Assert.True(main.emailmark.gameObject.activeSelf);
        int gold = GamePlayer.LocalPlayer.gold;
        int power = GamePlayer.LocalPlayer.Package.ItemNumber(GamePlayer.ITEM_PWOER_ID);
        Click(box.takebtn);
        RunUntil(() => !box.takebtn.isEnabled);
        Assert.Equal(1, GamePlayer.LocalPlayer.MailBox.mails[0].state);
        Assert.Equal(gold + 500, GamePlayer.LocalPlayer.gold);
        Assert.Equal(power + 3, GamePlayer.LocalPlayer.Package.ItemNumber(GamePlayer.ITEM_PWOER_ID));
        Assert.False(main.emailmark.gameObject.activeSelf);

        // A read mail has nothing left to take.
        Click(box.takebtn);
        Assert.Equal(DataSet.text("ui_mail_nothing"), UIDialog.Instance.labelText.text);
    }
}
