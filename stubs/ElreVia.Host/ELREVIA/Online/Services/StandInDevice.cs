// Stand-in for a PLC device and its runtime (ELREVIA.Online.Services), reached through the local
// gateway's channels. It parses the tagged service frames (the plain format of TaggedServiceWriter)
// and answers plainly:
//   group 1: 1 identification check (without an expected one: its own), 2 login (XOR or the
//            two-step asymmetric login), 10 session;
//   group 2: 1 application login, 2 logout, 3 create, 4 delete, 5/6/48 download and online change,
//            16 start (runs to the next breakpoint), 17 stop, 18 reset, 19 set and 20 delete
//            breakpoint, 23 status (with the halt address), 24 application list, 25 set next statement,
//            32 release forces, 34 single cycle, 40/41/42 read, write and force values, 47 reset origin.
//   group 8 files (in memory): 1 directory, 2 write and 3 read a file, a piece at an offset at a time;
//   group 0x1F settings, group 0x20 backup (simple backup only), group 2 0x36/0x37 save/restore retains.
// Its identification comes from the device object of the primary project that has its address.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Device;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.DeviceObject;

namespace ELREVIA.Online.Services
{
    public class StandInDevice
    {
        private static readonly Dictionary<string, StandInDevice> s_devices = new Dictionary<string, StandInDevice>();
        private uint _nextSessionId = 0x1000;
        private readonly Dictionary<uint, string> _sessions = new Dictionary<uint, string>();
        private readonly Dictionary<uint, byte[]> _loginValues = new Dictionary<uint, byte[]>();
        private readonly List<Application> _applications = new List<Application>();

        /// <summary>A folder in which each device keeps its applications between runs of the program
        /// (a file per address); null keeps them in memory only.</summary>
        public static string StateFolder { get; set; }

        /// <summary>Users (name, password) that every stand-in device created from now on knows;
        /// none means the devices have no user management and take any login.</summary>
        public static IDictionary<string, string> DefaultUsers { get; } = new Dictionary<string, string>();

        public StandInDevice(string stAddress, int nType, string stId, string stVersion, string stName)
        {
            Address = stAddress;
            DeviceType = nType;
            DeviceId = stId;
            DeviceVersion = stVersion;
            Name = stName;
            foreach (KeyValuePair<string, string> user in DefaultUsers)
                Users[user.Key] = user.Value;
        }

        public string Address { get; }
        public int DeviceType { get; }
        /// <summary>"vvvv pppp": vendor and product in hexadecimal.</summary>
        public string DeviceId { get; }
        public string DeviceVersion { get; }
        public string Name { get; }
        public int CommunicationBufferSize { get; set; } = 16384;
        public IDictionary<string, string> Users { get; } = new Dictionary<string, string>();
        public IList<Application> Applications => _applications;

        /// <summary>The device at the address; a new one takes its identification from the device
        /// object of the primary project that has this address.</summary>
        public static StandInDevice Get(string stAddress)
        {
            lock (s_devices)
            {
                if (!s_devices.TryGetValue(stAddress ?? string.Empty, out StandInDevice device))
                {
                    IDeviceObject deviceObject = FindDeviceObject(stAddress, out string stName);
                    IDeviceIdentification id = deviceObject?.DeviceIdentification;
                    device = new StandInDevice(stAddress ?? string.Empty, id?.Type ?? 0, id?.Id ?? "0000 0000", id?.Version ?? "0.0.0.0", stName ?? stAddress);
                    device.Load();
                    s_devices[device.Address] = device;
                }
                return device;
            }
        }

        /// <summary>Puts a device at its address (replacing one there).</summary>
        public static void Add(StandInDevice device)
        {
            lock (s_devices)
                s_devices[device.Address] = device;
        }

        /// <summary>Forgets every device (tests start from scratch).</summary>
        public static void Reset()
        {
            lock (s_devices)
                s_devices.Clear();
        }

        private static IDeviceObject FindDeviceObject(string stAddress, out string stName)
        {
            stName = null;
            IProject project = Engine.Instance.Projects.PrimaryProject;
            IObjectManager objectManager = PELTELOR.ElreVia.Core.ComponentModel.ComponentModel.Singleton.Resolve(typeof(IObjectManager), true, true) as IObjectManager;
            if (project == null || objectManager == null)
                return null;
            foreach (Guid guid in objectManager.GetAllObjects(project.Handle))
            {
                IMetaObjectStub stub = objectManager.GetMetaObjectStub(project.Handle, guid);
                if (!typeof(IDeviceObject).IsAssignableFrom(stub.ObjectType))
                    continue;
                IDeviceObject deviceObject = objectManager.GetObjectToRead(project.Handle, guid).Object as IDeviceObject;
                if (deviceObject != null && deviceObject.CommunicationAddress == stAddress)
                {
                    stName = stub.Name;
                    return deviceObject;
                }
            }
            return null;
        }

