// Stand-in for the simulator's SimConnect API, written for this project so its code runs
// without a simulator; it is not the real library. It keeps a small world (world.txt), answers
// through the window message the program names and reads commands from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

#pragma warning disable 67 // OnRecvWeatherObservation: nothing the program calls asks for it

namespace LockheedMartin.Prepar3D.SimConnect
{
    public class SimConnect : IDisposable
    {
        public const uint SIMCONNECT_OBJECT_ID_USER = 0;
        public const uint SIMCONNECT_UNUSED = 0xFFFFFFFF;
        public const uint SIMCONNECT_GROUP_PRIORITY_HIGHEST_MASKABLE = 10000000;

        public delegate void RecvOpenEventHandler(SimConnect sender, SIMCONNECT_RECV_OPEN data);
        public delegate void RecvQuitEventHandler(SimConnect sender, SIMCONNECT_RECV data);
        public delegate void RecvExceptionEventHandler(SimConnect sender, SIMCONNECT_RECV_EXCEPTION data);
        public delegate void RecvSystemStateEventHandler(SimConnect sender, SIMCONNECT_RECV_SYSTEM_STATE data);
        public delegate void RecvEventEventHandler(SimConnect sender, SIMCONNECT_RECV_EVENT data);
        public delegate void RecvEventFilenameEventHandler(SimConnect sender, SIMCONNECT_RECV_EVENT_FILENAME data);
        public delegate void RecvEventObjectAddremoveEventHandler(SimConnect sender, SIMCONNECT_RECV_EVENT_OBJECT_ADDREMOVE data);
        public delegate void RecvSimobjectDataEventHandler(SimConnect sender, SIMCONNECT_RECV_SIMOBJECT_DATA data);
        public delegate void RecvSimobjectDataBytypeEventHandler(SimConnect sender, SIMCONNECT_RECV_SIMOBJECT_DATA_BYTYPE data);
        public delegate void RecvWeatherObservationEventHandler(SimConnect sender, SIMCONNECT_RECV_WEATHER_OBSERVATION data);
        public delegate void RecvAssignedObjectIdEventHandler(SimConnect sender, SIMCONNECT_RECV_ASSIGNED_OBJECT_ID data);

        public event RecvOpenEventHandler OnRecvOpen;
        public event RecvQuitEventHandler OnRecvQuit;
        public event RecvExceptionEventHandler OnRecvException;
        public event RecvSystemStateEventHandler OnRecvSystemState;
        public event RecvEventEventHandler OnRecvEvent;
        public event RecvEventFilenameEventHandler OnRecvEventFilename;
        public event RecvEventObjectAddremoveEventHandler OnRecvEventObjectAddremove;
        public event RecvSimobjectDataEventHandler OnRecvSimobjectData;
        public event RecvSimobjectDataBytypeEventHandler OnRecvSimobjectDataBytype;
        public event RecvWeatherObservationEventHandler OnRecvWeatherObservation;
        public event RecvAssignedObjectIdEventHandler OnRecvAssignedObjectId;

        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly StringComparer Nocase = StringComparer.OrdinalIgnoreCase;
        static readonly MethodInfo DefWndProc = typeof(Control).GetMethod("DefWndProc", BindingFlags.Instance | BindingFlags.NonPublic);
        // One lock for the world and all connections; events are raised outside it.
        static readonly object Gate = new object();
        // The world: objects by id (user = 0), each a table of variables (string or double).
        static Dictionary<uint, Dictionary<string, object>> objects;
        static HashSet<string> models;
        static string aircraftFile = "";
        static uint nextId = 1;
        static SimConnect current;
        static Thread input;

        class Loop { public uint Def, Obj; public int Ms; public DateTime Due; }

        readonly IntPtr hWnd;
        readonly int msg;
        readonly Queue<Action> queue = new Queue<Action>();
        readonly Dictionary<uint, List<string>> defs = new Dictionary<uint, List<string>>();
        readonly Dictionary<uint, Type> structs = new Dictionary<uint, Type>();
        readonly Dictionary<uint, Loop> loops = new Dictionary<uint, Loop>();
        readonly Dictionary<string, List<uint>> sysEvents = new Dictionary<string, List<uint>>(Nocase);
        readonly Dictionary<uint, string> simEvents = new Dictionary<uint, string>();
        readonly Dictionary<uint, uint> groups = new Dictionary<uint, uint>();
        readonly Dictionary<string, uint[]> inputs = new Dictionary<string, uint[]>(Nocase);
        readonly List<uint> owned = new List<uint>();
        System.Threading.Timer timer;
        bool posted, closed;

