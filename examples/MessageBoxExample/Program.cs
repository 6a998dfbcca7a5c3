using System;
using System.Drawing;
using System.Windows.Forms;
using MyKomponents;

namespace MessageBoxExample
{
    /* Beispiel: zwei Fragen mit MyMessageBox, die Antworten kommen auf die Konsole */
    static class Program
    {
        [STAThread]
        static void Main()
        {
            MyMessageBoxResultSet antwort = MyMessageBox.ShowDialog("Datei speichern", "Die Datei gibt es schon. Überschreiben?",
                MyMessageBoxIcon.Question, MyMessageBoxButtons.ÜberschreibenCancel, true);
            Console.WriteLine("Antwort: " + antwort.Result + ", nicht mehr fragen: " + antwort.Always);

            Form owner = new Form { Text = "Hauptfenster", StartPosition = FormStartPosition.Manual, Location = new Point(100, 100), Size = new Size(600, 400) };
            owner.Shown += (s, e) =>
            {
                Console.WriteLine("Antwort: " + MyMessageBox.ShowDialog(owner, "Beenden", "Programm beenden?", MyMessageBoxIcon.Stop, MyMessageBoxButtons.JaNein));
                owner.Close();
            };
            Application.Run(owner);
        }
    }
}
