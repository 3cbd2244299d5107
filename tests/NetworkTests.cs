/*
 * Exercises the TCP and UDP client and server classes over loopback. Events are collected in
 * blocking queues, so each assertion waits up to Wait milliseconds for data raised on receive
 * threads. Each test uses its own fixed ports, so a socket one test leaves open cannot disturb
 * another. Finally blocks and using statements close the clients and servers even when an
 * assertion fails.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

// A dialog is pressed as the newest open form, so no two tests may show one at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class NetworkTests
{
    /// <summary>
    /// Milliseconds that each queue wait and each StopListening call may take before the test
    /// fails.
    /// </summary>
    const int Wait = 5000;

    static byte[] Take(BlockingCollection<byte[]> queue)
    {
        byte[] data;
        // Returns the next payload in arrival order, so a test must take the payloads in the order
        // they were sent.
        Assert.True(queue.TryTake(out data, Wait), "nothing arrived in time");
        return data;
    }

    static void Stop(MyTcpServer server)
    {
        // StopListening runs on a pool thread, so a call that never returns fails the test after
        // Wait instead of hanging the whole run.
        Assert.True(Task.Run(() => server.StopListening()).Wait(Wait), "StopListening did not return");
    }

    [Fact]
    public void TcpClientAndServerExchangeDisconnectAndConnectAgain()
    {
        var server = new MyTcpServer();
        var connected = new BlockingCollection<TcpClient>();
        var disconnected = new BlockingCollection<TcpClient>();
        var atServer = new BlockingCollection<byte[]>();
        var atClient = new BlockingCollection<byte[]>();
        int receiveThread = 0;
        server.OnClientConnected += c => connected.Add(c);
        server.OnClientDisconnected += c => disconnected.Add(c);
        server.OnDataReceived += (c, d) => atServer.Add(d);
        server.StartListening("127.0.0.1", 47011);
        var client = new MyTcpClient();
        // Records the thread that raised the event, so the test can check that receive callbacks
        // do not run on the test thread.
        client.OnDataReceived += d => { receiveThread = Thread.CurrentThread.ManagedThreadId; atClient.Add(d); };
        try
        {
            // Two rounds show that the same client and server can connect again after a clean
            // disconnect; the round number in the reply tells the two server sends apart.
            for (int round = 0; round < 2; round++)
            {
                client.Connect("127.0.0.1", 47011);
                Assert.True(client.TcpClient.Connected);
                Assert.True(connected.TryTake(out _, Wait));
                client.SendData(new byte[] { 1, 2, 3 });
                Assert.Equal(new byte[] { 1, 2, 3 }, Take(atServer));
                server.SendData(new byte[] { 9, (byte)round });
                Assert.Equal(new byte[] { 9, (byte)round }, Take(atClient));
                Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, receiveThread);
                client.Disconnect();
                Assert.True(disconnected.TryTake(out _, Wait));
            }
            // This last connection is left open, so stopping the server must itself raise
            // OnClientDisconnected for it.
            client.Connect("127.0.0.1", 47011);
            Assert.True(connected.TryTake(out _, Wait));
            Stop(server);
            Assert.True(disconnected.TryTake(out _, Wait), "StopListening left a client connected");
        }
        finally
        {
            client.Disconnect();
            Stop(server);
        }
        // Once stopped, the port must refuse new connections, which shows the listening socket was
        // closed.
        using (var probe = new TcpClient())
            Assert.ThrowsAny<SocketException>(() => probe.Connect("127.0.0.1", 47011));
    }

    [Fact]
    public void TcpClientReportsEachDisconnectOnce()
    {
        var listener = new TcpListener(IPAddress.Loopback, 47014);
        listener.Start();
        var client = new MyTcpClient();
        int count = 0;
        var disconnected = new SemaphoreSlim(0);
        client.OnDisconnected += () => { Interlocked.Increment(ref count); disconnected.Release(); };
        try
        {
            client.Connect("127.0.0.1", 47014);
            // The peer accepts and closes at once, so the client must notice the close with no
            // call of its own and report it.
            listener.AcceptTcpClient().Close();
            Assert.True(disconnected.Wait(Wait), "the peer's close was not reported");
            // This time the client ends the connection itself; with the peer close above, exactly
            // two reports are expected.
            client.Connect("127.0.0.1", 47014);
            using (TcpClient peer = listener.AcceptTcpClient())
            {
                client.Disconnect();
                // A second report would come from the receive thread once the Read is unblocked.
                Thread.Sleep(300);
            }
            Assert.Equal(2, count);
        }
        finally
        {
            listener.Stop();
        }
    }

    [Fact]
    public void TcpClientSendWhileNotConnectedOnlyPrints()
    {
        // Console output is captured and then restored in finally, so the redirect cannot leak
        // into later tests.
        var output = new StringWriter();
        TextWriter old = Console.Out;
        Console.SetOut(output);
        try
        {
            // A fresh client has never connected, so SendData is expected to write a message
            // rather than throw.
            new MyTcpClient().SendData(new byte[] { 1 });
        }
        finally
        {
            Console.SetOut(old);
        }
        Assert.Contains("Not connected to the server.", output.ToString());
    }

    [Fact]
    public void TcpServerRepliesToTheLatestClientOnly()
    {
        var server = new MyTcpServer();
        var connected = new BlockingCollection<TcpClient>();
        server.OnClientConnected += c => connected.Add(c);
        server.StartListening("127.0.0.1", 47012);
        var first = new MyTcpClient();
        var second = new MyTcpClient();
        var atFirst = new BlockingCollection<byte[]>();
        var atSecond = new BlockingCollection<byte[]>();
        first.OnDataReceived += d => atFirst.Add(d);
        second.OnDataReceived += d => atSecond.Add(d);
        try
        {
            first.Connect("127.0.0.1", 47012);
            Assert.True(connected.TryTake(out _, Wait));
            second.Connect("127.0.0.1", 47012);
            Assert.True(connected.TryTake(out _, Wait));
            // The server sends only to the client that connected last, so the first client must
            // see nothing within 300 ms.
            server.SendData(new byte[] { 7 });
            Assert.Equal(new byte[] { 7 }, Take(atSecond));
            Assert.False(atFirst.TryTake(out _, 300));
        }
        finally
        {
            first.Disconnect();
            second.Disconnect();
            Stop(server);
        }
    }

    [Fact]
    public void TcpServerShowsABadAddressOrABusyPortAsAnError()
    {
        var busy = new TcpListener(IPAddress.Loopback, 47013);
        busy.Start();
        try
        {
            // The first address cannot be parsed and the second points at the port held by busy,
            // so both attempts must fail with an error dialog, which PressLater closes.
            foreach (string address in new[] { "not an address", "127.0.0.1" })
            {
                var server = new MyTcpServer();
                DialogTests.PressLater(DialogResult.OK);
                server.StartListening(address, 47013);
                Assert.Equal("错误", DialogTests.Caption);
                // Stopping a server that never got to listen must still return.
                Stop(server);
            }
        }
        finally
        {
            busy.Stop();
        }
    }

    [Fact]
    public void UdpClientAndServerExchangeWithTheirSenders()
    {
        var atServer = new BlockingCollection<MyUdpServer.DataReceivedEventArgs>();
        var atClient = new BlockingCollection<MyUdpClient.DataReceivedEventArgs>();
        using (var server = new MyUdpServer())
        using (var client = new MyUdpClient())
        {
            // The server echoes each datagram to its sender, so the client should get back what it
            // sent, coming from the server's port.
            server.DataReceived += (s, e) => { atServer.Add(e); server.Send(e.Data, e.RemoteEndPoint); };
            client.DataReceived += (s, e) => atClient.Add(e);
            server.Start(47021);
            client.Bind(47022);
            client.SetRemoteEndPoint("127.0.0.1", 47021);
            client.StartReceiving();

            client.Send(new byte[] { 1, 2 });
            // This send names its destination instead of using the stored remote end point; the
            // loop below expects both datagrams in send order.
            client.Send(new byte[] { 3 }, new IPEndPoint(IPAddress.Loopback, 47021));
            foreach (byte[] sent in new[] { new byte[] { 1, 2 }, new byte[] { 3 } })
            {
                MyUdpServer.DataReceivedEventArgs request;
                Assert.True(atServer.TryTake(out request, Wait));
                Assert.Equal(sent, request.Data);
                // The server sees the port the client bound, which shows that Bind set the
                // client's local port.
                Assert.Equal(47022, request.RemoteEndPoint.Port);
                MyUdpClient.DataReceivedEventArgs reply;
                Assert.True(atClient.TryTake(out reply, Wait));
                Assert.Equal(sent, reply.Data);
                Assert.Equal(47021, reply.RemoteEndPoint.Port);
            }
            client.StopReceiving();
            // A thread left blocked in Receive would still raise the reply to this.
            client.Send(new byte[] { 4 });
            Assert.False(atClient.TryTake(out _, 300), "a datagram was raised after StopReceiving");
            // Receiving again picks up the reply that stayed queued in the socket while receiving
            // was stopped.
            client.StartReceiving();
            MyUdpClient.DataReceivedEventArgs late;
            Assert.True(atClient.TryTake(out late, Wait));
            Assert.Equal(new byte[] { 4 }, late.Data);
        }
    }

    [Fact]
    public void UdpServerStopsAndStartsAgain()
    {
        var received = new BlockingCollection<byte[]>();
        using (var server = new MyUdpServer())
        using (var sender = new UdpClient())
        {
            server.DataReceived += (s, e) => received.Add(e.Data);
            server.Start(47023);
            // Starting again on the same port checks that Stop leaves the server able to bind and
            // receive there.
            server.Stop();
            server.Start(47023);
            sender.Send(new byte[] { 5 }, 1, new IPEndPoint(IPAddress.Loopback, 47023));
            Assert.Equal(new byte[] { 5 }, Take(received));
        }
    }

    [Fact]
    public void UdpClientSendWithNoRemoteEndPointThrows()
    {
        // Without SetRemoteEndPoint the one-argument Send has no destination, so it must throw
        // InvalidOperationException.
        using (var client = new MyUdpClient())
            Assert.Throws<InvalidOperationException>(() => client.Send(new byte[] { 1 }));
    }
}