        public SimConnect(string name, IntPtr hWnd, uint userEventWin32, WaitHandle hEvent, uint configIndex)
        {
            // The name, wait handle and config index go unused, and with a zero window handle
            // nothing is ever posted, unlike the real library, which can also signal the wait
            // handle.
            this.hWnd = hWnd;
            msg = unchecked((int)userEventWin32);
            lock (Gate)
            {
                if (objects == null) Load();
                if (input == null) (input = new Thread(ReadInput) { IsBackground = true }).Start();
                current = this;
                timer = new System.Threading.Timer(Tick, null, 50, 50);
                // The program tells simulators apart by this name: "Lockheed" and "v4" mean Prepar3D v4.
                var open = new SIMCONNECT_RECV_OPEN { szApplicationName = "Lockheed Martin Prepar3D v4", dwApplicationVersionMajor = 4, dwApplicationBuildMajor = 14 };
                Add(() => OnRecvOpen?.Invoke(this, open));
            }
            Post();
        }

        void Add(Action a)
        {
            lock (Gate) if (!closed) queue.Enqueue(a);
        }

        // Has the window's thread call its DefWndProc with the user message (that calls ReceiveMessage).
        void Post()
        {
            Control c = hWnd == IntPtr.Zero ? null : Control.FromHandle(hWnd);
            lock (Gate)
            {
                if (c == null || posted || queue.Count == 0) return;
                posted = true;
            }
            try
            {
                c.BeginInvoke((MethodInvoker)delegate
                {
                    lock (Gate) posted = false;
                    try { DefWndProc.Invoke(c, new object[] { Message.Create(hWnd, msg, IntPtr.Zero, IntPtr.Zero) }); }
                    catch (Exception) { }
                });
            }
            catch (Exception)
            {
                lock (Gate) posted = false;
            }
        }

        // Raises the queued answers one at a time; handlers may re-enter.
        public void ReceiveMessage()
        {
            while (true)
            {
                Action a;
                lock (Gate)
                {
                    if (queue.Count == 0) return;
                    a = queue.Dequeue();
                }
                try { a(); }
                catch { Post(); throw; }
            }
        }

        // Objects this connection created leave with it.
        public void Dispose()
        {
            lock (Gate)
            {
                Close();
                queue.Clear();
                owned.ForEach(id => objects.Remove(id));
                owned.Clear();
            }
        }

        void Close()
        {
            closed = true;
            timer?.Dispose();
            loops.Clear();
            if (current == this) current = null;
        }

        public void AddToDataDefinition(Enum def, string datum, string units, SIMCONNECT_DATATYPE type, float epsilon, uint datumId)
        {
            lock (Gate)
            {
                // Only the datum name is kept, and units, data type and epsilon are ignored, so
                // values come back as stored in the world rather than converted to the requested
                // units as the real library does.
                if (!defs.ContainsKey(Id(def))) defs[Id(def)] = new List<string>();
                defs[Id(def)].Add(datum ?? "");
            }
        }

        public void RegisterDataDefineStruct<T>(Enum def)
        {
            lock (Gate) structs[Id(def)] = typeof(T);
        }

        public void RegisterStruct<RECV, T>(Enum id) { }

        // ONCE answers now; SIM_FRAME (20/s) and SECOND repeat until the request id comes with NEVER.
        public void RequestDataOnSimObject(Enum request, Enum def, uint objectId, SIMCONNECT_PERIOD period, SIMCONNECT_DATA_REQUEST_FLAG flags, uint origin, uint interval, uint limit)
        {
            lock (Gate)
            {
                loops.Remove(Id(request));
                // Flags, origin, interval and limit are ignored, and SIM_FRAME is a 50 ms timer
                // here instead of every simulation frame as in the real library.
                if (period == SIMCONNECT_PERIOD.ONCE && objects.ContainsKey(objectId))
                    AddData(Id(request), Id(def), objectId);
                else if (period == SIMCONNECT_PERIOD.SIM_FRAME || period == SIMCONNECT_PERIOD.SECOND)
                    loops[Id(request)] = new Loop { Def = Id(def), Obj = objectId, Ms = period == SIMCONNECT_PERIOD.SECOND ? 1000 : 50 };
            }
            Post();
        }

