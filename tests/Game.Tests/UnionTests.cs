using System;
using System.Collections.Generic;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

/// <summary>
/// The alliance screen (J29), its mercenaries (J30) and lands (J31), with the other players as raw
/// clients speaking the frames on the same server.
/// </summary>
[Collection("EngineLoop")]
public class UnionTests : ClientTest
{
    /// <summary>
    /// Another player: a role made with W 12 and W 14 on its own connection; every frame it gets is
    /// kept in order.
    /// </summary>
    class Peer : IDisposable
    {
        readonly TcpClient tcp = new TcpClient();
        readonly List<Msg> got = new List<Msg>();
        byte[] buf = new byte[1 << 16];
        int count;
        public long player;
        public long card;

        public Peer(GameServer game, string account, string name)
        {
            tcp.Connect("127.0.0.1", game.Port);
            tcp.ReceiveTimeout = 5000;
            GameWorld.Msg_c2s_Login login = new GameWorld.Msg_c2s_Login();
            login.user = account;
            login.password = "pw";
            Request(1, (int)GameWorld.MsgType.eMT_c2s_Login, login);
            GameWorld.Msg_c2s_CreatePlayer create = new GameWorld.Msg_c2s_CreatePlayer();
            create.name = name;
            create.icon = string.Empty;
            Request(1, (int)GameWorld.MsgType.eMT_c2s_CreatePlayer, create);
            lock (game.accounts)
            {
                player = game.accounts[account].Player.id;
                card = game.accounts[account].Package.Get<long[]>("cards")[0];
            }
        }

        public void Dispose()
        {
            tcp.Close();
        }

        /// <summary>
        /// The first frame got (earlier or now) that matches.
        /// </summary>
        public Msg Until(Func<Msg, bool> match)
        {
            while (true)
            {
                Msg m = got.Find(x => match(x));
                if (m != null)
                    return m;
                int offset = 0;
                while ((m = Msg.Decode(buf, ref offset, count)) == null)
                {
                    if (count == buf.Length)
                        Array.Resize(ref buf, buf.Length * 2);
                    int n = tcp.GetStream().Read(buf, count, buf.Length - count);
                    Assert.True(n > 0);
                    count += n;
                }
                Buffer.BlockCopy(buf, offset, buf, 0, count - offset);
                count -= offset;
                got.Add(m);
            }
        }

        public Msg Request(long id, int type, object body)
        {
            got.Clear();
            byte[] frame = new Msg(id, type, body).Encode();
            tcp.GetStream().Write(frame, 0, frame.Length);
            return Until(m => m.ID == id && m.Type == type + 1);
        }

        public string Error(long id, int type, object body)
        {
            return fastJSON.JSON.Parse(Request(id, type, body).Body) is Dictionary<string, object> d ? (string)d["error"] : null;
        }
    }

    UIUnion OpenUnion(MainTable main)
    {
        Click(main.btns[11]);
        UIUnion u = Wait(() => UIUnion.Instance);
        RunUntil(() => UIWaiting.Instance == null || !UIWaiting.Instance.gameObject.activeInHierarchy);
        return u;
    }

    UIUnion Reopen(UIUnion u)
    {
        Click(u.btnback);
        return OpenUnion(Wait(() => MainTable.Instance));
    }

    static GameObject Row(string name)
    {
        return GameObject.Find(name);
    }

    static string Text(GameObject row, string label)
    {
        return row.transform.Find(label).GetComponent<UILabel>().text;
    }

    static void Tap(GameObject go)
    {
        UIEventListener.Get(go).onClick(go);
    }

    void Dialog(string text)
    {
        RunUntil(() => UIDialog.Instance != null);
        Assert.Equal(text, UIDialog.Instance.labelText.text);
        ClickDialog();
        RunUntil(() => UIDialog.Instance == null);
    }

    long UnionId(string name)
    {
        lock (game.accounts)
        {
            foreach (ServerObject o in game.shared.Values)
                if ((string)o["name"] == name)
                    return o.id;
        }
        return 0;
    }

