/*
 * Loads and saves the application's settings as one XML file, exposed through a single shared
 * instance whose properties read and write a static ParameterSetVersion7 object. The private
 * constructor runs once, from the static field initializer. It tries to read the file as the
 * newest layout first, then falls back through each older layout in turn, copying whatever fields
 * that layout has into the current object and leaving the rest at their defaults. The fallback
 * works because the XML serializer rejects a file whose root element belongs to a different layout
 * class. Property setters change memory only; Save writes the whole object back to the same file,
 * always in the newest layout.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;


namespace BmCom
{
    /// <summary>
    /// Singleton: with a private constructor and a static instance, the settings file is read once
    /// per process, before Instance is first used.
    /// </summary>
    public sealed class BmComApp
    {
        /// <summary>
        /// Creating this instance runs the whole load chain. The loaders swallow their own
        /// exceptions, so a missing or malformed file leaves defaults in place rather than stopping
        /// construction.
        /// </summary>
        static BmComApp _instance = new BmComApp();

        // Serializable class and settings
        public class ParameterSetVersion1 
        {
            /// <summary>
            /// Oldest layout. When the serializer reads a file, it builds this object first, so any
            /// element absent from the file keeps the initializer value shown here, or null, 0 or
            /// false where there is none.
            /// </summary>
            public string FileHistory;
            public string DataCollectionPort;
            public int DataCollectionBaudRate = 9600;
            public string DataCollectionLogPath;
            public string DataCollectionSynchPath;
            public string DataCollectionFileExtension = ".bcd";
            public string ConfigPort;
            public int ConfigBaudRate = 9600;
            public string FirmwarePort;
            public int FirmwareBaudRate = 19200;
            public string FirmwarePath;
            public int DefaultBioMixer = 0;
            public bool FirmwareEnabled = false;
            public string WindowGeometry = "";
        }

        // Serializable class and settings
        public class ParameterSetVersion2
        {
            public string FileHistory;
            public string DataCollectionPort;
            public int DataCollectionBaudRate = 9600;
            public string DataCollectionLogPath;
            public string DataCollectionSynchPath;
            public string DataCollectionFileExtension = ".bcd";
            public string ConfigPort;
            public int ConfigBaudRate = 9600;
            public string FirmwarePort;
            public int FirmwareBaudRate = 19200;
            public string FirmwarePath;
            public int DefaultBioMixer = 0;
            public bool FirmwareEnabled = false;
            /// <summary>
            /// Culture, AutomaticRealTimeMonitor and ChildWindowsGeometry first appear in this
            /// second layout; older files leave them at null, true and empty.
            /// </summary>
            public string Culture;
            public string WindowGeometry = "";
            public bool AutomaticRealTimeMonitor = true;
            public string ChildWindowsGeometry = "";
        }

        // Serializable class and settings
        public class ParameterSetVersion3 
        {
            public string FileHistory;
            public string DataCollectionPort;
            public int DataCollectionBaudRate = 9600;
            public string DataCollectionLogPath;
            public string DataCollectionSynchPath;
            public string DataCollectionFileExtension = ".bcd";
            public string ConfigPort;
            public int ConfigBaudRate = 9600;
            public string FirmwarePort;
            public int FirmwareBaudRate = 19200;
            public string FirmwarePath;
            public int DefaultBioMixer = 0;
            public bool FirmwareEnabled = false;
            public string Culture;
            public string WindowGeometry = "";
            public bool AutomaticRealTimeMonitor = true;
            public string ChildWindowsGeometry = "";
            /// <summary>
            /// UseOldNewLineStyle first appears in this third layout.
            /// </summary>
            public bool UseOldNewLineStyle;
        }

        // Serializable class and settings
        public class ParameterSetVersion4
        {
            public string FileHistory;
            public string DataCollectionPort;
            /// <summary>
            /// This fourth layout adds the second data collection port and its baud rate.
            /// </summary>
            public string DataCollectionPort2;
            public int DataCollectionBaudRate = 9600;
            public int DataCollectionBaudRate2 = 9600;
            public string DataCollectionLogPath;
            public string DataCollectionSynchPath;
            public string DataCollectionFileExtension = ".bcd";
            public string ConfigPort;
            public int ConfigBaudRate = 9600;
            public string FirmwarePort;
            public int FirmwareBaudRate = 19200;
            public string FirmwarePath;
            public int DefaultBioMixer = 0;
            public bool FirmwareEnabled = false;
            public string Culture;
            public string WindowGeometry = "";
            public bool AutomaticRealTimeMonitor = true;
            public string ChildWindowsGeometry = "";
            public bool UseOldNewLineStyle;
        }
        
        // Serializable class and settings
        public class ParameterSetVersion5
        {
            public string FileHistory;
            public string DataCollectionPort;
            public string DataCollectionPort2;
            public int DataCollectionBaudRate = 9600;
            public int DataCollectionBaudRate2 = 9600;
            public string DataCollectionLogPath;
            public string DataCollectionSynchPath;
            public string DataCollectionFileExtension = ".bcd";
            public string ConfigPort;
            public int ConfigBaudRate = 9600;
            public string FirmwarePort;
            public int FirmwareBaudRate = 19200;
            public string FirmwarePath;
            public int DefaultBioMixer = 0;
            public bool FirmwareEnabled = false;
            public string Culture;
            public string WindowGeometry = "";
            public bool AutomaticRealTimeMonitor = true;
            public string ChildWindowsGeometry = "";
            public bool UseOldNewLineStyle;
            /// <summary>
            /// This fifth layout adds the UDP server port number.
            /// </summary>
            public int udpServerPortNumber = 10000;
        }

        // Serializable class and settings
        public class ParameterSetVersion6
        {
            public string FileHistory;
            public string DataCollectionPort;
            public string DataCollectionPort2;
            public int DataCollectionBaudRate = 9600;
            public int DataCollectionBaudRate2 = 9600;
            public string DataCollectionLogPath;
            public string DataCollectionSynchPath;
            public string DataCollectionFileExtension = ".bcd";
            /// <summary>
            /// This sixth layout adds the second file extension and the two encoding names.
            /// </summary>
            public string DataCollectionFileExtension2 = ".bcd";
            public string DataCollectionFileEncoding1 = "iso-8859-1";     // Default is iso-8859-1
            public string DataCollectionFileEncoding2 = "iso-8859-1";     // Default is iso-8859-1
            public string ConfigPort;
            public int ConfigBaudRate = 9600;
            public string FirmwarePort;
            public int FirmwareBaudRate = 19200;
            public string FirmwarePath;
            public int DefaultBioMixer = 0;
            public bool FirmwareEnabled = false;
            public string Culture;
            public string WindowGeometry = "";
            public bool AutomaticRealTimeMonitor = true;
            public string ChildWindowsGeometry = "";
            public bool UseOldNewLineStyle;
            public int udpServerPortNumber = 10000;
        }

        // Serializable class and settings
        public class ParameterSetVersion7
        {
            public string FileHistory;
            public string DataCollectionPort;
            public string DataCollectionPort2;
            public int DataCollectionBaudRate = 9600;
            public int DataCollectionBaudRate2 = 9600;
            public string DataCollectionLogPath;
            public string DataCollectionSynchPath;
            public string DataCollectionFileExtension = ".bcd";
            public string DataCollectionFileExtension2 = ".bcd";
            public string DataCollectionFileEncoding1 = "iso-8859-1";     // Default is iso-8859-1
            public string DataCollectionFileEncoding2 = "iso-8859-1";     // Default is iso-8859-1
            public string ConfigPort;
            public int ConfigBaudRate = 9600;
            public string FirmwarePort;
            public int FirmwareBaudRate = 19200;
            public string FirmwarePath;
            public int DefaultBioMixer = 0;
            public bool FirmwareEnabled = false;
            public string Culture;
            public string WindowGeometry = "";
            public bool AutomaticRealTimeMonitor = true;
            public string ChildWindowsGeometry = "";
            public bool UseOldNewLineStyle;
            /// <summary>
            /// IgnoreEmptyLines is the only field this seventh layout adds; every other layout
            /// lacks it, so it stays false whenever an older file is loaded.
            /// </summary>
            public bool IgnoreEmptyLines = false;
            public int udpServerPortNumber = 10000;
        }

        /// <summary>
        /// Sole storage behind every property, shared statically. It must stay without an
        /// initializer: static initializers run in textual order, and this field comes after
        /// _instance, so an initializer here would run after the constructor had loaded the file
        /// and would overwrite it. Once the constructor has run, it always holds a
        /// ParameterSetVersion7.
        /// </summary>
        private static ParameterSetVersion7 _ParameterSet;

        // Setting properties
        public string FileHistory { get { return _ParameterSet.FileHistory; } set { _ParameterSet.FileHistory = value; } }
        /// <summary>
        /// Each property forwards straight to the matching field with no checking, and there is one
        /// property per field of the newest layout. Values set here live only in memory until Save
        /// is called.
        /// </summary>
        public string DataCollectionPort { get { return _ParameterSet.DataCollectionPort; } set { _ParameterSet.DataCollectionPort = value; } }
        public string DataCollectionPort2 { get { return _ParameterSet.DataCollectionPort2; } set { _ParameterSet.DataCollectionPort2 = value; } }
        public int DataCollectionBaudRate { get { return _ParameterSet.DataCollectionBaudRate; } set { _ParameterSet.DataCollectionBaudRate = value; } }
        public int DataCollectionBaudRate2 { get { return _ParameterSet.DataCollectionBaudRate2; } set { _ParameterSet.DataCollectionBaudRate2 = value; } }
        public string DataCollectionLogPath { get { return _ParameterSet.DataCollectionLogPath; } set { _ParameterSet.DataCollectionLogPath = value; } }
        public string DataCollectionSynchPath { get { return _ParameterSet.DataCollectionSynchPath; } set { _ParameterSet.DataCollectionSynchPath = value; } }
        public string DataCollectionFileExtension { get { return _ParameterSet.DataCollectionFileExtension; } set { _ParameterSet.DataCollectionFileExtension = value; } }
        public string DataCollectionFileExtension2 { get { return _ParameterSet.DataCollectionFileExtension2; } set { _ParameterSet.DataCollectionFileExtension2 = value; } }
        /// <summary>
        /// Encoding names are stored as plain strings. After loading a file older than the sixth
        /// layout, or no file at all, both hold "utf-8" rather than the field default.
        /// </summary>
        public string DataCollectionFileEncoding1 { get { return _ParameterSet.DataCollectionFileEncoding1; } set { _ParameterSet.DataCollectionFileEncoding1 = value; } }
        public string DataCollectionFileEncoding2 { get { return _ParameterSet.DataCollectionFileEncoding2; } set { _ParameterSet.DataCollectionFileEncoding2 = value; } }
        public string ConfigPort { get { return _ParameterSet.ConfigPort; } set { _ParameterSet.ConfigPort = value; } }
        public int ConfigBaudRate { get { return _ParameterSet.ConfigBaudRate; } set { _ParameterSet.ConfigBaudRate = value; } }
        public string FirmwarePort { get { return _ParameterSet.FirmwarePort; } set { _ParameterSet.FirmwarePort = value; } }
        public int FirmwareBaudRate { get { return _ParameterSet.FirmwareBaudRate; } set { _ParameterSet.FirmwareBaudRate = value; } }
        public string FirmwarePath { get { return _ParameterSet.FirmwarePath; } set { _ParameterSet.FirmwarePath = value; } }
        public int DefaultBioMixer { get { return _ParameterSet.DefaultBioMixer; } set { _ParameterSet.DefaultBioMixer = value; } }
        public bool UseOldNewLineStyle { get { return _ParameterSet.UseOldNewLineStyle; } set { _ParameterSet.UseOldNewLineStyle = value; } }
        public bool IgnoreEmptyLines { get { return _ParameterSet.IgnoreEmptyLines; } set { _ParameterSet.IgnoreEmptyLines = value; } }
        public bool FirmwareEnabled { get { return _ParameterSet.FirmwareEnabled; } set { _ParameterSet.FirmwareEnabled = value; } }
        public string WindowGeometry { get { return _ParameterSet.WindowGeometry; } set { _ParameterSet.WindowGeometry = value; } }
        /// <summary>
        /// Null after loading a first-layout file, or when no file is read, because nothing assigns
        /// it in those cases.
        /// </summary>
        public string Culture { get { return _ParameterSet.Culture; } set { _ParameterSet.Culture = value; } }
        public bool AutomaticRealTimeMonitor { get { return _ParameterSet.AutomaticRealTimeMonitor; } set { _ParameterSet.AutomaticRealTimeMonitor = value; } }
        public string ChildWindowsGeometry { get { return _ParameterSet.ChildWindowsGeometry; } set { _ParameterSet.ChildWindowsGeometry = value; } }
        /// <summary>
        /// Keeps its default of 10000 for files older than the fifth layout.
        /// </summary>
        public int udpServerPortNumber { get { return _ParameterSet.udpServerPortNumber; } set { _ParameterSet.udpServerPortNumber = value; } }

        public static BmComApp Instance { get { return _instance; } }

        /// <summary>
        /// Every layout is read from and written to this one file name. Save always writes the
        /// newest layout here, so the name says nothing about the layout inside. Being an instance
        /// field initializer, it is set before the constructor body starts the loaders.
        /// </summary>
        string FileName = "ParameterSetVersion1.txt";

        /// <summary>
        /// The newest loader runs first because it also creates the default object that every older
        /// loader copies into. Example: with a file in the third layout, the loaders for layouts 7,
        /// 6, 5 and 4 fail, and then GetParameterSetVersion3 copies its eighteen fields.
        /// DataCollectionPort2 stays null, DataCollectionBaudRate2 stays 9600, the UDP port stays
        /// 10000, the second extension stays ".bcd", IgnoreEmptyLines stays false, and both
        /// encodings become "utf-8".
        /// </summary>
        private BmComApp()
        {
            if (!GetParameterSetVersion7())
                if (!GetParameterSetVersion6())
                {
                    // Make sure that encoding is set to something (missing from versions before 6)
                    DataCollectionFileEncoding1 = "utf-8";
                    DataCollectionFileEncoding2 = "utf-8";

                    // The encoding override above runs before any of these loaders, even if all of
                    // them fail. So with no readable file, both encodings are "utf-8" and
                    // everything else keeps the newest layout's defaults.
                    if (!GetParameterSetVersion5())
                        if (!GetParameterSetVersion4())
                            if (!GetParameterSetVersion3())
                                if (!GetParameterSetVersion2())
                                    GetParameterSetVersion1();
                }

            // Culture is passed on unchanged, even when it is null.
            Program.CultureNew = Culture;
        }

        /// <summary>
        /// Unlike the older loaders, this one replaces _ParameterSet outright: with the
        /// deserialized object on success, or a fresh default object on any exception. Every later
        /// loader and property can therefore rely on _ParameterSet being non-null.
        /// </summary>
        private bool GetParameterSetVersion7()
        {
            bool success = false;
            // Declared outside the try so the finally block can close it even when opening or
            // deserializing throws.
            Stream streamSettings = null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ParameterSetVersion7));
                // File.Open with only a mode opens for reading and writing with no sharing, so a
                // read-only or locked file also ends up in the catch. The path is plain
                // concatenation, so SystemFilePath must already end with a separator.
                streamSettings = File.Open(Program.SystemFilePath + FileName, FileMode.Open);

                // Throws if the file's root element is not this layout's, which is what sends the
                // constructor on to the older loaders. Elements this type doesn't know are
                // skipped, and missing ones keep their defaults.
                _ParameterSet = (ParameterSetVersion7)serializer.Deserialize(streamSettings);

                success = true;
            }
            catch
            {
                // Any partly read result is discarded; the older loaders then copy into this
                // default object.
                _ParameterSet = new ParameterSetVersion7();
            }
            finally
            {
                // Errors while closing are swallowed so they can't change the result. Closing here
                // matters because the next loader reopens the same file without sharing.
                try
                {
                    if (streamSettings != null)
                    {
                        streamSettings.Close();
                        streamSettings.Dispose();
                    }
                }
                catch
                {
                }
            }
            return success;
        }        
                
        /// <summary>
        /// Copies field by field into the existing object instead of replacing it.
        /// IgnoreEmptyLines, which this layout lacks, keeps its default, and on any failure
        /// _ParameterSet is left as the previous loader set it.
        /// </summary>
        private bool GetParameterSetVersion6()
        {
            bool success = false;
            Stream streamSettings = null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ParameterSetVersion6));
                streamSettings = File.Open(Program.SystemFilePath + FileName, FileMode.Open);

                // psTemp is discarded after the copy; only the fields assigned below are kept.
                ParameterSetVersion6 psTemp =
                    (ParameterSetVersion6)serializer.Deserialize(streamSettings);


                _ParameterSet.FileHistory = psTemp.FileHistory;
                _ParameterSet.DataCollectionPort = psTemp.DataCollectionPort;
                _ParameterSet.DataCollectionBaudRate = psTemp.DataCollectionBaudRate;
                _ParameterSet.DataCollectionPort2 = psTemp.DataCollectionPort2;
                _ParameterSet.DataCollectionBaudRate2 = psTemp.DataCollectionBaudRate2;
                _ParameterSet.DataCollectionLogPath = psTemp.DataCollectionLogPath;
                _ParameterSet.DataCollectionSynchPath = psTemp.DataCollectionSynchPath;
                _ParameterSet.DataCollectionFileExtension = psTemp.DataCollectionFileExtension;
                _ParameterSet.DataCollectionFileExtension2 = psTemp.DataCollectionFileExtension2;
                // The encodings come from the file for this layout, so the constructor's "utf-8"
                // override is never reached on this path.
                _ParameterSet.DataCollectionFileEncoding1 = psTemp.DataCollectionFileEncoding1;
                _ParameterSet.DataCollectionFileEncoding2 = psTemp.DataCollectionFileEncoding2;
                _ParameterSet.ConfigPort = psTemp.ConfigPort;
                _ParameterSet.ConfigBaudRate = psTemp.ConfigBaudRate;
                _ParameterSet.FirmwarePort = psTemp.FirmwarePort;
                _ParameterSet.FirmwareBaudRate = psTemp.FirmwareBaudRate;
                _ParameterSet.FirmwarePath = psTemp.FirmwarePath;
                _ParameterSet.DefaultBioMixer = psTemp.DefaultBioMixer;
                _ParameterSet.FirmwareEnabled = psTemp.FirmwareEnabled;
                _ParameterSet.WindowGeometry = psTemp.WindowGeometry;
                _ParameterSet.Culture = psTemp.Culture;
                _ParameterSet.AutomaticRealTimeMonitor = psTemp.AutomaticRealTimeMonitor;
                _ParameterSet.ChildWindowsGeometry = psTemp.ChildWindowsGeometry;
                _ParameterSet.UseOldNewLineStyle = psTemp.UseOldNewLineStyle;
                _ParameterSet.udpServerPortNumber = psTemp.udpServerPortNumber;

                // Set only after every copy has finished, so a true result means all of this
                // layout's fields were applied.
                success = true;
            }
            catch
            {
            }
            finally
            {
                try
                {
                    if (streamSettings != null)
                    {
                        streamSettings.Close();
                        streamSettings.Dispose();
                    }
                }
                catch
                {
                }
            }
            return success;
        }

        /// <summary>
        /// Copies the twenty-one fields this layout shares with the newest one. The second
        /// extension stays ".bcd", IgnoreEmptyLines stays false, and the encodings keep the "utf-8"
        /// the constructor set just before this call.
        /// </summary>
        private bool GetParameterSetVersion5()
        {
            bool success = false;
            Stream streamSettings = null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ParameterSetVersion5));
                streamSettings = File.Open(Program.SystemFilePath + FileName, FileMode.Open);

                ParameterSetVersion5 psTemp =
                    (ParameterSetVersion5)serializer.Deserialize(streamSettings);


                _ParameterSet.FileHistory = psTemp.FileHistory;
                _ParameterSet.DataCollectionPort = psTemp.DataCollectionPort;
                _ParameterSet.DataCollectionBaudRate = psTemp.DataCollectionBaudRate;
                _ParameterSet.DataCollectionPort2 = psTemp.DataCollectionPort2;
                _ParameterSet.DataCollectionBaudRate2 = psTemp.DataCollectionBaudRate2;
                _ParameterSet.DataCollectionLogPath = psTemp.DataCollectionLogPath;
                _ParameterSet.DataCollectionSynchPath = psTemp.DataCollectionSynchPath;
                _ParameterSet.DataCollectionFileExtension = psTemp.DataCollectionFileExtension;
                _ParameterSet.ConfigPort = psTemp.ConfigPort;
                _ParameterSet.ConfigBaudRate = psTemp.ConfigBaudRate;
                _ParameterSet.FirmwarePort = psTemp.FirmwarePort;
                _ParameterSet.FirmwareBaudRate = psTemp.FirmwareBaudRate;
                _ParameterSet.FirmwarePath = psTemp.FirmwarePath;
                _ParameterSet.DefaultBioMixer = psTemp.DefaultBioMixer;
                _ParameterSet.FirmwareEnabled = psTemp.FirmwareEnabled;
                _ParameterSet.WindowGeometry = psTemp.WindowGeometry;
                _ParameterSet.Culture = psTemp.Culture;
                _ParameterSet.AutomaticRealTimeMonitor = psTemp.AutomaticRealTimeMonitor;
                _ParameterSet.ChildWindowsGeometry = psTemp.ChildWindowsGeometry;
                _ParameterSet.UseOldNewLineStyle = psTemp.UseOldNewLineStyle;
                _ParameterSet.udpServerPortNumber = psTemp.udpServerPortNumber;

                success = true;
            }
            catch
            {
            }
            finally
            {
                try
                {
                    if (streamSettings != null)
                    {
                        streamSettings.Close();
                        streamSettings.Dispose();
                    }
                }
                catch
                {
                }
            }
            return success;
        }

        /// <summary>
        /// Copies twenty fields. Besides the fields the fifth loader also leaves alone, the UDP
        /// port stays at its default of 10000, because this layout has no such element.
        /// </summary>
        private bool GetParameterSetVersion4()
        {
            bool success = false;
            Stream streamSettings = null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ParameterSetVersion4));
                streamSettings = File.Open(Program.SystemFilePath + FileName, FileMode.Open);

                ParameterSetVersion4 psTemp =
                    (ParameterSetVersion4)serializer.Deserialize(streamSettings);


                _ParameterSet.FileHistory = psTemp.FileHistory;
                _ParameterSet.DataCollectionPort = psTemp.DataCollectionPort;
                _ParameterSet.DataCollectionBaudRate = psTemp.DataCollectionBaudRate;
                _ParameterSet.DataCollectionPort2 = psTemp.DataCollectionPort2;
                _ParameterSet.DataCollectionBaudRate2 = psTemp.DataCollectionBaudRate2;
                _ParameterSet.DataCollectionLogPath = psTemp.DataCollectionLogPath;
                _ParameterSet.DataCollectionSynchPath = psTemp.DataCollectionSynchPath;
                _ParameterSet.DataCollectionFileExtension = psTemp.DataCollectionFileExtension;
                _ParameterSet.ConfigPort = psTemp.ConfigPort;
                _ParameterSet.ConfigBaudRate = psTemp.ConfigBaudRate;
                _ParameterSet.FirmwarePort = psTemp.FirmwarePort;
                _ParameterSet.FirmwareBaudRate = psTemp.FirmwareBaudRate;
                _ParameterSet.FirmwarePath = psTemp.FirmwarePath;
                _ParameterSet.DefaultBioMixer = psTemp.DefaultBioMixer;
                _ParameterSet.FirmwareEnabled = psTemp.FirmwareEnabled;
                _ParameterSet.WindowGeometry = psTemp.WindowGeometry;
                _ParameterSet.Culture = psTemp.Culture;
                _ParameterSet.AutomaticRealTimeMonitor = psTemp.AutomaticRealTimeMonitor;
                _ParameterSet.ChildWindowsGeometry = psTemp.ChildWindowsGeometry;
                _ParameterSet.UseOldNewLineStyle = psTemp.UseOldNewLineStyle;

                success = true;
            }
            catch
            {
            }
            finally
            {
                try
                {
                    if (streamSettings != null)
                    {
                        streamSettings.Close();
                        streamSettings.Dispose();
                    }
                }
                catch
                {
                }
            }
            return success;
        }

        /// <summary>
        /// Copies eighteen fields. Neither the second data collection port nor its baud rate exists
        /// in this layout, so they keep null and 9600.
        /// </summary>
        private bool GetParameterSetVersion3()
        {
            bool success = false;
            Stream streamSettings = null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ParameterSetVersion3));
                streamSettings = File.Open(Program.SystemFilePath + FileName, FileMode.Open);

                ParameterSetVersion3 psTemp = 
                    (ParameterSetVersion3)serializer.Deserialize(streamSettings);


                _ParameterSet.FileHistory = psTemp.FileHistory;
                _ParameterSet.DataCollectionPort = psTemp.DataCollectionPort;
                _ParameterSet.DataCollectionBaudRate = psTemp.DataCollectionBaudRate;
                _ParameterSet.DataCollectionLogPath = psTemp.DataCollectionLogPath;
                _ParameterSet.DataCollectionSynchPath = psTemp.DataCollectionSynchPath;
                _ParameterSet.DataCollectionFileExtension = psTemp.DataCollectionFileExtension;
                _ParameterSet.ConfigPort = psTemp.ConfigPort;
                _ParameterSet.ConfigBaudRate = psTemp.ConfigBaudRate;
                _ParameterSet.FirmwarePort = psTemp.FirmwarePort;
                _ParameterSet.FirmwareBaudRate = psTemp.FirmwareBaudRate;
                _ParameterSet.FirmwarePath = psTemp.FirmwarePath;
                _ParameterSet.DefaultBioMixer = psTemp.DefaultBioMixer;
                _ParameterSet.FirmwareEnabled = psTemp.FirmwareEnabled;
                _ParameterSet.WindowGeometry = psTemp.WindowGeometry;
                _ParameterSet.Culture = psTemp.Culture;
                _ParameterSet.AutomaticRealTimeMonitor = psTemp.AutomaticRealTimeMonitor;
                _ParameterSet.ChildWindowsGeometry = psTemp.ChildWindowsGeometry;
                _ParameterSet.UseOldNewLineStyle = psTemp.UseOldNewLineStyle;

                success = true;
            }
            catch 
            {
            }
            finally
            {
                try
                {
                    if (streamSettings != null)
                    {
                        streamSettings.Close();
                        streamSettings.Dispose();
                    }
                }
                catch
                {
                }
            }
            return success;
        }

        /// <summary>
        /// Copies seventeen fields. UseOldNewLineStyle is missing from this layout, so it stays
        /// false.
        /// </summary>
        private bool GetParameterSetVersion2()
        {
            bool success = false;
            Stream streamSettings = null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ParameterSetVersion2));
                streamSettings = File.Open(Program.SystemFilePath + FileName, FileMode.Open);

                ParameterSetVersion2 psTemp =
                    (ParameterSetVersion2)serializer.Deserialize(streamSettings);


                _ParameterSet.FileHistory = psTemp.FileHistory;
                _ParameterSet.DataCollectionPort = psTemp.DataCollectionPort;
                _ParameterSet.DataCollectionBaudRate = psTemp.DataCollectionBaudRate;
                _ParameterSet.DataCollectionLogPath = psTemp.DataCollectionLogPath;
                _ParameterSet.DataCollectionSynchPath = psTemp.DataCollectionSynchPath;
                _ParameterSet.DataCollectionFileExtension = psTemp.DataCollectionFileExtension;
                _ParameterSet.ConfigPort = psTemp.ConfigPort;
                _ParameterSet.ConfigBaudRate = psTemp.ConfigBaudRate;
                _ParameterSet.FirmwarePort = psTemp.FirmwarePort;
                _ParameterSet.FirmwareBaudRate = psTemp.FirmwareBaudRate;
                _ParameterSet.FirmwarePath = psTemp.FirmwarePath;
                _ParameterSet.DefaultBioMixer = psTemp.DefaultBioMixer;
                _ParameterSet.FirmwareEnabled = psTemp.FirmwareEnabled;
                _ParameterSet.WindowGeometry = psTemp.WindowGeometry;
                _ParameterSet.Culture = psTemp.Culture;
                _ParameterSet.AutomaticRealTimeMonitor = psTemp.AutomaticRealTimeMonitor;
                _ParameterSet.ChildWindowsGeometry = psTemp.ChildWindowsGeometry;
                
                success = true;
            }
            catch 
            {
            }
            finally
            {
                try
                {
                    if (streamSettings != null)
                    {
                        streamSettings.Close();
                        streamSettings.Dispose();
                    }
                }
                catch
                {
                }
            }
            return success;
        }

        /// <summary>
        /// The last resort, and its result is ignored by the constructor: if it fails too, the
        /// defaults stand. It copies fourteen fields; Culture stays null, AutomaticRealTimeMonitor
        /// stays true and ChildWindowsGeometry stays empty.
        /// </summary>
        private bool GetParameterSetVersion1()
        {
            bool success = false;
            Stream streamSettings = null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ParameterSetVersion1));
                streamSettings = File.Open(Program.SystemFilePath + FileName, FileMode.Open);

                ParameterSetVersion1 psTemp =
                    (ParameterSetVersion1)serializer.Deserialize(streamSettings);


                _ParameterSet.FileHistory = psTemp.FileHistory;
                _ParameterSet.DataCollectionPort = psTemp.DataCollectionPort;
                _ParameterSet.DataCollectionBaudRate = psTemp.DataCollectionBaudRate;
                _ParameterSet.DataCollectionLogPath = psTemp.DataCollectionLogPath;
                _ParameterSet.DataCollectionSynchPath = psTemp.DataCollectionSynchPath;
                _ParameterSet.DataCollectionFileExtension = psTemp.DataCollectionFileExtension;
                _ParameterSet.ConfigPort = psTemp.ConfigPort;
                _ParameterSet.ConfigBaudRate = psTemp.ConfigBaudRate;
                _ParameterSet.FirmwarePort = psTemp.FirmwarePort;
                _ParameterSet.FirmwareBaudRate = psTemp.FirmwareBaudRate;
                _ParameterSet.FirmwarePath = psTemp.FirmwarePath;
                _ParameterSet.DefaultBioMixer = psTemp.DefaultBioMixer;
                _ParameterSet.FirmwareEnabled = psTemp.FirmwareEnabled;
                _ParameterSet.WindowGeometry = psTemp.WindowGeometry;

                success = true;

            }
            catch 
            {
            }
            finally
            {
                try
                {
                    if (streamSettings != null)
                    {
                        streamSettings.Close();
                        streamSettings.Dispose();
                    }
                }
                catch
                {
                }
            }
            return success;
        }

        /// <summary>
        /// Writes the whole current object in the newest layout over the single settings file, even
        /// if it was loaded from an older layout, so the next start succeeds at the first loader.
        /// Any exception is swallowed, so callers get no signal that saving failed.
        /// </summary>
        public void Save()
        {
            TextWriter txtParameterSetVersion = null;
            try
            {


                // GetType() is always ParameterSetVersion7 here, since no other type is ever
                // assigned to _ParameterSet.
                XmlSerializer serializer = new XmlSerializer(_ParameterSet.GetType());
                // Serialized into memory first, so a failure midway leaves the existing file whole.
                MemoryStream memorySettings = new MemoryStream();
                // UTF8Encoding(false) means no byte order mark is written at the start of the
                // file.
                txtParameterSetVersion = new StreamWriter(memorySettings, new UTF8Encoding(false));
                serializer.Serialize(txtParameterSetVersion, _ParameterSet);

                // The writer buffers its output; without this flush, ToArray could miss the end of
                // the XML.
                txtParameterSetVersion.Flush();
                // Creates the file if it is absent and otherwise replaces all of its content with
                // these bytes.
                File.WriteAllBytes(Program.SystemFilePath + FileName, memorySettings.ToArray());
            }
            catch
            {

            }
            finally
            {
                // Closing the writer also closes the memory stream, but by this point its bytes
                // have already been copied out.
                try
                {
                    if (txtParameterSetVersion != null)
                    {
                        txtParameterSetVersion.Close();
                        txtParameterSetVersion.Dispose();
                    }
                }
                catch
                {
                }
            }

        }
    }
}
