/*
 * Fills the value lists of a CDBTable's columns from the Access table of the same name in
 * DB\Database.mdb under the startup folder. Each Parse call first passes that path to
 * Access_Class.GetInstanz, stores the table in a field and then calls GetAnzahl, which reads that
 * field, so the order matters. Queries are built by concatenating column and table names. The
 * overload for selected columns sorts by sid and pads short columns through CheckAnzahl;
 * DeleteWerte removes one row from every loaded column.
 */
using System;
using AccessDLL;
using System.Windows.Forms;

namespace CDBParse
{
    /**
     * Diese Klasse läd die Werte aus der gegebenen Durrechnungstabelle und stellt sie vollständig zur Verfügung.
     */
    public class ParseFromMDB
    {
        /// <summary>
        /// Read by GetAnzahl for the table name and first column name.
        /// </summary>
        private CDBTable _table;

        

        public void Parse(ref CDBTable _table)
        {
            this._table = _table;
            AccessDLL.Access_Class.GetInstanz(Application.StartupPath + "\\DB\\Database.mdb");
            this._table.getAnzahl = this.GetAnzahl();
            foreach (CDBSpalte s in _table.getSpalten)
            {
                // No ORDER BY here, unlike the overload below, which sorts by sid.
                string _query = "Select " + s.getName + " From " + this._table.getName;
                s.getWerte = AccessDLL.Access_Class.GetInstanz().doQuery(_query);
            }
        }

        public void Parse(ref CDBTable _table, string[] spalten)
        {
            this._table = _table;
            AccessDLL.Access_Class.GetInstanz(Application.StartupPath + "\\DB\\Database.mdb");
            this._table.getAnzahl = this.GetAnzahl();

            int index = 0;
            

            foreach (string s in spalten)
            {
                // Names not found among the table's columns are skipped, and those columns keep
                // their current values.
                if ((index = this.IndexFromSpalte(_table, s)) != -1)
                {
                    string query = "Select " + s + " From " + this._table.getName + " Order by sid ASC";
                    _table.getSpalten[index].getWerte = AccessDLL.Access_Class.GetInstanz().doQuery(query);
                }
            }

            _table = this.CheckAnzahl(_table);
        }

        /// <summary>
        /// Takes the first column's value count as the target and pads every shorter loaded column;
        /// columns with null lists or more values are left alone. E.g. a first column of 5 values
        /// and another of 3 gets two copies of that column's first value appended.
        /// </summary>
        protected CDBTable CheckAnzahl(CDBTable _table)
        {
            int anzahl = _table.getSpalten[0].getWerte.Count;
            if (anzahl >= 1)
            {
                for (int i = 1; i < _table.getSpalten.Count; i++)
                {
                    if (_table.getSpalten[i].getWerte != null)
                    {
                        if (_table.getSpalten[i].getWerte.Count != anzahl)
                        {
                            _table.getSpalten[i] = FillSpalte(anzahl, _table.getSpalten[i]);
                        }
                    }
                }
            }
            return _table;
        }

        /// <summary>
        /// Füllt Werte bis... (anzahl-1) hinzu. Werte werden mit ersten Wert vorbelegt
        /// </summary>
        private CDBSpalte FillSpalte(int anzahl, CDBSpalte spalte)
        {
            for (int counter = spalte.getWerte.Count; counter < anzahl; counter++)
            {
                    spalte.getWerte.Add(spalte.getWerte[0]);
            }

            return spalte;
        }

        protected int GetAnzahl()
        {
            // COUNT over the first column, so rows where it is NULL are not counted; the result is
            // cast to int.
            string query = "Select count(" + _table.getSpalten[0].getName + ") From " + _table.getName;
            Console.WriteLine(query);
            return (int)AccessDLL.Access_Class.GetInstanz().doRowQuery(query);
        }

        /// <summary>
        /// Linear search by exact, case-sensitive name; returns the zero-based position or -1.
        /// </summary>
        private int IndexFromSpalte(CDBTable t, string s)
        {
            int index = 0;
            foreach (CDBSpalte sp in t.getSpalten)
            {
                if (sp.getName == s)
                {
                    return index;
                }
                index++;
            }

            return -1;
        }

        /// <summary>
        /// Löscht ein Element der Tabelle
        /// </summary>
        public void DeleteWerte(ref CDBTable t, int id)
        {
            int counter = 0;
            bool doIt = false;
            // The id is matched against the first column's values, each unboxed as int; only the
            // first match is removed, at the same position in every column with loaded values, and
            // nothing happens if none matches.
            foreach (object o in t.getSpalten[0].getWerte)
            {
                if ((int)o == id)
                {
                    doIt = true;
                    break;
                }
                counter++;
            }

            if (doIt)
            {
                foreach (CDBSpalte s in t.getSpalten)
                {
                    if (s.getWerte != null)
                    {
                        s.getWerte.RemoveAt(counter);
                    }
                }
            }
        }
    }
}