        /// <summary>One application on the device.</summary>
        public class Application
        {
            public string Name { get; set; }
            public string ParentName { get; set; }
            public uint SessionId { get; set; }
            public Guid CodeId { get; set; }
            public Guid DataId { get; set; }
            public bool Loaded { get; set; }
            public ApplicationState State { get; set; } = ApplicationState.stopped;
            public int Downloads { get; set; }
            public int OnlineChanges { get; set; }
            public int Cycles { get; set; }
            /// <summary>The top-level tags of the last download's frames, in order (each tag once).</summary>
            public List<uint> DownloadTags { get; } = new List<uint>();
            public int CodeBytes { get; set; }
            public Dictionary<string, byte[]> Values { get; } = new Dictionary<string, byte[]>();
            public Dictionary<string, byte[]> Forced { get; } = new Dictionary<string, byte[]>();
            public List<Breakpoint> Breakpoints { get; } = new List<Breakpoint>();
            /// <summary>The code address the application halts at (when State is Breakpoint).</summary>
            public ushort HaltArea { get; set; }
            public uint HaltOffset { get; set; }
            internal Guid PendingCodeId, PendingDataId;
            internal bool PendingOnlineChange;
        }

        /// <summary>A breakpoint as the device recorded it.</summary>
        public class Breakpoint
        {
            public ushort Area { get; set; }
            public uint Offset { get; set; }
            public uint[] Successors { get; set; }
            public bool Temporary { get; set; }
            public bool Data { get; set; }
            public int DataOffset { get; set; }
            public ushort DataLength { get; set; }
            public int HitCount { get; set; }
            public ushort HitCountCondition { get; set; }
            public uint TaskMask { get; set; }
            public string Condition { get; set; }
            public bool ExecutionPoint { get; set; }
            public string Code { get; set; }
        }

        public Application FindApplication(string stName) => _applications.FirstOrDefault(a => a.Name == stName);

        public byte[] Execute(byte[] request)
        {
            ServiceReader service = new ServiceReader(request, TargetByteOrder.LittleEndian);
            if (service.ServiceGroup == LicenseServiceGroup)
                return LicenseService(service).ToArray();
            if (service.ServiceGroup == BackupServiceGroup || service.ServiceGroup == SettingsServiceGroup
                || (service.ServiceGroup == 2 && (service.ServiceId == SaveRetainsService || service.ServiceId == RestoreRetainsService)))
                lock (this)
                    return FileSystemService(service).ToArray();
            TaggedServiceWriter reply = new TaggedServiceWriter(int.MaxValue, service.Protocol, TargetByteOrder.LittleEndian,
                service.ServiceGroup, service.ServiceId, service.SessionId);
            lock (this)
            {
                if (service.ServiceGroup == 1)
                    DeviceService(service, reply);
                else if ((service.ServiceGroup == 2 || service.ServiceGroup == FileServiceGroup) && !_sessions.ContainsKey(service.SessionId))
                    Result(reply, 65407, ERROR.NoObject);
                else if (service.ServiceGroup == 2)
                    ApplicationService(service, reply);
                else if (service.ServiceGroup == FileServiceGroup)
                    FileService(service, reply);
                else
                    Result(reply, 65407, ERROR.L7UnknownCmd);
                Save();
            }
            return reply.ToArray();
        }

        #region State between runs

        /// <summary>The applications as kept in the state file.</summary>
        public class SavedState
        {
            public uint NextSessionId;
            public List<SavedApplication> Applications = new List<SavedApplication>();
        }

        public class SavedApplication
        {
            public string Name, ParentName;
            public uint SessionId;
            public Guid CodeId, DataId;
            public bool Loaded;
            public ApplicationState State;
            public int Downloads, OnlineChanges, Cycles;
            public List<uint> DownloadTags = new List<uint>();
            public List<string> Values = new List<string>();
            public List<string> Forced = new List<string>();
        }

        private string StateFile => StateFolder == null ? null
            : System.IO.Path.Combine(StateFolder, "StandInDevice_" + string.Concat((Address ?? string.Empty).Select(c => char.IsLetterOrDigit(c) ? c : '_')) + ".xml");

        private static string Entry(KeyValuePair<string, byte[]> value) => value.Key + "=" + BitConverter.ToString(value.Value);

        private static void ReadEntries(IEnumerable<string> entries, Dictionary<string, byte[]> target)
        {
            foreach (string entry in entries)
            {
                int eq = entry.IndexOf('=');
                string hex = entry.Substring(eq + 1);
                target[entry.Substring(0, eq)] = hex.Length == 0 ? new byte[0] : hex.Split('-').Select(h => Convert.ToByte(h, 16)).ToArray();
            }
        }

        private void Load()
        {
            string stFile = StateFile;
            if (stFile == null || !System.IO.File.Exists(stFile))
                return;
            SavedState state;
            using (var stream = System.IO.File.OpenRead(stFile))
                state = (SavedState)new System.Xml.Serialization.XmlSerializer(typeof(SavedState)).Deserialize(stream);
            _nextSessionId = Math.Max(_nextSessionId, state.NextSessionId);
            foreach (SavedApplication saved in state.Applications)
            {
                var app = new Application
                {
                    Name = saved.Name, ParentName = saved.ParentName, SessionId = saved.SessionId, CodeId = saved.CodeId, DataId = saved.DataId,
                    Loaded = saved.Loaded, State = saved.State, Downloads = saved.Downloads, OnlineChanges = saved.OnlineChanges, Cycles = saved.Cycles
                };
                app.DownloadTags.AddRange(saved.DownloadTags);
                ReadEntries(saved.Values, app.Values);
                ReadEntries(saved.Forced, app.Forced);
                _applications.Add(app);
            }
        }

