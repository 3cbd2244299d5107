using System;
using System.Net.Sockets;
using System.IO.Ports;
using System.Threading;

public class MyTcpClient
{
    private TcpClient client;
    private NetworkStream stream;
    private Thread receiveThread;
    private bool isConnected;

    public event Action<byte[]> OnDataReceived; // 接收到数据时的事件
    public event Action OnConnected;           // 连接成功时的事件
    public event Action OnDisconnected;        // 连接断开时的事件

    public TcpClient TcpClient
    {
        get { return client; }
    }

    /// <summary>
    ///  TCP客户端侦听连接
    /// </summary>
    /// <param name="ipAddress"></param>
    /// <param name="port"></param>
    public void Connect(string ipAddress,int port)
    {
            // The constructor connects synchronously, so this blocks the caller and throws if the
            // host refuses or cannot be reached.
            client = new TcpClient(ipAddress, port);
            stream = client.GetStream();


            // Set before the thread starts, because the receive loop exits at once while the flag
            // is false.
            isConnected = true;

            receiveThread = new Thread(ReceiveData);
            receiveThread.Start();
            OnConnected?.Invoke();
            Console.WriteLine("Connected to server.");
    }

    /// <summary>
    /// 断开连接
    /// </summary>
    public void Disconnect()
    {
        isConnected = false;
        stream?.Close();
        client?.Close();
        OnDisconnected?.Invoke();
        Console.WriteLine("Disconnected from server.");
    }

    /// <summary>
    /// Runs on its own thread, so OnDataReceived handlers are called off the UI thread.
    /// </summary>
    private void ReceiveData()
    {
        byte[] buffer = new byte[65535];
        // Kept, so that a later Connect's stream is neither read nor closed by this thread.
        NetworkStream stream = this.stream;
        try
        {
            int bytesRead;
            // Read blocks until data arrives; a return of 0 means the server closed the connection
            // and ends the loop.
            while (isConnected && (bytesRead = stream.Read(buffer, 0, buffer.Length))>0)
            {
                // 捕获实际接收的数据
                byte[] receivedData = new byte[bytesRead];
                // Handlers get a fresh array of exactly bytesRead bytes, since the next Read
                // overwrites the shared buffer.
                Array.Copy(buffer,0, receivedData, 0, bytesRead);

                // 触发数据接收事件
                OnDataReceived?.Invoke(receivedData);
            }
        }
        catch (Exception)
        {
            // A read error, or a local Disconnect closing the stream under the blocked Read.
        }
        // A local Disconnect has already cleared the flag and raised OnDisconnected.
        if (isConnected && stream == this.stream)
        {
            Console.WriteLine("Disconnected unexpectedly.");
            Disconnect();
        }
    }
    /// <summary>
    /// 发送数据
    /// </summary>
    /// <param name="data"></param>
    public void SendData(byte[] data)
    {
        if (isConnected && stream != null)
        {
            try
            {
                stream.Write(data, 0, data.Length);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error sending data: {ex.Message}");
            }
        }
        else
        {
            Console.WriteLine("Not connected to the server.");
        }
    }
}