    /// <summary>
    /// The leader on the screen, the member on the wire: create, find, apply and accept, notice,
    /// promotion, gold, a lent mech hired for a level, war on a land, leave and disband.
    /// </summary>
    [Fact]
    public void LeaderRunsTheUnion()
    {
        UIUnion u = OpenUnion(PastFirstLevel("lead", "Leader"));
        int gold = GamePlayer.LocalPlayer.gold;
        u.nameinput.value = "Iron";
        u.declarationinput.value = "steel";
        Click(u.btncreate);
        RunUntil(() => u.unionpart.activeSelf && u.mypost.text == "Commander");
        Assert.Equal("Iron", u.unionname.text);
        Assert.Equal(gold - 10000, GamePlayer.LocalPlayer.gold);

        using (Peer member = new Peer(game, "mem", "Member"))
        {
            GameWorld.Msg_c2s_SearchUnion search = new GameWorld.Msg_c2s_SearchUnion();
            search.unionId = GameUnion.Instance.guid;
            GameWorld.Msg_s2c_SearchUnionAck found = member.Request(1, (int)GameWorld.MsgType.eMT_c2s_SearchUnion, search).BodyToObject<GameWorld.Msg_s2c_SearchUnionAck>();
            Assert.Equal("Iron", found.union.name);
            GameWorld.Msg_c2s_JoinUnion join = new GameWorld.Msg_c2s_JoinUnion();
            join.unionId = found.union.id;
            Assert.Equal("", member.Error(1, (int)GameWorld.MsgType.eMT_c2s_JoinUnion, join));

            u = Reopen(u);
            RunUntil(() => Row("ask" + member.player) != null);
            Tap(Row("ask" + member.player));
            Click(u.btnaccept);
            RunUntil(() => u.members.Length == 2);
            long union = GameUnion.Instance.GetID();
            member.Until(m => m.Type == (int)GamePlayer.MsgType.eMT_s2c_CreateObject && m.Body.Contains("Iron"));

            u.noticeinput.value = "war at dawn";
            Click(u.btnnotice);
            RunUntil(() => u.unionnotice.text == "war at dawn");
            member.Until(m => m.Type == (int)GamePlayer.MsgType.eMI_s2c_SyncObject && m.Body.Contains("war at dawn"));

            Tap(Row("member" + member.player));
            Click(u.btnposup);
            RunUntil(() => Text(Row("member" + member.player), "info").StartsWith("Captain"));

            GameUnion.Msg_c2s_ChangeGold donate = new GameUnion.Msg_c2s_ChangeGold();
            donate.save = true;
            donate.gold = 1500;
            Assert.Equal(1500, member.Request(union, (int)GameUnion.MsgType.eMT_c2s_ChangeGold, donate).BodyToObject<GameUnion.Msg_s2c_ChangeGoldAck>().now_gold);
            RunUntil(() => u.uniongold.text == "1500");

            GameUnion.Msg_c2s_SendMercenary lend = new GameUnion.Msg_c2s_SendMercenary();
            lend.cardId = member.card;
            Assert.Equal(member.card, member.Request(union, (int)GameUnion.MsgType.eMT_c2s_SendMercenary, lend).BodyToObject<GameUnion.Msg_s2c_SendMercenaryAck>().mi.mercenary[0].card.id);
            PopFightPanel fight = PopFightPanel.Open();
            RunUntil(() => fight.unionrobotObj.Count == 1);
            CallUnionrobot hire = (CallUnionrobot)fight.unionrobotObj[0];
            Assert.Equal("Member", hire.fromplayer.text);
            hire.gameObject.SendMessage("OnClick");
            Assert.Equal(member.card, fight.rtid[5]);
            PopFightPanel.Close();

            RunUntil(() => Row("land2") != null);
            Tap(Row("land2"));
            RunUntil(() => u.landinfo.text.StartsWith("land-1"));
            Click(u.btnwar);
            RunUntil(() => Text(Row("land2"), "info").StartsWith("Iron Iron"));
            RunUntil(() => u.uniongold.text == "500");
            Assert.Equal("1", u.landsinfo.text.Split(' ')[0]);

            Assert.Equal("", member.Error(union, (int)GameUnion.MsgType.eMT_c2s_LeaveUnion, null));
            Click(u.btndestroy);
            RunUntil(() => GameUnion.Instance == null && u.nounionpart.activeSelf);
            RunUntil(() => Row("union" + (int)union) == null);
        }
    }
}
