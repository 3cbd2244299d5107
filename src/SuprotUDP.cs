using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

    /// <summary>
    /// Sends to a preset or given endpoint and, after StartReceiving, raises DataReceived on a
    /// background thread for each datagram.
    /// </summary>
    public class MyUdpClient : IDisposable
    {
        public class DataReceivedEventArgs : EventArgs
        {
            public byte[] Data { get; set; }
            public IPEndPoint RemoteEndPoint { get; set; }
        }

        public delegate void DataReceivedEventHandler(object sender, DataReceivedEventArgs e);

        private UdpClient _udpClient;
        private IPEndPoint _remoteEndPoint;
        private Thread _receiveThread;
        private bool _isReceiving;

        public event DataReceivedEventHandler DataReceived;

        // IDisposable implementation
        private bool _disposed = false;

        public MyUdpClient()
        {
            _udpClient = new UdpClient();
            // This sets the OS receive buffer; datagrams that arrive while it is full are dropped.
            _udpClient.Client.ReceiveBufferSize = 8192; // Set a larger receive buffer size
        }

        public void Bind(int localPort)
        {
            // IPAddress.Any takes datagrams on every local interface; bind before StartReceiving
            // so Receive has a local port.
            _udpClient.Client.Bind(new IPEndPoint(IPAddress.Any, localPort));
        }

        public void SetRemoteEndPoint(string ipAddress, int port)
        {
            _remoteEndPoint = new IPEndPoint(IPAddress.Parse(ipAddress), port);
        }

        public void StartReceiving()
        {
            // Keeps a second thread from reading the same socket.
            if (_isReceiving) return;
            _isReceiving = true;
            _receiveThread = new Thread(ReceiveData);
            // A background thread does not keep the process alive on exit.
            _receiveThread.IsBackground = true;
            _receiveThread.Start();
            Console.WriteLine("UDP client started receiving data");
        }

        public void StopReceiving()
        {
            _isReceiving = false;
            if (_receiveThread != null && _receiveThread.IsAlive)
            {
                // The thread sees the cleared flag after its current Poll or handler; the wait is
                // capped at 100 ms, so it may outlive this call, but it takes no more datagrams.
                _receiveThread.Join(100); // Wait for the thread to exit
            }
            Console.WriteLine("UDP client stopped receiving data");
        }

        private void ReceiveData()
        {
            // A thread that outlived StopReceiving leaves once StartReceiving has begun another.
            while (_isReceiving && _receiveThread == Thread.CurrentThread)
            {
                try
                {
                    // Poll returns at least every 100 ms, and the loop's condition is checked again
                    // before a datagram is taken, so one that comes after StopReceiving stays queued.
                    if (!_udpClient.Client.Poll(100 * 1000, SelectMode.SelectRead)
                        || !_isReceiving || _receiveThread != Thread.CurrentThread) continue;

                    // Initialize with Any but it will be overwritten by the Receive method
                    IPEndPoint remoteEP = new IPEndPoint(IPAddress.Any, 0);

                    // This will block until a packet is received
                    byte[] data = _udpClient.Receive(ref remoteEP);

                    // Call the event handler
                    OnDataReceived(new DataReceivedEventArgs { Data = data, RemoteEndPoint = remoteEP });
                }
                catch (SocketException ex)
                {
                    // Closing the socket under a blocked Receive surfaces as Interrupted; the loop
                    // then rechecks the flag.
                    if (ex.SocketErrorCode == SocketError.Interrupted)
                    {
                        Console.WriteLine("UDP receive thread interrupted");
                    }
                    else
                    {
                        Console.WriteLine("Socket exception: " + ex.Message);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error receiving data: " + ex.Message);
                }
            }
        }

        public void Send(byte[] data)
        {
            // Only this missing endpoint reaches the caller; socket errors in the overload below
            // are just logged.
            if (_remoteEndPoint == null)
            {
                throw new InvalidOperationException("Remote end point is not set");
            }
            Send(data, _remoteEndPoint);
        }

        public void Send(byte[] data, IPEndPoint remoteEndPoint)
        {
            try
            {
                _udpClient.Send(data, data.Length, remoteEndPoint);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error sending data: " + ex.Message);
            }
        }

        /// <summary>
        /// Runs on the receive thread, so Windows Forms handlers need Control.Invoke to touch
        /// controls.
        /// </summary>
        protected virtual void OnDataReceived(DataReceivedEventArgs e)
        {
            // Invokes the event safely to avoid race conditions
            DataReceived?.Invoke(this, e);
        }

        /// <summary>
        /// disposing is false when called from the finalizer, which leaves the managed UdpClient
        /// alone.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Dispose managed resources
                    StopReceiving();
                    // Closing after StopReceiving unblocks any pending Receive; the flag is
                    // already false, so the thread exits.
                    if (_udpClient != null)
                    {
                        _udpClient.Close();
                        _udpClient = null;
                    }
                }

                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~MyUdpClient()
        {
            Dispose(false);
        }
    }

    /// <summary>
    /// Listens on every interface at the given port; the RemoteEndPoint in each event is where Send
    /// can reply.
    /// </summary>
    public class MyUdpServer : IDisposable
    {
        public class DataReceivedEventArgs : EventArgs
        {
            public byte[] Data { get; set; }
            public IPEndPoint RemoteEndPoint { get; set; }
        }

        public delegate void DataReceivedEventHandler(object sender, DataReceivedEventArgs e);

        private UdpClient _udpClient;
        private IPEndPoint _localEndPoint;
        private Thread _receiveThread;
        private bool _isRunning;

        public event DataReceivedEventHandler DataReceived;

        // IDisposable implementation
        private bool _disposed = false;

        public MyUdpServer()
        {
        }

        public void Start(int port)
        {
            if (_isRunning) return;

            _localEndPoint = new IPEndPoint(IPAddress.Any, port);
            // Binding here throws SocketException if the port is in use, before _isRunning is set,
            // so a failed Start can be called again.
            _udpClient = new UdpClient(_localEndPoint);
            _udpClient.Client.ReceiveBufferSize = 8192; // Set a larger receive buffer size
            _isRunning = true;
            _receiveThread = new Thread(ReceiveData);
            _receiveThread.IsBackground = true;
            _receiveThread.Start();

            Console.WriteLine($"UDP server started on port {_localEndPoint.Port}");
        }

        public void Stop()
        {
            _isRunning = false;
            if (_udpClient != null)
            {
                // Closing before the join is what unblocks Receive so the thread can see the
                // cleared flag.
                _udpClient.Close();
            }
            if (_receiveThread != null && _receiveThread.IsAlive)
            {
                _receiveThread.Join(100); // Wait for the thread to exit
            }
            Console.WriteLine("UDP server stopped");
        }

        private void ReceiveData()
        {
            // A thread that outlived Stop leaves once Start has begun another.
            while (_isRunning && _receiveThread == Thread.CurrentThread)
            {
                try
                {
                    // Initialize with Any but it will be overwritten by the Receive method
                    IPEndPoint remoteEP = new IPEndPoint(IPAddress.Any, 0);

                    // This will block until a packet is received
                    byte[] data = _udpClient.Receive(ref remoteEP);

                    // Call the event handler
                    OnDataReceived(new DataReceivedEventArgs { Data = data, RemoteEndPoint = remoteEP });
                }
                catch (SocketException ex)
                {
                    if (ex.SocketErrorCode == SocketError.Interrupted)
                    {
                        Console.WriteLine("UDP receive thread interrupted");
                    }
                    else
                    {
                        Console.WriteLine("Socket exception: " + ex.Message);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error receiving data: " + ex.Message);
                }
            }
        }

        public void Send(byte[] data, IPEndPoint remoteEndPoint)
        {
            try
            {
                _udpClient.Send(data, data.Length, remoteEndPoint);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error sending data: " + ex.Message);
            }
        }

        protected virtual void OnDataReceived(DataReceivedEventArgs e)
        {
            // Invokes the event safely to avoid race conditions
            DataReceived?.Invoke(this, e);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Dispose managed resources
                    Stop();
                    // Stop leaves the reference set; it is cleared only here.
                    if (_udpClient != null)
                    {
                        _udpClient.Close();
                        _udpClient = null;
                    }
                }

                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~MyUdpServer()
        {
            Dispose(false);
        }
    }
