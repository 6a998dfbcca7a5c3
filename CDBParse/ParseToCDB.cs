/*
 * Turns an encrypted, serialized CDBTable into a binary table block saved as Data\<name>.hex.new,
 * which CDBFiles.CreateFile prefers over the extracted block. Parse decrypts, deserializes, writes
 * the table header, one section per column chosen by its Wertetyp, then patches table-level
 * lengths and the row count. Each column writer records its start, writes header and values, pads
 * and terminates with WriteFooter, and back-fills length fields via WriteSumme at offsets the
 * column defines. The list and text writers also append a second block. The fields table and
 * _index carry state between Parse and the writers.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;

namespace CDBParse
{
    public class ParseToCDB
    {
        /// <summary>
        /// Set by Parse before any writer runs; the list writers read its row count and column
        /// count.
        /// </summary>
        private CDBTable table;
        private int _index;

        public void Parse(string file)
        {
            FileStream fs = new FileStream(file, FileMode.Open);

            MemoryStream ms = this.entschlüsseln(fs);
            this.table = Codierung.getObject(ms) as CDBTable;
           
            // FileMode.Create overwrites any earlier .hex.new of the same table.
            FileStream fs2 = new FileStream(DataFile(this.table.getName + ".hex.new"), FileMode.Create);

            fs2.Write(table.getHeader, 0, this.table.getHeader.Length);

            // _index lets the list and text writers tell whether they are writing the last column.
            for (int i = 0; i < this.table.getSpalten.Count; i++)
            {
                _index = i;
                switch (table.getSpalten[i].getType)
                {
                    case CDBSpalte.Wertetyp.Bytes:
                        this.ParseBytes(table.getSpalten[i], fs2);
                        break;
                    case CDBSpalte.Wertetyp.FloatList:
                        this.ParseFloatList(table.getSpalten[i], fs2);
                        break;
                    case CDBSpalte.Wertetyp.Int:
                        this.ParseInteger(table.getSpalten[i], fs2);
                        break;
                    case CDBSpalte.Wertetyp.IntList:
                        this.ParseIntegerList(table.getSpalten[i], fs2);
                        break;
                    // Wertetyp.Long columns are written through ParseFloat, i.e. as 4-byte
                    // single-precision values.
                    case CDBSpalte.Wertetyp.Long:
                        this.ParseFloat(table.getSpalten[i], fs2);
                        break;
                    case CDBSpalte.Wertetyp.Short:
                        this.ParseShort(table.getSpalten[i], fs2);
                        break;
                    case CDBSpalte.Wertetyp.Wort:
                        this.ParseWort(table.getSpalten[i], fs2);
                        break;
                    // Any other type is written as 4-byte integers.
                    default:
                        this.ParseZahl(table.getSpalten[i], fs2);
                        break;
                }
            }
            // Closes the table with four 0xEE and eight 0xCC bytes before the length fields are
            // patched, so the lengths include them.
            for (int i = 0; i < 4; i++)
            {
                fs2.WriteByte(0xEE);
            }
            for (int i = 0; i < 8; i++)
            {
                fs2.WriteByte(0xCC);
            }

            // Table-level fields at offsets the table defines, each the first four bytes of
            // BitConverter output: total length, length counted from SecondPrüfposition, and row
            // count. E.g. a 3000-byte file with SecondPrüfposition 20 gets 3000 and 2980.
            fs2.Seek(this.table.FirstPrüfposition, SeekOrigin.Begin);
            byte[] b = BitConverter.GetBytes(fs2.Length);
            fs2.Write(b, 0, 4);
            
            fs2.Seek(this.table.SecondPrüfposition, SeekOrigin.Begin);
            b = BitConverter.GetBytes(fs2.Length - this.table.SecondPrüfposition);
            fs2.Write(b, 0, 4);

            fs2.Seek(this.table.AnzahlPosition, SeekOrigin.Begin);
            b = BitConverter.GetBytes(this.table.getAnzahl);
            fs2.Write(b, 0, 4);
            fs2.Close();
            ms.Close();
            fs.Close();
        }

        #region ParseZahl
        /// <summary>
        /// Zahlen haben vier Byte.
        /// </summary>
        protected void ParseZahl(CDBSpalte spalte, FileStream fs)
        {
            // pStart is the column's start; lengths are computed after WriteFooter, so pEnd
            // includes padding and the 0xCC run.
            int pStart = (int)fs.Position;

            fs.Write(spalte.getHeader, 0, spalte.getHeader.Length);
            byte[] b = null;
            foreach (object o in spalte.getWerte)
            {
                // Each value is parsed from its string form and must be a valid int; every row
                // takes four bytes.
                b = System.BitConverter.GetBytes(int.Parse(o.ToString()));
                fs.Write(b, 0, 4);
            }
            this.WriteFooter(fs, spalte);
            int pEnd = (int)fs.Position;
            this.WriteSumme(fs, spalte, pStart, pEnd);
        }
        #endregion

        #region ParseInteger
        /// <summary>
        /// Parsed Int16 in fs
        /// </summary>
        protected void ParseInteger(CDBSpalte spalte, FileStream fs)
        {
            int pStart = (int)fs.Position;
            fs.Write(spalte.getHeader, 0, spalte.getHeader.Length);
            byte[] b = null;
            foreach (object i in spalte.getWerte)
            {
                // Only the first two bytes of each int are written (the low-order bytes on
                // little-endian platforms), so higher bits are lost; e.g. 70000 is stored as 4464.
                b = System.BitConverter.GetBytes(int.Parse(i.ToString()));

                 fs.Write(b, 0, 2);
            }

            this.WriteFooter(fs, spalte);
            
            int pEnd = (int)fs.Position;
            this.WriteSumme(fs, spalte, pStart, pEnd);
        }
        #endregion
        #region ParseShort
        protected void ParseShort(CDBSpalte spalte, FileStream fs)
        {
            int pStart = (int)fs.Position;
            fs.Write(spalte.getHeader, 0, spalte.getHeader.Length);
            byte[] b = null;
            foreach (object o in spalte.getWerte)
            {
                // One byte per row: only the lowest byte of each int is written, e.g. 300 becomes
                // 44.
                b = System.BitConverter.GetBytes(int.Parse(o.ToString()));
                fs.Write(b, 0, 1);
            }

            this.WriteFooter(fs, spalte);

            int pEnd = (int)fs.Position;
            this.WriteSumme(fs, spalte, pStart, pEnd);
        }
        #endregion

        #region ParseFloat
        protected void ParseFloat(CDBSpalte spalte, FileStream fs)
        {
            int pStart = (int)fs.Position;
            fs.Write(spalte.getHeader, 0, spalte.getHeader.Length);
            byte[] b = null;
            foreach (object o in spalte.getWerte)
            {
                // float.Parse follows the current culture's number format, and each value takes
                // four bytes.
                b = System.BitConverter.GetBytes(float.Parse(o.ToString()));
                fs.Write(b, 0, b.Length);
            }
            this.WriteFooter(fs, spalte);
            int pEnd = (int)fs.Position;
            this.WriteSumme(fs, spalte, pStart, pEnd);
        }
        #endregion
        #region ParseIntegerList
        /// <summary>
        /// Writes a list column in two parts: a 4-byte element count per row, then, after
        /// getHeader2, every row's elements as 4-byte ints in row order. The count is the number of
        /// comma pieces including empty ones, while the second part skips empty or single-space
        /// pieces; e.g. "3,5,7" gives count 3 and the values 3, 5 and 7.
        /// </summary>
        protected void ParseIntegerList(CDBSpalte spalte, FileStream fs)
        {
            int pStart = (int)fs.Position;
            fs.Write(spalte.getHeader, 0, spalte.getHeader.Length);
            string[] tmp = null;
            string[] ParseStrings = new string[] { "," };
            byte[] b = null;
            bool listRegistered = false;
            int ptrBlockEnd = 0;
            if (spalte.getWerte != null)
            {
                foreach (object o in spalte.getWerte)
                {
                    // The (string) cast requires values to be strings; null or empty rows get
                    // count 0.
                    if (o != null && (string)o != string.Empty)
                    {
                        tmp = o.ToString().Split(ParseStrings, StringSplitOptions.None);
                        if (tmp != null && tmp.Length > 0)
                        {
                            b = BitConverter.GetBytes(tmp.Length);
                            listRegistered = true;
                        }
                        else
                        {
                            b = BitConverter.GetBytes(0);
                        }
                    }
                    else
                    {
                        b = BitConverter.GetBytes(0);
                    }

                    fs.Write(b, 0, 4);
                }
            }

            // listRegistered is set once any row is non-empty, and only then is the element block
            // written.
            if (listRegistered)
            {
                tmp = null;
                
                // Patched before the element block is appended; the 5-argument WriteSumme later
                // leaves this field alone. E.g. pStart 100, length 260, offsets 4, 8 and 12 give
                // 260 - 100 - 4 - 8 + 4 + 12 = 164.
                fs.Seek(pStart + spalte.SecondPrüfposition, SeekOrigin.Begin);
                b = BitConverter.GetBytes(fs.Length - pStart - spalte.FirstPrüfposition - spalte.SecondPrüfposition + 4 + spalte.BlockPrüfposition);
                fs.Write(b, 0, 4);

                fs.Seek(0, SeekOrigin.End);
                // ptrBlockEnd is where getHeader2 starts; WriteSumme measures the block's own
                // fields from it.
                ptrBlockEnd = (int)fs.Length;
                fs.Write(spalte.getHeader2, 0, spalte.getHeader2.Length);

                foreach (object o in spalte.getWerte)
                {
                    if (o != null && o.ToString() != string.Empty)
                    {
                        tmp = o.ToString().Split(ParseStrings, StringSplitOptions.None);
                        foreach (string s in tmp)
                        {
                            if (s != null && s != string.Empty && s != " ")
                            {
                                b = BitConverter.GetBytes(int.Parse(s));
                                fs.Write(b, 0, b.Length);
                            }
                        }
                    }
                }
            }
            else
            {
                // With no non-empty row, four zero bytes per counted row are written instead of an
                // element block.
                for (int i = 1; i <= this.table.getAnzahl; i++)
                {
                    fs.WriteByte(0x00);
                    fs.WriteByte(0x00);
                    fs.WriteByte(0x00);
                    fs.WriteByte(0x00);
                }
            }


            // For the last column the end is taken as the current length plus 8, the size of the
            // 0xCC run WriteFooter appends, and the footer follows; otherwise the footer is
            // written first and the actual length is used.
            if ((this._index + 1) == this.table.getSpalten.Count)
            {
                if (listRegistered)
                {
                    this.WriteSumme(fs, spalte, pStart, (int)fs.Length + 8, ptrBlockEnd);
                }
                else
                {
                    this.WriteSumme(fs, spalte, pStart, (int)fs.Length + 8);
                }
                this.WriteFooter(fs, spalte);
            }
            else
            {
                this.WriteFooter(fs, spalte);
                if (listRegistered)
                {
                    this.WriteSumme(fs, spalte, pStart, (int)fs.Length, ptrBlockEnd);
                }
                else
                {
                    this.WriteSumme(fs, spalte, pStart, (int)fs.Length);
                }  
            }
        }
        #endregion
        #region ParseFloatList
        /// <summary>
        /// Same two-part layout as ParseIntegerList, but rows are split on '|', only empty pieces
        /// are skipped, and elements are written as 4-byte floats; e.g. "1|2" gives count 2 and two
        /// floats.
        /// </summary>
        protected void ParseFloatList(CDBSpalte spalte, FileStream fs)
        {
            int pStart = (int)fs.Position;
            fs.Write(spalte.getHeader, 0, spalte.getHeader.Length);
            string[] tmp = null;
            string[] ParseStrings = new string[] { "|" };
            byte[] b = null;
            bool listRegistered = false;
            int ptrBlockEnd = 0;
            if (spalte.getWerte != null)
            {
                foreach (object o in spalte.getWerte)
                {
                    if (o != null && (string)o != string.Empty)
                    {
                        tmp = o.ToString().Split(ParseStrings, StringSplitOptions.None);
                        if (tmp != null && tmp.Length > 0)
                        {
                            b = BitConverter.GetBytes(tmp.Length);
                            listRegistered = true;
                        }
                        else
                        {
                            b = BitConverter.GetBytes(0);
                        }
                    }
                    else
                    {
                        b = BitConverter.GetBytes(0);
                    }

                    fs.Write(b, 0, 4);
                }            

                if (listRegistered)
                {
                    tmp = null;

                    fs.Seek(pStart + spalte.SecondPrüfposition, SeekOrigin.Begin);
                    b = BitConverter.GetBytes(fs.Length - pStart - spalte.FirstPrüfposition - spalte.SecondPrüfposition + 4 + spalte.BlockPrüfposition);
                    fs.Write(b, 0, 4);

                    fs.Seek(0, SeekOrigin.End);
                    ptrBlockEnd = (int)fs.Length;
                    fs.Write(spalte.getHeader2, 0, spalte.getHeader2.Length);

                    foreach (object o in spalte.getWerte)
                    {
                        if (o != null && (string)o != string.Empty)
                        {
                            tmp = o.ToString().Split(ParseStrings, StringSplitOptions.None);
                            foreach (string s in tmp)
                            {
                                if (s != null && s != string.Empty)
                                {
                                    b = BitConverter.GetBytes(float.Parse(s));
                                    fs.Write(b, 0, b.Length);
                                }
                            }
                        }
                    }
                }   
            }
            else
            {
                // Unlike ParseIntegerList, this zero fill runs only when getWerte is null; a list
                // with only empty rows writes counts of 0 and no element block.
                for (int i = 1; i <= this.table.getAnzahl; i++)
                {
                    fs.WriteByte(0x00);
                    fs.WriteByte(0x00);
                    fs.WriteByte(0x00);
                    fs.WriteByte(0x00);
                }
            }

            if ( (this._index + 1) == this.table.getSpalten.Count)
            {
                if (listRegistered)
                {
                    this.WriteSumme(fs, spalte, pStart, (int)fs.Length + 8, ptrBlockEnd);
                }
                else
                {
                    this.WriteSumme(fs, spalte, pStart, (int)fs.Length + 8);
                }
                this.WriteFooter(fs, spalte);
            }
            else
            {
                this.WriteFooter(fs, spalte);
                if (listRegistered)
                {
                    this.WriteSumme(fs, spalte, pStart, (int)fs.Length, ptrBlockEnd);
                }
                else
                {
                    this.WriteSumme(fs, spalte, pStart, (int)fs.Length);
                }  
            }
        }
        #endregion
        #region ParseBytes
        /// <summary>
        /// Packs one bit per row, so each value's string must be "0" or "1" for Convert.ToByte base
        /// 2; up to eight rows form one byte, the group's first row giving the lowest bit.
        /// </summary>
        protected void ParseBytes(CDBSpalte spalte, FileStream fs)
        {
            int pStart = (int)fs.Position;


            fs.Write(spalte.getHeader, 0, spalte.getHeader.Length);
            string value = "";
            int ptrend = spalte.getWerte.Count;

            // Fewer than four rows still take four bytes; otherwise one byte per eight rows,
            // rounded up, e.g. 20 rows give 3 bytes and 5 rows give 1.
            if (ptrend < 4)
            {
                ptrend = 4;
            }
            else
            {
                ptrend = (int)Math.Ceiling(ptrend / new decimal(8));
            }

            int counter = 0;
            int negcounter = 0;
            bool aktiv = false;

            for (int i = 0; i < ptrend; i++)
            {

                // Prepends each value so the first row of the group ends up rightmost; e.g. rows
                // 1, 1, 0 build "011", i.e. 3.
                while ((negcounter == 0 || negcounter % 8 != 0) && counter < spalte.getWerte.Count)
                {
                    aktiv = true;
                    value = spalte.getWerte[counter].ToString() + value;
                    counter++;
                    negcounter++;
                    
                }

                negcounter = 0;

                // Bytes past the last row are written as 0.
                if (!aktiv)
                {
                    value = "0";
                }

                fs.WriteByte(Convert.ToByte(value, 2));
                value = "";
                
                aktiv = false;
            }

            this.WriteFooter(fs, spalte);
            int pEnd = (int)fs.Position;
            this.WriteSumme(fs, spalte, pStart, pEnd);
        }
        #endregion
        #region ParseWort
        /// <summary>
        /// Writes a text column: a 4-byte length per row, then getHeader2, then each string in
        /// Encoding.Default followed by a zero byte. Both passes apply the same conversion, UTF-8
        /// bytes read back as Encoding.Default text, so each length matches the bytes written later
        /// plus 1 for the zero; empty or null rows get 1. E.g. "abc" gives 4 and the bytes a, b, c,
        /// 0.
        /// </summary>
        protected void ParseWort(CDBSpalte spalte, FileStream fs)
        {
            int ptrBlockEnd = 0;
            int pStart = (int)fs.Position;
            fs.Write(spalte.getHeader, 0, spalte.getHeader.Length);
            byte[] b = null;
            string s = null;
            bool first = true;
            // foreach over string requires every value to be a string or null.
            foreach (string o in spalte.getWerte)
            {
                if (o != string.Empty && o != null)
                {
                    b = System.Text.Encoding.UTF8.GetBytes(o.ToString());
                    b = BitConverter.GetBytes(Encoding.Default.GetByteCount(Encoding.Default.GetString(b)) + 1);
                    fs.Write(b, 0, 4);
                }
                else
                {
                    b = System.BitConverter.GetBytes(1);
                    fs.Write(b, 0, 4);
                }
            }

            ptrBlockEnd = (int)fs.Length;

            fs.Write(spalte.getHeader2, 0, spalte.getHeader2.Length);

            // Patched from ptrBlockEnd, the start of the string block, in the same way the list
            // writers patch it from the current length.
            fs.Seek(pStart + spalte.SecondPrüfposition, SeekOrigin.Begin);
            b = BitConverter.GetBytes(ptrBlockEnd - pStart - spalte.FirstPrüfposition - spalte.SecondPrüfposition + 4 + spalte.BlockPrüfposition);
            fs.Write(b, 0, 4);

            // Returns to the end because the patch above moved the position.
            fs.Seek(0, SeekOrigin.End);

            foreach (string o in spalte.getWerte)
            {
                if (o != string.Empty && o != null)
                {
                    b = System.Text.Encoding.UTF8.GetBytes(o.ToString());
                    s = Encoding.Default.GetString(b);
                    b = Encoding.Default.GetBytes(s);
                    fs.Write(b, 0, b.Length);                    
                    fs.WriteByte(0x00);
                }
                else
                {
                    fs.WriteByte(0x00);
                }
            }

            if ((this._index + 1) == this.table.getSpalten.Count)
            {
                this.WriteFooter(fs, spalte);
            }
            else
            {
                this.WriteFooter(fs, spalte);
            }

            if (first)
            {
                this.WriteSumme(fs, spalte, pStart, (int)fs.Length, ptrBlockEnd);
            }
            else
            {
                this.WriteSumme(fs, spalte, pStart, (int)fs.Length);
            }                    
        }
        #endregion

        #region WriteSumme

        /// <summary>
        /// Fills a column's two length fields relative to pstart: the whole length pende - pstart,
        /// and that length minus both offsets plus 4; e.g. pstart 100, pende 180 and offsets 4 and
        /// 8 give 80 and 72. Leaves the position at the end so writing can continue.
        /// </summary>
        protected void WriteSumme(FileStream fs, CDBSpalte spalte, int pstart, int pende)
        {
            fs.Seek(pstart + spalte.FirstPrüfposition, SeekOrigin.Begin);
            byte[] b = BitConverter.GetBytes(pende - pstart);
            fs.Write(b, 0, 4);

            fs.Seek(pstart + spalte.SecondPrüfposition, SeekOrigin.Begin);
            b = BitConverter.GetBytes(pende - pstart - spalte.FirstPrüfposition - spalte.SecondPrüfposition + 4);
            fs.Write(b, 0, 4);

            fs.Seek(0, SeekOrigin.End);
        }

        /// <summary>
        /// Variant for columns with a second block: writes the column length as above, then two
        /// fields inside the block measured from block, the start of getHeader2. E.g. block 200,
        /// pende 300, BlockPrüfposition 4 and BlockPrüfposition2 12 give 92 and 80.
        /// SecondPrüfposition is not touched; callers patch it first.
        /// </summary>
        protected void WriteSumme(FileStream fs, CDBSpalte spalte, int pstart, int pende, int block)
        {
            fs.Seek(pstart + spalte.FirstPrüfposition, SeekOrigin.Begin);
            byte[] b = BitConverter.GetBytes(pende - pstart);
            fs.Write(b, 0, 4);

            fs.Seek(block + spalte.BlockPrüfposition, SeekOrigin.Begin);
            b = BitConverter.GetBytes(pende -block - 8);
            fs.Write(b, 0, 4);

            fs.Seek(block + spalte.BlockPrüfposition2, SeekOrigin.Begin);
            b = BitConverter.GetBytes(pende - block - 4 - spalte.BlockPrüfposition2 - spalte.BlockPrüfposition);
            fs.Write(b, 0, 4);
            
            fs.Seek(0, SeekOrigin.End);
        }

        protected void WriteSumme(FileStream fs, CDBSpalte spalte, int pstart, int pende, int block, bool ilistende)
        {
            fs.Seek(0, SeekOrigin.End);
        }

        


        #endregion
        /// <summary>
        /// Pads with zero bytes until the file length is a multiple of 4, then appends eight 0xCC
        /// bytes; e.g. length 37 (37 % 16 = 5) gets three zeros to reach 40.
        /// </summary>
        protected void WriteFooter(FileStream fs, CDBSpalte s)
        {
            int i = (int)fs.Length % 16;
            if (i > 12 && i < 16)
            {
                for (; i <= 15; i++)
                {
                    fs.WriteByte(0x00);
                }
            }
            else if (i > 8 && i < 12)
            {
                for (; i <= 11; i++)
                {
                    fs.WriteByte(0x00);
                }
            }
            else if (i > 4 && i < 8)
            {
                for (; i <= 7; i++)
                {
                    fs.WriteByte(0x00);
                }
            }
            else if (i > 0 && i < 4)
            {
                for (; i <= 3; i++)
                {
                    fs.WriteByte(0x00);
                }
            }
           
            for (int j = 0; j < 8; j++)
                fs.WriteByte(0xCC);
        }


        /// <summary>
        /// Same check as in CDBFiles: the path must resolve to a file inside the Data folder, or
        /// IOException is thrown.
        /// </summary>
        private static string DataFile(string name)
        {
            string baseDir = Path.GetFullPath(Application.StartupPath + "\\Data\\");
            string full = Path.GetFullPath(baseDir + name);
            if (!full.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase) || full.Length <= baseDir.Length)
            {
                throw new IOException("Ungültiger Tabellenname: " + name);
            }
            return full;
        }

        /// <summary>
        /// Decrypts the whole input with the IV and key set here; the file must have been encrypted
        /// with these same values to yield the serialized table.
        /// </summary>
        private MemoryStream entschlüsseln(FileStream fs)
        {
            byte[] buff = new byte[fs.Length];
            
            CryptoProviderDES cpd = new CryptoProviderDES();
            cpd.IV = new byte[]
            {
                1, 2, 3, 4, 5, 6, 7, 8
            };
            cpd.Key = new byte[]
            {
                1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14,
                15, 16, 17, 18, 19, 20, 21, 22, 23, 24
            };
            fs.Read(buff, 0, buff.Length);
            MemoryStream ms = cpd.DecryptData(buff);
            // DecryptData returns the stream at its end, so it is rewound to start reading at the
            // first decrypted byte.
            ms.Position = 0;
            return ms;
        }
    }
}