        // One BYTYPE answer per aircraft within the radius of the user aircraft, itself included.
        public void RequestDataOnSimObjectType(Enum request, Enum def, uint radiusMeters, SIMCONNECT_SIMOBJECT_TYPE type)
        {
            lock (Gate)
            {
                objects.TryGetValue(0, out var user);
                List<uint> ids = objects.Keys.Where(k => k == 0 || (user != null && radiusMeters > 0
                    && Dist(user, objects[k]) <= radiusMeters)).OrderBy(k => k).ToList();
                for (int i = 0; i < ids.Count; i++)
                {
                    var b = new SIMCONNECT_RECV_SIMOBJECT_DATA_BYTYPE { dwentrynumber = (uint)i + 1, dwoutof = (uint)ids.Count };
                    Data(b, Id(request), Id(def), ids[i]);
                    Add(() => OnRecvSimobjectDataBytype?.Invoke(this, b));
                }
            }
            Post();
        }

        // Writes the struct's fields back to the object's variables, by the definition's datums.
        public void SetDataOnSimObject(Enum def, uint objectId, SIMCONNECT_DATA_SET_FLAG flags, object data)
        {
            // Flags are ignored and only the stored variables change, whereas the real library
            // hands the values to the simulator.
            lock (Gate)
            {
                if (data == null || !defs.TryGetValue(Id(def), out var names) || !objects.TryGetValue(objectId, out var vars)) return;
                FieldInfo[] f = Fields(data.GetType());
                for (int i = 0; i < f.Length && i < names.Count; i++) vars[names[i]] = Store(f[i].GetValue(data));
            }
        }

        void Tick(object state)
        {
            lock (Gate)
            {
                DateTime now = DateTime.UtcNow;
                foreach (var kv in loops.Where(kv => now >= kv.Value.Due).ToList())
                {
                    kv.Value.Due = now.AddMilliseconds(kv.Value.Ms - 25);
                    if (!objects.ContainsKey(kv.Value.Obj)) loops.Remove(kv.Key);
                    else if (queue.Count < 1000) AddData(kv.Key, kv.Value.Def, kv.Value.Obj);
                }
            }
            Post();
        }

        void AddData(uint req, uint def, uint obj)
        {
            var d = new SIMCONNECT_RECV_SIMOBJECT_DATA();
            Data(d, req, def, obj);
            Add(() => OnRecvSimobjectData?.Invoke(this, d));
        }

        // dwData[0] is the registered struct, its fields (declaration order) set from the datums in order.
        void Data(SIMCONNECT_RECV_SIMOBJECT_DATA d, uint req, uint def, uint obj)
        {
            d.dwRequestID = req;
            d.dwDefineID = def;
            d.dwObjectID = obj;
            List<string> names = defs.TryGetValue(def, out names) ? names : new List<string>();
            object box = structs.TryGetValue(def, out Type t) ? Activator.CreateInstance(t, true) : null;
            FieldInfo[] f = t == null ? new FieldInfo[0] : Fields(t);
            for (int i = 0; i < f.Length && i < names.Count; i++)
                f[i].SetValue(box, Conv(Get(objects[obj], names[i]), f[i].FieldType));
            d.dwData = new[] { box };
        }

        public void SubscribeToSystemEvent(Enum evt, string name)
        {
            lock (Gate)
            {
                if (!sysEvents.ContainsKey(name ?? "")) sysEvents[name ?? ""] = new List<uint>();
                sysEvents[name ?? ""].Add(Id(evt));
            }
        }

        public void MapClientEventToSimEvent(Enum evt, string name)
        {
            lock (Gate) simEvents[Id(evt)] = name ?? "";
        }

        public void AddClientEventToNotificationGroup(Enum group, Enum evt, bool maskable)
        {
            lock (Gate) groups[Id(evt)] = Id(group);
        }

        public void MapInputEventToClientEvent(Enum group, string keys, Enum down, uint downValue, Enum up, uint upValue, bool maskable)
        {
            // The up event, its value and the maskable flag are dropped, so a key mapped here only
            // ever raises its down event, while the real library can raise both.
            lock (Gate) inputs[keys ?? ""] = new[] { Id(group), Id(down), downValue };
        }