        private void Save()
        {
            string stFile = StateFile;
            if (stFile == null)
                return;
            var state = new SavedState { NextSessionId = _nextSessionId };
            foreach (Application app in _applications)
            {
                var saved = new SavedApplication
                {
                    Name = app.Name, ParentName = app.ParentName, SessionId = app.SessionId, CodeId = app.CodeId, DataId = app.DataId,
                    Loaded = app.Loaded, State = app.State, Downloads = app.Downloads, OnlineChanges = app.OnlineChanges, Cycles = app.Cycles
                };
                saved.DownloadTags.AddRange(app.DownloadTags);
                saved.Values.AddRange(app.Values.Select(Entry));
                saved.Forced.AddRange(app.Forced.Select(Entry));
                state.Applications.Add(saved);
            }
            System.IO.Directory.CreateDirectory(StateFolder);
            using (var stream = System.IO.File.Create(stFile))
                new System.Xml.Serialization.XmlSerializer(typeof(SavedState)).Serialize(stream, state);
        }

        #endregion

        private static void Result(IComplexNodeWriter node, int nTag, ERROR result)
        {
            node.AddDataTag(nTag, ContentAlignment.Align40).Write((ushort)result);
        }

        private static Dictionary<uint, IServiceTagReader> Tags(IEnumerable<IServiceTagReader> tags)
        {
            Dictionary<uint, IServiceTagReader> result = new Dictionary<uint, IServiceTagReader>();
            foreach (IServiceTagReader tag in tags)
                if (!result.ContainsKey(tag.TagId))
                    result[tag.TagId] = tag;
            return result;
        }

        private static IEnumerable<IServiceTagReader> Content(IServiceReader service, uint complexTag)
        {
            IServiceTagReader complex = service.FirstOrDefault(t => t.TagId == complexTag);
            return complex ?? Enumerable.Empty<IServiceTagReader>();
        }

        #region Device services (group 1)

        private void DeviceService(ServiceReader service, TaggedServiceWriter reply)
        {
            Dictionary<uint, IServiceTagReader> tags = Tags(service);
            switch (service.ServiceId)
            {
                case 1:
                    CheckIdentification(tags, reply);
                    break;
                case 10:
                    uint session = _nextSessionId++;
                    _sessions[session] = null;
                    reply.AddDataTag(33, ContentAlignment.Align40).Write(session);
                    reply.AddDataTag(70, ContentAlignment.Align40).Write((uint)CryptType.ASYMMETRIC);
                    break;
                case 2:
                    Login(service.SessionId, tags, reply);
                    break;
                default:
                    Result(reply, 65407, ERROR.L7UnknownCmd);
                    break;
            }
        }

        private static uint IdNumber(string stId)
        {
            try
            {
                string[] parts = stId.Split(' ');
                return (uint)Convert.ToUInt16(parts[0], 16) << 16 | Convert.ToUInt16(parts[1], 16);
            }
            catch
            {
                return 0;
            }
        }

        private static uint VersionNumber(string stVersion)
        {
            if (!Version.TryParse(stVersion, out Version v))
                return 0;
            return (uint)(byte)v.Major << 24 | (uint)(byte)v.Minor << 16 | (uint)(byte)Math.Max(v.Build, 0) << 8 | (byte)Math.Max(v.Revision, 0);
        }

        /// <summary>Compares the expected type, id and major version with its own.</summary>
        private void CheckIdentification(Dictionary<uint, IServiceTagReader> tags, TaggedServiceWriter reply)
        {
            ERROR result = ERROR.Ok;
            if (tags.TryGetValue(1, out IServiceTagReader expected) && DeviceType != 0)
            {
                uint type = expected.ReadUInt();
                uint id = expected.ReadUInt();
                uint version = expected.ReadUInt();
                if (type != (uint)DeviceType)
                    result = ERROR.TypeMismatch;
                else if (id != 0 && id != IdNumber(DeviceId))
                    result = ERROR.IdMismatch;
                else if (version != 0 && (version & 0xFF000000) != (VersionNumber(DeviceVersion) & 0xFF000000))
                    result = ERROR.VersionMismatch;
            }
            Result(reply, 5, result);
            IDataNodeWriter own = reply.AddDataTag(1, ContentAlignment.Align40);
            own.Write((uint)DeviceType);
            own.Write(IdNumber(DeviceId));
            own.Write(VersionNumber(DeviceVersion));
            WriteLengthAndText(reply.AddDataTag(2, ContentAlignment.Align40), Name ?? string.Empty);
            WriteLengthAndText(reply.AddDataTag(3, ContentAlignment.Align40), string.Empty);
            reply.AddDataTag(6, ContentAlignment.Align40).Write(VersionNumber(RuntimeVersion));
        }

        private static void WriteLengthAndText(IDataNodeWriter node, string stText)
        {
            node.Write((uint)stText.Length);
            node.Write(stText, Encoding.Unicode);
            node.AlignWithFillByte(0);
        }

