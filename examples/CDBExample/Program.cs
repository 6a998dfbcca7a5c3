using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CDBParse;

namespace CDBExample
{
    /* Beispiel: der ganze Weg einer CDB-Datei, von der Datei (args[0]) bis zur neuen Datei (args[1]) */
    static class Program
    {
        static void Main(string[] args)
        {
            // Der Host legt Data\ und DB\ neben dem Programm an
            Directory.CreateDirectory(Application.StartupPath + "\\Data");
            Directory.CreateDirectory(Application.StartupPath + "\\DB");

            CDBFiles.CreateFiles(args[0]);
            string[] tabellen = File.ReadAllLines(Application.StartupPath + "\\tables.txt");
            ParseFromCDB parser = new ParseFromCDB();
            parser.ParseTables(tabellen);

            foreach (string name in tabellen)
            {
                CDBTable table = OBJFile.LoadTable(name);
                string[] spalten = table.getSpalten.Select(s => s.getName).ToArray();
                parser.ParseTables(new[] { new TableSpalten(name, spalten) });
                new ParseFromMDB().Parse(ref table, spalten);

                Console.WriteLine(table.getName + ": " + table.getAnzahl + " Zeilen");
                foreach (CDBSpalte s in table.getSpalten)
                {
                    Console.WriteLine("  " + s.getName + " (" + s.getType + "): " + String.Join("; ", s.getWerte.Cast<object>()));
                }

                OBJFile.SaveTable(table);
                new ParseToCDB().Parse(Application.StartupPath + "\\DB\\" + name + ".obj");
            }

            CDBFiles.CreateFile(args[1]);
            Console.WriteLine("Geschrieben: " + args[1]);
        }
    }
}
