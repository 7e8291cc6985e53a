/*
 * Runs this program's UDP session with a single server and shows it in a Windows Forms window.
 * btnConnect_Click creates the socket, sends a LogIn packet and starts a receive loop. In that
 * loop, ReceiveData parses each datagram from the server into a Packet and dispatches it by
 * DataIdentifier: it updates the player lists, the chat log and the buttons, and forwards
 * aircraft, weather, time and control data to MainDialog. KeepAlive is repeated housekeeping: it
 * detects a silent server, resends packets in sendQueue until a matching Confirmation removes
 * them, expires silent players and requests weather. The lists are touched both by the socket
 * callback thread and by callers of the public methods; only sendQueue is guarded by a lock.
 * Nothing is sent by SendString until a LogInConfirm has set connected.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AiTrackerX.Helpers;

namespace AiTrackerX.Network
{
    /// <summary>
    /// The client class provides all routines for network sessions.
    /// </summary>
    public class Client : Form
    {
        /// <summary>
        /// Size of every receive buffer; each BeginReceiveFrom below is given exactly this many
        /// bytes to fill.
        /// </summary>
        static int bufferSize = 1024;

        /// <summary>
        /// Receive buffer. A new array is assigned before each BeginReceiveFrom, so each receive
        /// writes into its own array.
        /// </summary>
        private byte[] dataStream = new byte[bufferSize];

        /// <summary>
        /// Holds incomming messages.
        /// </summary>
        public List<Packet> messageQueue = new List<Packet>();

        /// <summary>
        /// Holds the player data receivewd from the server.
        /// </summary>
        public List<CommSet> playerQueue = new List<CommSet>();

        /// <summary>
        /// Holds the player data receivewd from the server until
        /// initialization has taken place.
        /// </summary>
        public List<CommSet> createQueue = new List<CommSet>();

        /// <summary>
        /// List of players who want to share control
        /// </summary>
        public List<int> sharerList = new List<int>();

        /// <summary>
        /// Messages waiting to be send and to wait for confirmation from other party
        /// </summary>
        public List<Packet> sendQueue = new List<Packet>();

        /// <summary>
        /// Parallel messages if network traffic allows
        /// </summary>
        int sendQueueSize = 100;

        /// <summary>
        /// The UDP socket is created by btnConnect_Click and is null until the first connect. Both
        /// send paths and the receive loop use it.
        /// </summary>
        private Socket clientSocket;
        /// <summary>
        /// Set by btnExit_Click and both closing handlers. ReceiveData checks it first and returns
        /// without posting another receive, which ends the loop.
        /// </summary>
        private bool StopListening = false;
        
        /// <summary>
        /// Your name.
        /// </summary>
        private string name;
        
        /// <summary>
        /// Your unique id on the server.
        /// </summary>
        private int id;
        
        /// <summary>
        /// The server end point.
        /// </summary>
        private EndPoint epServer;

        /// <summary>
        /// Just a unique value to mark each message if the server needs
        /// confirmation.
        /// </summary>
        private long msgid = 0;

        /// <summary>
        /// Allows invokes from separate threads.
        /// </summary>
        DisplayMessageDelegate displayMessageDelegate;

        /// <summary>
        /// Signature of DisplayMessage, so it can be passed to Invoke from the socket callback
        /// thread.
        /// </summary>
        delegate void DisplayMessageDelegate(string message);

        /// <summary>
        /// Holds a reference for all clients for timeout identification.
        /// </summary>
        public List<ClientData> clientList;

        /// <summary>
        /// Last time some data was received.
        /// </summary>
        DateTime lastPing;

        /// <summary>
        /// Last time we requested new weather.
        /// </summary>
        DateTime lastMetar;
        
        /// <summary>
        /// Connection status.
        /// </summary>
        private bool connected = false;

        /// <summary>
        /// Shared settings object supplying the player name, server address, UDP port, weather sync
        /// options and the ATC sharing flag.
        /// </summary>
        Definitions profile = Definitions.Instance;

        /// <summary>
        /// Owns contextMenuStrip1, which is created with it; disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Chat log. DisplayMessage puts the newest line on top, and the KeyDown handler keeps it
        /// from being edited.
        /// </summary>
        private System.Windows.Forms.RichTextBox rtxtConversation;
        private System.Windows.Forms.TextBox txtMessage;
        private System.Windows.Forms.Button btnSend;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Button buttonConnect;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.Button buttonChangeModels;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button buttonRequestTimeWeather;
        /// <summary>
        /// Holds one "id name" string per remote player, kept by AddEntryToClientView and
        /// RemoveEntryFromClientView.
        /// </summary>
        private System.Windows.Forms.ListBox listBox1;
        /// <summary>
        /// Its Text also serves as the share state: bAircraftShare_Click compares it with "Request
        /// Aircraft Sharing" to choose between requesting and ending a share.
        /// </summary>
        private System.Windows.Forms.Button bAircraftShare;
        private System.Windows.Forms.Button bMyControls;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        /// <summary>
        /// Mirrors profile.SendATC; it is set from the profile in the constructor and written back
        /// on every change.
        /// </summary>
        private System.Windows.Forms.CheckBox cbShareATC;

        /// <summary>
        /// Puts the window into the disconnected state, with only Connect usable and local control
        /// switched off through MainDialog, and wires the conversation box handlers.
        /// </summary>
        public Client()
        {
            InitializeComponent();
            MaximizeBox = false;
            // lastMetar is the next due time for a weather request. Starting it at now means that,
            // with SyncWeather on, the first KeepAlive after connecting requests weather at once.
            lastMetar = DateTime.Now;

            this.Text = "AiTracker X - Client (" + profile.PlayerName + ")";
            bAircraftShare.Text = "Request Aircraft Sharing";
            bAircraftShare.Enabled = false;
            btnSend.Enabled = false;
            buttonConnect.Enabled = true;
            buttonChangeModels.Enabled = false;
            buttonRequestTimeWeather.Enabled = false;
            bAircraftShare.Enabled = false;
            bMyControls.Enabled = false;
            MainDialog.Instance.Network_SetControl(false);

            clientList = new List<ClientData>();
            // KeyDown suppresses every key, so the conversation box can only be selected, not
            // typed into.
            rtxtConversation.KeyDown += new KeyEventHandler(rtxtConversation_KeyDown);
            rtxtConversation.MouseDown += new MouseEventHandler(rtxtConversation_MouseClick);
            rtxtConversation.ContextMenuStrip = contextMenuStrip1;
            // Any item of the context menu, including the only one, copyToolStripMenuItem,
            // triggers the copy handler.
            contextMenuStrip1.ItemClicked += new ToolStripItemClickedEventHandler(contextMenuStrip1_Click);
            cbShareATC.Checked = profile.SendATC;

            // This handler is added on top of Client_FormClosing, which InitializeComponent wires.
            // Both set StopListening, so closing by any route stops the receive loop.
            this.FormClosing += new FormClosingEventHandler(LocalFormClosing);
        }

        /// <summary>
        /// Opens the copy menu at the mouse position, only for the right button.
        /// </summary>
        private void rtxtConversation_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                contextMenuStrip1.Show(rtxtConversation, new Point(e.X, e.Y));
            }
        }

        private void contextMenuStrip1_Click(object sender, ToolStripItemClickedEventArgs e)
        {
            // The guard skips empty selections. Clipboard.SetText throws when given null or an
            // empty string.
            if (rtxtConversation.SelectedText != null && rtxtConversation.SelectedText.Length > 0)
            {
                Clipboard.SetText(rtxtConversation.SelectedText);
            }
        }
        /// <summary>
        /// Marks every key press as handled, which keeps the log read-only while mouse selection
        /// for copying still works.
        /// </summary>
        private void rtxtConversation_KeyDown(object sender, KeyEventArgs e)
        {
            e.SuppressKeyPress = true;
        }


        /// <summary>
        /// Must run before any chat line is shown, because ReceiveData, btnSend_Click and the share
        /// buttons pass displayMessageDelegate to Invoke.
        /// </summary>
        private void Client_Load(object sender, EventArgs e)
        {
            // Initializes the various components required to run the application.
            displayMessageDelegate = new DisplayMessageDelegate(DisplayMessage);
            toolStripStatusLabel1.Text = "Server-IP <" + profile.ServerAdress +
                               "> UDP port <" + profile.UDPPort + ">";

        }

        /// <summary>
        /// Returns true while not connected or while the server is alive. It returns false after a
        /// server timeout, once it has cleared all session state and closed the window. Otherwise
        /// it resends unconfirmed packets, expires silent players and requests weather when due.
        /// </summary>
        public bool KeepAlive()
        {
            if (!connected)
                return true;

            // The status line appends two counts: the tracked player entries in playerQueue and
            // the players MainDialog holds.
            toolStripStatusLabel1.Text = "Server-IP <" + profile.ServerAdress +
                               "> UDP port <" + profile.UDPPort + "> + " + playerQueue.Count + " " + MainDialog.Instance.Network_Players.Count;

            // Time since lastPing, which ReceiveData refreshes on each datagram accepted from the
            // server. For example, lastPing at 12:00:00 and now at 12:00:30 gives TotalSeconds of
            // 30, and the server counts as lost once that exceeds NetworkTimeout.
            long now = DateTime.Now.Ticks - lastPing.Ticks;
            TimeSpan ts = new TimeSpan(now);
            if (ts.TotalSeconds > Definitions.NetworkTimeout)
            {
                connected = false;
                MainDialog.Instance.Network_RemoveAllPlayers();
                MainDialog.Instance.Network_EndClientAircraftShare();
                playerQueue.Clear();
                createQueue.Clear();
                listBox1.Items.Clear();
                // The lock matches SendString and the Confirmation branch of ReceiveData, which
                // change sendQueue from the socket callback thread.
                lock (sendQueue) sendQueue.Clear();
                new TimedMessage("Server disconnected!", 5) { StartPosition = FormStartPosition.CenterParent}.ShowDialog(this);
                
                btnSend.Enabled = false;
                buttonChangeModels.Enabled = false;
                bAircraftShare.Enabled = false;
                buttonRequestTimeWeather.Enabled = false;
                buttonConnect.Enabled = true;

                // btnExit_Click closes the form. Client_FormClosing then sends LogOut and closes
                // the socket.
                btnExit_Click(null, null);
                
                return false;
            }

            // Only send a limited number of packets to not clog the network
            int outcounter = 0;

            if (epServer == null)
            {
                // we are reloding packages would clog queue
                sendQueue.Clear();
            }

            // Every packet still in sendQueue is sent again on each call until the server's
            // Confirmation with the same Id removes it. At most sendQueueSize (100) go out per
            // call: with 150 pending, the first 100 are sent and the last 50 wait until earlier
            // ones are confirmed.
            lock (sendQueue)
            foreach(Packet p in sendQueue)
            {
                byte[] mms = p.GetDataStream();
                if (outcounter >= sendQueueSize)
                    break;
                // A synchronous send. It is not inside a try block, so a socket error here goes to
                // the caller of KeepAlive.
                clientSocket.SendTo(mms, 0, mms.Length, SocketFlags.None, epServer);
                outcounter++;
            }

            // detect if there is a player missing
            for (int i = 0; i < clientList.Count; i++)
            {
                // lastPong is refreshed whenever an AcPosition for this player arrives, so a
                // player with no position updates for longer than NetworkTimeout is dropped.
                now = DateTime.Now.Ticks - clientList[i].lastPong.Ticks;
                ts = new TimeSpan(now);
                if (ts.TotalSeconds > Definitions.NetworkTimeout)
                {
                    if (Definitions.logNwpl)
                        profile.logIt("C: Player disconneced: " + clientList[i].name + " " + clientList[i].endPoint);

                    // MainDialog takes the player id as text.
                    MainDialog.Instance.Network_RemoveOnePlayer(clientList[i].id + "");
                    RemoveEntryFromClientView(clientList[i].id);

                    // playerQueue and clientList are appended together in the AcPosition branch of
                    // ReceiveData, so the same index is removed from both.
                    playerQueue.RemoveAt(i);
                    clientList.RemoveAt(i);
                }
            }

            // Request new METAR every syncintervall
            if (profile.SyncWeather && lastMetar.CompareTo(DateTime.Now) < 0)
            {
                SendString(DataIdentifier.RequestWeather, "", false);
                lastMetar = DateTime.Now.AddMinutes(profile.SyncWeatherMinutes);
            }

            return true;
        }

        /// <summary>
        /// Send a confirmation if required.
        /// </summary>
        /// <param name="msg"></param>
        private void SendConfimation(Packet msg)
        {
            // A confirmation is only sent while connected. The LogInConfirm branch therefore sets
            // connected before calling this.
            if (!connected)
                return;

            try
            {
                // The copy is parsed from the received packet's bytes, so it keeps that packet's
                // Id. Only its type and message change, matching how ReceiveData matches incoming
                // Confirmations against sendQueue by Id.
                Packet ms = new Packet(msg.GetDataStream());
                ms.ChatDataIdentifier = DataIdentifier.Confirmation;
                ms.ChatMessage = "";

                byte[] data = ms.GetDataStream();

                // Send the data to the server.
                clientSocket.SendTo(data, 0, data.Length, SocketFlags.None, epServer);
            }
            catch (Exception ex)
            {
                // This can run on the socket callback thread, since ReceiveData calls this method.
                MessageBox.Show("Send Error: " + ex.Message, "AiTracker X Client", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Sends one packet with the next msgid and does nothing while disconnected. When
        /// needConfirmation is true, the packet is also kept in sendQueue so KeepAlive resends it
        /// until it is confirmed; otherwise it is sent once. Callers pass "" for no payload, since
        /// text is trimmed.
        /// </summary>
        public void SendString(DataIdentifier di, string text, bool needConfirmation)
        {
            // don't send if we are not connected
            if (!connected)
                return;

            // Post-increment: the first packet of this instance gets Id 0, the next 1, and so on.
            // The Confirmation branch relies on these Ids being distinct when it matches packets.
            Packet p = new Packet(this.msgid++, needConfirmation);
            p.ChatName = name;
            p.ChatMessage = text.Trim();
            p.ChatDataIdentifier = di;
            byte[] data = p.GetDataStream();
            if(needConfirmation)
                lock (sendQueue) sendQueue.Add(p);

            // An asynchronous send; SendData completes it.
            clientSocket.BeginSendTo(data, 0, data.Length, SocketFlags.None, epServer, new AsyncCallback(SendData), null);
            
        }

        /// <summary>
        /// Sends a chat line without confirmation and shows it in the local log first. The button
        /// is enabled only after LogInConfirm, which set epServer and the socket before.
        /// </summary>
        private void btnSend_Click(object sender, EventArgs e)
        {
            try
            {
                Packet packet = new Packet(this.msgid++, false);
                packet.ChatName = name;
                packet.ChatMessage = txtMessage.Text.Trim();
                packet.ChatDataIdentifier = DataIdentifier.Message;

                // Send the data to the server.
                this.Invoke(displayMessageDelegate, new object[] { String.Format("{0}: {1}", packet.ChatName, packet.ChatMessage) });
                byte[] byteData = packet.GetDataStream();

                clientSocket.BeginSendTo(byteData, 0, byteData.Length, SocketFlags.None, epServer, new AsyncCallback(SendData), null);
                // The box is cleared right after the send is started, without waiting for it to
                // complete.
                txtMessage.Text = string.Empty;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Send Error: " + ex.Message, "AiTracker X Client", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Marks the session as ended and stops the receive loop, then tells the server this player
        /// is leaving before the socket goes away. Any error along the way is reported in a dialog.
        /// </summary>
        private void Client_FormClosing(object sender, FormClosingEventArgs e)
        {
            connected = false;
            StopListening = true;
            try
            {
                MainDialog.Instance.Network_RemoveAllPlayers();

                if (clientSocket != null)
                {
                    Packet packet = new Packet(this.msgid++, false);
                    packet.ChatName = name;
                    // The LogOut payload is this client's id as text, the same form the LogOut
                    // branch of ReceiveData expects from other players.
                    packet.ChatMessage = "" + id;
                    packet.ChatDataIdentifier = DataIdentifier.LogOut;
                    byte[] byteData = packet.GetDataStream();

                    // A synchronous send, unlike the other chat sends, so the LogOut datagram is
                    // handed to the socket before Close runs.
                    clientSocket.SendTo(byteData, 0, byteData.Length, SocketFlags.None, epServer);
                    try
                    {
                        clientSocket.Close();
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // Dispose runs even when Close throws.
                        if (clientSocket != null) clientSocket.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Closing Error: " + ex.Message, "AiTracker X Client", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Each click creates a new UDP socket, sends LogIn with the player name and protocol
        /// version, and starts the receive loop. connected stays false until the server answers
        /// with LogInConfirm, so nothing else is sent before that.
        /// </summary>
        public void btnConnect_Click(object sender, EventArgs e)
        {
            try
            {
                this.name = profile.PlayerName.Trim();

                Packet packet = new Packet(this.msgid++, false);
                packet.ChatName = name;
                // An empty payload is sent when no protocol version is defined.
                packet.ChatMessage = Definitions.protocolVersion == null ? "" : Definitions.protocolVersion;

                packet.ChatDataIdentifier = DataIdentifier.LogIn;
                this.clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

                // ServerAdress must be a literal IP address. IPAddress.Parse does not resolve host
                // names, and its FormatException lands in the catch below.
                IPEndPoint ipeServer = new IPEndPoint(IPAddress.Parse(profile.ServerAdress.Trim()), profile.UDPPort);

                this.epServer = (EndPoint)ipeServer;

                byte[] byteData1 = packet.GetDataStream();
                clientSocket.BeginSendTo(byteData1, 0, byteData1.Length, SocketFlags.None, epServer, new AsyncCallback(SendData), null);

                this.dataStream = new byte[bufferSize];
                // A placeholder; the receive replaces it with the real sender, which ReceiveData
                // compares with epServer.
                EndPoint epSender = new IPEndPoint(IPAddress.Any, 0);
                clientSocket.BeginReceiveFrom(this.dataStream, 0, this.dataStream.Length, SocketFlags.None, ref epSender, new AsyncCallback(ReceiveData), null);

            }
            catch (Exception ex)
            {
                MessageBox.Show("Connection Error: " + ex.Message, "AiTracker X Client", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Also called with null arguments from the timeout path in KeepAlive and from the
        /// ServerShutdown branch.
        /// </summary>
        public void btnExit_Click(object sender, EventArgs e)
        {
            StopListening = true;
            this.Close();
        }

        private void LocalFormClosing(object sender, FormClosingEventArgs e)
        {
            StopListening = true;
        }

        /// <summary>
        /// Completion callback for every BeginSendTo in this class. Any exception while completing
        /// the send is swallowed, so a failed asynchronous send is silent.
        /// </summary>
        private void SendData(IAsyncResult ar)
        {
            try
            {
                if ((clientSocket != null) && clientSocket.Connected)
                    clientSocket.EndSend(ar);
            }
            catch { }
        }

        /// <summary>
        /// Handles one datagram per call and then posts the next BeginReceiveFrom, forming a loop
        /// on socket callback threads; most window updates go through Invoke. The loop ends when
        /// StopListening is set, after the ServerShutdown and Reload branches, which return before
        /// posting, and once the closed socket throws ObjectDisposedException.
        /// </summary>
        private void ReceiveData(IAsyncResult ar)
        {
            // Checked before EndReceiveFrom, so a completion that arrives after closing does no
            // work.
            if (StopListening) return;
            try
            {
                try
                {
                    EndPoint epSender = new IPEndPoint(IPAddress.Any, 0);
                    // The byte count is not kept; the Packet below is parsed from the whole
                    // buffer.
                    clientSocket.EndReceiveFrom(ar, ref epSender);
                    if (epServer == null || !epSender.Equals(epServer))
                    {
                        // Only datagrams from the session server are processed
                        this.dataStream = new byte[bufferSize];
                        EndPoint epNext = new IPEndPoint(IPAddress.Any, 0);
                        clientSocket.BeginReceiveFrom(this.dataStream, 0, this.dataStream.Length, SocketFlags.None, ref epNext, new AsyncCallback(ReceiveData), null);
                        return;
                    }
                    // Any accepted datagram, of any type, counts as proof of life for the server
                    // timeout in KeepAlive.
                    lastPing = DateTime.Now;
                    Packet packetReceived = new Packet(this.dataStream);

                    switch (packetReceived.ChatDataIdentifier)
                    {
                        case DataIdentifier.Message:
                            if (packetReceived.ChatMessage != null)
                                this.Invoke(displayMessageDelegate, new object[] { String.Format("{0}: {1}", packetReceived.ChatName, packetReceived.ChatMessage) });
                            break;

                        // The payload is the id the server assigned to this client; a non-numeric
                        // payload makes int.Parse throw FormatException, which the outer catch
                        // shows in a dialog.
                        case DataIdentifier.LogInConfirm:
                            lastPing = DateTime.Now;
                            // Set before SendConfimation below, which returns without sending
                            // unless connected is true.
                            connected = true;
                            id = int.Parse(packetReceived.ChatMessage);

                            this.Invoke((MethodInvoker)delegate
                            {
                                btnSend.Enabled = true;
                                buttonChangeModels.Enabled = true;
                                bMyControls.Enabled = false;
                                buttonRequestTimeWeather.Enabled = true;
                                buttonConnect.Enabled = false;
                                toolStripStatusLabel1.Text = "Connected on <" + profile.ServerAdress +
                                                   "> UDP port <" + profile.UDPPort + ">";
                            });
                            SendConfimation(packetReceived);

                            break;

                        // Another player crashed
                        case DataIdentifier.AcCrash:
                            // The payload starts with the crashed player's protocol id, followed
                            // by Definitions.CsvChar. For example, text beginning "17" then the
                            // separator gives id 17. A payload without the separator makes IndexOf
                            // return -1 and Substring throw.
                            if (packetReceived.ChatMessage != null)
                            {
                                // remover it from the display and the queue
                                MainDialog.Instance.Network_RemoveOnePlayer(packetReceived.ChatMessage);
                                int crashedPlayerProtocolID = int.Parse(packetReceived.ChatMessage.Substring(0, packetReceived.ChatMessage.IndexOf(Definitions.CsvChar)));
                                for (int i = 0; i < playerQueue.Count; i++)
                                {
                                    // The same index is removed from both lists, which are
                                    // appended together in the AcPosition branch.
                                    if (playerQueue[i].id == crashedPlayerProtocolID)
                                    {
                                        // Stop tracking this Plane
                                        playerQueue.RemoveAt(i);
                                        // Remove it from the update list, even if it will expire.
                                        clientList.RemoveAt(i);
                                        break;
                                    }
                                }
                            }
                            break;

                        // A known protocol id updates that player's CommSet and refreshes its
                        // lastPong. An unknown id registers a new player in clientList, the list
                        // box, playerQueue and createQueue.
                        case DataIdentifier.AcPosition:
                            if (packetReceived.ChatMessage != null)
                            {
                                // The protocol id is the text before the first separator. For
                                // example, a payload starting with "42" and the separator gives
                                // 42, which is compared with each CommSet.id.
                                int objectProtocolId = int.Parse(packetReceived.ChatMessage.Substring(0, packetReceived.ChatMessage.IndexOf(Definitions.CsvChar)));
                                bool found = false;
                                for (int i = 0; i < playerQueue.Count; i++)
                                {
                                    if (playerQueue[i].id == objectProtocolId)
                                    {
                                        found = true;
                                        playerQueue[i].UpdateMessage(packetReceived.ChatMessage);
                                        this.clientList[i].lastPong = DateTime.Now;
                                        // A player waiting to share gets its model changed to
                                        // chaserAircraft. It leaves sharerList only when
                                        // MainDialog reports success, so a failed change is tried
                                        // again on that player's next position update.
                                        if (sharerList.Contains(clientList[i].id))
                                        {
                                            if (MainDialog.Instance.Network_ChangeModelForPlayer(clientList[i].id, Definitions.chaserAircraft))
                                            {
                                                sharerList.Remove(clientList[i].id);
                                            }
                                        }
                                        break;
                                    }
                                }
                                if (!found)
                                {
                                    // The split fields go to MainDialog to extract the player's
                                    // atcId, which becomes the name shown in the list box.
                                    string[] values = packetReceived.ChatMessage.Split(Definitions.CsvChar);
                                    ClientData cd = new ClientData();
                                    cd.name = MainDialog.Instance.Network_GetPlayerNameFromString(values).atcId;
                                    // values[0] is the same field already parsed as
                                    // objectProtocolId.
                                    cd.id = int.Parse(values[0]);
                                    cd.lastPong = DateTime.Now;
                                    this.clientList.Add(cd);
                                    this.AddEntryToClientView(cd.id, cd.name);

                                    // Start Tracking this aircraft
                                    playerQueue.Add(new CommSet(objectProtocolId, packetReceived.ChatMessage));
                                    // playerQueue and createQueue each get their own CommSet built
                                    // from the same message.
                                    createQueue.Add(new CommSet(objectProtocolId, packetReceived.ChatMessage));
                                }
                            }
                            break;
                        
                        // After acceptance, this client enables its control button and asks for a
                        // weight sync with confirmation, so KeepAlive keeps resending that request
                        // until it is confirmed.
                        case DataIdentifier.AcceptAircraftShare:
                            this.Invoke(displayMessageDelegate, new object[] { "Aircraft share has been accepted" });
                            MainDialog.Instance.Network_InitClientAircraftShare();
                            this.Invoke((MethodInvoker)delegate
                            {
                                bAircraftShare.Text = "End Aircraft Sharing";
                                bMyControls.Enabled = true;
                            });
                            SendString(DataIdentifier.RequestWeightSync, this.id + "", true);
                            break;

                        // Resetting the text makes the next click of bAircraftShare send a new
                        // request rather than an end.
                        case DataIdentifier.DenyAircraftShare:
                            this.Invoke((MethodInvoker)delegate { bAircraftShare.Text = "Request Aircraft Sharing"; });
                            this.Invoke(displayMessageDelegate, new object[] { "Aircraft share has been denied" });
                            this.Invoke((MethodInvoker)delegate { bMyControls.Enabled = false; });
                            break;

                        // The requester's id is only recorded here. The model change happens on
                        // that player's next AcPosition. Duplicate ids are allowed in the list,
                        // and each success removes one of them.
                        case DataIdentifier.RequestAircraftShare:
                            SendConfimation(packetReceived);
                            this.sharerList.Add(int.Parse(packetReceived.ChatMessage));
                            break;

                        case DataIdentifier.EndAircraftShare:
                            SendConfimation(packetReceived);
                            MainDialog.Instance.Network_RemoveOnePlayer(packetReceived.ChatMessage);
                            break;

                        // Another player took control, so local control is switched off after
                        // confirming receipt.
                        case DataIdentifier.IHaveControl:
                            SendConfimation(packetReceived);
                            this.Invoke(displayMessageDelegate, new object[] { String.Format("{0}: has taken control", packetReceived.ChatName) });
                            MainDialog.Instance.Network_SetControl(false);
                            break;

                        case DataIdentifier.AxisEvent:
                            MainDialog.Instance.Network_SetLevers(packetReceived.ChatMessage);
                            break;

                        case DataIdentifier.KeyEvent:
                            MainDialog.Instance.Network_FireKeyEvent(packetReceived.ChatMessage);
                            break;

                        case DataIdentifier.SimVar:
                            MainDialog.Instance.Network_SetSimVar(packetReceived.ChatMessage);
                            break;

                        // Removes the first queued packet with the confirmed Id, which stops
                        // KeepAlive from resending it. An Id not in the queue is ignored.
                        case DataIdentifier.Confirmation:
                            // delete confirmed values
                            lock (sendQueue)
                            for (int i = 0; i < sendQueue.Count; i++)
                            {
                                if (sendQueue[i].Id == packetReceived.Id)
                                {
                                    sendQueue.RemoveAt(i);
                                    break;
                                }
                            }
                            break;

                        case DataIdentifier.WeatherSet:
                            MainDialog.Instance.Network_SetWeather(packetReceived.ChatMessage);
                            break;

                        case DataIdentifier.TimeSet:
                            MainDialog.Instance.Network_SetTime(packetReceived.ChatMessage);
                            break;

                        // The payload is the departing player's id as text. It is parsed once for
                        // the clientList search and again for the playerQueue search.
                        case DataIdentifier.LogOut:
                            // This is confirmed by sender with Playerid - we only get ids
                            for (int i = 0; i < clientList.Count; i++)
                            {
                                if (clientList[i].id.Equals(int.Parse(packetReceived.ChatMessage)))
                                {
                                    MainDialog.Instance.Network_RemoveOnePlayer(packetReceived.ChatMessage);
                                    RemoveEntryFromClientView(clientList[i].id);
                                    clientList.RemoveAt(i);
                                    break;
                                }
                            }
                            // Here playerQueue is searched by id on its own rather than by the
                            // clientList index.
                            int objectId = int.Parse(packetReceived.ChatMessage);
                            for (int i = 0; i < playerQueue.Count; i++)
                                if (playerQueue[i].id == objectId)
                                {
                                    playerQueue.RemoveAt(i);
                                    break;
                                }
                            break;

                        // The server is gone. State is cleared here, and the window state is reset
                        // and the window closed on the UI thread through Invoke.
                        case DataIdentifier.ServerShutdown:
                            connected = false;
                            MainDialog.Instance.Network_RemoveAllPlayers();
                            playerQueue.Clear();
                            createQueue.Clear();
                            this.Invoke((MethodInvoker)delegate
                            {
                                listBox1.Items.Clear();
                                lock (sendQueue) sendQueue.Clear();
                                new TimedMessage("Server shut down.", 5) { StartPosition = FormStartPosition.CenterParent }.ShowDialog(this);

                                btnSend.Enabled = false;
                                buttonChangeModels.Enabled = false;
                                bAircraftShare.Enabled = false;
                                bMyControls.Enabled = false;
                                buttonRequestTimeWeather.Enabled = false;
                                buttonConnect.Enabled = true;
                                // Closing the form from inside Invoke runs Client_FormClosing on
                                // the UI thread.
                                btnExit_Click(null, null);
                            });
                            // Returning skips the BeginReceiveFrom below, so the receive loop ends
                            // here.
                            return;

                        // Like ServerShutdown, but the window stays open with Connect enabled. The
                        // socket is closed, and btnConnect_Click creates a new one for the next
                        // session.
                        case DataIdentifier.Reload:
                            connected = false;
                            MainDialog.Instance.Network_RemoveAllPlayers();
                            clientList.Clear();
                            this.Invoke((MethodInvoker)delegate { listBox1.Items.Clear(); });
                            playerQueue.Clear();
                            createQueue.Clear();
                            lock (sendQueue) sendQueue.Clear();
                            if (clientSocket != null)
                            {
                                try
                                {
                                    clientSocket.Close();
                                }
                                catch (Exception)
                                {
                                }
                            }
                            // Also removes all objects held by MainDialog, beyond the network
                            // players removed above.
                            MainDialog.Instance.RemoveAllObjects();
                            this.Invoke((MethodInvoker)delegate
                            {
                                MessageBox.Show("Server reloading - please reconnect!", "AiTracker X Client", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                toolStripStatusLabel1.Text = "Ready to connect on <" + profile.ServerAdress +
                                                  "> UDP port <" + profile.UDPPort + ">";
                                btnSend.Enabled = false;
                                buttonChangeModels.Enabled = false;
                                bAircraftShare.Enabled = false;
                                bMyControls.Enabled = false;
                                buttonRequestTimeWeather.Enabled = false;
                                buttonConnect.Enabled = true;
                            });
                            // Returning here keeps the loop from posting a receive on the socket
                            // just closed.
                            return;
                    }
                }
                catch (SocketException) { }

                // The next receive uses a fresh buffer and a new placeholder endpoint for the
                // sender.
                this.dataStream = new byte[bufferSize];
                EndPoint epReceive = new IPEndPoint(IPAddress.Any, 0);
                clientSocket.BeginReceiveFrom(this.dataStream, 0, this.dataStream.Length, SocketFlags.None, ref epReceive, new AsyncCallback(ReceiveData), null);
            }
            catch (ObjectDisposedException) { }
            catch (System.Net.Sockets.SocketException)
            {

            }
            catch (Exception ex)
            {
                // Any other exception is shown with its full text. No new receive is posted after
                // it.
                MessageBox.Show("Receive Data: " + ex.ToString(), "AiTracker X Client", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void DisplayMessage(string messge)
        {
            // Prepends, so the newest message is always on the first line.
            rtxtConversation.Text = messge + Environment.NewLine + rtxtConversation.Text;
        }

        private void buttonChangeModels_Click(object sender, EventArgs e)
        {
            AircraftDisplay.Instance.ShowNW();
        }

        private void buttonRequestTimeWeather_Click(object sender, EventArgs e)
        {
            // Both requests are sent once without confirmation, and nothing is sent while
            // disconnected.
            SendString(DataIdentifier.RequestWeather, "", false);
            SendString(DataIdentifier.RequestTime, "", false);
        }

        /// <summary>
        /// Client View
        /// </summary>
        /// <param name="objectId"></param>
        /// <param name="nameId"></param>
        public void AddEntryToClientView(int objectId, string nameId)
        {
            // For example, id 5 and name X give "5 X". An identical entry already present is not
            // added again.
            string t = objectId + " " + nameId;
            foreach (object o in listBox1.Items)
            {
                if (((string)o).Equals(t))
                    return;
            }
            listBox1.Items.Add(t);
        }

        public void RemoveEntryFromClientView(int objectId)
        {
            // We must recognize not only the object number but the separator ' '
            // because objides can be 1 1 2 1 2 3 and we only want the exact match 1 

            string pre = objectId + " ";
            // Returns right after removing, so the enumeration never continues over the changed
            // collection, which would throw. Only the first entry with the prefix is removed.
            foreach (string s in listBox1.Items)
            {
                if (s.StartsWith(pre))
                {
                    listBox1.Items.Remove(s);
                    return;
                }
            }
        }

        /// <summary>
        /// Removes every player with this id from the list box and from both parallel lists, using
        /// the same index for playerQueue and clientList.
        /// </summary>
        public void RemovePlayer(int id)
        {
            for (int i = 0; i < this.clientList.Count; i++)
            {
                if (clientList[i].id == id)
                {
                    RemoveEntryFromClientView(id);

                    // Stop tracking this Plane
                    playerQueue.RemoveAt(i);
                    // Remove it from the update list, even if it will expire.
                    clientList.RemoveAt(i);
                }
            }
        }

        public void EnableShareButton()
        {
            // The share button stays disabled from construction until this is called.
            bAircraftShare.Enabled = true;
        }

        private void bAircraftShare_Click(object sender, EventArgs e)
        {
            // The button text decides the action: request a share, or end it and drop the shared
            // aircraft.
            if (bAircraftShare.Text.Equals("Request Aircraft Sharing"))
            {
                SendString(DataIdentifier.RequestAircraftShare, this.id + "", true);
                this.Invoke(displayMessageDelegate, new object[] { "Aircraft sharing requested from Server" });
            }
            else
            {
                SendString(DataIdentifier.EndAircraftShare, this.id + "", true);
                MainDialog.Instance.Network_EndClientAircraftShare();
                // Removes any entry whose id is 0 from the view and both lists.
                RemovePlayer(0);
                bAircraftShare.Text = "Request Aircraft Sharing";
            }
        }

        private void bMyControls_Click(object sender, EventArgs e)
        {
            // Announces the takeover without confirmation, then switches local control on through
            // MainDialog.
            SendString(DataIdentifier.IHaveControl, this.id + "", false);
            MainDialog.Instance.Network_SetControl(true);
            this.Invoke(displayMessageDelegate, new object[] { String.Format("You have taken control") });
        }

        public void RequestWeight()
        {
            // Sent with confirmation, so KeepAlive resends it until the server confirms it.
            SendString(DataIdentifier.RequestWeightSync, this.id + "", true);
        }

        public CommSet GetCommForPlayer(int networkId)
        {
            // A linear search by protocol id. Returns the first match, or null when no player has
            // that id.
            for (int i = 0; i < this.playerQueue.Count; i++)
            {
                if (playerQueue[i].id == networkId)
                    return playerQueue[i];
            }
            return null;
        }

        private void cbShareATC_CheckedChanged(object sender, EventArgs e)
        {
            // Stores the checkbox state in the shared profile on every change.
            profile.SendATC = cbShareATC.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, which owns the context menu.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout from resources and wires the button handlers, Load to Client_Load and
        /// FormClosing to Client_FormClosing. Setting AcceptButton to btnSend makes Enter send the
        /// chat line.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Client));
            this.rtxtConversation = new System.Windows.Forms.RichTextBox();
            this.txtMessage = new System.Windows.Forms.TextBox();
            this.btnSend = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.btnExit = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.buttonConnect = new System.Windows.Forms.Button();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.buttonChangeModels = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.buttonRequestTimeWeather = new System.Windows.Forms.Button();
            this.bAircraftShare = new System.Windows.Forms.Button();
            this.bMyControls = new System.Windows.Forms.Button();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cbShareATC = new System.Windows.Forms.CheckBox();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // rtxtConversation
            // 
            this.rtxtConversation.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.rtxtConversation, "rtxtConversation");
            this.rtxtConversation.Name = "rtxtConversation";
            // 
            // txtMessage
            // 
            resources.ApplyResources(this.txtMessage, "txtMessage");
            this.txtMessage.Name = "txtMessage";
            // 
            // btnSend
            // 
            resources.ApplyResources(this.btnSend, "btnSend");
            this.btnSend.Name = "btnSend";
            this.btnSend.UseVisualStyleBackColor = true;
            this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.txtMessage);
            this.groupBox2.Controls.Add(this.btnSend);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // btnExit
            // 
            resources.ApplyResources(this.btnExit, "btnExit");
            this.btnExit.Name = "btnExit";
            this.btnExit.UseMnemonic = false;
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.rtxtConversation);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // buttonConnect
            // 
            resources.ApplyResources(this.buttonConnect, "buttonConnect");
            this.buttonConnect.Name = "buttonConnect";
            this.buttonConnect.UseVisualStyleBackColor = true;
            this.buttonConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.SizingGrip = false;
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            resources.ApplyResources(this.toolStripStatusLabel1, "toolStripStatusLabel1");
            // 
            // buttonChangeModels
            // 
            resources.ApplyResources(this.buttonChangeModels, "buttonChangeModels");
            this.buttonChangeModels.Name = "buttonChangeModels";
            this.buttonChangeModels.UseVisualStyleBackColor = true;
            this.buttonChangeModels.Click += new System.EventHandler(this.buttonChangeModels_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.listBox1);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // listBox1
            // 
            this.listBox1.FormattingEnabled = true;
            resources.ApplyResources(this.listBox1, "listBox1");
            this.listBox1.Name = "listBox1";
            // 
            // buttonRequestTimeWeather
            // 
            resources.ApplyResources(this.buttonRequestTimeWeather, "buttonRequestTimeWeather");
            this.buttonRequestTimeWeather.Name = "buttonRequestTimeWeather";
            this.buttonRequestTimeWeather.UseVisualStyleBackColor = true;
            this.buttonRequestTimeWeather.Click += new System.EventHandler(this.buttonRequestTimeWeather_Click);
            // 
            // bAircraftShare
            // 
            resources.ApplyResources(this.bAircraftShare, "bAircraftShare");
            this.bAircraftShare.Name = "bAircraftShare";
            this.bAircraftShare.UseVisualStyleBackColor = true;
            this.bAircraftShare.Click += new System.EventHandler(this.bAircraftShare_Click);
            // 
            // bMyControls
            // 
            resources.ApplyResources(this.bMyControls, "bMyControls");
            this.bMyControls.Name = "bMyControls";
            this.bMyControls.UseVisualStyleBackColor = true;
            this.bMyControls.Click += new System.EventHandler(this.bMyControls_Click);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            resources.ApplyResources(this.copyToolStripMenuItem, "copyToolStripMenuItem");
            // 
            // cbShareATC
            // 
            resources.ApplyResources(this.cbShareATC, "cbShareATC");
            this.cbShareATC.Name = "cbShareATC";
            this.cbShareATC.UseVisualStyleBackColor = true;
            this.cbShareATC.CheckedChanged += new System.EventHandler(this.cbShareATC_CheckedChanged);
            // 
            // Client
            // 
            this.AcceptButton = this.btnSend;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cbShareATC);
            this.Controls.Add(this.bMyControls);
            this.Controls.Add(this.bAircraftShare);
            this.Controls.Add(this.buttonRequestTimeWeather);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttonChangeModels);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.buttonConnect);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.groupBox2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "Client";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Client_FormClosing);
            this.Load += new System.EventHandler(this.Client_Load);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    /// <summary>
    /// Holds for each player the backreferences for connection data
    /// to detect timeouts.
    /// </summary>
    public class ClientData
    {
        public EndPoint endPoint;
        public string name;
        /// <summary>
        /// Refreshed on each AcPosition for this player. KeepAlive drops the player once this is
        /// older than NetworkTimeout seconds.
        /// </summary>
        public DateTime lastPong;
        /// <summary>
        /// Protocol id from the first field of the position message. It matches CommSet.id of the
        /// playerQueue entry at the same index.
        /// </summary>
        public int id;
        public bool dontExpire;

    }
}
