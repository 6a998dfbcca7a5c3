/*
 * Splits a table container file into one block file per table under the Data folder, and rebuilds
 * a container from those files. CreateFiles inflates the input first if needed, saves its first
 * 112 bytes as header.hex, cuts the rest into table blocks and lists their names in tables.txt.
 * CreateFile reads header.hex and tables.txt back, concatenates the blocks in that order,
 * preferring an edited .hex.new over the extracted .hex, and patches two size fields. CreateFiles
 * must therefore have run before CreateFile; the two share only these files in the startup folder.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;

namespace CDBParse
{
    public class CDBFiles
    {
        public static void CreateFile(string path)
        {
            // tables.txt holds one table name per line, in the order CreateFiles found the blocks.
            FileStream fs = new FileStream(Application.StartupPath + "\\tables.txt", FileMode.Open);
            
            StreamReader sr = new StreamReader(fs, Encoding.Default);
            string s;
            
            // FileMode.Create truncates any existing file at path, and the result is written
            // uncompressed.
            FileStream fNew = new FileStream(path, FileMode.Create);

            FileStream fh = new FileStream(Application.StartupPath + "\\header.hex", FileMode.Open, FileAccess.Read);
            byte[] buffer = new byte[fh.Length];
            fh.Read(buffer, 0, buffer.Length);
            fh.Close();

            fNew.Write(buffer, 0, buffer.Length);


            while((s = sr.ReadLine()) != null)
            {
                // A .hex.new file, written by ParseToCDB for an edited table, takes precedence
                // over the originally extracted block.
                if (File.Exists(Application.StartupPath + "\\Data\\" + s + ".hex.new"))
                {
                    fh = new FileStream(Application.StartupPath + "\\Data\\" + s + ".hex.new", FileMode.Open, FileAccess.Read);
                }
                else
                {
                    fh = new FileStream(Application.StartupPath + "\\Data\\" + s + ".hex", FileMode.Open, FileAccess.Read);
                }
                
                buffer = new byte[fh.Length];
                fh.Read(buffer, 0, buffer.Length);
                fh.Close();
                
                fNew.Write(buffer, 0, buffer.Length);
            }

            // Patches two 32-bit size fields of the header, taking the first four of the eight
            // bytes of each long (the low-order bytes on little-endian platforms); e.g. a
            // 5000-byte result stores 5000 at offset 4 and 4916 at offset 84.
            fNew.Seek(4, SeekOrigin.Begin);
            byte[] blockL = BitConverter.GetBytes(fNew.Length);
            fNew.Write(blockL, 0, blockL.Length / 2);

            fNew.Seek(84, SeekOrigin.Begin);
            
            blockL = BitConverter.GetBytes(fNew.Length - 84);
            fNew.Write(blockL, 0, blockL.Length / 2);
            
            fNew.Close();
            fs.Close();
        }

        public static void CreateFiles(string path)
        {
            string tabellen = null;
            FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
                // The byte at offset 0x0F decides the format: zero means the file is read as is;
                // anything else means it is inflated and the original file is replaced on disk by
                // the inflated copy.
                fs.Seek(0xF, SeekOrigin.Begin);
                if(fs.ReadByte() == 0x00)
                {
                    fs.Seek(0, SeekOrigin.Begin);
                }
                else
                {
                    fs.Close();
                    decompressFile(path, path + ".tmp");
                    File.Delete(path);
                    File.Move(path + ".tmp", path);
                    fs = new FileStream(path, FileMode.Open, FileAccess.Read);
                }
                

            byte[] buffer = new byte[fs.Length];          
            fs.Read(buffer, 0, buffer.Length);
            fs.Close();

            // Die ersten 112 Bytes (Kopf der Datei) braucht CreateFile wieder
            fs = new FileStream(Application.StartupPath + "\\header.hex", FileMode.Create);
            fs.Write(buffer, 0, 112);
            fs.Close();

            string tabelle = null;
            int nameLength = 0;
            int length = 0;
            string hex = null;
            // Each pass handles one table block starting at i; the body moves i to the block's
            // last byte so the loop's i++ lands on the next block.
            for (int i = 112 ; i < buffer.Length; i++)
            {
                // The block length is a 3-byte little-endian value at block offsets 4 to 6, built
                // as a hex string with the highest byte first; e.g. bytes 10 02 00 give "000210",
                // i.e. 528.
                hex = string.Format("{0:x2}", buffer[i + 4]);
                hex = string.Format("{0:x2}", buffer[i + 5]) + hex;
                hex = string.Format("{0:x2}", buffer[i + 6]) + hex;
                length = int.Parse(hex, System.Globalization.NumberStyles.HexNumber);
                
                // The byte at offset 20 is the name length; the name starts at offset 24, and only
                // nameLength - 1 bytes are taken, each byte mapped directly to a char.
                hex = string.Format("{0:x}", buffer[i + 20]);
                nameLength = int.Parse(hex, System.Globalization.NumberStyles.HexNumber);

                tabelle = null;
                for (int j = 0; j < (nameLength - 1); j++)
                {
                    hex = string.Format("{0:x2}", buffer[i + 24 + j]);
                    tabelle += (char)Convert.ToInt32("0x" + hex, 16);
                }

                tabellen += tabelle + Environment.NewLine;
                    
                // A name that resolves outside the Data folder makes DataFile throw before
                // anything is written.
                fs = new FileStream(DataFile(tabelle + ".hex"), FileMode.Create);
                fs.Write(buffer, i, length);
                i += length - 1;

                // When at most 90 bytes follow this block, they are appended to the same table
                // file and the loop ends, so CreateFile reproduces them when it concatenates the
                // blocks.
                if ((buffer.Length - i) <= 91)
                {
                    i += 1;
                    fs.Write(buffer, i, (buffer.Length - i));
                    i = buffer.Length;
                }

                fs.Close();
                    
            }
            tabellen = tabellen.Remove(tabellen.Length - 1);
            fs = new FileStream(Application.StartupPath + "\\tables.txt", FileMode.Create);
            StreamWriter sw = new StreamWriter(fs);
            sw.Write(tabellen);

            sw.Close();
            sw.Dispose();
            fs.Close();
        }

        private static string DataFile(string name)
        {
            // Resolves name inside the Data folder and throws IOException if the full path leaves
            // that folder, e.g. through "..", or names the folder itself.
            string baseDir = Path.GetFullPath(Application.StartupPath + "\\Data\\");
            string full = Path.GetFullPath(baseDir + name);
            if (!full.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase) || full.Length <= baseDir.Length)
            {
                throw new IOException("Ungültiger Tabellenname: " + name);
            }
            return full;
        }

        /// <summary>
        /// Copies in chunks of up to 2000 bytes until Read returns 0, then flushes output; neither
        /// stream is closed here.
        /// </summary>
        public static void CopyStream(Stream input, Stream output)
        {
            byte[] buffer = new byte[2000];
            int len;
            while ((len = input.Read(buffer, 0, 2000)) > 0)
            {
                output.Write(buffer, 0, len);
            }
            output.Flush();
        }
        /// <summary>
        /// Skips the first 12 bytes of inFile and feeds the rest through zOut, which writes its
        /// result to outFile.
        /// </summary>
        private static void decompressFile(string inFile, string outFile)
        {
            
            
            FileStream outStream = new FileStream(outFile, FileMode.Create);
            zlib.ZOutputStream zOut = new zlib.ZOutputStream(outStream);
            FileStream inStream = new FileStream(inFile, FileMode.Open);
            inStream.Seek(12, SeekOrigin.Begin);
            try
            {
                CopyStream(inStream, zOut);

            }
            finally
            {
                // zOut is closed before outStream so its remaining output reaches outStream first.
                zOut.Close();
                outStream.Close();
                inStream.Close();
            }
            
        }
    }
}
