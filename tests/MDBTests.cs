using System.IO;
using System.Linq;
using System.Windows.Forms;
using AccessDLL;
using CDBParse;
using Xunit;

public class MDBTests : Umgebung
{
    private static readonly string[] Alle = { "sid", "menge", "stufe", "preis", "aktiv", "kunde", "teile", "masse" };

    private static CDBTable Exportiere(string name, string[] spalten)
    {
        new ParseFromCDB().ParseTables(new[] { new TableSpalten(name, spalten) });
        CDBTable t = OBJFile.LoadTable(name);
        t.getSpalten.ForEach(s => s.getWerte = null);
        return t;
    }

    public MDBTests()
    {
        File.WriteAllBytes(Pfad("Data", "Kunden.hex"), CdbBau.Beispiel("Kunden", 1));
    }

    [Fact]
    public void ExportiertSpaltenUndLiestSieZurueck()
    {
        CDBTable t = Exportiere("Kunden", Alle);
        new ParseFromMDB().Parse(ref t, Alle);
        Assert.Equal(3, t.getAnzahl);
        Assert.Equal(CDBTableTests.Erwartet, CDBTableTests.Inhalt(t));
        Assert.IsType<int>(t.getSpalten[0].getWerte[0]);
        Assert.IsType<string>(t.getSpalten[6].getWerte[2]);

        t = Exportiere("Kunden", Alle);
        new ParseFromMDB().Parse(ref t);
        Assert.Equal(CDBTableTests.Erwartet, CDBTableTests.Inhalt(t));
    }

    [Fact]
    public void ZweiterExportErsetztDieZeilen()
    {
        Exportiere("Kunden", new[] { "sid", "kunde" });
        CDBTable t = Exportiere("Kunden", new[] { "sid", "kunde" });
        new ParseFromMDB().Parse(ref t, new[] { "sid", "kunde" });
        Assert.Equal(3, t.getAnzahl);
        Assert.Equal(new[] { "sid Zahl: 1;2;3", "menge Int: -" }, CDBTableTests.Inhalt(t).Take(2));
    }

    [Fact]
    public void SortiertNachSidUndFuelltKurzeSpaltenAuf()
    {
        new ParseFromCDB().ParseTables(new[] { new TableSpalten("Kunden", new[] { "sid", "kunde" }) });
        CDBTable t = OBJFile.LoadTable("Kunden");
        Access_Class.GetInstanz().doNonQuery(Access_Class.InsertBuilder(new object[] { "sid", "kunde" }, new object[] { 0, "Neu" }, "Kunden"));
        new ParseFromMDB().Parse(ref t, new[] { "sid", "kunde" });
        Assert.Equal(4, t.getAnzahl);
        Assert.Equal(new[] { "sid Zahl: 0;1;2;3", "menge Int: 300;0;65535;300" }, CDBTableTests.Inhalt(t).Take(2));
        Assert.Equal("kunde Wort: Neu;Jörg;;Müller & Söhne", CDBTableTests.Inhalt(t)[5]);
    }

    [Fact]
    public void LoeschtDieZeileMitDerId()
    {
        CDBTable t = Exportiere("Kunden", Alle);
        new ParseFromMDB().Parse(ref t, Alle);
        new ParseFromMDB().DeleteWerte(ref t, 99);
        Assert.Equal(CDBTableTests.Erwartet, CDBTableTests.Inhalt(t));
        new ParseFromMDB().DeleteWerte(ref t, 2);
        Assert.Equal(new[] { "sid Zahl: 1;3", "menge Int: 300;65535" }, CDBTableTests.Inhalt(t).Take(2));
        Assert.Equal("masse FloatList: 0.5|2;-1.25", CDBTableTests.Inhalt(t)[7]);
    }

    [Fact]
    public void GanzerWegVonCdbZuCdb()
    {
        File.WriteAllBytes(Pfad("Data", "in.cdb"), CdbBau.Gepackt(CdbBau.Datei(CdbBau.Beispiel("Kunden", 1), CdbBau.Beispiel("Lager", 1))));
        CDBFiles.CreateFiles(Application.StartupPath + "\\Data\\in.cdb");
        string[] tabellen = File.ReadAllLines(Pfad("tables.txt"));
        new ParseFromCDB().ParseTables(tabellen);
        foreach (string name in tabellen)
        {
            CDBTable t = Exportiere(name, Alle);
            new ParseFromMDB().Parse(ref t, Alle);
            OBJFile.SaveTable(t);
            new ParseToCDB().Parse(Application.StartupPath + "\\DB\\" + name + ".obj");
        }
        CDBFiles.CreateFile(Application.StartupPath + "\\Data\\out.cdb");

        Directory.GetFiles(Pfad("Data"), "*.hex*").ToList().ForEach(File.Delete);
        CDBFiles.CreateFiles(Application.StartupPath + "\\Data\\out.cdb");
        Assert.Equal(tabellen, File.ReadAllLines(Pfad("tables.txt")));
        new ParseFromCDB().ParseTables(tabellen);
        foreach (string name in tabellen)
            Assert.Equal(CDBTableTests.Erwartet, CDBTableTests.Inhalt(OBJFile.LoadTable(name)));
    }
}
