using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Data.OleDb;

namespace AccessDLL
{
    public class Access_Class
    {
        /* Singleton Instanz der Klasse Access_Class */
        private static Access_Class _instanz = null;
        	
        /* Übergabe der .mdb Datei mit Pfad */
        public static Access_Class GetInstanz(String db)
		{
            if (_instanz == null)
            { 
                _instanz = new Access_Class(db);
            }
		    return _instanz;
		}

        /* Übergabe der .mdb Datei mit Pfad, plus Password für die *.mdb Datei */
        public static Access_Class GetInstanz(String db, String pw)
        {
            if (_instanz == null)
            {
                _instanz = new Access_Class(db, pw);
            }
            return _instanz;
        }

        /* gibt die aktuelle Singleton Instanz zurück falls diese existiert */
        public static Access_Class GetInstanz()
        {
            if (_instanz == null)
                return null;
            return _instanz;
        }
        
        /* SINGLETON OleDbConnection INSTANZ */
        private OleDbConnection con = null;
        /* OleDb Command INSTANZ */
        private OleDbCommand com = null;
        /* ArrayList als INSTANZ für Abfragen */
        private ArrayList result = null; 
        /* OleDbReader als INSTANZ für Abfragen */
        private OleDbDataReader reader = null;

        /* Datenbasis Instanziieren ohne Password */
        private Access_Class(String db)
        {
            if (con == null)
            {
                con = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + db);
                con.Open();
            }
        }

