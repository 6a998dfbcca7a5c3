using System;
using AccessDLL;
using System.Windows.Forms;

namespace CDBParse
{
    /**
     * Diese Klasse schreibt die gegebenen Spalten einer CDB-Tabelle in die Durrechnungstabelle
     * gleichen Namens. Gegenstück zu ParseFromMDB.
     */
    public class ParseToMDB
    {
        /// <summary>
        /// Writes the named columns into the database table of the same name, one insert per row;
        /// the order of spalten fixes both the column list and the value order.
        /// </summary>
        public void Parse(CDBTable _table, string[] spalten)
        {
            AccessDLL.Access_Class.GetInstanz(Application.StartupPath + "\\DB\\Database.mdb");
            // quellen keeps the order of spalten, so quellen[j] feeds the j-th placeholder of the
            // insert, and every name in spalten must match a column of the table.
            CDBSpalte[] quellen = Array.ConvertAll(spalten, s => _table.getSpalten.Find(sp => sp.getName == s));

            // Gibt es die Tabelle schon, werden ihre Zeilen ersetzt, sonst wird sie angelegt
            if (AccessDLL.Access_Class.GetInstanz().doRowQuery("Select count(*) From " + _table.getName) != null)
            {
                AccessDLL.Access_Class.GetInstanz().doNonQuery("Delete From " + _table.getName);
            }
            else
            {
                AccessDLL.Access_Class.GetInstanz().doNonQuery(this.CreateBuilder(_table.getName, quellen));
            }

            // For spalten {"A","B"} and table T this builds "Insert Into T ( A,B ) Values (?,?)".
            // The loop leaves a trailing comma that is cut below, so at least one column is
            // expected.
            string insert = "Insert Into " + _table.getName + " ( " + String.Join(",", spalten) + " ) Values (";
            foreach (string s in spalten)
            {
                insert = insert + "?,";
            }
            insert = insert.Remove(insert.Length - 1, 1) + ")";

            // Rows run up to getAnzahl. Columns with fewer values contribute "" for the missing
            // rows.
            for (int i = 0; i < _table.getAnzahl; i++)
            {
                object[] werte = new object[quellen.Length];
                for (int j = 0; j < quellen.Length; j++)
                {
                    werte[j] = this.GetWert(quellen[j], i);
                }
                AccessDLL.Access_Class.GetInstanz().doNonQuery(insert, werte);
            }
        }

        /// <summary>
        /// Baut das Create Table: Zahlen als Zahlen, Wörter und Listen als MEMO
        /// </summary>
        private string CreateBuilder(string tabelle, CDBSpalte[] spalten)
        {
            // Columns Name as Wort and Wert as Long give "Create Table T ( Name MEMO,Wert DOUBLE
            // )". Every type not listed, Bytes included, becomes INTEGER.
            string create = "Create Table " + tabelle + " ( ";
            foreach (CDBSpalte s in spalten)
            {
                switch (s.getType)
                {
                    case CDBSpalte.Wertetyp.Wort:
                    case CDBSpalte.Wertetyp.IntList:
                    case CDBSpalte.Wertetyp.FloatList:
                        create = create + s.getName + " MEMO,";
                        break;
                    case CDBSpalte.Wertetyp.Long:
                        create = create + s.getName + " DOUBLE,";
                        break;
                    default:
                        create = create + s.getName + " INTEGER,";
                        break;
                }
            }
            create = create.Remove(create.Length - 1, 1);
            return create + " )";
        }

        /// <summary>
        /// Wert der Zeile; Bytes als Zahl, fehlende Listen als leerer Text
        /// </summary>
        private object GetWert(CDBSpalte spalte, int zeile)
        {
            // A column without values, or with fewer values than getAnzahl, yields an empty
            // string, so the row is still written.
            if (spalte.getWerte == null || zeile >= spalte.getWerte.Count)
            {
                return "";
            }
            if (spalte.getType == CDBSpalte.Wertetyp.Bytes)
            {
                // Bytes go into an INTEGER column, so the value is turned into an int through its
                // text: a stored 200 becomes "200" and then 200. int.Parse throws on text that is
                // not a whole number.
                return int.Parse(spalte.getWerte[zeile].ToString());
            }
            return spalte.getWerte[zeile];
        }
    }
}
