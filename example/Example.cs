/*
 * Builds a window whose list shows every payload received by a local TCP server, a UDP server and
 * a client of each, while each server echoes what it gets back to its sender. The first argument
 * is the port both servers share, and the rest are hex strings sent once the window is shown. The
 * servers listen before the form runs, the TCP client connects only in Shown, and closing the form
 * stops the clients before the servers.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;

/// <summary>
/// Example.exe PORT HEX...: echoes each HEX argument through a TCP and a UDP server on 127.0.0.1
/// and lists what every server and client receives.
/// </summary>
static class Example
{
    [STAThread]
    static void Main(string[] args)
    {
        // A missing or non-integer first argument throws here, before any window appears.
        int port = int.Parse(args[0]);
        Form form = new Form { Text = "Example", Width = 640, Height = 320 };
        ExListView list = new ExListView { Dock = DockStyle.Fill, View = View.Details };
        list.Columns.Add("Received by", 120);
        list.Columns.Add("Hex", 260);
        list.Columns.Add("Text", 200);
        form.Controls.Add(list);
        // Every event comes on a receive thread, so rows are added through Control.Invoke.
        Action<string, byte[]> show = (who, data) => form.Invoke(new Action(() => list.Items.Add(new ListViewItem(
            new[] { who, StringEx.BytesToString(data, true, " "), Encoding.Default.GetString(data) }))));

        MyTcpServer tcpServer = new MyTcpServer();
        tcpServer.OnDataReceived += (c, data) => { show("TCP server", data); tcpServer.SendData(data); };
        tcpServer.StartListening("127.0.0.1", port);
        MyUdpServer udpServer = new MyUdpServer();
        udpServer.DataReceived += (s, e) => { show("UDP server", e.Data); udpServer.Send(e.Data, e.RemoteEndPoint); };
        udpServer.Start(port);

        MyTcpClient tcpClient = new MyTcpClient();
        tcpClient.OnDataReceived += data => show("TCP client", data);
        MyUdpClient udpClient = new MyUdpClient();
        udpClient.DataReceived += (s, e) => show("UDP client", e.Data);
        // Port 0 leaves the choice of the client's local port to the system, and the UDP server
        // replies to whichever port it sees.
        udpClient.Bind(0);
        udpClient.SetRemoteEndPoint("127.0.0.1", port);
        udpClient.StartReceiving();

        form.Shown += (s, e) =>
        {
            try
            {
                tcpClient.Connect("127.0.0.1", port);
            }
            catch (Exception ex)
            {
                FormDialog.ShowError(ex.Message);
            }
            // Invalid hex is reported and skipped; each valid string goes to both servers, and
            // their echoes come back as more rows.
            foreach (string hex in args.Skip(1))
            {
                if (!StringEx.IsHexString(hex))
                {
                    FormDialog.ShowWarning("Not hex: " + hex);
                    continue;
                }
                byte[] data = StringEx.strToToHexByte(hex);
                tcpClient.SendData(data);
                udpClient.Send(data);
            }
        };
        form.FormClosing += (s, e) =>
        {
            tcpClient.Disconnect();
            udpClient.Dispose();
            tcpServer.StopListening();
            udpServer.Dispose();
        };
        Application.Run(form);
    }
}
