using System;
using System.Linq;
using System.Text;
using AiTrackerX.AiPlanes;
using AiTrackerX.Network;
using Xunit;

namespace AiTrackerX.Tests
{
    /// <summary>The rules the network jobs rest on: position strings, packets, time and weather, call signs, data requests, distances.</summary>
    public class RuleTests
    {
        [Fact]
        public void PositionStringIsReadBackByTheReaders()
        {
            MainDialog main = Sim.Main;
            GeoLocation loc = new GeoLocation(47.5, -122.25, 3600.5, 0.01, -0.02, 1.5708, 150);
            loc.IndicatedAirSpeed = 140; loc.VerticalSpeed = 5; loc.GearHandle = 1; loc.AfterBurner = 2; loc.OnGround = 1;
            loc.ElevatorPos = 0.1; loc.AileronPos = -0.2; loc.RudderPos = 0.3; loc.SpoilerPos = 0.4;
            loc.EngCombustion = new QuadLongSet(1, 1, 0, 0); loc.Throttles = new QuadLongSet(75, 70, 0, 0); loc.PropPos = new QuadLongSet(85, 80, 0, 0);
            loc.Strobe = 1; loc.Landinglight = 0; loc.Beacon = 1; loc.Navlight = 1;
            // The call sign, flight number and airline are longer than the readers keep, so the
            // cuts show below.
            string sent = (string)Ui.Call(main, "Network_GetStringFromLocation", loc, 3000.25, 4.2, 0.035,
                "CALLSIGN12345", "A long airline name that goes on past fifty characters", "FLIGHT12345", "Beech Baron 58 Paint1", "Airplane");
            // The string has 41 fields as sent; the receiver's array has 42, with the sender id at
            // index 0.
            Assert.Equal(41, sent.Split(';').Length);
            // Received: the sender's id in front.
            string[] comps = ("7;" + sent).Split(';');
            GeoLocation got = (GeoLocation)Ui.Call(main, "Network_GetLocationFromString", new object[] { comps });
            // Whole numbers come back as doubles (150 → 150.0, gear 1 → 1.0) but AfterBurner comes
            // back as a long, so each expected value carries the matching type.
            Assert.Equal(new object[] { 47.5, -122.25, 3600.5, 0.01, -0.02, 1.5708, 150.0, 140.0, 5.0, 1.0, 2L, 0.1, -0.2, 0.3, 0.4, "Airplane" },
                new object[] { got.Latitude, got.Longitude, got.Altitude, got.Pitch, got.Bank, got.Heading, got.Speed, got.IndicatedAirSpeed, got.VerticalSpeed, got.GearHandle, got.AfterBurner, got.ElevatorPos, got.AileronPos, got.RudderPos, got.SpoilerPos, got.Category });
            Assert.Equal(new long[] { 1, 1, 75, 70, 85, 80 }, new[] { got.EngCombustion.value_1, got.EngCombustion.value_2, got.Throttles.value_1, got.Throttles.value_2, got.PropPos.value_1, got.PropPos.value_2 });
            MainDialog.nameStruct name = main.Network_GetPlayerNameFromString(comps);
            // The call sign and flight number are cut to 10 characters and the airline to 50.
            Assert.Equal(new[] { "CALLSIGN12", "FLIGHT1234", "A long airline name that goes on past fifty characters".Substring(0, 50) }, new[] { name.atcId, name.flightNumber, name.atcAirline });
            Assert.Equal("Beech Baron 58 Paint1", Ui.Call(main, "Network_GetPlayerAcTitleFromString", new object[] { comps }));
            Assert.Equal("Airplane", Ui.Call(main, "Network_GetPlayerAcCategoryFromString", new object[] { comps }));
            Assert.Equal(new[] { 3000.25, 4.2, 0.035 }, new[] { main.Network_GetAltAboveGroundFromString(comps), main.Network_GetStaticCg(comps), main.Network_GetStaticPitch(comps) });
            Assert.True(main.Network_GetOnGround(comps));
            MainDialog.lightStruct lights = main.Network_GetLightStructFromString(comps);
            Assert.Equal(new long[] { 1, 0, 1, 1 }, new[] { lights.strobe, lights.landing, lights.beacon, lights.nav });
            // A player without an aircraft title is shown with the default model.
            comps[8] = "";
            Assert.Equal(Definitions.defaultAIModel, Ui.Call(main, "Network_GetPlayerAcTitleFromString", new object[] { comps }));
        }