        /// <summary>
        /// Both calls are empty here, unlike the real library, which turns an input group on or off
        /// and sets its priority.
        /// </summary>
        public void SetInputGroupState(Enum group, uint state) { }
        public void SetInputGroupPriority(Enum group, uint priority) { }

        // Changes nothing here; one line on standard error shows what the program sent.
        public void TransmitClientEvent(uint objectId, Enum evt, uint data, Enum group, SIMCONNECT_EVENT_FLAG flags)
        {
            string name;
            lock (Gate)
                if (!simEvents.TryGetValue(Id(evt), out name) || name.Length == 0) name = evt.ToString();
            Console.Error.WriteLine("event " + objectId + " " + name + " " + data);
        }

        public void RequestSystemState(Enum request, string state)
        {
            var s = new SIMCONNECT_RECV_SYSTEM_STATE { dwRequestID = Id(request), szString = "" };
            lock (Gate)
            {
                // No aircraft loaded (the world names no aircraft file): AircraftLoaded gets no answer.
                if (Nocase.Equals(state, "AircraftLoaded") && aircraftFile.Length == 0) return;
                if (Nocase.Equals(state, "AircraftLoaded")) s.szString = aircraftFile;
                // Sim always answers 1 here and every other state gets an empty string and 0,
                // while the real library reports actual state values.
                if (Nocase.Equals(state, "Sim")) s.dwInteger = 1;
            }
            Add(() => OnRecvSystemState?.Invoke(this, s));
            Post();
        }

        // Raises the system event subscribed under this name (caller holds the lock).
        void SysEvent(string name, string arg)
        {
            if (!sysEvents.TryGetValue(name, out var ids)) return;
            foreach (uint id in ids)
            {
                if (Nocase.Equals(name, "ObjectRemoved"))
                {
                    var e = new SIMCONNECT_RECV_EVENT_OBJECT_ADDREMOVE { uEventID = id, uGroupID = SIMCONNECT_UNUSED, dwData = ToUint(arg) };
                    Add(() => OnRecvEventObjectAddremove?.Invoke(this, e));
                }
                else if (name.EndsWith("Loaded", StringComparison.OrdinalIgnoreCase))
                {
                    var e = new SIMCONNECT_RECV_EVENT_FILENAME { uEventID = id, uGroupID = SIMCONNECT_UNUSED, szFileName = arg ?? aircraftFile };
                    Add(() => OnRecvEventFilename?.Invoke(this, e));
                }
                else
                    Notify(id, SIMCONNECT_UNUSED, ToUint(arg));
            }
        }

        // Raises the client events mapped to a sim event name (else to input keys), as a user switch would.
        void SimEvent(string name, string arg)
        {
            var hits = simEvents.Where(kv => kv.Value.Length > 0 && Nocase.Equals(kv.Value, name)).ToList();
            foreach (var kv in hits) Notify(kv.Key, groups.TryGetValue(kv.Key, out uint g) ? g : SIMCONNECT_UNUSED, ToUint(arg));
            if (hits.Count == 0 && inputs.TryGetValue(name, out uint[] m)) Notify(m[1], m[0], arg == null ? m[2] : ToUint(arg));
        }

        void Notify(uint evt, uint group, uint data)
        {
            var e = new SIMCONNECT_RECV_EVENT { uEventID = evt, uGroupID = group, dwData = data };
            Add(() => OnRecvEvent?.Invoke(this, e));
        }

        public void AICreateNonATCAircraft(string title, string tail, SIMCONNECT_DATA_INITPOSITION pos, Enum request) { Create(title, tail, pos, request); }
        public void AICreateSimulatedObject(string title, SIMCONNECT_DATA_INITPOSITION pos, Enum request) { Create(title, "", pos, request); }

