using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using Bow.UI;
using LuaFramework;
using PublicData.SocketData;
using PublicLibrary.EnumList;
using ServerLibrary;
using Xunit;

namespace Bow.Tests
{
    /// <summary>
    /// Rules of the wire (packet framing, code tables), the event bus and the hot update's
    /// comparison of the file lists.
    /// </summary>
    public class NetworkRuleTests
    {
        /// <summary>
        /// Collects what the receive handler is given, from whatever thread calls it, so the test
        /// thread can wait for packets in the order they arrived.
        /// </summary>
        private class Inbox : IRecvHandler
        {
            public readonly BlockingCollection<(Packet Pkg, BaseClient Client)> Got = new BlockingCollection<(Packet, BaseClient)>();

            public void OnRecvPacket(Packet pkg, BaseClient client, BaseServer server)
            {
                Got.Add((pkg, client));
            }

            /// <summary>
            /// Waits at most 5000 ms, so a lost packet fails the test with a message instead of
            /// hanging it; the client half of the pair is dropped.
            /// </summary>
            public Packet Take()
            {
                Assert.True(Got.TryTake(out var item, 5000), "no packet arrived");
                return item.Pkg;
            }
        }

        /// <summary>
        /// Sets the header fields first and then writes the payload as the body; with no payload
        /// bytes, as for code -2 below, the body stays empty.
        /// </summary>
        private static Packet NewPacket(short code, long clientId, int parameter2, params byte[] payload)
        {
            Packet pkg = new Packet(code) { ClientID = clientId, Parameter2 = parameter2 };
            pkg.Write(payload);
            return pkg;
        }

        /// <summary>
        /// Sends three packets back to back, so the server must cut one stream at the frame
        /// boundaries. The headers test edge values: 1L &lt;&lt; 40 needs more than 32 bits, -7 is
        /// a negative Parameter2 and -2 is a negative code.
        /// </summary>
        [Fact]
        public void FramesKeepTheirHeadersAndBoundariesBothWays()
        {
            Inbox serverInbox = new Inbox();
            Inbox clientInbox = new Inbox();
            BaseServer server = new BaseServer(serverInbox);
            // Port 0 lets the system pick a free port, which is then read back through
            // server.Port.
            server.Start(0);
            BaseClient client = new BaseClient(clientInbox);
            try
            {
                Assert.True(client.Connect("127.0.0.1", server.Port));
                client.SendTCP(NewPacket(3, 1L << 40, -7, 15, 1, 2, 3));
                client.SendTCP(NewPacket(-2, 9, 0));
                client.SendTCP(NewPacket(5, 10, 11, 42));

                // The test expects ReadByte to take 15 and ReadBytes to return the rest of the
                // body, 1, 2, 3.
                Packet first = serverInbox.Take();
                Assert.Equal((short)3, first.Code);
                Assert.Equal(1L << 40, first.ClientID);
                Assert.Equal(-7, first.Parameter2);
                Assert.Equal(15, first.ReadByte());
                Assert.Equal(new byte[] { 1, 2, 3 }, first.ReadBytes());
                Packet empty = serverInbox.Take();
                Assert.Equal((short)-2, empty.Code);
                Assert.Empty(empty.ReadBytes());
                Assert.Equal(new byte[] { 42 }, serverInbox.Take().ReadBytes());

                // Only one client ever connects, so Single finds the reply's target; this checks
                // the server-to-client direction.
                server.SendTCP(server.Clients.Single(), NewPacket(2, 4, 8, 7, 7));
                Packet answer = clientInbox.Take();
                Assert.Equal((short)2, answer.Code);
                Assert.Equal(8, answer.Parameter2);
                Assert.Equal(new byte[] { 7, 7 }, answer.ReadBytes());
            }
            finally
            {
                // Runs even when an assertion fails, so the socket and the listening port are
                // released.
                client.Disconnect();
                server.Stop();
            }
        }

