/*
 * Runs the client side of the TCP link. BeginConnect opens a socket off the main thread, and the
 * connect outcome is held under a lock until Update hands it to the callback. Update runs each
 * frame: it reads whatever is available into a growing buffer, cuts complete Msg frames from it
 * and passes them on in arrival order. SendMessage writes whole frames synchronously. A generation
 * counter, advanced by every Disconnect, lets late results from an abandoned connect be dropped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;

/// <summary>
/// The connection to the game server: one TCP socket carrying Msg frames. Connecting is
/// asynchronous; its result and every received message reach the callback from Update, on the
/// main thread. A lost connection makes Update throw IOException once.
/// </summary>
public class Client
{
    public enum NetClassType
    {
        eNC_World = ClassType.GameWorld,
    }

    /// <summary>
    /// Set by the most recently constructed Client; other code sends through this.
    /// </summary>
    public static Client Instance;
    public IClientCallback callback;

    Socket _socket;
    bool _connected;
    bool _broken;
    /// <summary>
    /// Advanced by each Disconnect; SetResult ignores a connect result that carries an older value.
    /// </summary>
    int _generation;
    bool _hasResult;
    bool _result;
    string _why;
    /// <summary>
    /// Holds received bytes not yet decoded, of which the first _count are valid; it starts at 64
    /// KiB and doubles whenever it is full.
    /// </summary>
    byte[] _buffer = new byte[64 * 1024];
    Queue<Msg> _received = new Queue<Msg>();
    int _count;

    public Client()
    {
        Instance = this;
    }

    public void BeginConnect(string ip, int port)
    {
        // Dropping any previous socket first also advances the generation, so an earlier connect
        // that is still pending can no longer report.
        Disconnect();
        string host;
        AddressFamily family;
        BundleIPv6.instance.GetIPType(ip, port.ToString(), out host, out family);
        Socket socket = new Socket(family, SocketType.Stream, ProtocolType.Tcp);
        int generation;
        // The socket and generation are captured together under the same lock that SetResult takes
        // on the connect thread.
        lock (this)
        {
            _socket = socket;
            generation = _generation;
        }
        try
        {
            // The callback runs on a thread-pool thread, so it only records the result; the
            // IClientCallback is told later, from Update.
            socket.BeginConnect(host, port, ar => OnConnected(socket, generation, ar), null);
        }
        catch (Exception e)
        {
            // A synchronous failure is reported the same way, through Update, rather than thrown
            // to the caller.
            SetResult(generation, false, e.Message);
        }
    }

    void OnConnected(Socket socket, int generation, IAsyncResult ar)
    {
        try
        {
            socket.EndConnect(ar);
            SetResult(generation, true, null);
        }
        catch (Exception e)
        {
            SetResult(generation, false, e.Message);
        }
    }

    void SetResult(int generation, bool result, string why)
    {
        lock (this)
        {
            if (generation != _generation)
                return;
            _hasResult = true;
            _result = result;
            _why = why;
        }
    }

    public void SendMessage(long objectId, int msgType, object body)
    {
        // Messages sent before Update has seen a successful connect, or after the link broke, are
        // dropped silently.
        if (!_connected || _broken)
            return;
        byte[] frame = new Msg(objectId, msgType, body).Encode();
        try
        {
            int sent = 0;
            // Send may write fewer bytes than asked, so the loop resumes from the offset until the
            // whole frame is out.
            while (sent < frame.Length)
                sent += _socket.Send(frame, sent, frame.Length - sent, SocketFlags.None);
        }
        catch (Exception e)
        {
            // Socket errors only mark the link broken; the next Update then disconnects and
            // throws.
            if (!(e is SocketException || e is ObjectDisposedException))
                throw;
            _broken = true;
        }
    }

    public void Update()
    {
        bool hasResult, result;
        string why;
        // The result is read and cleared under the lock, so it is delivered exactly once.
        lock (this)
        {
            hasResult = _hasResult;
            result = _result;
            why = _why;
            _hasResult = false;
        }
        if (hasResult)
        {
            if (result)
                _connected = true;
            else
                Disconnect();
            // On failure the state is reset before the callback runs, so the callback may start a
            // new BeginConnect.
            callback.NotifyConnectionResult(result, why);
        }
        if (!_connected)
            return;

        try
        {
            // Poll with a zero timeout never blocks; reading stops as soon as nothing more is
            // pending.
            while (!_broken && _socket.Poll(0, SelectMode.SelectRead))
            {
                // Example: with 65536 bytes buffered and more still pending, the buffer grows to
                // 131072 before the next Receive.
                if (_count == _buffer.Length)
                    Array.Resize(ref _buffer, _buffer.Length * 2);
                int n = _socket.Receive(_buffer, _count, _buffer.Length - _count, SocketFlags.None);
                // A zero-byte read means the peer closed; the bytes already received are still
                // decoded and delivered before the throw further down.
                if (n == 0)
                    _broken = true;
                _count += n;
            }
            int offset = 0;
            Msg msg;
            // Frames are decoded until Decode returns null; everything before offset counts as
            // consumed.
            while ((msg = Msg.Decode(_buffer, ref offset, _count)) != null)
                _received.Enqueue(msg);
            // Leftover bytes of a partial frame move to the start of the buffer; for example, 100
            // bytes buffered with 80 decoded leaves 20 at index 0 and _count at 20.
            Buffer.BlockCopy(_buffer, offset, _buffer, 0, _count - offset);
            _count -= offset;
        }
        catch (Exception e)
        {
            // Other exceptions pass through unchanged; network ones disconnect and surface as
            // IOException.
            if (!(e is IOException || e is SocketException || e is ObjectDisposedException))
                throw;
            Disconnect();
            throw e as IOException ?? new IOException(e.Message, e);
        }

        // Delivery happens outside the try, so an exception thrown by a handler is not turned into
        // a disconnect.
        while (_received.Count > 0)
            callback.ProcessNetMessage(_received.Dequeue());
        // The broken check comes after delivery, so messages that arrived just before the close
        // are still processed.
        if (_broken)
        {
            Disconnect();
            throw new IOException("connection lost");
        }
    }

    public void Disconnect()
    {
        Socket socket;
        lock (this)
        {
            // Advancing the generation invalidates any connect still in flight, and clearing
            // _hasResult drops a result that is already queued.
            _generation++;
            _hasResult = false;
            socket = _socket;
            _socket = null;
        }
        _connected = false;
        _broken = false;
        _count = 0;
        _received.Clear();
        // Close runs outside the lock; a pending connect then fails in EndConnect, and its result
        // is discarded by generation.
        if (socket != null)
            socket.Close();
    }
}
