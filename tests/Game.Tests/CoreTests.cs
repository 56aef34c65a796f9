/*
 * Tests the layers under the screens without the ClientTest base. It covers Client's framing over
 * a real loopback socket, ObjectManager's factory of objects by class-type number, and
 * NetObject.SendMessage's dispatch of a reply to every MonoBehaviour with a method of that name.
 * It also covers MessageCenter's handler list while a message is being posted, and Util's text
 * round trips. Client.Update both reads the socket and delivers messages, so the socket test calls
 * it by hand after each send. Tests that create game objects reset EngineLoop before and after, so
 * they neither see nor leave objects for the rest of the collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The network and object core the jobs rest on: the frame codec, the class-type table, the
/// dispatch of replies by handler name and the text the client saves.
/// </summary>
[Collection("EngineLoop")]
public class CoreTests
{
    /// <summary>
    /// Records the connect result, which stays null until Client reports one, and every delivered
    /// message in order.
    /// </summary>
    class Callback : IClientCallback
    {
        public bool? connected;
        public List<Msg> received = new List<Msg>();

        public void NotifyConnectionResult(bool result, string why)
        {
            connected = result;
        }

        public void ProcessNetMessage(Msg msg)
        {
            received.Add(msg);
        }
    }

    /// <summary>
    /// The four handler classes here all name their method OnCoreAck and differ only in parameters,
    /// so the dispatch test can see which signatures get called.
    /// </summary>
    class Receiver : MonoBehaviour
    {
        public List<Msg> got = new List<Msg>();

        void OnCoreAck(Msg msg)
        {
            got.Add(msg);
        }
    }

    class NoArgReceiver : MonoBehaviour
    {
        public int calls;

        void OnCoreAck()
        {
            calls++;
        }
    }

    class WrongArgReceiver : MonoBehaviour
    {
        public int calls;

        void OnCoreAck(GamePlayer player)
        {
            calls++;
        }
    }

    class Thrower : MonoBehaviour
    {
        void OnCoreAck(Msg msg)
        {
            throw new InvalidOperationException("broken panel");
        }
    }

    /// <summary>
    /// All parts go out in one Send, so a single read can hold the end of one frame, a whole frame
    /// and the start of the next. The 50 ms sleep gives the bytes time to arrive before the next
    /// client.Update.
    /// </summary>
    static void Send(Socket peer, params byte[][] parts)
    {
        MemoryStream ms = new MemoryStream();
        foreach (byte[] p in parts)
            ms.Write(p, 0, p.Length);
        peer.Send(ms.ToArray());
        Thread.Sleep(50);
    }

    /// <summary>
    /// Copies the bytes from index from up to, but not including, to: Slice(third, 0, 3) is the
    /// first three bytes.
    /// </summary>
    static byte[] Slice(byte[] b, int from, int to)
    {
        return new ArraySegment<byte>(b, from, to - from).ToArray();
    }

    [Fact]
    public void FramesAreDeliveredWholeAndInOrderThenACloseThrowsOnce()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Client client = new Client();
        Callback callback = new Callback();
        client.callback = callback;
        try
        {
            client.BeginConnect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            using (Socket peer = listener.AcceptSocket())
            {
                // Update is polled up to 300 times, 10 ms apart (about three seconds), until it
                // reports the connection.
                for (int i = 0; i < 300 && callback.connected == null; i++)
                {
                    Thread.Sleep(10);
                    client.Update();
                }
                Assert.True(callback.connected);

                // Larger than the client's first read buffer, so it also has to grow.
                Msg bigMsg = new Msg(7, 3, new string('x', 100 * 1024));
                Msg secondMsg = new Msg(8, 4, "第二");
                byte[] big = bigMsg.Encode();
                byte[] second = secondMsg.Encode();
                byte[] third = new Msg(9, 5, null).Encode();
                // Only 70 KiB of the frame with the 100 KiB body is sent, so Update must deliver
                // nothing from the partial frame.
                Send(peer, Slice(big, 0, 70 * 1024));
                client.Update();
                Assert.Empty(callback.received);
                // The rest of the big frame, the whole second frame and three bytes of the third
                // arrive in one write. Exactly the two complete frames are delivered, IDs 7 then
                // 8, with bodies and type unchanged, the non-ASCII body included.
                Send(peer, Slice(big, 70 * 1024, big.Length), second, Slice(third, 0, 3));
                client.Update();
                Assert.Equal(new long[] { 7, 8 }, callback.received.ConvertAll(m => m.ID));
                Assert.Equal(bigMsg.Body, callback.received[0].Body);
                Assert.Equal(secondMsg.Body, callback.received[1].Body);
                Assert.Equal(4, callback.received[1].Type);
                // The third frame's remaining bytes are sent and the peer closes the socket.
                Send(peer, Slice(third, 3, third.Length));
                peer.Shutdown(SocketShutdown.Both);
            }
            Thread.Sleep(50);
            // The next Update throws IOException for the closed socket, but only after delivering
            // the completed third frame (type 5). A further Update neither throws again nor
            // delivers anything.
            Assert.Throws<IOException>(() => client.Update());
            Assert.Equal(3, callback.received.Count);
            Assert.Equal(5, callback.received[2].Type);
            client.Update();
            Assert.Equal(3, callback.received.Count);
        }
        finally
        {
            client.Disconnect();
            listener.Stop();
        }
    }

    [Fact]
    public void EachClassTypeNumberCreatesItsClassWithAFreshLocalId()
    {
        EngineLoop.Reset();
        try
        {
            // All but 1 (GamePlayer reads the loaded tables; the start tests load it) and 2 (GameWorld is built by new).
            int[] types = { 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 29, 30, 36, 46, 47, 49, 52, 53, 55, 60, 61 };
            HashSet<long> ids = new HashSet<long>();
            foreach (int n in types)
            {
                // Each number must give an object that reports the same class type and a negative
                // ID not given before in this run. The object must be registered so that Find
                // returns the same object. 0 is not a class type and throws ArgumentException.
                IObject obj = ObjectManager.CreateGameObject(n);
                Assert.Equal(n, obj.GetClassType());
                Assert.True(obj.GetID() < 0);
                Assert.True(ids.Add(obj.GetID()));
                Assert.Same(obj, ObjectManager.Find<IObject>(obj.GetID()));
            }
            Assert.Throws<ArgumentException>(() => ObjectManager.CreateGameObject(0));
        }
        finally
        {
            EngineLoop.Reset();
        }
    }

    [Fact]
    public void RepliesReachEveryMatchingHandlerByNameEvenOnHiddenPanels()
    {
        EngineLoop.Reset();
        try
        {
            // An active object whose handler throws sits beside an inactive one that holds the
            // three other handlers.
            new GameObject("broken").AddComponent<Thrower>();
            GameObject hidden = new GameObject("hidden");
            Receiver receiver = hidden.AddComponent<Receiver>();
            NoArgReceiver noArg = hidden.AddComponent<NoArgReceiver>();
            WrongArgReceiver wrongArg = hidden.AddComponent<WrongArgReceiver>();
            hidden.SetActive(false);
            Msg msg = new Msg(1, 2, null);
            // The send returns normally despite the thrower. On the inactive object, the handler
            // taking a Msg receives that Msg, the one without parameters is called once, and the
            // one whose parameter is a GamePlayer is not called.
            new NetObject().SendMessage("OnCoreAck", msg);
            Assert.Equal(new[] { msg }, receiver.got);
            Assert.Equal(1, noArg.calls);
            Assert.Equal(0, wrongArg.calls);
        }
        finally
        {
            EngineLoop.Reset();
        }
    }

    [Fact]
    public void HandlerThatRemovesItselfWhilePostedLeavesTheNextOneCalled()
    {
        int calls = 0;
        MessageCenter.MessageDelegate once = null;
        MessageCenter.MessageDelegate each = () => calls++;
        // once removes itself from the list while PostMessage is running; each, which was added
        // after it, must still be called exactly once.
        once = () => MessageCenter.RemoveMessage(EMessage.Apple_Login, once);
        MessageCenter.AddMessage(EMessage.Apple_Login, once);
        MessageCenter.AddMessage(EMessage.Apple_Login, each);
        try
        {
            MessageCenter.PostMessage(EMessage.Apple_Login);
            Assert.Equal(1, calls);
        }
        finally
        {
            // Both handlers are removed in finally, so a failed assert leaves no handler on
            // Apple_Login for other tests.
            MessageCenter.RemoveMessage(EMessage.Apple_Login, once);
            MessageCenter.RemoveMessage(EMessage.Apple_Login, each);
        }
    }

    [Fact]
    public void SavedTextComesBackWholeWithItsChineseCharacters()
    {
        // config_name.json is read from the data folder five levels above the build output. Both
        // Compress/Decompress and Encode/Decode must return it unchanged, Chinese characters
        // included.
        string text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "../../../../../data/config_name.json"));
        Assert.Equal(text, Util.Decompress(Util.Compress(text)));
        Assert.Equal(text, Util.Decode(Util.Encode(text)));
    }
}