        /// <summary>
        /// The asymmetric login: step 1 (tag 37 = 1) hands out a value and a salt and answers
        /// Pending; step 2 checks user and password. A login without step number is the XOR login.
        /// </summary>
        private void Login(uint session, Dictionary<uint, IServiceTagReader> tags, TaggedServiceWriter reply)
        {
            if (!_sessions.ContainsKey(session))
            {
                Result(reply, 65407, ERROR.NoObject);
                return;
            }
            uint step = tags.TryGetValue(37, out IServiceTagReader stepTag) ? stepTag.ReadUInt() : 0;
            IComplexNodeWriter answer = reply.AddComplexTag(65410);
            if (step == 1)
            {
                byte[] value = Guid.NewGuid().ToByteArray();
                _loginValues[session] = value;
                Result(answer, 32, ERROR.Pending);
                answer.AddDataTag(33, ContentAlignment.Align40).Write(session);
                IDataNodeWriter salt = reply.AddDataTag(39, ContentAlignment.Align40);
                salt.Write(Address ?? string.Empty, Encoding.UTF8);
                salt.AlignWithFillByte(0);
                reply.AddDataTag(38, ContentAlignment.Align40).Write(value);
                return;
            }

            string stUser = string.Empty;
            byte[] password = new byte[0];
            if (tags.TryGetValue(129, out IServiceTagReader credentials))
            {
                Dictionary<uint, IServiceTagReader> c = Tags(credentials);
                if (c.TryGetValue(16, out IServiceTagReader user))
                    stUser = user.ReadString(Encoding.UTF8);
                if (c.TryGetValue(17, out IServiceTagReader pw))
                    password = pw.ReadBytes();
            }
            bool bOk = Users.Count == 0;
            if (!bOk && Users.TryGetValue(stUser, out string stPassword))
            {
                byte[] expected = step == 2
                    ? SecurityEncryptionService.Encrypt(2, stPassword, _loginValues.TryGetValue(session, out byte[] v) ? v : new byte[0], Address ?? string.Empty, 0)
                    : null;
                bOk = expected != null && password.Take(expected.Length).SequenceEqual(expected);
            }
            Result(answer, 32, bOk ? ERROR.Ok : ERROR.Failed);
            if (bOk)
            {
                _sessions[session] = stUser;
                answer.AddDataTag(33, ContentAlignment.Align40).Write(session);
            }
        }

        #endregion

        #region Application services (group 2)

        private void ApplicationService(ServiceReader service, TaggedServiceWriter reply)
        {
            switch (service.ServiceId)
            {
                case 1: LoginApplication(service, reply); break;
                case 2: Result(reply, 1, ERROR.Ok); break;
                case 3: CreateApplication(service, reply); break;
                case 4: DeleteApplication(service, reply); break;
                case 5:
                case 6:
                case 48: Download(service, reply); break;
                case 16: SetState(service, reply, 1, ApplicationState.Run); break;
                case 17: SetState(service, reply, 65407, ApplicationState.stopped); break;
                case 34: SetState(service, reply, 65407, ApplicationState.SingleCycle); break;
                case 18: ResetApplication(service, reply); break;
                case 19: SetBreakpoint(service, reply); break;
                case 20: DeleteBreakpoint(service, reply); break;
                case 25: SetNextStatement(service, reply); break;
                case 23: ReadStatus(service, reply); break;
                case 24: ReadApplicationList(reply); break;
                case 47: ResetOrigin(); Result(reply, 65407, ERROR.Ok); break;
                case 32: ReleaseForces(service, reply); break;
                case 40: ReadValues(service, reply); break;
                case 41:
                case 42: WriteValues(service, reply, service.ServiceId == 42); break;
                default: Result(reply, 65407, ERROR.L7UnknownCmd); break;
            }
        }

        private Application BySession(IServiceReader service, uint complexTag = 129, uint sessionTag = 17)
        {
            IServiceTagReader tag = Content(service, complexTag).FirstOrDefault(t => t.TagId == sessionTag);
            if (tag == null)
                return null;
            uint session = tag.ReadUInt();
            return _applications.FirstOrDefault(a => a.SessionId == session && session != 0);
        }

        private static string Text(IEnumerable<IServiceTagReader> tags, uint tagId)
        {
            IServiceTagReader tag = tags.FirstOrDefault(t => t.TagId == tagId);
            return tag?.ReadString(Encoding.ASCII);
        }

        private void LoginApplication(IServiceReader service, TaggedServiceWriter reply)
        {
            List<IServiceTagReader> tags = Content(service, 129).ToList();
            Application app = FindApplication(Text(tags, 16));
            if (app == null)
            {
                Result(reply, 1, ERROR.NoObject);
                return;
            }
            IServiceTagReader ids = tags.FirstOrDefault(t => t.TagId == 17);
            Guid code = ids != null ? new Guid(ids.ReadBytes(16)) : Guid.Empty;
            Result(reply, 1, ERROR.Ok);
            reply.AddDataTag(2, ContentAlignment.Align40).Write(app.SessionId);
            reply.AddDataTag(3, ContentAlignment.Align40).Write((ushort)(!app.Loaded ? 0 : app.CodeId == code ? 1 : 2));
            IDataNodeWriter own = reply.AddDataTag(4, ContentAlignment.Align40);
            own.Write(app.CodeId.ToByteArray());
            own.Write(app.DataId.ToByteArray());
        }

