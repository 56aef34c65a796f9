/*
 * Covers client start-up against the local update server `update` and the game server `game`: data
 * download and table loading, server choice, login, role creation, reconnection, version checks
 * and the quit paths when the server list is empty or unreachable. Tests change server-side state
 * such as the server list, the notice or live sessions before driving the login screens. They then
 * assert on dialogs by their localized text and on messages the server received, counted by type
 * through Received. One test round-trips player, anti-addiction and mail objects through
 * FileSerialize without the UI.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The start of the program (J1-J3).
/// </summary>
[Collection("EngineLoop")]
public class StartTests : ClientTest
{
    [Fact]
    public void StartUpDownloadsTheDataAndLoadsTheTables()
    {
        // Reaching the login leaves the data bundle saved under the persistent data path.
        ToLogin();
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Data.unity3d")));
        // The card table holds as many entries as the JSON array in config_card.json from the data
        // folder.
        Assert.Equal(((List<object>)fastJSON.JSON.Parse(File.ReadAllText(Path.Combine(data, "config_card.json")))).Count, DataSet.card.Count);
        Assert.NotNull(DataSet.world);
        Assert.Equal("Local", DataSet.server[0].name);
        Assert.Equal(UserSetting.Langulage.english, Engine.Setting.langulage);
        Assert.Equal("notice", DataSet.notice);
        Assert.Single(DataSet.Getconfigdrop(1));
    }

    [Fact]
    public void OperatorsNoticeIsTheOneTheLoginGets()
    {
        // The notice is set on the server before the client starts, so the login fetches the new
        // text.
        Assert.Equal("notice set", SocialRequests.Command(game, "notice \"Server down at five\"", update));
        Login login = ToLogin();
        // The notice panel opens 11 seconds in.
        RunUntil(() => login.attentionpanel.gameObject.activeSelf, 400);
        // One more step so the panel's content label is filled.
        EngineLoop.Step();
        Assert.Equal("Server down at five", login.attentionpanel.content.text);
    }

    [Fact]
    public void ClosedServerIsRefusedAndAnotherCanBeChosen()
    {
        // A copy of the local server entry marked closed with state 0 is put first, the working
        // Local entry second.
        config_server closed = UpdateServer.LocalServer(game.Port, "1.0.0").recommend[0];
        closed.name = "Closed";
        closed.state = 0;
        update.ServerList.recommend = new config_server[] { closed, update.ServerList.recommend[0] };
        Login login = ToLogin();
        Click(login.loginBtn);
        // Logging in to the closed server is refused at once with a dialog.
        Assert.Equal(DataSet.text("client_engine_3"), UIDialog.Instance.labelText.text);
        Click(login.rechoiceBtn);
        // Choosing the second entry switches the setting to Local, and login then reaches account
        // creation.
        login.serobj[1].gameObject.SendMessage("OnClick");
        Assert.Equal("Local", Engine.Setting.server_name);
        Click(login.loginBtn);
        Wait(() => UIPanelCreateAccount.Instance);
    }

    [Fact]
    public void NewAccountCreatesARoleAndEntersTheFirstLevel()
    {
        LogIn("alice", "pw");
        UICreatRole role = Wait(() => UICreatRole.Instance);
        role.rolename.value = "Alice";
        Click(role.btnconfirm);
        // Creating the role sends exactly one request to enter the first level.
        RunUntil(() => Received(GameWorld.MsgType.eMT_c2s_EnterLevel) == 1);
        Assert.Equal("Alice", GamePlayer.LocalPlayer.name);
        GameCard card = GamePlayer.LocalPlayer.Package.cards[0];
        Assert.Equal(1, card.baseId);
        // The new player starts with one card of base id 1, placed first in the group.
        Assert.Equal(card.GetID(), GamePlayer.LocalPlayer.Group[0]);
    }

    [Fact]
    public void KnownAccountLogsInWithItsPlayer()
    {
        LogIn("bob", "pw");
        UICreatRole role = Wait(() => UICreatRole.Instance);
        role.rolename.value = "Bob";
        Click(role.btnconfirm);
        RunUntil(() => Received(GameWorld.MsgType.eMT_c2s_EnterLevel) == 1);
        long card = GamePlayer.LocalPlayer.Package.cards[0].GetID();

        NewClient();
        LogIn("bob", "pw");
        Wait(() => MainTable.Instance);
        // A known account skips role creation and gets back the same card id it was given before.
        Assert.Null(UICreatRole.Instance);
        Assert.Equal("Bob", GamePlayer.LocalPlayer.name);
        Assert.Equal(card, GamePlayer.LocalPlayer.Package.cards[0].GetID());
        Assert.Equal(1, GamePlayer.LocalPlayer.Package.cards[0].baseId);
        // The first level was never passed, so the main screen sends the player back into it.
        RunUntil(() => Received(GameWorld.MsgType.eMT_c2s_EnterLevel) == 2);
    }

    [Fact]
    public void WrongPasswordIsRefused()
    {
        LogIn("dave", "pw");
        Wait(() => UICreatRole.Instance);

        NewClient();
        LogIn("dave", "wrong");
        RunUntil(() => UIDialog.Instance != null);
        Assert.Equal(DataSet.GetErrorString("error_password"), UIDialog.Instance.labelText.text);
        // Ten frames later the client is still on account creation, with no role screen or main
        // screen.
        EngineLoop.Run(10);
        Assert.NotNull(UIPanelCreateAccount.Instance);
        Assert.Null(UICreatRole.Instance);
        Assert.Null(MainTable.Instance);
    }

    [Fact]
    public void LostConnectionLogsInAgainWithTheSamePlayer()
    {
        LogIn("erin", "pw");
        UICreatRole role = Wait(() => UICreatRole.Instance);
        role.rolename.value = "Erin";
        Click(role.btnconfirm);
        RunUntil(() => Received(GameWorld.MsgType.eMT_c2s_EnterLevel) == 1);
        GamePlayer player = GamePlayer.LocalPlayer;
        long card = player.Package.cards[0].GetID();

        // In the first level's battle: a dialog opened while its scene loads goes with the old scene.
        RunUntil(() => GameMap.Instance != null);
        // Dropping the server sessions while in the battle makes the client show the
        // lost-connection dialog.
        game.DropSessions();
        RunUntil(() => UIDialog.Instance != null, 30);
        Assert.Equal(DataSet.text("client_engine_6"), UIDialog.Instance.labelText.text);
        ClickDialog();
        RunUntil(() => GamePlayer.LocalPlayer != player);
        // The second login is the reconnect, flagged by Login.relogin, and brings back the same
        // player id, name and card.
        Assert.Equal(2, Received(GameWorld.MsgType.eMT_c2s_Login));
        Assert.True(Login.relogin);
        Assert.Equal(player.GetID(), GamePlayer.LocalPlayer.GetID());
        Assert.Equal("Erin", GamePlayer.LocalPlayer.name);
        Assert.Equal(card, GamePlayer.LocalPlayer.Package.cards[0].GetID());
    }

    [Fact]
    public void EmptyServerListQuits()
    {
        // An empty recommended list shows an error dialog and confirming it quits.
        update.ServerList.recommend = new config_server[0];
        RunUntil(() => UIDialog.Instance != null);
        Assert.Equal(DataSet.text("client_engine_1"), UIDialog.Instance.labelText.text);
        ClickDialog();
        Assert.True(EngineLoop.Quit);
    }

    [Fact]
    public void UnreachableUpdateServerQuits()
    {
        // With the update server stopped, its own error dialog appears and confirming it quits.
        update.Stop();
        RunUntil(() => UIDialog.Instance != null);
        Assert.Equal(DataSet.text("client_engine_0"), UIDialog.Instance.labelText.text);
        ClickDialog();
        Assert.True(EngineLoop.Quit);
    }

    [Fact]
    public void OlderClientIsRefusedBeforeConnecting()
    {
        // A server version above the client's is refused before connecting, so account creation
        // never opens.
        update.ServerList.recommend[0].version = "2.0.0";
        Click(ToLogin().loginBtn);
        Assert.Equal(DataSet.text("ui_version_no_match"), UIDialog.Instance.labelText.text);
        EngineLoop.Run(10);
        Assert.Null(UIPanelCreateAccount.Instance);
    }

    [Fact]
    public void ServerVersionWithMorePartsLetsTheLoginOn()
    {
        // A server version with an extra trailing part still lets the login through.
        update.ServerList.recommend[0].version = "1.0.0.1";
        Click(ToLogin().loginBtn);
        Wait(() => UIPanelCreateAccount.Instance);
    }

    [Fact]
    public void SdkAntiAddictionAnswerIsSentToTheServer()
    {
        NewRole("amy", "Amy");
        long id = GamePlayer.LocalPlayer.antiAddiction.GetID();
        string answer = "{\"error_code\":0,\"content\":{\"ret\":[{\"qid\":\"1\",\"status\":1}]}}";
        // The SDK reports a successful data set with the JSON answer; the client forwards it as a
        // type 0 message to its anti-addiction object.
        SDK.Instance.gameObject.SendMessage("UserExternalCall", fastJSON.JSON.ToJSON(new Dictionary<string, object> { { "code", ((int)anysdk.AnySDKUserStatusCode.kSetDataSuccess).ToString() }, { "msg", answer } }));
        // The received list is read under its lock since the server adds to it from its own
        // thread.
        RunUntil(() => { lock (game.Received) return game.Received.Exists(m => m.ID == id && m.Type == 0); });
    }

    [Fact]
    public void SavedPlayerAndMailLoadBackWhole()
    {
        NewRole("sam", "Sam");
        GamePlayer player = GamePlayer.LocalPlayer;
        // Fields set by hand are saved and must come back with the same values after the JSON
        // round trip.
        player._vip8_chouka_count = 3;
        player._gold_chouka_count = 4;
        player._diamond_chouka_count = 5;
        player.activity_open_state[0] = true;
        player.my_key = "key";
        player.search_plane_count = 2;
        GameMail mail = (GameMail)ObjectManager.CreateGameObject(ClassType.GameMail);
        mail.keepTime = 86400;
        FileSerialize save = new FileSerialize();
        save.AddObject(player);
        save.AddObject(player.antiAddiction);
        save.AddObject(mail);
        FileSerialize load = new FileSerialize();
        load.fromJSONString(save.toJSONString());
        GamePlayer loaded = (GamePlayer)load.Objects[0];
        Assert.Equal(new[] { 3, 4, 5, 2 }, new[] { loaded._vip8_chouka_count, loaded._gold_chouka_count, loaded._diamond_chouka_count, loaded.search_plane_count });
        Assert.True(loaded.activity_open_state[0]);
        Assert.Equal("key", loaded.my_key);
        // The loaded player's antiAddiction points at the second loaded object itself.
        Assert.Same(load.Objects[1], loaded.antiAddiction);
        Assert.Equal(86400, ((GameMail)load.Objects[2]).keepTime);
    }

    [Fact]
    public void EmptyRoleNameIsRefused()
    {
        LogIn("carol", "pw");
        UICreatRole role = Wait(() => UICreatRole.Instance);
        role.rolename.value = string.Empty;
        Click(role.btnconfirm);
        Assert.Equal(DataSet.text("ui_no_empty_n"), UIDialog.Instance.labelText.text);
        EngineLoop.Run(10);
        // An empty name is refused by the client, so no create request reaches the server.
        Assert.Equal(0, Received(GameWorld.MsgType.eMT_c2s_CreatePlayer));
    }

    [Fact]
    public void BlankOrTakenRoleNameIsRefusedByTheServer()
    {
        NewRole("vera", "VaTwo");
        NewClient();
        LogIn("vic", "pw");
        UICreatRole role = Wait(() => UICreatRole.Instance);
        // A single space is sent and refused by the server as an empty name.
        role.rolename.value = " ";
        Click(role.btnconfirm);
        RunUntil(() => UIDialog.Instance != null && UIDialog.Instance.labelText.text == DataSet.GetErrorString("error_name_empty"));
        role.rolename.value = "VaTwo";
        Click(role.btnconfirm);
        RunUntil(() => UIDialog.Instance.labelText.text == DataSet.GetErrorString("error_name_exists"));
        Assert.Null(game.accounts["vic"].Player);
        // Neither refusal creates a player, and the same role screen stays open.
        Assert.Same(role, UICreatRole.Instance);
    }
}