        [Theory]
        [InlineData("Zoë", "Grüße; 42")]
        [InlineData(null, null)]
        [InlineData("", "")]
        public void PacketComesBackAsItWasSent(string name, string message)
        {
            byte[] stream = new Packet(1234567890123, true) { ChatDataIdentifier = DataIdentifier.AcPosition, ChatName = name, ChatMessage = message }.GetDataStream();
            // A 20-byte fixed part plus the UTF-8 bytes of both strings: Zoë (4) and Grüße; 42
            // (11) give 35, and null or empty strings add nothing.
            Assert.Equal(20 + Encoding.UTF8.GetByteCount(name ?? "") + Encoding.UTF8.GetByteCount(message ?? ""), stream.Length);
            Packet got = new Packet(stream);
            Assert.Equal(DataIdentifier.AcPosition, got.ChatDataIdentifier);
            Assert.Equal(1234567890123, got.Id);
            // Null and empty strings both come back as null.
            Assert.Equal(string.IsNullOrEmpty(name) ? null : name, got.ChatName);
            Assert.Equal(string.IsNullOrEmpty(message) ? null : message, got.ChatMessage);
        }

        /// <summary>
        /// The full stream is 28 bytes, 20 of header and 8 for Bob and hello. Under 20 bytes not
        /// even the identifier is read; at 24 the identifier is read but neither cut-off string is.
        /// </summary>
        [Theory]
        [InlineData(0, DataIdentifier.Null)]       // empty
        [InlineData(19, DataIdentifier.Null)]      // shorter than the header
        [InlineData(24, DataIdentifier.Message)]   // header read, strings cut off
        public void ShortPacketStreamGivesNoStrings(int length, DataIdentifier expected)
        {
            byte[] stream = new Packet(5, false) { ChatDataIdentifier = DataIdentifier.Message, ChatName = "Bob", ChatMessage = "hello" }.GetDataStream();
            Packet got = new Packet(stream.Take(length).ToArray());
            Assert.Equal(expected, got.ChatDataIdentifier);
            Assert.Null(got.ChatName);
            Assert.Null(got.ChatMessage);
        }

        /// <summary>
        /// 45296 s is 12 h 34 min 56 s, so hours 12 and minutes 34 are set and the seconds dropped.
        /// A time that is not a number sets nothing, not even the year and day.
        /// </summary>
        [Theory]
        [InlineData("2024;172;45296", "event 0 ZULU_YEAR_SET 2024|event 0 ZULU_DAY_SET 172|event 0 ZULU_HOURS_SET 12|event 0 ZULU_MINUTES_SET 34")]
        [InlineData("2024;172;x", "")]
        public void TimeStringSetsTheSimulatorClock(string message, string expected)
        {
            MainDialog main = Sim.Connect();
            int start = Sim.Said.Length;
            Ui.Run(() => main.Network_SetTime(message));
            Ui.Run(() => main.Network_SetWeather("MARK 1"));
            // MARK 1 reaches the simulator as weather GLOB 1; once it is seen, the time message
            // before it has been handled, so an empty result is not just a slow one.
            Ui.WaitFor(() => Sim.Said.Substring(start).Contains("weather GLOB 1"));
            Assert.Equal(expected, string.Join("|", Sim.Said.Substring(start).Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Contains("ZULU"))));
        }