        private void ReadApplicationList(TaggedServiceWriter reply)
        {
            foreach (Application app in _applications)
            {
                IComplexNodeWriter entry = reply.AddComplexTag(129);
                IDataNodeWriter name = entry.AddDataTag(16, ContentAlignment.Align40);
                name.Write(app.Name, Encoding.ASCII);
                name.AlignWithFillByte(0);
                entry.AddDataTag(17, ContentAlignment.Align40).Write((ushort)app.State);
            }
        }

        private void CreateApplication(IServiceReader service, TaggedServiceWriter reply)
        {
            List<IServiceTagReader> tags = Content(service, 129).ToList();
            string stName = Text(tags, 16);
            if (string.IsNullOrEmpty(stName))
            {
                Result(reply, 1, ERROR.Parameter);
                return;
            }
            Application app = FindApplication(stName);
            if (app == null)
            {
                app = new Application { Name = stName, ParentName = Text(tags, 18), SessionId = _nextSessionId++ };
                _applications.Add(app);
            }
            Result(reply, 1, ERROR.Ok);
            reply.AddDataTag(2, ContentAlignment.Align40).Write(app.SessionId);
        }

        private void DeleteApplication(IServiceReader service, TaggedServiceWriter reply)
        {
            Application app = FindApplication(Text(Content(service, 129), 16));
            IComplexNodeWriter answer = reply.AddComplexTag(129);
            if (app == null)
            {
                Result(answer, 1, ERROR.Parameter);
                return;
            }
            _applications.Remove(app);
            Result(answer, 1, ERROR.Ok);
        }

        /// <summary>
        /// Takes the frames of a download or online change: the first frame (flags bit 0 clear)
        /// names the code and data ids; the finish node (tag 134) makes them the loaded ones.
        /// </summary>
        private void Download(IServiceReader service, TaggedServiceWriter reply)
        {
            IServiceTagReader head = service.FirstOrDefault(t => t.TagId == 0);
            if (head == null)
            {
                Result(reply, 1, ERROR.Parameter);
                return;
            }
            uint session = head.ReadUInt();
            ushort flags = head.ReadUShort();
            head.ReadUShort();
            Application app = _applications.FirstOrDefault(a => a.SessionId == session);
            if (app == null)
            {
                Result(reply, 1, ERROR.NoObject);
                return;
            }
            if ((flags & 1) == 0)
            {
                app.PendingCodeId = new Guid(head.ReadBytes(16));
                app.PendingDataId = new Guid(head.ReadBytes(16));
                app.PendingOnlineChange = service.ServiceId == 6;
                app.DownloadTags.Clear();
                app.CodeBytes = 0;
            }
            foreach (IServiceTagReader tag in service)
            {
                if (!app.DownloadTags.Contains(tag.TagId))
                    app.DownloadTags.Add(tag.TagId);
                if (tag.TagId == 130)
                    foreach (IServiceTagReader pou in tag)
                        foreach (IServiceTagReader code in pou.Where(c => c.TagId == 34))
                            app.CodeBytes += code.ReadInt();
                if (tag.TagId == 134)
                {
                    app.CodeId = app.PendingCodeId;
                    app.DataId = app.PendingDataId;
                    app.Loaded = true;
                    if (app.PendingOnlineChange)
                        app.OnlineChanges++;
                    else
                    {
                        app.Downloads++;
                        app.State = ApplicationState.stopped;
                        app.Values.Clear();
                        app.Forced.Clear();
                        app.Breakpoints.Clear();
                    }
                }
            }
            IDataNodeWriter result = reply.AddDataTag(1, ContentAlignment.Align40);
            result.Write((ushort)ERROR.Ok);
        }

        private void SetState(IServiceReader service, TaggedServiceWriter reply, int nResultTag, ApplicationState state)
        {
            Application app = BySession(service);
            if (app == null || !app.Loaded)
            {
                Result(reply, nResultTag, app == null ? ERROR.NoObject : ERROR.Failed);
                return;
            }
            if (state == ApplicationState.SingleCycle)
                app.Cycles++;
            else if (state == ApplicationState.Run)
                state = RunToNextBreakpoint(app);
            app.State = state;
            Result(reply, nResultTag, ERROR.Ok);
        }

        /// <summary>
        /// The code runs in address order, cycle after cycle: from a halt it runs on to the next code
        /// breakpoint after the halt address, else (next cycle) to the first one; a temporary
        /// breakpoint is removed when it is reached. Without code breakpoints the application runs.
        /// </summary>
        private static ApplicationState RunToNextBreakpoint(Application app)
        {
            List<Breakpoint> code = app.Breakpoints.Where(b => !b.Data).OrderBy(b => b.Area).ThenBy(b => b.Offset).ToList();
            if (code.Count == 0)
                return ApplicationState.Run;
            bool bHalted = app.State == ApplicationState.Breakpoint;
            Breakpoint next = code.FirstOrDefault(b => bHalted && (b.Area > app.HaltArea || b.Area == app.HaltArea && b.Offset > app.HaltOffset)) ?? code[0];
            app.HaltArea = next.Area;
            app.HaltOffset = next.Offset;
            if (next.Temporary)
                app.Breakpoints.Remove(next);
            return ApplicationState.Breakpoint;
        }

