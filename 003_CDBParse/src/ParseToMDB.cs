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
        private CDBTable _table;

        public void Parse(CDBTable _table, string[] spalten)
        {
            this._table = _table;
            AccessDLL.Access_Class.GetInstanz(Application.StartupPath + "\\DB\\Database.mdb");

            // Gibt es die Tabelle schon, werden ihre Zeilen ersetzt, sonst wird sie angelegt
            if (AccessDLL.Access_Class.GetInstanz().doRowQuery("Select count(*) From " + _table.getName) != null)
            {
                AccessDLL.Access_Class.GetInstanz().doNonQuery("Delete From " + _table.getName);
            }
            else
            {
                AccessDLL.Access_Class.GetInstanz().doNonQuery(this.CreateBuilder(spalten));
            }

            string insert = "Insert Into " + _table.getName + " ( " + String.Join(",", spalten) + " ) Values (";
            foreach (string s in spalten)
            {
                insert = insert + "?,";
            }
            insert = insert.Remove(insert.Length - 1, 1) + ")";

            for (int i = 0; i < _table.getAnzahl; i++)
            {
                object[] werte = new object[spalten.Length];
                for (int j = 0; j < spalten.Length; j++)
                {
                    werte[j] = this.GetWert(this.SpalteFromName(spalten[j]), i);
                }
                AccessDLL.Access_Class.GetInstanz().doNonQuery(insert, werte);
            }
        }

        /// <summary>
        /// Baut das Create Table: Zahlen als Zahlen, Wörter und Listen als MEMO
        /// </summary>
        private string CreateBuilder(string[] spalten)
        {
            string create = "Create Table " + _table.getName + " ( ";
            foreach (string s in spalten)
            {
                switch (this.SpalteFromName(s).getType)
                {
                    case CDBSpalte.Wertetyp.Wort:
                    case CDBSpalte.Wertetyp.IntList:
                    case CDBSpalte.Wertetyp.FloatList:
                        create = create + s + " MEMO,";
                        break;
                    case CDBSpalte.Wertetyp.Long:
                        create = create + s + " DOUBLE,";
                        break;
                    default:
                        create = create + s + " INTEGER,";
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
            if (spalte.getWerte == null || zeile >= spalte.getWerte.Count)
            {
                return "";
            }
            if (spalte.getType == CDBSpalte.Wertetyp.Bytes)
            {
                return int.Parse(spalte.getWerte[zeile].ToString());
            }
            return spalte.getWerte[zeile];
        }

        private CDBSpalte SpalteFromName(string s)
        {
            foreach (CDBSpalte sp in _table.getSpalten)
            {
                if (sp.getName == s)
                {
                    return sp;
                }
            }

            return null;
        }
    }
}
