/*
 * Reads binary table dumps from the Data folder beneath the application startup path and turns
 * each one into a CDBTable holding a list of CDBSpalte columns. Parse reads the whole .hex file
 * into a buffer. It finds where the first column begins by counting marker runs, then takes the
 * row and column counts from offsets it finds by scanning forward for fixed byte values.
 * ParseSpalte then decodes each column header and hands the values to a type-specific parser.
 * These methods share the fields anzahl, _table, _spalte and the open stream fs, so they only work
 * when called from inside Parse. Each finished table is serialized with BinaryFormatter, encrypted
 * with CryptoProviderDES and written to the DB folder as .obj, and OBJFile reads and writes that
 * same format.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Windows;

namespace CDBParse
{
    public class ParseFromCDB
    {
        /// <summary>
        /// Full path of the .hex file that Parse opens. It is set by the constructor, by the File
        /// property or by ParseTables before each Parse call.
        /// </summary>
        private string file;
        /// <summary>
        /// Row count of the current table, set in Parse before any column is parsed. Every value
        /// parser reads exactly this many entries per column.
        /// </summary>
        private int anzahl;
        /// <summary>
        /// Column count read from the table header; it decides how many times Parse calls
        /// ParseSpalte.
        /// </summary>
        private int spalten;

        /// <summary>
        /// Table being built by the current Parse call; ParseSpalte appends each finished column to
        /// its list.
        /// </summary>
        private CDBTable _table;
        /// <summary>
        /// Column currently being parsed. ParseSpalte creates it, and then the chosen value parser
        /// stores values and optional header2 data into it.
        /// </summary>
        private CDBSpalte _spalte;

        /// <summary>
        /// Opened by Parse and closed at its end. ParseSpalte, ParseIntegerListe, ParseFloatListe
        /// and ParseWort seek in it to copy raw header bytes that also sit in Parse's buffer.
        /// </summary>
        FileStream fs;

        #region Constructor
        public ParseFromCDB()
        {

        }
        public ParseFromCDB(string file)
        {
            this.file = file;
        }
        #endregion

        #region Properties
        public string File { get { return file; } set { file = value; } }

        /// <summary>
        /// Holds the names last passed to ParseTables(string[]), and is null until that overload
        /// runs.
        /// </summary>
        public string[] Tables { get { return tables; } }

        private string[] tables;

        /// <summary>
        /// For each name, builds the path Data\&lt;name&gt;.hex and calls Parse, which also writes
        /// the .obj file. The returned tables are discarded. The loop variable shadows the field,
        /// so the path is assigned through the property.
        /// </summary>
        public void ParseTables(string[] tables)
        {
            this.tables = tables;

            foreach (string file in tables)
            {
                this.File = Application.StartupPath + "\\Data\\" + file +
                            ".hex";
                this.Parse();
            }
        }

        /// <summary>
        /// Parses each listed table, then hands the table and the requested column names to
        /// ParseToMDB.Parse. Unlike the string overload, this one does not update Tables.
        /// </summary>
        public void ParseTables(TableSpalten[] s)
        {
            ParseToMDB mdb = new ParseToMDB();

            for (int j = 0; j < s.Length; j++)
            {
                File = Application.StartupPath + "\\Data\\" + s[j].Table +
                    ".hex";
                mdb.Parse(Parse(), s[j].Spalten);
            } 
        }
        #endregion

        /// <summary>
        /// Methode zum Parsen der CDB-Tabellen bzw. Spalten!
        /// </summary>
        public CDBTable Parse()
        {
            // anzahl is reset first because the value parsers read it, and a stale count from an
            // earlier table would shift every offset.
            anzahl = 0;

            // The whole file is read into buffer so the marker scans below can index it directly.
            fs = new FileStream(file, FileMode.Open);
            byte[] buffer = new Byte[fs.Length];
            fs.Read(buffer, 0, buffer.Length);

            // FirstSpalte returns the offset where the first column starts. Everything before it
            // is the table header, which is read again from the stream so the CDBTable keeps a raw
            // copy of those bytes.
            int start = FirstSpalte(buffer);
            byte[] header = new byte[start];

            fs.Seek(0, SeekOrigin.Begin);
            fs.Read(header, 0, header.Length);

            // Only that exact Data prefix is removed, so a File pointing elsewhere keeps its full
            // path in name, and that changes the search start below.
            string name = file.Replace(Application.StartupPath + "\\Data\\",
                "");

            int posSumme2 = 0;
            int posAnzahl = 0;

            #region Parsing PART3
            /////////////////////////////////////////////
            // Parsing FOR TABLE Part 3 (Anzahl der 
            // Zeilen in der TABLE)
            int part3 = 24 + (name.Length - 4) + 50;

            // The search starts at 24 + (name length without ".hex") + 50. For "Items.hex" (9
            // characters) that is 24 + 5 + 50 = 79. From there it scans forward to the first byte
            // equal to 187 and skips 4 bytes to reach the two-byte row count.
            for (; buffer[part3] != 187; part3++) ;
            part3 = part3 + 4;
            posAnzahl = part3;

            // The count is read from header rather than buffer, so this offset must lie below
            // start or the read throws. Bytes are little-endian: 2C 01 gives 0x012C = 300 rows.
            anzahl = ParseHexToInt(header, 2, part3);

            // The same pattern repeats. Skip ahead, scan for byte 170 and skip 4 to record
            // posSumme2. Then skip 10, scan for byte 221 and skip 4 to reach the two-byte column
            // count.
            part3 = part3 + 30;

            for (; buffer[part3] != 170; part3++) ;
            part3 = part3 + 4;
            posSumme2 = part3;
            part3 = part3 + 10;

            for (; buffer[part3] != 221; part3++) ;
            part3 = part3 + 4;

            spalten = ParseHexToInt(header, 2, part3);
            #endregion

            // posSumme1 is fixed at 4. posSumme2 and posAnzahl are the offsets just found inside
            // header, so they stay valid only together with that same header array.
            _table = new CDBTable(name.Replace(".hex", ""),
                                     anzahl,
                                 header,
                                 4,
                                 posSumme2,
                                 posAnzahl);

            // Sized with the column count; ParseSpalte fills it in file order.
            _table.getSpalten = new List<CDBSpalte>(spalten);
            
            // Hauptteil: Parsen der Spalten!
            for (int i = 1; i <= spalten; i++)
            {
                // Each call returns the absolute offset of the next column, so the columns must be
                // parsed strictly in sequence.
                start = ParseSpalte(start, buffer);
            }

            // The stream is closed only after every column is done, because the column and value
            // parsers still seek in fs.
            fs.Close();
            fs.Dispose();

            #region Serialisierung
            // FileMode.Create overwrites any existing .obj file of the same table name.
            string objDatei = Application.StartupPath + "\\DB\\" + name.Replace(".hex", "") + ".obj";

            FileStream objStream = new FileStream(objDatei, FileMode.Create);
            MemoryStream ms = new MemoryStream();

            // The table is serialized into memory first, so the whole byte array can be encrypted
            // in one call.
            Codierung.setObject(ms, _table);

            // This IV and key must be identical to those in OBJFile.LoadTable and SaveTable, or
            // the files written here cannot be read back.
            CryptoProviderDES crypt = new CryptoProviderDES();
            crypt.IV = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };
            crypt.Key = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08,
                                       0x09, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F, 0x10,
                                       0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x18};

            byte[] buffer2 = crypt.EncryptData(ms.ToArray());
            
            objStream.Write(buffer2, 0, buffer2.Length);
            objStream.Close();

            #endregion

            Console.WriteLine("Fertig");

            return _table;
        }

        /// <summary>
        /// Methode zum Parsend der einzelnen Spalten! Sind je nach Werte, die danach folgen
        /// </summary>
        /// <param name="start">Start der Spalte!</param>
        /// <param name="data">Daten, in denen sich die Spalte befindet (muss nicht unbedingt
        /// die Spalte an sich!)</param>
        protected int ParseSpalte(int start, byte[] data)
        {
            // A column's layout is taken relative to start. A three-byte little-endian size at
            // start + 4, minus 4, gives length. A two-byte name length at start + 20 and the name
            // bytes from start + 24 follow.
            int length = ParseHexToInt(data, 3, (start + 4)) - 4;

            // Länge des Namens
            int nameLength = ParseHexToInt(data, 2, start + 20);

            // Only nameLength - 1 characters are read, so the last byte of the name field is left
            // out of the string.
            string name = SimpleStringParse(data, nameLength - 1, start + 24);

            Console.WriteLine(name + " " + (start + 24) + " " + length);

            // part2 begins just after the name field. The scans that follow move it past a byte
            // 187, then a fixed 4 + 52 + nameLength, then another 187, where the type byte sits.
            int part2 = start + 24 + nameLength;

            #region Parsing Part2P1
            // Parsing Part2-P1
            /////////////////////////////////////////////
            for (; data[part2] != 187; part2++) ;
            part2 = part2 + 4;
            #endregion

            #region Suche Wertetyp
            
            /////////////////////////////////////////////
            // Suche Wertetyp
            part2 = part2 + 4 + 52 + nameLength;

            for (; data[part2] != 187; part2++) ;
            
            part2 = part2 + 4;

            // The type byte is cast straight to the enum. A value with no matching member hits no
            // case below, so diff stays 0 and the column keeps null values.
            CDBSpalte.Wertetyp type = ((CDBSpalte.Wertetyp)(data[part2]));

            for (; data[part2] != 170; part2++) ;
            part2 = part2 + 4;

            // Offset of the byte after the next 170 marker, measured from the column start. It is
            // stored as the column's second check position.
            int blockPrüfposition = part2 - start;

            for (; data[part2] != 187; part2++) ;
            part2 = part2 + 4;

            #endregion

            // The column header is every byte from start up to where the values begin. It is
            // copied from fs, which holds the same bytes as data.
            byte[] header = new byte[part2 - start];

            fs.Seek(start, SeekOrigin.Begin);
            fs.Read(header, 0, header.Length);

            _spalte = new CDBSpalte(length,
                name,
                header,
                type,null,
                4,
                blockPrüfposition);

            // Each value parser returns the absolute offset where its values end.
            int diff = 0;

            #region Switch (type)
            switch (type)
            {
                case CDBSpalte.Wertetyp.Bytes:
                    diff = ParseBytes(part2, data); // Ende der Spalte ermitteln
                    break;

                case CDBSpalte.Wertetyp.FloatList:
                    diff = ParseFloatListe(part2, data);
                    break;

                case CDBSpalte.Wertetyp.Int:
                    diff = ParseIntWerte(part2, data);
                    break;

                case CDBSpalte.Wertetyp.IntList:
                    diff = ParseIntegerListe(part2, data);
                    break;

                case CDBSpalte.Wertetyp.Long:
                    diff = ParseLongWerte(part2, data);
                    break;

                case CDBSpalte.Wertetyp.Short:
                    diff = ParseShortWerte(part2, data);
                    break;

                case CDBSpalte.Wertetyp.Wort:
                    diff = ParseWort(part2, data);
                    break;

                case CDBSpalte.Wertetyp.Zahl:
                    diff = ParseZahlWerte(part2, data);
                    break;
            } 
            #endregion

            // The sum reduces to start + length, so the next column is located from the length
            // field alone, whatever the parser returned. With start 1000 and length 500, the
            // method returns 1504 after the +4 below.
            start += diff + (length - diff);

            _table.getSpalten.Add(_spalte);

            return start + 4;
        }

        /// <summary>
        /// Einzelne Spaltenwerte parsen vom Typ Integer!
        /// </summary>
        protected int ParseIntWerte(int start, byte[] data)
        {
            // Reads anzahl two-byte little-endian values, boxed as int, and returns the offset
            // just past the last one. For example, 05 00 gives 5.
            ArrayList werte = new ArrayList();

            for (int i = 1; i <= anzahl; i++)
            {
                werte.Add(ParseHexToInt(data, 2, start));
                start += 2;
            }

            // Abspeichern der Werte
            _spalte.getWerte = werte;

            return start;
        }

        /// <summary>
        /// Einzelne Spaltenwerte parsen vom Typ Short!
        /// </summary>
        protected int ParseShortWerte(int start, byte[] data)
        {
            // One byte per row, boxed as int, so each value lies between 0 and 255.
            ArrayList werte = new ArrayList();

            for (int i = 1; i <= anzahl; i++)
            {
                werte.Add(ParseHexToInt(data, 1, start));
                start += 1;
            }

            // Abspeichern der Werte
            _spalte.getWerte = werte;

            return start;
        }

        /// <summary>
        /// Einzelne Spaltenwerte parsen vom Typ Zahl!
        /// </summary>
        protected int ParseZahlWerte(int start, byte[] data)
        {
            // Four bytes per row, read through int.Parse with HexNumber. A value with the top bit
            // set, such as FF FF FF FF, comes out negative (-1).
            ArrayList werte = new ArrayList();

            for (int i = 1; i <= anzahl; i++)
            {
                werte.Add(ParseHexToInt(data, 4, start));
                start += 4;
            }

            // Abspeichern der Werte
            _spalte.getWerte = werte;

            return start;
        }

        /// <summary>
        /// Einzelne Spaltenwerte parsen vom Typ Long!
        /// </summary>
        protected int ParseLongWerte(int start, byte[] data)
        {
            ArrayList werte = new ArrayList();

            for (int i = 1; i <= anzahl; i++)
            {
                // The four bytes are read as a long and written back with BitConverter. On a
                // little-endian machine its first four bytes are the original ones, and ToSingle
                // reinterprets them as an IEEE float. For example, 00 00 80 3F becomes 1.0, stored
                // as double.
                long wert = ParseHexToLong(data, 4, start);
                byte[] buff = BitConverter.GetBytes(wert);

                werte.Add((double)BitConverter.ToSingle(buff, 0));
                start += 4;
            }

            // Abspeichern der Werte
            _spalte.getWerte = werte;

            return start;
        }

        /// <summary>
        /// Einzelne Spaltenwerte parsen vom Typ IntegerListe!
        /// </summary>
        protected int ParseIntegerListe(int start, byte[] data)
        {
            // The first anzahl four-byte values are per-row element counts. The elements
            // themselves only follow if at least one count is non-zero.
            ArrayList werte = new ArrayList();

            int index = 1;
            int startpos = start;
            int value = 0;
            int[] anz = new int[anzahl];

            bool istEtwasDa = false;

            for (; index <= anzahl; index++)
            {
                value = ParseHexToInt(data, 4, startpos);
                startpos += 4;
                anz[index - 1] = value;

                if (value != 0 && istEtwasDa == false)
                {
                    istEtwasDa = true;
                }
            }

            // startpos - 7 marks the end of the count block. The 32-byte header2 is copied from
            // there, and the elements begin 32 bytes after it (7 + 25).
            startpos += 7;

            if (istEtwasDa)
            {
                byte[] header2 = new byte[32];

                fs.Seek(startpos - 7, SeekOrigin.Begin);
                fs.Read(header2, 0, header2.Length);

                _spalte.getHeader2 = header2;

                // Offsets inside header2, not inside the column header.
                _spalte.BlockPrüfposition = 8;
                _spalte.BlockPrüfposition2 = 28;

                startpos += 25; // Pos. auf Länge

                string k = null;

                index = 0;

                // For each row, that row's count of four-byte ints is joined with commas. Counts
                // [2, 0] with elements 5 and 7 yield "5,7" and "". A row with count 0 always
                // yields an empty string, never null.
                foreach (int i in anz)
                {
                    for (int j = 0; j < i; j++)
                    {
                        value = ParseHexToInt(data, 4, startpos + index);
                        index += 4;

                        k += value + ",";
                    }

                    if (k != "" && k != null)
                    {
                        k = k.Remove(k.Length - 1);
                    }
                    else
                    {
                        k = k != null ? k : "";
                    }

                    werte.Add(k);
                    k = "";
                }

                _spalte.getWerte = werte;

                // Moves past all element bytes and a further 7. When every count is zero, no
                // header2 or values are set, getWerte stays null, and the return is the end of the
                // count block plus 7.
                startpos += index;

                startpos += 7;
            }
            

            return startpos;
        }

        /// <summary>
        /// Laid out like ParseIntegerListe: per-row counts, an optional 32-byte header2, then
        /// four-byte elements. Each element is reinterpreted as a float as in ParseLongWerte, and a
        /// row's values are joined with '|'.
        /// </summary>
        protected int ParseFloatListe(int start, byte[] data)
        {
            ArrayList werte = new ArrayList();

            int index = 1;
            int startpos = start;
            int value = 0;
            int[] anz = new int[anzahl];

            bool istEtwasDa = false;

            for (; index <= anzahl; index++)
            {
                value = ParseHexToInt(data, 4, startpos);
                startpos += 4;
                anz[index - 1] = value;

                if (value != 0 && istEtwasDa == false)
                {
                    istEtwasDa = true;
                }
            }

            startpos += 7;

            if (istEtwasDa)
            {
                byte[] header2 = new byte[32];

                fs.Seek(startpos - 7, SeekOrigin.Begin);
                fs.Read(header2, 0, header2.Length);

                _spalte.getHeader2 = header2;

                _spalte.BlockPrüfposition = 8;
                _spalte.BlockPrüfposition2 = 28;

                startpos += 25; // Pos. auf Länge

                string h = null;

                long wert = 0;
                float f = 0.0f;

                byte[] buff;

                index = 0;

                foreach (int i in anz)
                {
                    for (int j = 0; j < i; j++)
                    {
                        wert = ParseHexToLong(data, 4, startpos + index);

                        buff = BitConverter.GetBytes(wert);

                        f = BitConverter.ToSingle(buff,0);

                        // The double is turned into text with the current culture, so the decimal
                        // separator in the stored string depends on the machine's settings.
                        h += (double)f + "|";
                        
                        index += 4;
                    }

                    if (h != null && h != "")
                    {
                        h = h.Remove(h.Length - 1);
                    }
                    else
                    {
                        h = h != null ? h : "";
                    }

                    werte.Add(h);
                    h = "";
                }
                _spalte.getWerte = werte;

                startpos += index;

                startpos += 7;
            }
            

            return startpos;
        }

        /// <summary>
        /// Einzelne Spaltenwerte parsen vom Typ Bytes!!
        /// </summary>
        protected int ParseBytes(int start, byte[] data)
        {
            // Bits packed into bytes are read, least significant bit first, until a byte equal to
            // 0xCC. A missing terminator runs past the end of data and throws.
            int startpos = start;

            int i = 1;
            int j = 0;

            char[] binWert = null;

            ArrayList werte = new ArrayList();

            while (String.Format("{0:x2}", data[startpos + j]) != "cc")
            {
                if (String.Format("{0:x2}", data[startpos + j]) == "0" && i <= anzahl)
                {
                    werte.Add("0");
                    i++;
                }
                else
                {
                    if (i <= anzahl)
                    {
                        // Convert.ToString(b, 2) drops leading zeros, for example 5 gives "101".
                        // Its characters are added from the last one backwards as char values '1',
                        // '0', '1'.
                        binWert = Convert.ToString(data[startpos + j], 2).ToCharArray();

                        // The dropped high bits are then filled with the string "0". So for 5 this
                        // adds five more entries, and the list mixes char and string elements.
                        int diff = 8 - binWert.Length;

                        for (int l = binWert.Length - 1; l >= 0 && i <= anzahl; l--)
                        {
                            if (binWert.Length <= l)
                            {
                                werte.Add("0");
                            }
                            else
                            {
                                werte.Add(binWert[l]);
                            }

                            i++;

                            // Stops within a byte once anzahl values exist. Later bytes before the
                            // terminator are still stepped over but add nothing.
                            if (i > anzahl)
                                break;
                        }

                        if (i <= anzahl)
                        {
                            if (diff > 0)
                            {
                                for (; diff > 0 && i <= anzahl; i++, diff--)
                                {
                                    werte.Add("0");
                                }
                            }
                        }
                    }
                }

                j++;
            }

            // Rows not covered by bytes before the terminator default to "0".
            for (; i <= anzahl; i++)
            {
                werte.Add("0");
            }

            _spalte.getWerte = werte;

            // The returned offset points at the 0xCC byte itself, not past it.
            startpos += j;

            return startpos;
        }

        /// <summary>
        /// Einzelne Spaltenwerte parsen vom Typ Wort!
        /// </summary>
        protected int ParseWort(int start, byte[] data)
        {
            // Reads anzahl four-byte string lengths, then copies a 32-byte header2 that always
            // follows them, then reads the strings back to back.
            int startpos = start;
            int j = 1;

            int[] anz = new int[anzahl];
            ArrayList werte = new ArrayList();

            for (; j <= anzahl; j++)
            {
                anz[j - 1] = ParseHexToInt(data, 4, startpos);
                startpos += 4;
            }

            byte[] header2 = new byte[32];

            fs.Seek(startpos, SeekOrigin.Begin);
            fs.Read(header2, 0, header2.Length);

            _spalte.getHeader2 = header2;

            _spalte.BlockPrüfposition = 8;
            _spalte.BlockPrüfposition2 = 28;

            startpos += 32; // Pos. auf Länge

            j = 1;
            for (; j <= anzahl; j++)
            {
                // Each string is read as UTF-8 without its final byte, but the position advances
                // by the full length. Lengths [4, 1] over "abc\0" and "\0" give "abc" and "".
                werte.Add(ParseToString(data,
                    anz[j - 1] - 1, // Letzteb Nullbyte nicht mit abspeichern!
                    startpos,
                    Encoding.UTF8));

                startpos += anz[j - 1];
            }

            _spalte.getWerte = werte;

            return startpos;
        }

        /// <summary>
        /// Anzahl der Zeilen in den Spalten!
        /// </summary>
        public int Anzahl { get { return anzahl; } }

        /// <summary>
        /// Methode ermittelt das Ende des Headers anhand, der "Prüfsummen"!
        /// </summary>
        public int FirstSpalte(byte[] data) 
        {
            // Prüfzähler!
            int i = 0;

            // Scans for the sixth run of four bytes that are all 170. The cheap single-byte check
            // comes first so the hex string is only built on a likely match.
            int j = 0;

            while (i < 6)
            {
                if (data[j] == 170 &&
                    ParseToHex(data,4,j) == "aaaaaaaa")
                {
                    i++;
                    // Skipping the whole run means overlapping runs are never counted twice.
                    j += 4;
                }
                else
                {
                    j++;
                }
            }

            // j sits just past the sixth run, so j - 4 is where that run starts. A run at 800 to
            // 803 leaves j at 804 and returns 800. With fewer than six runs, indexing past the
            // array throws.
            return j - 4;
        }


        #region Hilfsmethoden
        /// <summary>
        /// Parsen zu Hex!
        /// </summary>
        private string ParseToHex(byte[] data)
        {
            return ParseToHex(data, data.Length);
        }
        /// <summary>
        /// Parsen zu Hex!
        /// </summary>
        private string ParseToHex(byte[] data, int length)
        {
            return ParseToHex(data, length, 0);
        }
        /// <summary>
        /// Parsen zu Hex!
        /// </summary>
        private string ParseToHex(byte[] data, int length, int offset)
        {
            // Each byte becomes two lowercase hex digits in array order. With a length of 0 the
            // result is null.
            string hex = null;

            for (int i = 0; i < length; i++)
            {
                hex += String.Format("{0:x2}",
                    data[i + offset]);
            }
            return hex;
        }

        /// <summary>
        /// Parsen zu Int!
        /// </summary>
        private int ParseHexToInt(byte[] data)
        {
            return ParseHexToInt(data, data.Length);
        }
        /// <summary>
        /// Parsen zu Int!
        /// </summary>
        private int ParseHexToInt(byte[] data, int length)
        {
            return ParseHexToInt(data, length, 0);
        }
        /// <summary>
        /// Parsen zu Int!
        /// </summary>
        private int ParseHexToInt(byte[] data, int length, int offset)
        {
            // Each byte's digits are put in front, so the first byte becomes the least
            // significant. 01 02 builds "0201" = 513. A length of 0 returns 0.
            string hexWert = null;
            for (int i = 0; i < length; i++)
            {
                hexWert = String.Format("{0:x2}", data[i + offset]) + hexWert;
            }

            if (hexWert == null)
                return 0;

            return int.Parse(hexWert, System.Globalization.NumberStyles.HexNumber);
        }

        /// <summary>
        /// Parsen zu Long!
        /// </summary>
        private long ParseHexToLong(byte[] data)
        {
            return ParseHexToLong(data, data.Length);
        }
        /// <summary>
        /// Parsen zu Long!
        /// </summary>
        private long ParseHexToLong(byte[] data, int length)
        {
            return ParseHexToLong(data, length, 0);
        }
        /// <summary>
        /// Parsen zu Long!
        /// </summary>
        private long ParseHexToLong(byte[] data, int length, int offset)
        {
            // The same little-endian assembly as ParseHexToInt, but as a long, so four-byte inputs
            // are never negative here.
            string hexWert = null;
            for (int i = 0; i < length; i++)
            {
                hexWert = String.Format("{0:x2}", data[i + offset]) + hexWert;
            }

            if (hexWert == null)
                return 0;

            return long.Parse(hexWert, System.Globalization.NumberStyles.HexNumber);
        }

        /// <summary>
        /// Parsen zu String!
        /// </summary>
        private string ParseToString(byte[] data)
        {
            return ParseToString(data, data.Length);
        }

        /// <summary>
        /// Parsen zu String!
        /// </summary>
        private string ParseToString(byte[] data, int length)
        {
            return ParseToString(data, length, 0);
        }

        /// <summary>
        /// Parsen zu String!
        /// </summary>
        private string ParseToString(byte[] data, int length, int offset)
        {
            return ParseToString(data, length, offset, Encoding.Default);
        }

        /// <summary>
        /// Parsen zu String!
        /// </summary>
        private string ParseToString(byte[] data, int length, int offset, Encoding code)
        {
            // Zero or negative lengths yield "", which lets ParseWort pass length - 1 for empty
            // entries.
            if (length <= 0)
                return "";

            return code.GetString(data, offset, length);
        }

        private string SimpleStringParse(byte[] data, int length, int offset)
        {
            // Every byte becomes the char with the same numeric code. The "{0:x}" and base-16
            // round trip returns the original byte value. With a length of 0 the result is null.
            string output = null;
            string hex;
            for (int i = 0; i < length; i++)
            {
                hex = String.Format("{0:x}", data[offset + i]);
                output += (char)Convert.ToInt32("0x" + hex, 16);
            }

            return output;
        }

        #endregion

    }

    /////////////////////////
    /// Serialisierung!
    [Serializable]
    public class CDBTable
    {
        /// <summary>
        /// The first check position defaults to 4, and both constructors overwrite it with the
        /// value passed in.
        /// </summary>
        public int FirstPrüfposition { get { return posSumme1; } set { posSumme1 = value; } }
        public int SecondPrüfposition { get { return posSumme2; } set { posSumme2 = value; } }
        public int AnzahlPosition { get { return posAnzahl; } set { posAnzahl = value; } }

        private string name;
        private byte[] header;
        /// <summary>
        /// The list element type must stay serializable, as must every other field, or
        /// BinaryFormatter fails when the table is saved.
        /// </summary>
        private List<CDBSpalte> spalten;
        private int anzahl;

        private int posSumme2;
        private int posAnzahl;
        private int posSumme1 = 4;

        public CDBTable(string name, int anzahl, byte[] header, int posSumme1, int posSumme2, int posAnzahl, List<CDBSpalte> spalten)
        {
            this.name = name;
            this.header = header;
            this.spalten = spalten;
            this.anzahl = anzahl;

            this.posAnzahl = posAnzahl;
            this.posSumme1 = posSumme1;
            this.posSumme2 = posSumme2;
        }

        /// <summary>
        /// This overload leaves spalten null. Parse assigns the list afterwards through getSpalten.
        /// </summary>
        public CDBTable(string name, int anzahl, byte[] header, int posSumme1, int posSumme2, int posAnzahl)
        {
            this.name = name;
            this.header = header;
            this.anzahl = anzahl;

            this.posAnzahl = posAnzahl;
            this.posSumme1 = posSumme1;
            this.posSumme2 = posSumme2;
        }

        public string getName { get { return name; } }
        public byte[] getHeader { get { return header; } }
        public List<CDBSpalte> getSpalten { get { return spalten; } set { spalten = value; } }
        public int getAnzahl { get { return anzahl; } set { anzahl = value; } }

    }

    public static class Codierung
    {
        #region Variablen
        /// <summary>
        /// One shared BinaryFormatter instance serves every call in this class.
        /// </summary>
        private static System.Runtime.Serialization.Formatters.Binary.BinaryFormatter serializer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        #endregion

        /// <summary>
        /// Kodieren eines Objekts!
        /// </summary>  
        public static void setObject(Stream s, Object o)
        {
            serializer.Serialize(s, o);
        }

        /// <summary>
        /// Dekodieren eines Objekt!
        /// </summary>
        public static object getObject(Stream s)
        {
            return serializer.Deserialize(s);
        }

        /// <summary>
        /// Kodieren eines Objekts!
        /// </summary>
        public static void setObject(Stream s, Object o, out long size)
        {
            // The object is serialized twice: once into memory to measure its size, then into s.
            // So size is the length of the in-memory copy.
            using (MemoryStream ms = new MemoryStream())
            {
                serializer.Serialize(ms, o);
                byte[] buffer = ms.ToArray();
                size = buffer.Length; // Größe des Objekts!
                serializer.Serialize(s, o);
                buffer = null;
            }
        }

        /// <summary>
        /// Dekodieren eines Objekt!
        /// </summary>
        public static object getObject(Stream s, out long size)
        {
            // size is measured by serializing the deserialized object again, so it is the size of
            // that new output, not the count of bytes read from s.
            object obj = serializer.Deserialize(s);

            using (MemoryStream ms = new MemoryStream())
            {
                serializer.Serialize(ms, obj);
                byte[] buffer = ms.ToArray();
                size = buffer.Length; // Größe des Objektes!
                buffer = null;
            }
            return obj;
        }
    }

    /// <summary>
    /// Pairs a table name, which becomes Data\&lt;table&gt;.hex in ParseTables, with the column
    /// names passed on to ParseToMDB.
    /// </summary>
    public class TableSpalten
    {
        private string table;
        private string[] spalten;

        public TableSpalten(string table, string[] spalten)
        {
            this.spalten = spalten;
            this.table = table;
        }

        public string Table { get { return table; } }
        public string[] Spalten { get { return spalten; } }
    }

    public class OBJFile
    {
        /// <summary>
        /// Reverses the last step of Parse: it reads DB\&lt;name&gt;.obj, decrypts it with the same
        /// IV and key, and deserializes it. The as-cast yields null if the stored object is not a
        /// CDBTable.
        /// </summary>
        public static CDBTable LoadTable(string name)
        {
            FileStream fs = new FileStream(Application.StartupPath + "\\DB\\" + name + ".obj", FileMode.Open);
            byte[] buffer = new byte[fs.Length];
            fs.Read(buffer, 0, buffer.Length);
            fs.Close();
            fs.Dispose();
            fs = null;

            CryptoProviderDES crypt = new CryptoProviderDES();
            crypt.IV = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };
            crypt.Key = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08,
                                       0x09, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F, 0x10,
                                       0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x18};

            MemoryStream ms = crypt.DecryptData(buffer);
            // The position is reset because deserialization reads from the current position of the
            // stream.
            ms.Position = 0;

            buffer = null;

            CDBTable _table = Codierung.getObject(ms) as CDBTable;

            ms.Close();
            ms.Dispose();
            ms = null;
            
            return _table;
        }

        /// <summary>
        /// Writes the same encrypted format as Parse, named after table.getName. Any existing file
        /// of that name is replaced.
        /// </summary>
        public static void SaveTable(CDBTable table)
        {
            FileStream fs = null;
            MemoryStream ms = null;
            CryptoProviderDES crypt = null;
            byte[] buffer = null;

            fs = new FileStream(Application.StartupPath + "\\DB\\" +
                table.getName + ".obj", FileMode.Create);

            ms = new MemoryStream();

            Codierung.setObject(ms, table);

            crypt = new CryptoProviderDES();
            crypt.IV = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };
            crypt.Key = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08,
                                       0x09, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F, 0x10,
                                       0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x18};

            buffer = crypt.EncryptData(ms.ToArray());
            
            fs.Write(buffer, 0, buffer.Length);
            fs.Close();
        }
    }

    /////////////////////////
    /// Serialisierung!
    [Serializable]
    public class CDBSpalte
    {
        /// <summary>
        /// Numbers match the type byte that ParseSpalte reads from the file. The values 6 to 9 and
        /// anything above 11 have no member.
        /// </summary>
        public enum Wertetyp { Long = 1, Wort = 2, Bytes = 3, Short = 4, Int = 5, IntList = 11, FloatList = 10, Zahl = 0}

        /// <summary>
        /// Set to 8 and 28 only when a header2 is copied, and then they are offsets inside header2.
        /// Otherwise they stay 0 from the chained constructor.
        /// </summary>
        public int BlockPrüfposition { get { return posBlockSumme; } set { posBlockSumme = value; } }
        public int BlockPrüfposition2 { get { return posBlockSumme2; } set { posBlockSumme2 = value; } }

        public int FirstPrüfposition { get { return posSumme1; } set { posSumme1 = value; } }
        public int SecondPrüfposition { get { return posSumme2; } set { posSumme2 = value; } }

        /// <summary>
        /// The column size field minus 4, as computed in ParseSpalte, which also uses it to find
        /// the next column.
        /// </summary>
        public int Length { get { return length; } set { length = value; } }

        private string name;
        private byte[] header;
        private Wertetyp type;
        private byte[] header2;
        /// <summary>
        /// The element type depends on the column type. Int, Short and Zahl store int; Long stores
        /// double; the two list types and Wort store string; Bytes mixes char and string.
        /// </summary>
        private ArrayList werte;

        private int length;

        private int posSumme2;
        private int posBlockSumme;
        private int posSumme1 = 4;
        private int posBlockSumme2;

        /// <summary>
        /// Chains to the full constructor with no header2 and both block positions 0. The list and
        /// word parsers fill these in later.
        /// </summary>
        public CDBSpalte(
            int length,
            string name,
            byte[] header,
            Wertetyp type,
            ArrayList werte,
            int posSumme1,
            int posSumme2)
            : this(length,
            name,
            header,
            type,
            null,
            werte,
            posSumme1,
            posSumme2,
            0,0)
        {
        }

        public CDBSpalte(
            int length,
            string name,
            byte[] header,
            Wertetyp type,
            byte[] header2,
            ArrayList werte,
            int posSumme1,
            int posSumme2,
            int posBlockSumme,
            int posBlockSumme2)
        {
            this.length = length;


            this.name = name;
            this.header = header;
            this.header2 = header2;

            this.type = type;
            this.werte = werte;

            this.posSumme1 = posSumme1;
            this.posSumme2 = posSumme2;

            this.posBlockSumme = posBlockSumme;
            this.posBlockSumme2 = posBlockSumme2;
        }

        public string getName { get { return name; } set { name = value; } }
        public byte[] getHeader { get { return header; } set { header = value; } }
        public Wertetyp getType { get { return type; } set { type = value; } }
        public byte[] getHeader2 { get { return header2; } set { header2 = value; } }
        public ArrayList getWerte { get { return werte; } set { werte = value; } }
    }
}