        // An installed title gets a new object at the position, any other exception 22 (create failed).
        void Create(string title, string tail, SIMCONNECT_DATA_INITPOSITION p, Enum request)
        {
            lock (Gate)
            {
                if (title == null || !models.Contains(title))
                {
                    var x = new SIMCONNECT_RECV_EXCEPTION { dwException = 22 };
                    Add(() => OnRecvException?.Invoke(this, x));
                }
                else
                {
                    // The init attitude is in degrees; the program reads these variables in radians.
                    double r = Math.PI / 180;
                    uint id = nextId++;
                    objects[id] = new Dictionary<string, object>(Nocase)
                    {
                        ["TITLE"] = title, ["ATC ID"] = tail ?? "", ["CATEGORY"] = "Airplane",
                        ["PLANE LATITUDE"] = p.Latitude, ["PLANE LONGITUDE"] = p.Longitude, ["PLANE ALTITUDE"] = p.Altitude,
                        ["PLANE PITCH DEGREES"] = p.Pitch * r, ["PLANE BANK DEGREES"] = p.Bank * r,
                        ["PLANE HEADING DEGREES TRUE"] = p.Heading * r, ["SIM ON GROUND"] = (double)p.OnGround,
                        ["AIRSPEED INDICATED"] = (double)p.Airspeed, ["AIRSPEED TRUE"] = (double)p.Airspeed
                    };
                    owned.Add(id);
                    var a = new SIMCONNECT_RECV_ASSIGNED_OBJECT_ID { dwRequestID = Id(request), dwObjectID = id };
                    Add(() => OnRecvAssignedObjectId?.Invoke(this, a));
                }
            }
            Post();
        }

        /// <summary>
        /// Empty here, whereas the real call ends the simulator's AI control of the object.
        /// </summary>
        public void AIReleaseControl(uint objectId, Enum request) { }

        public void AIRemoveObject(uint objectId, Enum request)
        {
            lock (Gate)
            {
                if (objectId == 0 || !objects.Remove(objectId)) return;
                owned.Remove(objectId);
                SysEvent("ObjectRemoved", objectId.ToString(Inv));
            }
            Post();
        }

        /// <summary>
        /// The client data calls are empty here, whereas the real library maps the name, defines
        /// the area and creates it.
        /// </summary>
        public void MapClientDataNameToID(string name, Enum id) { }
        public void AddToClientDataDefinition(Enum def, uint offset, uint size, float epsilon, uint datumId) { }
        public void CreateClientData(Enum id, uint size, SIMCONNECT_CREATE_CLIENT_DATA_FLAG flags) { }
        /// <summary>
        /// The weather calls only print a line here, whereas the real library changes the
        /// simulator's weather.
        /// </summary>
        public void WeatherSetModeCustom() { Console.Error.WriteLine("weather mode custom"); }
        public void WeatherSetModeGlobal() { Console.Error.WriteLine("weather mode global"); }
        public void WeatherSetObservation(uint seconds, string metar) { Console.Error.WriteLine("weather " + metar); }

