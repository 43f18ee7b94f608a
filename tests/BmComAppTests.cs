/*
 * Checks three things about the settings file: it is read under every accepted root version, a
 * missing or unknown file leaves only defaults, and Save writes the current version back. Each
 * test points Program.SystemFilePath at a fresh temporary folder in the constructor and restores
 * it in Dispose. The shared collection keeps these tests from running alongside the
 * character-table tests, which change the same static path.
 */
using System;
using System.IO;
using Xunit;

namespace BmCom.Tests
{
    /// <summary>
    /// Loads and saves the settings file in a folder of its own. BmComApp keeps its settings in
    /// static state, so each load builds a fresh BmComApp as its first use of Instance does.
    /// </summary>
    [Collection("Program.SystemFilePath")]
    public class BmComAppTests : IDisposable
    {
        /// <summary>
        /// Ends in a separator because file names are joined to it by plain concatenation.
        /// </summary>
        string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) + Path.DirectorySeparatorChar;
        /// <summary>
        /// Captured before the constructor overwrites the path, so Dispose can put the original
        /// back.
        /// </summary>
        string _systemFilePath = Program.SystemFilePath;

        public BmComAppTests()
        {
            Directory.CreateDirectory(_folder);
            Program.SystemFilePath = _folder;
        }

        public void Dispose()
        {
            Program.SystemFilePath = _systemFilePath;
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// With null, the file already in the folder is left as it is, or there is none. The
        /// non-public constructor is invoked directly so each call reads the file afresh, as the
        /// first use of Instance does.
        /// </summary>
        BmComApp Load(string xml)
        {
            if (xml != null)
                File.WriteAllText(_folder + "ParameterSetVersion1.txt", xml);
            return (BmComApp)Activator.CreateInstance(typeof(BmComApp), true);
        }

        [Fact]
        public void Load_OlderAndCurrentFormat_FillsPropertiesAndCulture()
        {
            BmComApp app = Load("<ParameterSetVersion3><DataCollectionPort>COM3</DataCollectionPort>"
                + "<DataCollectionBaudRate>19200</DataCollectionBaudRate><UseOldNewLineStyle>true</UseOldNewLineStyle>"
                + "<Culture>sv-SE</Culture></ParameterSetVersion3>");
            Assert.Equal("COM3", app.DataCollectionPort);
            Assert.Equal(19200, app.DataCollectionBaudRate);
            Assert.True(app.UseOldNewLineStyle);
            // Fields missing from the file keep their defaults, here 10000, ".bcd" and "utf-8".
            Assert.Equal(10000, app.udpServerPortNumber);
            Assert.Equal(".bcd", app.DataCollectionFileExtension);
            Assert.Equal("utf-8", app.DataCollectionFileEncoding1);
            Assert.Equal("sv-SE", Program.CultureNew);

            app = Load("<ParameterSetVersion7><ConfigPort>COM7</ConfigPort><IgnoreEmptyLines>true</IgnoreEmptyLines>"
                + "<DataCollectionFileEncoding2>windows-1252</DataCollectionFileEncoding2><Culture>en-GB</Culture></ParameterSetVersion7>");
            Assert.Equal("COM7", app.ConfigPort);
            Assert.Equal("windows-1252", app.DataCollectionFileEncoding2);
            Assert.True(app.IgnoreEmptyLines);
            // Null even though the previous load set COM3, so nothing carries over from one load
            // to the next.
            Assert.Null(app.DataCollectionPort);
            Assert.Equal("en-GB", Program.CultureNew);

            foreach (string root in new[] { "ParameterSetVersion4", "ParameterSetVersion5" })
            {
                app = Load("<" + root + "><DataCollectionPort2>COM4</DataCollectionPort2>"
                    + "<DataCollectionBaudRate2>38400</DataCollectionBaudRate2></" + root + ">");
                Assert.Equal("COM4", app.DataCollectionPort2);
                Assert.Equal(38400, app.DataCollectionBaudRate2);
            }
        }

        [Theory]
        [InlineData(null)]
        [InlineData("<ParameterSetVersion8><ConfigPort>COM7</ConfigPort></ParameterSetVersion8>")]
        public void Load_NoFileOrUnknownFormat_KeepsDefaults(string xml)
        {
            // Loads real values first, so the asserts below show they are cleared and not merely
            // never set.
            Load("<ParameterSetVersion7><ConfigPort>COM1</ConfigPort><Culture>sv-SE</Culture></ParameterSetVersion7>");
            if (xml == null)
                File.Delete(_folder + "ParameterSetVersion1.txt");

            // For null nothing is written after the delete, so no file is found. The unknown root
            // ParameterSetVersion8 must give the same defaults.
            BmComApp app = Load(xml);
            Assert.Null(app.ConfigPort);
            Assert.Equal(9600, app.ConfigBaudRate);
            Assert.Equal(19200, app.FirmwareBaudRate);
            Assert.True(app.AutomaticRealTimeMonitor);
            Assert.Null(Program.CultureNew);
        }

        [Fact]
        public void Save_WritesCurrentFormat_ReadBackOnNextLoad()
        {
            BmComApp app = Load("<ParameterSetVersion2><FirmwarePort>COM2</FirmwarePort></ParameterSetVersion2>");
            app.DataCollectionPort2 = "COM9";
            app.Save();

            // The file read had the version 2 root, yet Save writes the version 7 root.
            Assert.Contains("<ParameterSetVersion7", File.ReadAllText(_folder + "ParameterSetVersion1.txt"));
            app = Load(null);
            Assert.Equal("COM9", app.DataCollectionPort2);
            // The value read from the version 2 file survives the save and the reload.
            Assert.Equal("COM2", app.FirmwarePort);
        }
    }
}