        /* Datenbasis Instanziieren mit Datei Password */
        private Access_Class(String db, String pw)
        {  
            if (con == null)
            {
                con = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + (db) + ";Jet OLEDB:Database Password=" + pw + ";");
                con.Open();
            }
        }

        private Access_Class()
        {
        }

        /* Verbindung zur Datenbasis und alle INSTANZEN Schließen */
        public void CloseDB()
        {
            if (con != null && con.State == ConnectionState.Open)
            {
                con.Close();
                _instanz = null;
                if (com != null) com.Cancel();
                com = null;
                if (result != null) result.Clear();
                result = null;
                if (reader != null) reader.Close();
                reader = null;
            }
        }

        /* sendet ein SQL Statement das keine Rückgabe z.b.(delet,insert oder Update) erwartet
         *  return bollean true wenn die Abfrage erfolgreich war
         *  und Fallse wenn sie Fehlschlüg
         */
        public bool doNonQuery(string sql)
        {
            if (con != null)
            {
                try
                {
                    com = new OleDbCommand(sql, con);
                    com.ExecuteNonQuery();

                    return true;
                }
                catch (Exception e)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }         
        }

        /* sendet ein SQL Statement mit ? Parametern das keine Rückgabe erwartet, die werte
         *  werden der Reihe nach für die ? eingesetzt
         *  return bollean true wenn die Abfrage erfolgreich war und false wenn sie fehlschlug
         */
        public bool doNonQuery(string sql, object[] werte)
        {
            if (con != null)
            {
                try
                {
                    com = new OleDbCommand(sql, con);
                    foreach (object wert in werte)
                    {
                        com.Parameters.AddWithValue("?", wert);
                    }
                    com.ExecuteNonQuery();

                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /* sendet ein SQL Statement das erwartet das ein Resultset in einer ArrayList gelifert wird */
        public ArrayList doQuery(String sql)
        {
            if (con != null)
            {
                try
                {
                    result = new ArrayList();
                    com = new OleDbCommand(sql, con);
                    reader = com.ExecuteReader();

                    while (reader.Read())
                    {
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            result.Add(reader[i]);
                        }
                    }
                    reader.Close();
                    return result;
                }
                catch (Exception e)
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /* sendet ein SQL Statement das erwartet das ein Resultset geliefert wird aber keine verdeitung in weitere Instanzen vorgenommen wird */
        public OleDbDataReader doQueryOnly(String sql)
        {
            if (con != null)
            {
                try
                {
                    com = new OleDbCommand(sql, con);
                    reader = com.ExecuteReader();
                    return reader;
                }
                catch (Exception e)
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /* sendet ein SQL Statement das eine Rückgabe erwartet die nur ein Wert enthält */
        public object doRowQuery(string sql)
        {
            if (con != null)
            {
                try
                {
                    OleDbCommand com = new OleDbCommand(sql, con);
                    return com.ExecuteScalar();
                }
                catch (Exception e)
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /* baut die geforderten INSERT INTO (******) Values (*******)*/
        public static String InsertBuilder(object[] colums, object[] rows, String tabelle)
        {
            String insert = "Insert Into " + tabelle + " ( ";

            for (int x = 0; x < colums.Length; x++)
            {
                insert = insert + colums[x].ToString() + ",";
            }
            insert = insert.Remove(insert.Length - 1, 1);
            insert = insert + " ) Values (" ;

                for (int i = 0; i < rows.Length; i++)
                {
                    if(rows[i].GetType() == Type.GetType("System.Int32") || rows[i].GetType() == Type.GetType("System.Double"))
                    {
                     insert = insert + Convert.ToString(rows[i], System.Globalization.CultureInfo.InvariantCulture) + ",";
                    }else
                        insert = insert + "'" + rows[i].ToString().Replace("'", "''") +  "',";
                }
                insert = insert.Remove(insert.Length - 1, 1);
                insert = insert + ")";

                return insert;
        }

        /* baut ein Select Statement */
        public static String SelectBuilder(String[] colums, String tabelle)
        {
            String select = "Select ";

            for (int x = 0; x < colums.Length; x++)
            {
                select = select + colums[x] + ",";
            }
            select = select.Remove(select.Length - 1, 1);

            select = select + " From " + tabelle;

            return select;
        }

        /* baut ein SelectStatement mit where Bedingung */
        public static String SelectBuilder(String[] colums, String tabelle, String Where)
        {
            String select = "Select ";
            for (int x = 0; x < colums.Length; x++)
            {
                select = select + colums[x] + ",";
            }

            select = select.Remove(select.Length - 1, 1);

            select = select + " From " + tabelle + " Where " + Where;

            return select;
        }

        /* baut ein SelectStatement mit mehreren Tabellen und where Bedingungdie alle in einem Arry sind*/
        public static String SelectBuilder(String[] colums, String[] tabelle, String Where)
        {
            String select = "Select ";
            for (int x = 0; x < colums.Length; x++)
            {
                select = select + colums[x] + ",";
            }

            select = select.Remove(select.Length - 1, 1);

            select = select + " FROM ";
            for (int i = 0; i < tabelle.Length; i++)
            {
                select = select + tabelle[i] + ",";
            }

            select = select.Remove(select.Length - 1, 1);

            select = select + " Where " + Where;

            return select;
        }

        /* baut ein Update Statement mit die spalten, werte, wobei und tabelle */
        public static String UpdateBuilder(String tabelle, String[] colums, Object[] werte, String Where)
        {
            String update = "Update " + tabelle + " Set ";
            int x = colums.Length;

            for (int i = 0; i < x; i++)
            {
                if ((i + 1) != x)
                {
                    if (werte[i].GetType() == Type.GetType("System.Int32") || werte[i].GetType() == Type.GetType("System.Double"))
                    {
                        update = update + colums[i] + "=" + Convert.ToString(werte[i], System.Globalization.CultureInfo.InvariantCulture) + ",";
                    }
                    else
                        update = update + "" + colums[i] + "='" + werte[i].ToString().Replace("'", "''") + "',";
                }
                else
                {
                    if (werte[i].GetType() == Type.GetType("System.Int32") || werte[i].GetType() == Type.GetType("System.Double"))
                    {
                        update = update + "" + colums[i] + "=" + Convert.ToString(werte[i], System.Globalization.CultureInfo.InvariantCulture) + "";
                    }
                    else
                        update = update + "" + colums[i] + "='" + werte[i].ToString().Replace("'", "''") + "'";
                }
            }
            update = update + " Where " + Where; 

            return update;
        }     
    }
}
