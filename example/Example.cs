/*
 * Prints the loaded settings, saves them back, then sends each command-line argument through the
 * character table to bytes and back, so the two directions can be compared.
 */
using System;
using BmCom;

namespace BmComExample
{
    /// <summary>
    /// Uses the library as its callers do: loads and saves the settings, then translates each
    /// command-line argument to device bytes and back.
    /// </summary>
    class Example
    {
        static void Main(string[] args)
        {
            // Instance reads the settings file on its first use; the lines below only print what
            // was loaded.
            BmComApp settings = BmComApp.Instance;
            Console.WriteLine("DataCollectionPort: " + settings.DataCollectionPort + " at " + settings.DataCollectionBaudRate);
            Console.WriteLine("DataCollectionPort2: " + settings.DataCollectionPort2 + " at " + settings.DataCollectionBaudRate2);
            Console.WriteLine("DataCollectionFileEncoding1: " + settings.DataCollectionFileEncoding1);
            Console.WriteLine("DataCollectionFileEncoding2: " + settings.DataCollectionFileEncoding2);
            Console.WriteLine("Culture: " + settings.Culture + ", Program.CultureNew: " + Program.CultureNew);

            settings.Save();
            Console.WriteLine("Saved to " + Program.SystemFilePath + "ParameterSetVersion1.txt");

            foreach (string arg in args)
            {
                // Characters the table cannot encode become 63, so an argument such as "Åsa€"
                // prints "197 115 97 63 -> Åsa?".
                byte[] bytes = CharSetHandler.Instance.StringToBytes(arg);
                Console.WriteLine(arg + ": " + string.Join(" ", bytes) + " -> " + CharSetHandler.Instance.BytesToString(bytes, 0, bytes.Length));
            }
        }
    }
}