        private void DeleteBreakpoint(IServiceReader service, TaggedServiceWriter reply)
        {
            Application app = BySession(service, 129, 0x11);
            if (app == null)
            {
                Result(reply, 65407, ERROR.NoObject);
                return;
            }
            foreach (IServiceTagReader tag in Content(service, 129).Where(t => t.TagId == 0x12 || t.TagId == 0x1a))
            {
                ushort area = tag.ReadUShort();
                int offset = tag.ReadInt();
                app.Breakpoints.RemoveAll(b => b.Data == (tag.TagId == 0x1a) && b.Area == area && (b.Data ? b.DataOffset == offset : b.Offset == (uint)offset));
            }
            Result(reply, 65407, ERROR.Ok);
        }

        private void SetNextStatement(IServiceReader service, TaggedServiceWriter reply)
        {
            Application app = BySession(service);
            IServiceTagReader address = Content(service, 129).FirstOrDefault(t => t.TagId == 18);
            if (app == null || address == null || app.State != ApplicationState.Breakpoint)
            {
                Result(reply, 65407, app == null ? ERROR.NoObject : ERROR.Failed);
                return;
            }
            app.HaltArea = address.ReadUShort();
            app.HaltOffset = (uint)address.ReadInt();
            Result(reply, 65407, ERROR.Ok);
        }

        /// <summary>Warm and cold reset clear the values that are not forced; origin deletes the application.</summary>
        private void ResetApplication(IServiceReader service, TaggedServiceWriter reply)
        {
            Application app = BySession(service);
            if (app == null)
            {
                Result(reply, 117, ERROR.NoObject);
                return;
            }
            IServiceTagReader option = Content(service, 129).FirstOrDefault(t => t.TagId == 16);
            ResetOption resetOption = option != null ? (ResetOption)option.ReadShort() : ResetOption.ResetWarm;
            if (resetOption == ResetOption.ResetOriginal)
                _applications.Remove(app);
            else
            {
                app.Values.Clear();
                app.Forced.Clear();
                app.State = ApplicationState.stopped;
            }
            Result(reply, 117, ERROR.Ok);
        }

        private void SetBreakpoint(IServiceReader service, TaggedServiceWriter reply)
        {
            Application app = BySession(service, 129, 0x11);
            if (app == null)
            {
                Result(reply, 65407, ERROR.NoObject);
                return;
            }
            Breakpoint bp = new Breakpoint();
            foreach (IServiceTagReader tag in Content(service, 129))
            {
                switch (tag.TagId)
                {
                    case 0x12:
                        bp.Area = tag.ReadUShort();
                        ushort successors = tag.ReadUShort();
                        bp.Temporary = tag.ReadInt() != 0;
                        bp.Offset = tag.ReadUInt();
                        bp.Successors = Enumerable.Range(0, successors).Select(i => tag.ReadUInt()).ToArray();
                        break;
                    case 0x1a:
                        bp.Data = true;
                        bp.Area = tag.ReadUShort();
                        bp.DataLength = tag.ReadUShort();
                        bp.DataOffset = tag.ReadInt();
                        break;
                    case 0x13:
                        bp.HitCount = tag.ReadInt();
                        bp.HitCountCondition = tag.ReadUShort();
                        tag.ReadUShort();
                        tag.ReadInt();
                        tag.ReadInt();
                        bp.TaskMask = tag.ReadUInt();
                        break;
                    case 0x15:
                        bp.Condition = Encoding.UTF8.GetString(tag.ReadBytes().Skip(1).TakeWhile(b => b != 0).ToArray());
                        break;
                    case 0x17:
                        bp.ExecutionPoint = true;
                        break;
                    case 0x16:
                        bp.Code = Encoding.UTF8.GetString(tag.ReadBytes().Skip(1).TakeWhile(b => b != 0).ToArray());
                        break;
                }
            }
            app.Breakpoints.RemoveAll(b => b.Data == bp.Data && b.Area == bp.Area && b.Offset == bp.Offset && b.DataOffset == bp.DataOffset);
            app.Breakpoints.Add(bp);
            Result(reply, 65407, ERROR.Ok);
        }

        private void ReadStatus(IServiceReader service, TaggedServiceWriter reply)
        {
            Application app = BySession(service);
            if (app == null)
            {
                Result(reply, 1, ERROR.NoObject);
                return;
            }
            reply.AddDataTag(1, ContentAlignment.Align40).Write((ushort)app.State);
            reply.AddDataTag(2, ContentAlignment.Align40).Write((uint)(app.Forced.Count > 0 ? OperatingState.ForceActive : OperatingState.None));
            if (app.State == ApplicationState.Breakpoint)
            {
                IDataNodeWriter halt = reply.AddDataTag(3, ContentAlignment.Align40);
                halt.Write(app.HaltArea);
                halt.Write((int)app.HaltOffset);
            }
        }

