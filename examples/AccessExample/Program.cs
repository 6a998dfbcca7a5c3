using System;
using System.Collections;
using System.IO;
using AccessDLL;

namespace AccessExample
{
    /* Beispiel: legt in einer Datenbank neben dem Programm eine Tabelle an, schreibt, ändert und liest sie */
    static class Program
    {
        static void Main()
        {
            Access_Class db = Access_Class.GetInstanz(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Beispiel.mdb"));
            db.doNonQuery("Drop Table kunden");
            db.doNonQuery("Create Table kunden ( id INTEGER, name MEMO, ort MEMO )");

            string[] spalten = { "id", "name", "ort" };
            db.doNonQuery(Access_Class.InsertBuilder(spalten, new object[] { 1, "Jörg Müller", "Köln" }, "kunden"));
            db.doNonQuery(Access_Class.InsertBuilder(spalten, new object[] { 2, "Anna O'Neill", "Bonn" }, "kunden"));
            db.doNonQuery(Access_Class.InsertBuilder(spalten, new object[] { 3, "Paul Weber", "Aachen" }, "kunden"));
            db.doNonQuery(Access_Class.UpdateBuilder("kunden", new[] { "ort" }, new object[] { "Düren" }, "id=3"));

            ArrayList werte = db.doQuery(Access_Class.SelectBuilder(spalten, "kunden", "id > 0 Order by id"));
            for (int i = 0; i < werte.Count; i += spalten.Length)
            {
                Console.WriteLine(werte[i] + " | " + werte[i + 1] + " | " + werte[i + 2]);
            }
            db.CloseDB();
        }
    }
}