        [Theory]
        [InlineData(ClientType.Fight, 3, "3,3,9,AB")]   // fight packets: sub-code byte first
        [InlineData(ClientType.Fight, 2, "3,2,0,\tAB")] // other fight codes: no sub-code
        [InlineData(ClientType.Build, 7, "2,7,9,AB")]   // build packets always carry one
        [InlineData(ClientType.Main, 1, "1,1,0,\tAB")]
        public void ReceivedPacketsReachLuaWithTheirSubCodeSplitOff(ClientType type, short code, string expected)
        {
            // Empty file and version lists give start-up nothing to update. The Lua stub records
            // its four arguments joined by commas.
            string root = TestWorld.Reset();
            Directory.CreateDirectory(Path.Combine(root, "bow", "lua"));
            File.WriteAllText(Path.Combine(root, "bow", "files.txt"), "");
            File.WriteAllText(Path.Combine(root, "bow", "versions.txt"), "");
            File.WriteAllText(Path.Combine(root, "bow", "lua", "SocketReceive.lua"),
                "SocketReceive = {}\nfunction SocketReceive.OnRecvPacket(t, code, third, buffer) SocketReceive.Last = t .. ',' .. code .. ',' .. third .. ',' .. buffer end\n" +
                "function SocketReceive.Get() return SocketReceive.Last end\n");
            Assert.True(TestWorld.RunUntil(StartUpTests.Start(newPlayer: true)));
            LuaManager lua = AppFacade.Instance.GetManager<LuaManager>("LuaScriptMgr");
            lua.DoFile("SocketReceive");
            Loom.Initialize();

            Bow.Network.SocketReceived received = new Bow.Network.SocketReceived();
            BaseClient client = new BaseClient(received);
            // This delivery happens before the client has a code table; the value read at the end
            // comes after AddAbstractList.
            received.OnRecvPacket(NewPacket(code, 1, 0, 9, 65, 66), client, null);
            received.AddAbstractList(client, typeof(FightPackageTypeEnum), type);
            // Payload 9, 65, 66: where a sub-code is split off, Lua gets third 9 and buffer "AB".
            // Otherwise it gets 0 and the whole body, and byte 9 is a tab, hence "\tAB".
            received.OnRecvPacket(NewPacket(code, 1, 0, 9, 65, 66), client, null);
            // Bounded wait for the Lua stub to record a call.
            TestWorld.RunUntil(() => lua.CallFunction("SocketReceive.Get")[0] != null, 1f);
            Assert.Equal(expected, lua.CallFunction("SocketReceive.Get")[0]);
        }

        [Theory]
        [InlineData(typeof(FightPackageTypeEnum))]
        [InlineData(typeof(FightTwoPackageTypeEnum))]
        public void EachCodeFindsTheHandlerNamedLikeIt(Type enumType)
        {
            AbstractEnumList list = new AbstractEnumList(enumType, typeof(Bow.Network.PackageTypeAttribute));
            foreach (object value in Enum.GetValues(enumType))
            {
                // Each enum member must map to an attribute class named after it plus "Attribute";
                // codes 0 and 99 must map to none.
                Assert.Equal(value + "Attribute", list.GetAttribute((int)value).GetType().Name);
            }
            Assert.Null(list.GetAttribute(0));
            Assert.Null(list.GetAttribute(99));
        }

        [Theory]
        [InlineData(vp_GlobalEventMode.REQUIRE_LISTENER, true)]
        [InlineData(vp_GlobalEventMode.DONT_REQUIRE_LISTENER, false)]
        public void SendingToNoListenerThrowsOnlyWhenOneIsRequired(vp_GlobalEventMode mode, bool throws)
        {
            TestWorld.Reset();
            // The plain form and the argument form behave the same: only REQUIRE_LISTENER turns a
            // missing listener into InvalidOperationException.
            Exception e = Record.Exception(() => vp_GlobalEvent.Send("Nobody", mode));
            Assert.Equal(throws, e is InvalidOperationException);
            e = Record.Exception(() => vp_GlobalEvent<string>.Send("Nobody", "x", mode));
            Assert.Equal(throws, e is InvalidOperationException);
        }

        [Fact]
        public void UnregisterNeedsAKnownNameThatStaysKnownAfterItsLastListener()
        {
            TestWorld.Reset();
            int calls = 0;
            vp_GlobalCallback callback = () => calls++;
            // Unregistering under a name that was never registered throws.
            Assert.Throws<InvalidOperationException>(() => vp_GlobalEvent.Unregister("E", callback));

            vp_GlobalEvent.Register("E", callback);
            vp_GlobalEvent.Unregister("E", callback);
            // After the last listener is removed, the name stays known, so REQUIRE_LISTENER no
            // longer throws, and no callback runs.
            vp_GlobalEvent.Send("E", vp_GlobalEventMode.REQUIRE_LISTENER);
            Assert.Equal(0, calls);
        }

        [Fact]
        public void ACallbackMayUnregisterItselfAndRegisterAnotherWhileItRuns()
        {
            TestWorld.Reset();
            string got = "";
            vp_GlobalCallback<string> once = null;
            once = s =>
            {
                got += "once";
                vp_GlobalEvent<string>.Unregister("E", once);
                vp_GlobalEvent<string>.Register("E", x => got += "new");
            };
            vp_GlobalEvent<string>.Register("E", once);
            vp_GlobalEvent<string>.Register("E", s => got += s);
            // Send "a": once appends "once", removes itself and adds the "new" listener, then the
            // second listener appends "a". The listener added during the send is not called until
            // the next send.
            vp_GlobalEvent<string>.Send("E", "a");
            Assert.Equal("oncea", got);
            // Send "b": once is gone, so "b" comes first, then "new"; listeners run in the order
            // they were registered.
            vp_GlobalEvent<string>.Send("E", "b");
            Assert.Equal("onceabnew", got);
        }

