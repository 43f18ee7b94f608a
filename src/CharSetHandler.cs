using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Linq;

namespace BmCom
{
    public sealed class CharSetHandler
    {
        /// <summary>
        /// The table is read once, during type initialization when this instance is created.
        /// Program.SystemFilePath and Charset.txt must be in place before first use, and later
        /// edits to the file are not picked up.
        /// </summary>
        static CharSetHandler.CharSet _instance = new CharSetHandler.CharSet();

        public static CharSetHandler.CharSet Instance { get { return _instance; } }


        public class CharSet
        {
            /// <summary>
            /// Container for character translations
            /// </summary>
            private List<CharacterTranslation> _CharacterTranslations = new List<CharacterTranslation>();

            /// <summary>
            /// Set up the character translation table to be loaded from a text file in the BioMixer program settings folder.
            /// </summary>
            public CharSet()
            {
                StreamReader txtFile = null;
                try
                {
                    // A missing or unreadable file leaves the table empty. Decoding then drops
                    // every byte of 128 or more.
                    txtFile = new StreamReader(Program.SystemFilePath + "Charset.txt",
                                                    Encoding.GetEncoding("iso-8859-1"));

                    while (!txtFile.EndOfStream)
                    {
                        string str = txtFile.ReadLine();

                        // Only lines beginning with '#' are entries; all other lines are ignored.
                        // An entry has the form #<decimal byte> = '<char>', optionally followed by
                        // a ';' remark. For example, #200 = 'Z' ; note maps byte 200 to Z.
                        if (str.StartsWith("#"))
                        {
                            str = str.Remove(0, 1);

                            // Remove remarks if applicable
                            int index = str.IndexOf(';');
                            if (index >= 0)
                                str = str.Remove(index, str.Length - index);

                            string[] sa = str.Split('=');
                            if (sa.Length >= 2)
                            {
                                // Convert.ToByte throws unless the text is a decimal number from 0
                                // to 255. Convert.ToChar throws unless exactly one character
                                // remains, so a quote, '=' or ';' cannot be mapped. Any such throw
                                // ends reading: entries before the bad line are kept, and those
                                // after it are lost.
                                byte byteValue = Convert.ToByte(sa[0].TrimEnd());
                                char charValue = Convert.ToChar(sa[1].Trim().Replace("'", ""));

                                // The first entry for a given byte or character wins. A later line
                                // repeating either one is skipped, which keeps the lookup in both
                                // directions one-to-one.
                                if (!_CharacterTranslations.Any(m => m.Character == charValue || m.Value == byteValue))
                                {
                                    _CharacterTranslations.Add(new CharacterTranslation(byteValue, charValue));
                                }
                            }
                        }
                    }
                }
                catch
                {}
                finally
                {
                    try
                    {
                        if (txtFile != null)
                        {
                            txtFile.Close();
                            txtFile.Dispose();
                        }
                    }
                    catch
                    {}
                }
            }

            /// <summary>
            /// Translates an array of byte values into a corresponding string by using the translation table.
            /// </summary>
            /// <param name="b">Array of byte values to translate</param>
            /// <param name="startIndex">Index to start translation</param>
            /// <param name="count">Number of values to translate</param>
            /// <returns>Translated string </returns>
            public string BytesToString(byte[] b, int startIndex, int count)
            {
                // startIndex + count must not exceed b.Length. Bytes below 128 are decoded as
                // ASCII and never looked up, so table entries with such values only affect
                // StringToBytes.
                StringBuilder str = new StringBuilder();
                System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();

                // Loop through string
                for (int i = startIndex; i < count + startIndex; i++)
                {
                    if (b[i] < 128)
                    {
                        /// Normal ASCII character
                        str.Append(ascii.GetString(b, i, 1));
                    }
                    else
                    {
                        /// Non-ASCII character, use translation table
                        var translation = _CharacterTranslations.FirstOrDefault(m => m.Value == b[i]);

                        // Bytes with no entry are dropped, so the result can be shorter than
                        // count. For example, {65, 200, 66} with 200 unmapped gives "AB".
                        if (translation != null)
                        {
                            /// Found character in translation array
                            str.Append(translation.Character);
                        }
                    }
                }

                return (str.ToString());
            }

            /// <summary>
            /// Translates a string to a byte array using the translation table.
            /// </summary>
            /// <param name="str">String to translate</param>
            /// <returns>Translated byte array</returns>
            public byte[] StringToBytes(string str)
            {
                // The output always has one byte per character. The table is searched first, even
                // for ASCII characters. Anything not in it goes through ASCIIEncoding, whose
                // default replacement turns other non-ASCII characters into '?' (63).
                System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();

                byte[] b = new byte[str.Length];

                for (int i = 0; i < str.Length; i++)
                {
                    var translation = _CharacterTranslations.FirstOrDefault(m => m.Character == str[i]);

                    if (translation != null)
                    {
                        /// Found character in translation table
                        b[i] = translation.Value;
                    }
                    else
                    {
                        /// Didn't find character in translation table
                        ascii.GetBytes(str, i, 1, b, i);
                    }
                }

                return (b);
            }

            /// <summary>
            /// Private class to store individual translations
            /// </summary>
            private class CharacterTranslation
            {
                public byte Value;
                public char Character;

                /// <summary>
                /// Constructor that creates a new object and initializes the member fields with the parameter values.
                /// </summary>
                /// <param name="_Value">Representative byte value</param>
                /// <param name="_Character">Corresponding Unicode character</param>
                public CharacterTranslation(byte _Value, char _Character)
                {
                    Value = _Value;
                    Character = _Character;
                }
            }
        }
    }
}