        // Reads the world file (format at the top of world.txt); no file means no simulator.
        static void Load()
        {
            string path = Environment.GetEnvironmentVariable("SIMCONNECT_WORLD");
            try
            {
                path = path ?? Path.Combine(Path.GetDirectoryName(typeof(SimConnect).Assembly.Location), "world.txt");
                var objs = new Dictionary<uint, Dictionary<string, object>>();
                models = new HashSet<string>(Nocase);
                Dictionary<string, object> cur = null;
                foreach (string raw in File.ReadAllLines(path))
                {
                    string line = raw.Trim(), key = line.Split(' ')[0], rest = line.Substring(key.Length).Trim();
                    int eq = line.IndexOf('=');
                    if (line.Length == 0 || line[0] == '#') continue;
                    else if (key == "object") objs[uint.Parse(rest, Inv)] = cur = new Dictionary<string, object>(Nocase);
                    else if (key == "model") models.Add(rest);
                    else if (key == "aircraftfile") aircraftFile = rest;
                    else if (eq > 0 && cur != null) cur[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                    else throw new FormatException("bad line: " + line);
                }
                nextId = objs.Count == 0 ? 1 : Math.Max(1, objs.Keys.Max() + 1);
                objects = objs;
            }
            catch (Exception ex)
            {
                throw new COMException("SimConnect stand-in: no simulator world " + path + ": " + ex.Message, unchecked((int)0x80004005));
            }
        }

        static void ReadInput()
        {
            string line;
            try
            {
                while ((line = Console.In.ReadLine()) != null)
                {
                    try { Command(line.Trim()); }
                    catch (Exception ex) { Console.Error.WriteLine("simconnect: bad command '" + line + "': " + ex.Message); }
                }
            }
            catch (Exception) { }
        }

        // set <id> <VARIABLE>=<value> | list (objects to standard error) | event <SystemEvent> [data] |
        // simevent <SIM_EVENT> [data] | quit. The last three act on the latest live connection.
        static void Command(string line)
        {
            string[] w = (line + "  ").Split(new[] { ' ' }, 3);
            string verb = w[0], name = w[1], arg = w[2].Trim().Length > 0 ? w[2].Trim() : null;
            SimConnect c;
            lock (Gate)
            {
                c = current;
                if (verb == "set")
                {
                    uint id = uint.Parse(name, Inv);
                    if (!objects.ContainsKey(id)) objects[id] = new Dictionary<string, object>(Nocase);
                    nextId = Math.Max(nextId, id + 1);
                    objects[id][arg.Substring(0, arg.IndexOf('=')).Trim()] = arg.Substring(arg.IndexOf('=') + 1).Trim();
                }
                else if (verb == "list")
                {
                    Console.Error.WriteLine("list " + objects.Count);
                    foreach (var kv in objects.OrderBy(k => k.Key))
                        Console.Error.WriteLine("object\t" + kv.Key + "\t" + string.Join("\t", new[] { "TITLE", "ATC ID", "PLANE LATITUDE",
                            "PLANE LONGITUDE", "PLANE ALTITUDE" }.Select(n => Conv(Get(kv.Value, n), typeof(string)))));
                }
                else if (verb.Length == 0 || c == null)
                    return;
                else if (verb == "event")
                {
                    if (Nocase.Equals(name, "AircraftLoaded") && arg != null) aircraftFile = arg;
                    if (Nocase.Equals(name, "ObjectRemoved") && ToUint(arg) != 0) objects.Remove(ToUint(arg));
                    c.SysEvent(name, arg);
                }
                else if (verb == "simevent")
                    c.SimEvent(name, arg);
                else if (verb == "quit")
                {
                    c.Add(() => c.OnRecvQuit?.Invoke(c, new SIMCONNECT_RECV()));
                    c.Close();
                }
                else
                    throw new FormatException("unknown command");
            }
            c?.Post();
        }

        static uint Id(Enum e) => unchecked((uint)Convert.ToInt64(e, Inv));
        static uint ToUint(string s) => long.TryParse(s, NumberStyles.Integer, Inv, out long l) ? unchecked((uint)l) : 0;
        static object Get(Dictionary<string, object> vars, string name) => vars.TryGetValue(name, out object v) ? v : null;
        static string Text(object v) => Num(v).ToString("R", Inv);
        static double Num(object v) => v is double d ? d : double.TryParse(v as string, NumberStyles.Float, Inv, out d) ? d : 0;
        static FieldInfo[] Fields(Type t) => t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).OrderBy(f => f.MetadataToken).ToArray();

        // A world value (string, double, or null when missing) as a field type.
        static object Conv(object v, Type t)
        {
            if (t == typeof(string)) return v as string ?? (v == null ? "" : Text(v));
            if (t == typeof(bool)) return Num(v) != 0;
            if (t == typeof(SIMCONNECT_DATA_XYZ))
            {
                double[] p = (v as string ?? "").Split(',').Select(Num).Concat(new double[3]).ToArray();
                return new SIMCONNECT_DATA_XYZ { x = p[0], y = p[1], z = p[2] };
            }
            try { return Convert.ChangeType(Num(v), t, Inv); }
            catch (Exception) { return t.IsValueType ? Activator.CreateInstance(t) : null; }
        }

        // A field value back as a world value.
        static object Store(object v)
        {
            if (v is SIMCONNECT_DATA_XYZ p) return Text(p.x) + "," + Text(p.y) + "," + Text(p.z);
            if (v is bool b) return b ? 1.0 : 0.0;
            return v is IConvertible && !(v is string) ? (object)Convert.ToDouble(v, Inv) : v as string ?? "";
        }

        // Great-circle distance in meters between two objects.
        static double Dist(Dictionary<string, object> a, Dictionary<string, object> b)
        {
            double r = Math.PI / 180, la1 = Num(Get(a, "PLANE LATITUDE")) * r, la2 = Num(Get(b, "PLANE LATITUDE")) * r;
            double dl = (Num(Get(b, "PLANE LONGITUDE")) - Num(Get(a, "PLANE LONGITUDE"))) * r;
            double h = Math.Pow(Math.Sin((la2 - la1) / 2), 2) + Math.Cos(la1) * Math.Cos(la2) * Math.Pow(Math.Sin(dl / 2), 2);
            return 2 * 6371008.8 * Math.Asin(Math.Min(1, Math.Sqrt(h)));
        }
    }
}