        [Fact]
        public void ArgumentEventsRejectNullArgumentsAndAnotherArgumentType()
        {
            TestWorld.Reset();
            string got = "";
            vp_GlobalEvent<string>.Register("E", s => got += s + "1");
            vp_GlobalEvent<string>.Register("E", s => got += s + "2");
            vp_GlobalEvent<string>.Send("E", "a");
            Assert.Equal("a1a2", got);

            // A null argument throws even for "Other", which has no listener.
            Assert.Throws<ArgumentNullException>(() => vp_GlobalEvent<string>.Send("Other", null));
            Assert.Throws<ArgumentNullException>(() => vp_GlobalEvent<string, string>.Send("Other", "a", null));
            // "E" already holds string listeners, so registering an int listener under it throws
            // InvalidCastException.
            Assert.Throws<InvalidCastException>(() => vp_GlobalEvent<int>.Register("E", i => { }));
        }

        private const string LocalVersions = "appVersion|1.0.0\nhotUpdateVersion|1\nserverstate|1\n";
        /// <summary>
        /// Name|hash lines: a keeps its hash, b changes from 222 to 999, c and d.txt are new, and
        /// the last entry points outside the data folder.
        /// </summary>
        private const string RemoteFiles = "a.unity3d|111\nb.unity3d|999\nc.unity3d|333\nd.txt|444\n../evil.unity3d|555\n";

        /// <summary>
        /// A data folder at hot update version 1 listing a and b, and a web folder whose list changes
        /// b and adds c, d.txt and a path outside; each listed file but the left-out ones is there.
        /// Starts the game against it and gives the check that start-up is over.
        /// </summary>
        private static Func<bool> StartHotUpdate(string root, out string data, string remoteHotVersion, params string[] leftOut)
        {
            // Both folder paths end in "/" because file paths below are built by concatenation.
            data = Path.Combine(root, "bow") + "/";
            string web = Path.Combine(root, "web", "site") + "/";
            Directory.CreateDirectory(data);
            Directory.CreateDirectory(web);
            File.WriteAllText(data + "versions.txt", LocalVersions);
            File.WriteAllText(data + "files.txt", "a.unity3d|111\nb.unity3d|222\n");
            // The remote versions file differs from the local one only in hotUpdateVersion.
            File.WriteAllText(web + "versions.txt", LocalVersions.Replace("hotUpdateVersion|1", "hotUpdateVersion|" + remoteHotVersion));
            File.WriteAllText(web + "files.txt", RemoteFiles);
            // Left-out files are not created, so downloading them fails.
            foreach (string name in new[] { "a.unity3d", "b.unity3d", "c.unity3d", "d.txt", "../evil.unity3d" }.Except(leftOut))
            {
                File.WriteAllText(web + name, "new " + name);
            }
            return StartUpTests.Start(newPlayer: true, webUrl: "file://" + web);
        }

        [Theory]
        [InlineData("2", true)]
        [InlineData("1", false)]
        public void HotUpdateDownloadsOnlyChangedBundlesInsideTheDataFolder(string remoteHotVersion, bool updates)
        {
            string root = TestWorld.Reset();
            // With version 2: a's hash 111 is unchanged, so it is not fetched. b (222 to 999) and
            // c (new) are fetched. d.txt and ../evil.unity3d are written neither in nor outside
            // the data folder. With version 1, which equals the local version, nothing is fetched.
            Assert.True(TestWorld.RunUntilReal(StartHotUpdate(root, out string data, remoteHotVersion)));

            Assert.False(File.Exists(data + "a.unity3d"));
            Assert.Equal(updates, File.Exists(data + "b.unity3d"));
            Assert.Equal(updates, File.Exists(data + "c.unity3d"));
            Assert.False(File.Exists(data + "d.txt"));
            Assert.False(File.Exists(Path.Combine(root, "evil.unity3d")));
            if (updates)
            {
                Assert.Equal("new c.unity3d", File.ReadAllText(data + "c.unity3d"));
                Assert.Equal(RemoteFiles, File.ReadAllText(data + "files.txt"));
                // "|1\ns" matches only "hotUpdateVersion|1\nserverstate", not "appVersion|1.0.0",
                // so only the hot update version must have moved to 2.
                Assert.Equal(LocalVersions.Replace("|1\ns", "|2\ns"), File.ReadAllText(data + "versions.txt"));
            }
        }

        [Fact]
        public void AHotUpdateBundleThatFailsToDownloadIsNeitherWrittenNorRecorded()
        {
            Func<bool> over = StartHotUpdate(TestWorld.Reset(), out string data, "2", "c.unity3d");

            // Start-up is expected to stop at the Check_Res state when c cannot be downloaded.
            Assert.True(TestWorld.RunUntilReal(() => GUIManager.Instance.LoadingView?.uiModel.LoadState == LoadState.Check_Res));
            Assert.Equal("new b.unity3d", File.ReadAllText(data + "b.unity3d"));
            Assert.False(File.Exists(data + "c.unity3d"));
            Assert.DoesNotContain("c.unity3d", File.ReadAllText(data + "files.txt"));
            Assert.Equal(LocalVersions, File.ReadAllText(data + "versions.txt"));
            // Start-up must not be reported as over after the failed download.
            Assert.False(over());
        }
    }
}
