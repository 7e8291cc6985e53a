/*
 * Runs the client side of a UDP session with a server inside a Windows Forms window. Connecting
 * sends a login datagram and starts a chain of asynchronous receives. Each datagram from the
 * server endpoint becomes a Packet and is handled on the window's thread by its identifier, which
 * updates the chat, the player lists and the simulator through MainDialog. KeepAlive, the
 * main-loop step, detects server and player timeouts, resends packets still waiting for a
 * confirmation and schedules weather requests. clientList and playerQueue are filled in step so
 * the same index means the same player, and connected gates SendString and confirmations until the
 * login is confirmed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using AiTrackerX.Helpers;

namespace AiTrackerX.Network
{
    public class Client : Form
    {
        /// <summary>
        /// Size of every receive buffer, so one read takes at most 1024 bytes of a datagram.
        /// </summary>
        private const int BufferSize = 1024;

        /// <summary>
        /// Buffer that the pending asynchronous receive writes into; it is replaced by a new array
        /// before each receive is started.
        /// </summary>
        private byte[] dataStream = new byte[BufferSize];

        private Socket clientSocket;

        private string name;

        private int id;

        /// <summary>
        /// Server address and port built from the profile on connect; datagrams from any other
        /// endpoint are dropped in ReceiveData.
        /// </summary>
        private EndPoint epServer;

        /// <summary>
        /// Known remote players, one entry per network id, kept at the same indices as playerQueue
        /// so removals by index hit the same player in both lists.
        /// </summary>
        public List<ClientData> clientList;

        /// <summary>
        /// Time of the last datagram from the server; KeepAlive declares the server gone when it is
        /// older than Definitions.NetworkTimeout seconds.
        /// </summary>
        private DateTime lastPing;

        /// <summary>
        /// Running packet id, post-incremented for every packet built here, so each outgoing packet
        /// carries a new id that a Confirmation can echo back.
        /// </summary>
        private long msgid = 0;

        private delegate void DisplayMessageDelegate(string message);

        private DisplayMessageDelegate displayMessageDelegate = null;

        /// <summary>
        /// Packets sent with needConfirmation; each stays here and is resent by KeepAlive until a
        /// Confirmation with the same Id removes it.
        /// </summary>
        public List<Packet> sendQueue = new List<Packet>();

        /// <summary>
        /// Cap on how many queued packets KeepAlive resends per call; with 150 waiting, only the
        /// first 100 go out each time.
        /// </summary>
        private int sendQueueSize = 100;

        private Definitions profile = Definitions.Instance;

        /// <summary>
        /// Next time a weather request is due; starting at construction time makes the first
        /// KeepAlive after login request weather at once when syncing is on.
        /// </summary>
        private DateTime lastMetar;

        /// <summary>
        /// True only between a LogInConfirm and a timeout, shutdown or reload; SendString,
        /// SendConfimation and KeepAlive's checks do nothing while it is false.
        /// </summary>
        private bool connected = false;

        /// <summary>
        /// Once set, ReceiveData returns without starting another receive, which ends the receive
        /// chain.
        /// </summary>
        private Boolean StopListening = false;

        public List<Packet> messageQueue = new List<Packet>();

        /// <summary>
        /// Latest position message per remote player, found by network id through GetCommForPlayer.
        /// </summary>
        public List<CommSet> playerQueue = new List<CommSet>();

        /// <summary>
        /// Players seen for the first time, added together with their playerQueue entry and cleared
        /// on disconnect.
        /// </summary>
        public List<CommSet> createQueue = new List<CommSet>();

        /// <summary>
        /// Player ids named by RequestAircraftShare whose model still has to be switched; an id
        /// leaves only when the switch succeeds, so it is retried on each position packet from that
        /// player.
        /// </summary>
        public List<int> sharerList = new List<int>();

        public Client()
        {
            // Controls must exist before the lines below set their text and enabled state;
            // everything beyond Connect stays disabled until the server confirms the login.
            InitializeComponent();
            MaximizeBox = false;
            lastMetar = DateTime.Now;
            Text = "AiTracker X - Client (" + profile.PlayerName + ")";
            bAircraftShare.Text = "Request Aircraft Sharing";
            bAircraftShare.Enabled = false;
            btnSend.Enabled = false;
            buttonConnect.Enabled = true;
            buttonChangeModels.Enabled = false;
            buttonRequestTimeWeather.Enabled = false; // true if client can request weather
            bAircraftShare.Enabled = false; // true if client can start aircraft sharing
            bMyControls.Enabled = false;
            MainDialog.Instance.Network_SetControl(false);
            clientList = new List<ClientData>();
            rtxtConversation.KeyDown += rtxtConversation_KeyDown;
            rtxtConversation.MouseDown += rtxtConversation_MouseClick;
            rtxtConversation.ContextMenuStrip = contextMenuStrip1;
            contextMenuStrip1.ItemClicked += contextMenuStrip1_Click;
            cbShareATC.Checked = profile.SendATC;

            // Added next to the designer-wired Client_FormClosing, so both handlers run on close
            // and each stops the receive chain.
            this.FormClosing += new FormClosingEventHandler(LocalFormClosing);
        }

        private void rtxtConversation_MouseClick (object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right) 
            {
                // Shows the copy menu at the click point, given in the text box's own coordinates.
                contextMenuStrip1.Show(rtxtConversation, new Point(e.X, e.Y));
            }
        }

        private void contextMenuStrip1_Click(object sender, ToolStripItemClickedEventArgs e)
        {
            // Any menu item copies the current selection; an empty selection leaves the clipboard
            // unchanged.
            if (rtxtConversation.SelectedText != null && rtxtConversation.SelectedText.Length > 0) Clipboard.SetText(rtxtConversation.SelectedText);
        }

        private void rtxtConversation_KeyDown(Object sender, KeyEventArgs e)
        {
           // Swallows every key, so the conversation cannot be edited from the keyboard while text
           // can still be selected with the mouse and copied.
           e.SuppressKeyPress = true;
        }

        private void Client_Load(object sender, System.EventArgs e)
        {
            // The delegate is created here, so messages can only be shown once the form has
            // loaded.
            displayMessageDelegate = new DisplayMessageDelegate(DisplayMessage);
            toolStripStatusLabel1.Text = "Server-IP <" + profile.ServerAdress + "> UDP port <" + profile.UDPPort + ">";
        }

        //main loop
        public bool KeepAlive()
        {
            // Before login nothing is checked, and true is returned so the loop keeps going.
            if (!connected) return true;
            toolStripStatusLabel1.Text = "Server-IP <" + profile.ServerAdress + "> UDP port <" + profile.UDPPort + "> + " + playerQueue.Count + " " + MainDialog.Instance.Network_Players.Count;
            // Time since the last server datagram; lastPing was set by LogInConfirm, so a fresh
            // connection starts at zero.
            TimeSpan tsPing = new TimeSpan(DateTime.Now.Ticks - lastPing.Ticks);
            if (tsPing.TotalSeconds > Definitions.NetworkTimeout)
            {
                // Clearing connected first stops SendString from using the socket while the
                // teardown below runs.
                connected = false;
                MainDialog.Instance.Network_RemoveAllPlayers();
                MainDialog.Instance.Network_EndClientAircraftShare();
                playerQueue.Clear();
                createQueue.Clear();
                listBox1.Items.Clear();
                sendQueue.Clear();
                // timeout: back to start 
                TimedMessage hideMessage = new TimedMessage("Server disconnected!" , 5);
                hideMessage.StartPosition = FormStartPosition.CenterParent;
                hideMessage.ShowDialog(this);
                btnSend.Enabled = false;
                buttonChangeModels.Enabled = false;
                bAircraftShare.Enabled = false;
                buttonRequestTimeWeather.Enabled = false;
                buttonConnect.Enabled = true;
                // Closes the window, so on timeout the client ends rather than waiting to
                // reconnect.
                btnExit_Click(null, null);
                return false;
            }
            //send queue client confirmation packets
            int i = 0;
            // Without a server endpoint nothing can be resent, so the waiting packets are dropped.
            if (epServer == null) sendQueue.Clear();
            foreach (Packet packet in sendQueue)
            {
                byte[] data = packet.GetDataStream();
                if (i < sendQueueSize)
                {
                    // Resent synchronously each call; a packet leaves the queue only when the
                    // Confirmation case in ReceiveData matches its Id.
                    clientSocket.SendTo(data, 0, data.Length, SocketFlags.None, epServer);
                }
                else
                {
                    break;
                }
                i++;
            }

            // Drops each player whose last position packet is older than the timeout, removing it
            // from the simulator, the list box and both index-aligned lists.
            for (int n = 0; n < clientList.Count; n++)
            {
                // lastPong is refreshed by every AcPosition packet for that player, so it measures
                // how long the player has been silent.
                tsPing = new TimeSpan(DateTime.Now.Ticks - clientList[n].lastPong.Ticks);
                if (tsPing.TotalSeconds > Definitions.NetworkTimeout)
                {
                    if (Definitions.logNwpl) profile.logIt("C: Player disconneced: " + clientList[n].name + " " + clientList[n].endPoint);
                    MainDialog.Instance.Network_RemoveOnePlayer(clientList[n].id + "");
                    RemoveEntryFromClientView(clientList[n].id);
                    playerQueue.RemoveAt(n);
                    clientList.RemoveAt(n);
                }
            }
            //request weather every few minutes
            if (profile.SyncWeather && lastMetar.CompareTo(DateTime.Now) < 0)
            {
                SendString( DataIdentifier.RequestWeather , "" , false);
                lastMetar = DateTime.Now.AddMinutes(profile.SyncWeatherMinutes);
            }
            // True tells the caller the session is still running.
            return true;
        }

        /// <summary>
        /// Acknowledges a server packet by echoing it back with the identifier changed to
        /// Confirmation and the message emptied, so the Id the server matches on stays the same.
        /// </summary>
        private void SendConfimation(Packet msg)
        {
            if (!connected) return;
            try
            {
                // Builds a new Packet from the received one's bytes rather than changing the
                // packet being handled.
                Packet p = new Packet(msg.GetDataStream());
                p.ChatDataIdentifier = DataIdentifier.Confirmation;
                p.ChatMessage = "";
                byte[] data = p.GetDataStream();
                clientSocket.SendTo(data, 0, data.Length, SocketFlags.None, epServer);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Send Error: " + ex.Message, "AiTracker X Client", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Sends one packet built from the current name, the trimmed text and the given identifier;
        /// when needConfirmation is true it is also queued for KeepAlive to resend until confirmed.
        /// </summary>
        public void SendString(DataIdentifier di, String text, Boolean needConfirmation)
        {
            if (!connected) return;
            // msgid++ hands this packet the current id and moves the counter on.
            Packet p = new Packet(msgid++, needConfirmation);
            p.ChatName = name;
            p.ChatMessage = text.Trim();
            p.ChatDataIdentifier = di;

            byte[] data = p.GetDataStream();
            if (needConfirmation)
            {
                // Queued before the first send, so a Confirmation that arrives quickly still finds
                // it.
                sendQueue.Add(p);
            }
            // The first send is asynchronous; SendData completes it, and any error there is
            // ignored.
            clientSocket.BeginSendTo(data, 0, data.Length, SocketFlags.None, epServer, new AsyncCallback(this.SendData), null);
        }

        // event is fired when Send is clicked
        private void btnSend_Click(object sender, EventArgs e)
        {
            try
            {
                // Chat messages are not confirmed, so a lost datagram is not resent.
                Packet p = new Packet(msgid++, false);
                p.ChatName = name;
                p.ChatMessage = txtMessage.Text.Trim();
                p.ChatDataIdentifier = DataIdentifier.Message;

                // Shows the message locally; on the window's thread Invoke runs the delegate at
                // once.
                this.Invoke(displayMessageDelegate, new object[] { string.Format("{0}: {1}", p.ChatName, p.ChatMessage) });

                byte[] data = p.GetDataStream();
                clientSocket.BeginSendTo(data, 0, data.Length, SocketFlags.None, epServer, new AsyncCallback(this.SendData), null);
                txtMessage.Text = string.Empty;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Send Error: " + ex.Message, "AiTracker X Client", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        // event is fired when closing the window or pressing the esc key.
        private void Client_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Clearing connected and setting StopListening first keeps any late receive callback
            // from sending or starting another receive.
            connected = false;
            StopListening = true;
            try
            {
                MainDialog.Instance.Network_RemoveAllPlayers();
                if (clientSocket != null)
                {
                    //client logout
                    Packet p = new Packet(msgid++, false);
                    p.ChatName = name;
                    p.ChatMessage = id + "";
                    p.ChatDataIdentifier = DataIdentifier.LogOut;
                    byte[] data = p.GetDataStream();
                    clientSocket.SendTo(data, 0, data.Length, SocketFlags.None, epServer);
                    try
                    {
                        // Errors on close are ignored; Dispose in finally still releases the
                        // socket.
                        clientSocket.Close();
                    }
                    catch (Exception) { }
                    finally
                    {
                        if (clientSocket != null)
                            clientSocket.Dispose();
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Closing Error: " + ex.Message, "AiTracker X Client", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Sends a login carrying the protocol version and starts listening for the reply; the
        /// session only counts as connected once a LogInConfirm arrives.
        /// </summary>
        public void btnConnect_Click(object sender, System.EventArgs e)
        {
            try
            {
                //get player name from profile
                name = profile.PlayerName.Trim();

                //login
                Packet p = new Packet(msgid++, false);
                p.ChatName = name;
                p.ChatMessage = Definitions.protocolVersion ?? "";
                p.ChatDataIdentifier = DataIdentifier.LogIn;

                // A new unconnected UDP socket per connect; replies are read with ReceiveFrom and
                // filtered against epServer.
                clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

                // IPAddress.Parse accepts only a literal address, so a host name in the profile
                // throws and ends up in the error box below.
                IPAddress anyServer = IPAddress.Parse(profile.ServerAdress.Trim());
                IPEndPoint ipEndPoint = new IPEndPoint(anyServer, profile.UDPPort);
                epServer = (EndPoint)ipEndPoint;

                byte[] data = p.GetDataStream();

                clientSocket.BeginSendTo(data, 0, data.Length, SocketFlags.None, epServer, new AsyncCallback(SendData), null);  // end send packet
                // A fresh buffer so the first receive does not share an array with an earlier
                // session.
                dataStream = new byte[BufferSize];

                // Starts the receive chain; each ReceiveData call starts the next receive unless
                // it stops listening or returns early.
                clientSocket.BeginReceiveFrom(dataStream, 0, dataStream.Length, SocketFlags.None, ref epServer, new AsyncCallback(ReceiveData), null);  // receive packet
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Connection Error: " + ex.Message, "AiTracker X Client", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public void btnExit_Click(object sender, System.EventArgs e)
        {
            // Set before Close, so a receive that finishes during closing does not start another
            // one.
            StopListening = true;
            Close();
        }

        private void LocalFormClosing(object sender, FormClosingEventArgs e)
        {
            // Stops the receive chain on every form close, including the ones not started with the
            // exit button.
            StopListening = true;
        }

        // Receive and Send Data

        private void SendData(IAsyncResult ar)
        {
            try
            {
                // Errors while finishing a send are ignored, so a failed datagram is simply lost.
                if (clientSocket != null && clientSocket.Connected) clientSocket.EndSend(ar);
            }
            catch { }
        }

        /// <summary>
        /// Callback for each finished receive: filters by sender, parses the packet, handles it on
        /// the window's thread and then starts the next receive.
        /// </summary>
        private void ReceiveData(IAsyncResult ar)
        {
            // Returning here without a new BeginReceiveFrom ends the chain for good.
            if (StopListening) return;
            try
            {
                try
                {
                    // Placeholder that EndReceiveFrom overwrites with the real sender's address.
                    EndPoint epSender = new IPEndPoint(IPAddress.Any, 0);
                    clientSocket.EndReceiveFrom(ar, ref epSender);
                    // A datagram from another endpoint, or one arriving before a server is known,
                    // is dropped, and the next receive starts with a new buffer.
                    if (epServer == null || !epSender.Equals(epServer))
                    {
                        dataStream = new byte[BufferSize];
                        clientSocket.BeginReceiveFrom(dataStream, 0, dataStream.Length, SocketFlags.None, ref epServer, new AsyncCallback(this.ReceiveData), null);
                        return;
                    }
                    // Any datagram from the server counts as a sign of life for KeepAlive's
                    // timeout.
                    lastPing = DateTime.Now;
                    Packet receivedData = new Packet(this.dataStream);

                    // The packet is handled on the window's thread, which owns the controls
                    // and the player lists; a case that returns stops listening.
                    bool goOn = false;
                    this.Invoke((MethodInvoker)delegate
                    {
                        switch (receivedData.ChatDataIdentifier)
                        {
                            case DataIdentifier.Message:
                                if (receivedData.ChatMessage != null)
                                {
                                    // Already on the window's thread, so this nested Invoke runs
                                    // directly.
                                    this.Invoke(displayMessageDelegate, new object[] { string.Format("{0}: {1}", receivedData.ChatName, receivedData.ChatMessage) });
                                }
                                break;

                            case DataIdentifier.LogInConfirm:
                                lastPing = DateTime.Now;
                                connected = true;
                                // The server's reply holds this client's network id; it is sent
                                // later with logout and sharing requests, and a non-numeric reply
                                // throws into the outer error box.
                                id = int.Parse(receivedData.ChatMessage);
                                btnSend.Enabled = true;
                                buttonChangeModels.Enabled = true;
                                // Stays disabled until the server accepts an aircraft share.
                                bMyControls.Enabled = false;
                                buttonRequestTimeWeather.Enabled = true;
                                buttonConnect.Enabled = false;
                                toolStripStatusLabel1.Text = "Connected on <" + profile.ServerAdress + "> UDP port <" + profile.UDPPort + ">";
                                // LogInConfirm is acknowledged so the server stops repeating it.
                                SendConfimation(receivedData);
                                break;

                            case DataIdentifier.AcCrash:
                                if (receivedData.ChatMessage != null)
                                {
                                    // AcCrash carries the player id, maybe followed by more fields.
                                    string crashStr = receivedData.ChatMessage.Split(Definitions.CsvChar)[0];
                                    MainDialog.Instance.Network_RemoveOnePlayer(crashStr);
                                    int crashID = int.Parse(crashStr);
                                    for (int i = 0; i < playerQueue.Count; i++)
                                    {
                                        if (playerQueue[i].id == crashID)
                                        {
                                            playerQueue.RemoveAt(i);
                                            // The same index is used in clientList because the two
                                            // lists are kept aligned.
                                            clientList.RemoveAt(i);
                                            break;
                                        }
                                    }
                                }
                                break;

                            case DataIdentifier.AcPosition:
                                // Packet received has message attached so process it
                                if (receivedData.ChatMessage != null)
                                {
                                    // use the sender network ID to check if we already have data on this player/sender
                                    int idMask = int.Parse(receivedData.ChatMessage.Substring(0, receivedData.ChatMessage.IndexOf(Definitions.CsvChar)));
                                    bool dataFound = false;
                                    // iterate through the player queue and look for a NetID match
                                    for (int i = 0; i < playerQueue.Count; i++)
                                    {
                                        // NetID match (player already known)
                                        if (playerQueue[i].id == idMask)
                                        {
                                            // set match flag
                                            dataFound = true;
                                            // update message for this player
                                            playerQueue[i].UpdateMessage(receivedData.ChatMessage);
                                            // update heartbeat time (this is the player heartbeat)
                                            clientList[i].lastPong = DateTime.Now;
                                            // Aircraft sharing = change from stock model if this player has this status
                                            if (sharerList.Contains(clientList[i].id))
                                            {
                                                // if ChangeModelForPlayer is successful = remove player from sharerList
                                                if (MainDialog.Instance.Network_ChangeModelForPlayer(clientList[i].id, Definitions.chaserAircraft))
                                                {
                                                    // Removed only after a successful switch, so a
                                                    // failed switch is tried again on the next position
                                                    // packet.
                                                    sharerList.Remove(clientList[i].id);
                                                }
                                            }
                                            // found match so break out
                                            break;
                                        }
                                    }
                                    // player (NetID) unknown so we need a new one
                                    if (!dataFound)
                                    {
                                        // split packet to get byte field inputs
                                        string[] posStrings = receivedData.ChatMessage.Split(Definitions.CsvChar);
                                        // create new client entry
                                        ClientData cd = new ClientData();
                                        // collect ATC ID
                                        cd.name = MainDialog.Instance.Network_GetPlayerNameFromString(posStrings).atcId;
                                        // create id from field 1 in packet
                                        cd.id = int.Parse(posStrings[0]);
                                        // get current system time
                                        cd.lastPong = DateTime.Now;
                                        // add to list
                                        clientList.Add(cd);
                                        // add to client view
                                        AddEntryToClientView(cd.id, cd.name);
                                        // Add to the client comm sets just for client view room
                                        playerQueue.Add(new CommSet(idMask, receivedData.ChatMessage));
                                        // Also queued for creation; only players not seen before
                                        // reach this point.
                                        createQueue.Add(new CommSet(idMask, receivedData.ChatMessage));
                                    }
                                }
                                break;

                            case DataIdentifier.AcceptAircraftShare:
                                this.Invoke(displayMessageDelegate, new object[] { "Aircraft share has been accepted" });
                                // Starts the local side of the share before asking for weight
                                // data.
                                MainDialog.Instance.Network_InitClientAircraftShare();
                                bAircraftShare.Text = "End Aircraft Sharing";
                                bMyControls.Enabled = true;
                                // The weight request uses confirmation, so KeepAlive resends it
                                // until the server acknowledges it.
                                SendString(DataIdentifier.RequestWeightSync, id + "", true);
                                break;

                            case DataIdentifier.DenyAircraftShare:
                                // Resets the button text, which bAircraftShare_Click reads to
                                // choose between requesting and ending a share.
                                bAircraftShare.Text = "Request Aircraft Sharing";
                                this.Invoke(displayMessageDelegate, new object[] { string.Format("Aircraft share has been denied") });
                                bMyControls.Enabled = false;
                                break;

                            case DataIdentifier.RequestAircraftShare:
                                SendConfimation(receivedData);
                                // The message holds the id of the player whose model must be
                                // switched; the switch happens when that player's next position
                                // packet arrives.
                                this.sharerList.Add(int.Parse(receivedData.ChatMessage));
                                break;

                            case DataIdentifier.EndAircraftShare:
                                SendConfimation(receivedData);
                                // The message is the id of the player to remove from the
                                // simulator.
                                MainDialog.Instance.Network_RemoveOnePlayer(receivedData.ChatMessage);
                                break;

                            case DataIdentifier.IHaveControl:
                                SendConfimation(receivedData);
                                this.Invoke(displayMessageDelegate, new object[] { string.Format("{0}: has taken control", receivedData.ChatName) });
                                // Another participant has control, so local control input is
                                // turned off.
                                MainDialog.Instance.Network_SetControl(false);
                                break;

                            case DataIdentifier.AxisEvent:
                                MainDialog.Instance.Network_SetLevers(receivedData.ChatMessage);
                                break;

                            case DataIdentifier.KeyEvent:
                                MainDialog.Instance.Network_FireKeyEvent(receivedData.ChatMessage);
                                break;

                            case DataIdentifier.SimVar:
                                MainDialog.Instance.Network_SetSimVar(receivedData.ChatMessage);
                                break;

                            case DataIdentifier.Confirmation:
                                // Drops the queued packet whose Id the server echoed, which stops
                                // KeepAlive resending it; an unknown Id changes nothing.
                                for (int i = 0; i < sendQueue.Count; i++)
                                {
                                    if (sendQueue[i].Id == receivedData.Id)
                                    {
                                        sendQueue.RemoveAt(i);
                                        break;
                                    }
                                }
                                break;

                            case DataIdentifier.WeatherSet:

                                MainDialog.Instance.Network_SetWeather(receivedData.ChatMessage);
                                break;

                            case DataIdentifier.TimeSet:

                                MainDialog.Instance.Network_SetTime(receivedData.ChatMessage);
                                break;

                            case DataIdentifier.LogOut:
                                // Removes the player from the simulator, the list box and
                                // clientList, then searches playerQueue separately for the same
                                // id.
                                for (int i = 0; i < clientList.Count; i++)
                                {
                                    if (clientList[i].id == int.Parse(receivedData.ChatMessage))
                                    {
                                        MainDialog.Instance.Network_RemoveOnePlayer(receivedData.ChatMessage);
                                        RemoveEntryFromClientView(clientList[i].id);
                                        clientList.RemoveAt(i);
                                        break;
                                    }
                                }
                                // Parsed again for the second search; a non-numeric message throws
                                // into the outer error box.
                                int logoutID = int.Parse(receivedData.ChatMessage);
                                for (int i = 0; i < playerQueue.Count; i++)
                                {
                                    if (playerQueue[i].id == logoutID)
                                    {
                                        playerQueue.RemoveAt(i);
                                        break;
                                    }
                                }
                                break;

                            case DataIdentifier.ServerShutdown:
                                connected = false;
                                MainDialog.Instance.Network_RemoveAllPlayers();
                                playerQueue.Clear();
                                createQueue.Clear();
                                listBox1.Items.Clear();
                                sendQueue.Clear();
                                TimedMessage hideMessage = new TimedMessage("Server shut down." , 5);
                                hideMessage.StartPosition = FormStartPosition.CenterParent;
                                // The notice is shown modally, so the next steps wait until it
                                // closes.
                                hideMessage.ShowDialog(this);
                                btnSend.Enabled = false;
                                buttonChangeModels.Enabled = false;
                                bAircraftShare.Enabled = false;
                                bMyControls.Enabled = false;
                                buttonRequestTimeWeather.Enabled = false;
                                buttonConnect.Enabled = true;
                            
                                btnExit_Click(null, null);
                                // Returning leaves goOn false, so no further receive is started
                                // before the window closes.
                                return;

                            case DataIdentifier.Reload:
                                connected = false;
                                MainDialog.Instance.Network_RemoveAllPlayers();
                                clientList.Clear();
                                listBox1.Items.Clear();
                                playerQueue.Clear();
                                createQueue.Clear();
                                sendQueue.Clear();
                                if (clientSocket != null)
                                {
                                    try
                                    {
                                        // The socket is closed here, inside the receive callback,
                                        // so the client must connect again to get a new one.
                                        clientSocket.Close();
                                    }
                                    catch (Exception) { }
                                    // closed: no logout from it when the window closes
                                    clientSocket = null;
                                }
                                // Clears every object MainDialog placed, not only the network
                                // players removed above.
                                MainDialog.Instance.RemoveAllObjects();
                                MessageBox.Show("Server reloading - please reconnect!", "AiTracker X Client", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                toolStripStatusLabel1.Text = "Ready to connect on <" + profile.ServerAdress + "> UDP port <" + profile.UDPPort + ">";
                                btnSend.Enabled = false;
                                buttonChangeModels.Enabled = false;
                                bAircraftShare.Enabled = false;
                                bMyControls.Enabled = false;
                                buttonRequestTimeWeather.Enabled = false;
                                buttonConnect.Enabled = true;
                                // Returning leaves goOn false; the socket is gone, so no receive
                                // is started.
                                return;
                        }
                        // Reached for every case except ServerShutdown and Reload, letting the
                        // receive chain go on.
                        goOn = true;
                    });
                    if (!goOn) return;
                }
                catch (SocketException)
                {

                }
                // A SocketException from receiving or handling is swallowed by the inner catch, so
                // execution reaches this point and the next receive still starts.
                dataStream = new byte[BufferSize];
                clientSocket.BeginReceiveFrom(dataStream, 0, dataStream.Length, SocketFlags.None, ref epServer, new AsyncCallback(this.ReceiveData), null);
            }
            catch (ObjectDisposedException)
            {
            }
            catch (SocketException)
            {
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Receive Data: " + ex.ToString(), "AiTracker X Client", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Puts each new message at the top, so the newest line is always shown first.
        /// </summary>
        private void DisplayMessage(string messge)
        {
            rtxtConversation.Text = messge + Environment.NewLine + rtxtConversation.Text;
        }

        private void buttonChangeModels_Click(object sender, EventArgs e)
        {
            AircraftDisplay.Instance.ShowNW();
        }

        private void buttonRequestTimeWeather_Click(object sender, EventArgs e)
        {
            // Two separate unconfirmed packets, one for weather and one for time; either can be
            // lost.
            SendString(DataIdentifier.RequestWeather, "" , false);
            SendString(DataIdentifier.RequestTime , "" , false);
        }

        /// <summary>
        /// Adds a list box line such as "7 N123", skipping it when an identical line is already
        /// there.
        /// </summary>
        public void AddEntryToClientView(int objectId, string nameId)
        {
            string item = objectId + " " + nameId;
            foreach (string s in listBox1.Items)
            {
                if (s.Equals(item)) return;
            }
            listBox1.Items.Add(item);
        }

        public void RemoveEntryFromClientView(int objectId)
        {
            // The trailing space keeps id 3 from matching a line for id 31; only the first match
            // is removed.
            string id = objectId + " ";
            foreach (string item in listBox1.Items)
            {
                if (item.StartsWith(id))
                {
                    listBox1.Items.Remove(item);
                    return;
                }
            }
        }

        /// <summary>
        /// Removes every player with this id from the list box, playerQueue and clientList at the
        /// same index.
        /// </summary>
        public void RemovePlayer(int id)
        {
            for (int i = 0; i < clientList.Count; i++)
            {
                if (clientList[i].id == id)
                {
                    RemoveEntryFromClientView(id);
                    playerQueue.RemoveAt(i);
                    clientList.RemoveAt(i);
                }
            }
        }

        public void EnableShareButton() 
        {
            bAircraftShare.Enabled = true;
        }

        private void bAircraftShare_Click(object sender, EventArgs e)
        {
            // The button's text is the share state: it reads Request before a share is accepted
            // and End while one runs.
            if (bAircraftShare.Text.Equals("Request Aircraft Sharing"))
            {
                SendString(DataIdentifier.RequestAircraftShare, id + "", true);
                this.Invoke(displayMessageDelegate, new object[] { "Aircraft sharing requested from Server" });
            }
            else
            {
                SendString(DataIdentifier.EndAircraftShare, id + "", true);
                MainDialog.Instance.Network_EndClientAircraftShare();
                // Drops any player entry with network id 0.
                RemovePlayer(0);
                bAircraftShare.Text = "Request Aircraft Sharing";
            }
        }

        private void bMyControls_Click(object sender, EventArgs e)
        {
            // Not confirmed; local control is taken at once whatever happens to the packet.
            SendString(DataIdentifier.IHaveControl, id + "", false);
            MainDialog.Instance.Network_SetControl(true);
            this.Invoke(displayMessageDelegate, new object[] { string.Format("You have taken control") });
        }

        public void RequestWeight() 
        {
            SendString(DataIdentifier.RequestWeightSync, id + "", true);
        }

        /// <summary>
        /// Linear search by network id; returns null when the player is unknown.
        /// </summary>
        public CommSet GetCommForPlayer(int networkId)
        {
            for (int i =0; i < playerQueue.Count; i++)
            {
                if (playerQueue[i].id == networkId)
                {
                    return playerQueue[i];
                }
            }
            return null;
        }

        private void cbShareATC_CheckedChanged(object sender, EventArgs e)
        {
            // Writes straight to the shared profile, so the choice takes effect as soon as the box
            // is clicked.
            profile.SendATC = cbShareATC.Checked;
        }

        private RichTextBox rtxtConversation;
        private TextBox txtMessage;
        private Button btnSend;
        private GroupBox groupBox2;
        private Button btnExit;
        private GroupBox groupBox3;
        private Button buttonConnect;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private Button buttonChangeModels;
        private GroupBox groupBox1;
        private Button buttonRequestTimeWeather;
        private ListBox listBox1;
        private Button bAircraftShare;
        private Button bMyControls;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem copyToolStripMenuItem;
        private CheckBox cbShareATC;

        private IContainer components = null;

        /// <summary>
        /// Disposes the designer components, which include the context menu, before the base form
        /// cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls, takes their layout and text from the form's resources, and wires
        /// the click, Load and FormClosing handlers the rest of the class relies on.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Client));
            this.rtxtConversation = new RichTextBox();
            this.txtMessage = new TextBox();
            this.btnSend = new Button();
            this.groupBox2 = new GroupBox();
            this.btnExit = new Button();
            this.groupBox3 = new GroupBox();
            this.buttonConnect = new Button();
            this.statusStrip1 = new StatusStrip();
            this.toolStripStatusLabel1 = new ToolStripStatusLabel();
            this.buttonChangeModels = new Button();
            this.groupBox1 = new GroupBox();
            this.listBox1 = new ListBox();
            this.buttonRequestTimeWeather = new Button();
            this.bAircraftShare = new Button();
            this.bMyControls = new Button();
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.copyToolStripMenuItem = new ToolStripMenuItem();
            this.cbShareATC = new CheckBox();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // rtxtConversation
            // 
            this.rtxtConversation.BackColor = SystemColors.Control;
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
            this.btnSend.Click += new EventHandler(this.btnSend_Click);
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
            this.btnExit.Click += new EventHandler(this.btnExit_Click);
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
            this.buttonConnect.Click += new EventHandler(this.btnConnect_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new ToolStripItem[] { this.toolStripStatusLabel1 });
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
            this.buttonChangeModels.Click += new EventHandler(this.buttonChangeModels_Click);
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
            this.buttonRequestTimeWeather.Click += new EventHandler(this.buttonRequestTimeWeather_Click);
            // 
            // bAircraftShare
            // 
            resources.ApplyResources(this.bAircraftShare, "bAircraftShare");
            this.bAircraftShare.Name = "bAircraftShare";
            this.bAircraftShare.UseVisualStyleBackColor = true;
            this.bAircraftShare.Click += new EventHandler(this.bAircraftShare_Click);
            // 
            // bMyControls
            // 
            resources.ApplyResources(this.bMyControls, "bMyControls");
            this.bMyControls.Name = "bMyControls";
            this.bMyControls.UseVisualStyleBackColor = true;
            this.bMyControls.Click += new EventHandler(this.bMyControls_Click);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] { this.copyToolStripMenuItem });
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
            this.cbShareATC.CheckedChanged += new EventHandler(this.cbShareATC_CheckedChanged);
            // 
            // Client
            // 
            this.AcceptButton = this.btnSend;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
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
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "Client";
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.FormClosing += new FormClosingEventHandler(this.Client_FormClosing);
            this.Load += new EventHandler(this.Client_Load);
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
}