        private void ReleaseForces(IServiceReader service, TaggedServiceWriter reply)
        {
            Application app = BySession(service);
            if (app == null)
            {
                Result(reply, 65407, ERROR.NoObject);
                return;
            }
            app.Forced.Clear();
            reply.AddDataTag(0, ContentAlignment.Align40);
        }

        /// <summary>Decodes one read, write or force command: opcode, area, offset, size.</summary>
        private static bool DecodeAccess(byte[] code, out byte opcode, out string stAddress, out int nSize)
        {
            opcode = 0;
            stAddress = null;
            nSize = 0;
            if (code.Length < 11)
                return false;
            opcode = code[0];
            ushort area = BitConverter.ToUInt16(code, 1);
            int offset = BitConverter.ToInt32(code, 3);
            nSize = BitConverter.ToInt32(code, 7);
            stAddress = area + ":" + offset;
            return true;
        }

        /// <summary>A forced value wins over the stored one; a value never written reads as zeros.</summary>
        private void ReadValues(IServiceReader service, TaggedServiceWriter reply)
        {
            Application app = BySession(service);
            if (app == null)
            {
                Result(reply, 1, ERROR.NoObject);
                return;
            }
            foreach (IServiceTagReader tag in Content(service, 129).Where(t => t.TagId == 32))
            {
                if (!DecodeAccess(tag.ReadBytes(), out byte opcode, out string stAddress, out int nSize) || opcode != 0x10)
                {
                    reply.AddDataTag(32, ContentAlignment.Align40);
                    continue;
                }
                byte[] value = app.Forced.TryGetValue(stAddress, out byte[] f) ? f
                    : app.Values.TryGetValue(stAddress, out byte[] v) ? v : new byte[nSize];
                byte[] sized = new byte[nSize];
                Array.Copy(value, sized, Math.Min(nSize, value.Length));
                reply.AddDataTag(32, ContentAlignment.Align40).Write(sized);
            }
        }

        /// <summary>Writing a forced variable leaves the forced value in place.</summary>
        private void WriteValues(IServiceReader service, TaggedServiceWriter reply, bool bForce)
        {
            Application app = BySession(service);
            if (app == null)
            {
                Result(reply, 1, ERROR.NoObject);
                return;
            }
            string stAddress = null;
            foreach (IServiceTagReader tag in Content(service, 129))
            {
                if (tag.TagId == 32)
                {
                    if (!DecodeAccess(tag.ReadBytes(), out byte opcode, out stAddress, out int nSize) || opcode != (bForce ? 0x12 : 0x11))
                    {
                        Result(reply, 1, ERROR.Parameter);
                        return;
                    }
                }
                else if (tag.TagId == 33 && stAddress != null)
                {
                    byte[] value = tag.ReadBytes();
                    if (bForce)
                        app.Forced[stAddress] = value;
                    app.Values[stAddress] = value;
                    stAddress = null;
                }
            }
            Result(reply, 1, ERROR.Ok);
        }

        #endregion

        #region Licences (group 29)

        #region File system, settings, retains and backup (groups 0x1F, 0x20, 2/0x36 and 0x37)

        private const ushort FileServiceGroup = 8;
        private const ushort BackupServiceGroup = 0x20;
        private const ushort SettingsServiceGroup = 0x1F;
        private const ushort SaveRetainsService = 0x36;
        private const ushort RestoreRetainsService = 0x37;

        /// <summary>The files of the device (path such as "$PlcLogic$/App/App.app", content); in memory only.</summary>
        public IDictionary<string, byte[]> Files { get; } = new SortedDictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The configuration ("Section/Key", value); "SysFile/PlcLogicPrefix" is "1".</summary>
        public IDictionary<string, string> Config { get; } = new Dictionary<string, string> { { "SysFile/PlcLogicPrefix", "1" } };

        /// <summary>Every retain request: "save N" (the retain state) or "restore APP,APP".</summary>
        public IList<string> RetainRequests { get; } = new List<string>();

        public int ResetOrigins { get; private set; }

        /// <summary>The version of the runtime system (reported in tag 6 of the identification check).</summary>
        public string RuntimeVersion { get; set; } = "3.5.16.0";

        /// <summary>Deletes the applications and the files under $PlcLogic$.</summary>
        public void ResetOrigin()
        {
            lock (this)
            {
                ResetOrigins++;
                _applications.Clear();
                foreach (string stPath in Files.Keys.Where(k => k.StartsWith("$PlcLogic$/", StringComparison.OrdinalIgnoreCase)).ToList())
                    Files.Remove(stPath);
            }
        }

