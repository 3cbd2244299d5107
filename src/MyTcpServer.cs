using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// Each accepted client is read on its own thread, but only the latest one is kept for SendData.
/// </summary>
public class MyTcpServer
{
    private TcpListener listener;
    private bool isRunning;
    private Thread listenerThread;

    // Client management
    private TcpClient client;
    // Every accepted client still being read, so that StopListening can close them.
    private List<TcpClient> clients = new List<TcpClient>();

    // Events
    public event Action<TcpClient, byte[]> OnDataReceived;
    public event Action<TcpClient> OnClientConnected;
    public event Action<TcpClient> OnClientDisconnected;

    /// <summary>
    /// 启动服务器
    /// </summary>
    /// <param name="ipAddress"></param>
    /// <param name="port"></param>
    public void StartListening(string ipAddress,int port)
    {
        try
        {
            // Parse errors and bind failures, such as a port already in use, are shown in an error
            // dialog instead of thrown.
            listener = new TcpListener(IPAddress.Parse(ipAddress), port);
            listener.Start();
            isRunning = true;

            listenerThread = new Thread(ListenForClients);
            listenerThread.Start();
        }
        catch (Exception ex)
        {
            FormDialog.ShowError (ex.Message);
        }
    }

    /// <summary>
    /// 断开服务器
    /// </summary>
    public void StopListening()
    {
        try
        {
            // The flag is cleared before Stop so that, when the blocked AcceptTcpClient throws,
            // the loop sees it false and exits.
            isRunning = false;
            listener?.Stop();

            // 等待线程结束以避免资源泄露
            listenerThread?.Join();
            // Closing each accepted client ends its blocked Read, so its thread raises
            // OnClientDisconnected and exits.
            lock (clients) clients.ForEach(c => c.Close());
        }
        catch
        {
            // 线程可能从未启动，不做处理
        }

    }

    private void ListenForClients()
    {
        while (isRunning)
        {
            try
            {
                client = listener.AcceptTcpClient();
                // The lambda captures this local, so each thread keeps its own client after the
                // field is overwritten.
                TcpClient acceptedClient = client;
                lock (clients) clients.Add(acceptedClient);
                OnClientConnected?.Invoke(acceptedClient);

                // Process client communication in a separate thread
                Thread clientThread = new Thread(() => HandleClientComm(acceptedClient));
                clientThread.Start();
            }
            catch (SocketException)
            {
                // Listener stopped
            }
        }
    }

    /// <summary>
    /// 处理客户端与服务器的通信
    /// </summary>
    /// <param name="client"></param>
    private void HandleClientComm(TcpClient client)
    {
        byte[] buffer = new byte[65535];

        try
        {
            // Inside the try, as StopListening may close the client before this thread starts.
            NetworkStream stream = client.GetStream();
            int bytesRead;
            // Read returns 0 when the client closes its side; that and any read error both reach
            // the finally block.
            while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) != 0)
            {
                // 发送实时接收到的数据
                byte[] receivedData = new byte[bytesRead];
                Array.Copy(buffer, 0, receivedData, 0, bytesRead);

                OnDataReceived?.Invoke(client, receivedData);

            }
        }
        catch (Exception )
        {
        }
        finally
        {
            // Raised before Close so handlers can still query the client.
            OnClientDisconnected?.Invoke(client);
            client.Close();
            lock (clients) clients.Remove(client);
        }
    }

    /// <summary>
    /// 数据广播
    /// </summary>
    /// <param name="data"></param>
    public void SendData(byte[] data)
    {
        try
        {
            NetworkStream stream = client.GetStream();
            stream.Write(data, 0, data.Length);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error sending data: {ex.Message}");
        }
    }
}