        /// <summary>
        /// The first word, the station, is dropped and the rest is set as the global weather; a
        /// string with no space sets no weather.
        /// </summary>
        [Theory]
        [InlineData("EDDF 141220Z 27010KT 9999 FEW030 05/01 Q1015", "weather GLOB 141220Z 27010KT 9999 FEW030 05/01 Q1015")]
        [InlineData("NOSPACE", null)]
        public void WeatherStringSetsTheGlobalWeather(string metar, string expected)
        {
            MainDialog main = Sim.Connect();
            int start = Sim.Said.Length;
            Ui.Run(() => main.Network_SetWeather(metar));
            Ui.Run(() => main.Network_SetTime("2024;1;0"));
            Ui.WaitFor(() => Sim.Said.Substring(start).Contains("ZULU_MINUTES_SET"));
            // FirstOrDefault gives null when no weather line was said, which is the value expected
            // for NOSPACE.
            Assert.Equal(expected, Sim.Said.Substring(start).Split('\n').Select(l => l.TrimEnd('\r')).FirstOrDefault(l => l.StartsWith("weather G")));
        }

        /// <summary>
        /// A call sign in use gets the first free -n (ABC-1, or ABC-2 when ABC-1 is live too); one
        /// over 12 characters is cut to 12.
        /// </summary>
        [Theory]
        [InlineData("ABC", "ABC", "ABC-1")]
        [InlineData("ABC", "ABC,ABC-1", "ABC-2")]
        [InlineData("ABCDEFGHIJKLMN", "", "ABCDEFGHIJKL")]
        public void CallSignIsMadeUnique(string callsign, string live, string expected)
        {
            AiHandler handler = new AiHandler(null);
            foreach (string sign in live.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                handler.liveAI.Add(new AiAircraft(sign, AiHandler.NETWORK_PLANE, "Beech Baron 58 Paint1", "", ""));
            Assert.Equal(expected, handler.CheckCallSign(callsign));
        }

        /// <summary>
        /// A numeric flight number in use is padded to four digits (123 → 0123) or raised by one
        /// (0123 → 0124, 1234 → 1235); a non-numeric one gets -0.
        /// </summary>
        [Theory]
        [InlineData("123", "123", "0123")]
        [InlineData("123", "123,0123", "0124")]
        [InlineData("1234", "1234", "1235")]
        [InlineData("AB", "AB", "AB-0")]
        public void FlightNumberIsMadeUnique(string flight, string live, string expected)
        {
            AiHandler handler = new AiHandler(null);
            foreach (string number in live.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                handler.liveAI.Add(new AiAircraft("X", AiHandler.NETWORK_PLANE, "Beech Baron 58 Paint1", "", number));
            Assert.Equal(expected, handler.CheckFlightNumber(flight));
        }

        /// <summary>
        /// A boat in the main window's simObjects with offset 0 still holds slot 0, so the next
        /// free network data request is 1.
        /// </summary>
        [Fact]
        public void SimpleObjectKeepsItsNetworkDataRequest()
        {
            MainDialog main = Sim.Main;
            AiAircraft boat = new AiAircraft("BOAT", AiHandler.NETWORK_PLANE, "Boat", "", "") { baseDataRequest = MainDialog.DATA_REQUESTS.NETWORK_PLANE_DATA_BASE, dataRequestOffset = 0 };
            Ui.Run(() => main.simObjects.Add(boat));
            try
            {
                Assert.Equal(1, Ui.Run(() => new AiHandler(null).GetFreeNetworkDataRequest()));
            }
            finally
            {
                // Sim.Main is the one shared window, so a boat left behind would hold slot 0 in
                // later tests.
                Ui.Run(() => main.simObjects.Remove(boat));
            }
        }

        [Fact]
        public void SamePositionIsNoDistanceApart()
        {
            // Near the equator the cosine of two identical points rounds a hair above 1.
            Type[] args = { typeof(double), typeof(double), typeof(double), typeof(double) };
            // An exact 0.0 is required, so a NaN or a tiny distance left by rounding fails.
            Assert.Equal(0.0, typeof(MainDialog).Assembly.GetType("AiTrackerX.GeoCalc").GetMethod("distanceFeet", args).Invoke(null, new object[] { 0.08, -78.5, 0.08, -78.5 }));
        }
    }
}