        private TaggedServiceWriter FileSystemService(ServiceReader service)
        {
            TaggedServiceWriter reply = new TaggedServiceWriter(int.MaxValue, service.Protocol, TargetByteOrder.LittleEndian,
                service.ServiceGroup | 0x80, service.ServiceId, service.SessionId);
            Dictionary<uint, IServiceTagReader> tags = Tags(service);
            if (service.ServiceGroup == SettingsServiceGroup)
            {
                string stKey = Text(tags, 0x10) + "/" + Text(tags, 0x11);
                if (service.ServiceId == 1 && Config.TryGetValue(stKey, out string stValue))
                {
                    IDataNodeWriter node = reply.AddDataTag(0x12, ContentAlignment.Align40);
                    node.Write(stValue, Encoding.UTF8);
                    node.AlignWithFillByte(0);
                }
                else if (service.ServiceId == 2)
                    Config[stKey] = Text(tags, 0x12);
                else if (service.ServiceId == 3)
                    Config.Remove(stKey);
            }
            else if (service.ServiceGroup == 2 && service.ServiceId == SaveRetainsService)
            {
                RetainRequests.Add("save " + (tags.TryGetValue(20, out IServiceTagReader state) ? state.ReadUShort() : 0));
                Result(reply, 1, ERROR.Ok);
            }
            else if (service.ServiceGroup == 2)
            {
                RetainRequests.Add("restore " + string.Join(",", service.Where(t => t.TagId == 112).Select(t => t.ReadString(Encoding.ASCII))));
                Result(reply, 1, ERROR.Ok);
            }
            // group 0x20: no backup services beyond the plain file system ("simple backup"): no capability flags
            return reply;
        }

        /// <summary>
        /// The file at the path (tag 1), from the offset (tag 3): 1 lists the directory, an entry (tag
        /// 130) each file or subdirectory (none when it holds no file); 2 writes the piece (tag 2) there;
        /// 3 sends the size (tag 4) and a piece of half a frame.
        /// </summary>
        private void FileService(ServiceReader service, TaggedServiceWriter reply)
        {
            Dictionary<uint, IServiceTagReader> tags = Tags(service);
            string stPath = Text(tags, 1);
            int nOffset = tags.TryGetValue(3, out IServiceTagReader offset) ? offset.ReadInt() : 0;
            Files.TryGetValue(stPath, out byte[] content);
            switch (service.ServiceId)
            {
                case 1:
                    var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    foreach (KeyValuePair<string, byte[]> file in Files.Where(f => f.Key.StartsWith(stPath + "/", StringComparison.OrdinalIgnoreCase)))
                    {
                        string[] rest = file.Key.Substring(stPath.Length + 1).Split(new[] { '/' }, 2);
                        if (!names.Add(rest[0]))
                            continue;
                        IComplexNodeWriter entry = reply.AddComplexTag(130);
                        IDataNodeWriter name = entry.AddDataTag(1, ContentAlignment.Align40);
                        name.Write(rest[0], Encoding.UTF8);
                        name.AlignWithFillByte(0);
                        entry.AddDataTag(2, ContentAlignment.Align40).Write(rest.Length > 1 ? 2u : 0u);
                        entry.AddDataTag(3, ContentAlignment.Align40).Write(rest.Length > 1 ? 0L : file.Value.Length);
                    }
                    Result(reply, 65407, ERROR.Ok);
                    break;
                case 2:
                    byte[] piece = tags.TryGetValue(2, out IServiceTagReader data) ? data.ReadBytes() : new byte[0];
                    Files[stPath] = (content ?? new byte[0]).Take(nOffset).Concat(piece).ToArray();
                    Result(reply, 65407, ERROR.Ok);
                    break;
                case 3:
                    Result(reply, 65407, content == null ? ERROR.NoObject : ERROR.Ok);
                    if (content == null)
                        break;
                    reply.AddDataTag(4, ContentAlignment.Align40).Write(content.Length);
                    reply.AddDataTag(2, ContentAlignment.Align40).Write(content.Skip(nOffset).Take(CommunicationBufferSize / 2).ToArray());
                    break;
                default:
                    Result(reply, 65407, ERROR.L7UnknownCmd);
                    break;
            }
        }

        private static string Text(Dictionary<uint, IServiceTagReader> tags, uint nTag)
            => tags.TryGetValue(nTag, out IServiceTagReader tag) ? tag.ReadString(Encoding.UTF8) : string.Empty;

        #endregion

        private const ushort LicenseServiceGroup = 29;

        /// <summary>The device has no dongle (the dongle runtime answers in group 29 | 0x80): no dongles
        /// (1) and no licences (2); no context file to prepare (3); an update can't be activated (4).</summary>
        private static TaggedServiceWriter LicenseService(ServiceReader service)
        {
            var reply = new TaggedServiceWriter(int.MaxValue, service.Protocol, TargetByteOrder.LittleEndian,
                LicenseServiceGroup | 0x80, service.ServiceId, service.SessionId);
            switch (service.ServiceId)
            {
                case 1:
                case 2:
                    reply.AddDataTag(1, ContentAlignment.Align42).Write((short)0);
                    break;
                case 3:
                    reply.AddDataTag(2, ContentAlignment.Align42).Write(0u);
                    break;
                case 4:
                    reply.AddDataTag(1, ContentAlignment.Align42).Write(NoDongleError);
                    reply.AddDataTag(3, ContentAlignment.Align42).Write("no dongle", Encoding.ASCII);
                    break;
                default:
                    Result(reply, 65407, ERROR.L7UnknownCmd);
                    break;
            }
            return reply;
        }

        /// <summary>The dongle runtime's code for "no container".</summary>
        private const uint NoDongleError = 200;

        #endregion
    }
}
