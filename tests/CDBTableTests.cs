using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using CDBParse;
using Xunit;

public class CDBTableTests : Umgebung
{
    /* Name, Typ und Werte jeder Spalte als Text, zum Vergleichen */
    public static string[] Inhalt(CDBTable t)
    {
        return t.getSpalten.Select(s => s.getName + " " + s.getType + ": " +
            (s.getWerte == null ? "-" : String.Join(";", s.getWerte.Cast<object>()))).ToArray();
    }

    public static readonly string[] Erwartet =
    {
        "sid Zahl: 1;2;3", "menge Int: 300;0;65535", "stufe Short: 1;255;7", "preis Long: 1.5;-2.25;0",
        "aktiv Bytes: 1;0;1", "kunde Wort: Jörg;;Müller & Söhne", "teile IntList: 1,2,3;;7", "masse FloatList: 0.5|2;;-1.25"
    };

    public static CDBTable Lies(string name, byte[] tabelle)
    {
        File.WriteAllBytes(Pfad("Data", name + ".hex"), tabelle);
        return new ParseFromCDB(Application.StartupPath + "\\Data\\" + name + ".hex").Parse();
    }

    [Fact]
    public void LiestJedenWertetyp()
    {
        CDBTable t = Lies("Kunden", CdbBau.Beispiel("Kunden", 1));
        Assert.Equal("Kunden", t.getName);
        Assert.Equal(3, t.getAnzahl);
        Assert.Equal(Erwartet, Inhalt(t));
        Assert.Equal(Erwartet, Inhalt(OBJFile.LoadTable("Kunden")));
    }

    [Fact]
    public void ParseTablesSchreibtJeTabelleEineObjDatei()
    {
        File.WriteAllBytes(Pfad("Data", "A.hex"), CdbBau.Beispiel("A", 1));
        File.WriteAllBytes(Pfad("Data", "B.hex"), CdbBau.Beispiel("B", 7));
        new ParseFromCDB().ParseTables(new[] { "A", "B" });
        Assert.Equal(Erwartet, Inhalt(OBJFile.LoadTable("A")));
        Assert.Equal("sid Zahl: 7;8;9", Inhalt(OBJFile.LoadTable("B"))[0]);
    }

    [Fact]
    public void SpeichertUndLaedtTabelle()
    {
        CDBTable t = Lies("Kunden", CdbBau.Beispiel("Kunden", 1));
        t.getSpalten[5].getWerte[1] = "neu";
        OBJFile.SaveTable(t);
        CDBTable geladen = OBJFile.LoadTable("Kunden");
        Assert.Equal(Inhalt(t), Inhalt(geladen));
        Assert.Equal(t.getHeader, geladen.getHeader);
    }

    [Fact]
    public void SchreibtTabelleZurueck()
    {
        CDBTable t = Lies("Kunden", CdbBau.Beispiel("Kunden", 1));
        t.getSpalten[5].getWerte[1] = "Bäcker Öz";
        t.getSpalten[6].getWerte[1] = "4,5";
        OBJFile.SaveTable(t);

        new ParseToCDB().Parse(Application.StartupPath + "\\DB\\Kunden.obj");
        byte[] neu = File.ReadAllBytes(Pfad("Data", "Kunden.hex.new"));
        Assert.Equal(neu.Length, BitConverter.ToInt32(neu, 4));
        // Jede Spalte reicht mit ihrer Länge bis zur nächsten, die letzte (FloatList) bis zum Ende der Tabelle
        int start = new ParseFromCDB().FirstSpalte(neu);
        foreach (CDBSpalte s in t.getSpalten) start += BitConverter.ToInt32(neu, start + 4);
        Assert.Equal(neu.Length - 12, start);

        CDBTable gelesen = Lies("Kunden", neu);
        Assert.Equal(3, gelesen.getAnzahl);
        Assert.Equal(Inhalt(t), Inhalt(gelesen));
    }

    [Fact]
    public void VerschluesseltMitGespeichertemSchluessel()
    {
        CryptoProviderDES c = new CryptoProviderDES();
        byte[] daten = Encoding.UTF8.GetBytes("Daten für die Tabelle");
        byte[] geheim = c.EncryptData(daten);
        Assert.NotEqual(daten, geheim);
        Assert.Equal(daten, c.DecryptData(geheim).ToArray());

        string b64 = c.EncryptToBase64String("Grüße");
        Assert.Equal("Grüße", c.DecryptFromBase64String(b64));
        Assert.Equal("Grüße", new StreamReader(c.DecryptFromBase64Stream(b64)).ReadToEnd());

        c.ToXMLFile(Pfad("DB", "schluessel.xml"));
        CryptoProviderDES zweiter = new CryptoProviderDES();
        zweiter.FromXMLFile(Pfad("DB", "schluessel.xml"));
        Assert.Equal("Grüße", zweiter.DecryptFromBase64String(b64));
    }
}
