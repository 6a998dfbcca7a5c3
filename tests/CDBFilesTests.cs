using System;
using System.IO;
using System.Linq;
using CDBParse;
using Xunit;

public class CDBFilesTests : Umgebung
{
    private static readonly byte[] A = CdbBau.Beispiel("Kunden", 1), B = CdbBau.Beispiel("Auftrag_2", 10);
    private static readonly byte[] Datei = CdbBau.Datei(A, B);

    private static void Teile(byte[] inhalt)
    {
        File.WriteAllBytes(Pfad("Data", "test.cdb"), inhalt);
        CDBFiles.CreateFiles(Pfad("Data", "test.cdb"));
    }

    [Fact]
    public void TeiltInTabellen()
    {
        Teile(Datei);
        Assert.Equal(A, File.ReadAllBytes(Pfad("Data", "Kunden.hex")));
        Assert.Equal(B, File.ReadAllBytes(Pfad("Data", "Auftrag_2.hex")));
        Assert.Equal(new[] { "Kunden", "Auftrag_2" }, File.ReadAllLines(Pfad("tables.txt")));
        Assert.Equal(Datei.Take(112), File.ReadAllBytes(Pfad("header.hex")));
    }

    [Fact]
    public void GepackteDateiWirdEntpacktUndGeteilt()
    {
        byte[] gepackt = CdbBau.Gepackt(Datei);
        Assert.NotEqual(0, gepackt[0x0F]);
        Teile(gepackt);
        Assert.Equal(Datei, File.ReadAllBytes(Pfad("Data", "test.cdb")));
        Assert.Equal(B, File.ReadAllBytes(Pfad("Data", "Auftrag_2.hex")));
    }

    [Fact]
    public void FuegtGeteilteTabellenWiederZusammen()
    {
        Teile(Datei);
        CDBFiles.CreateFile(Pfad("Data", "neu.cdb"));
        Assert.Equal(Datei, File.ReadAllBytes(Pfad("Data", "neu.cdb")));
    }

    [Fact]
    public void NimmtHexNewUndSetztDieLaengen()
    {
        Teile(Datei);
        byte[] neu = CdbBau.Beispiel("Kunden", 5).Concat(new byte[16]).ToArray();
        File.WriteAllBytes(Pfad("Data", "Kunden.hex.new"), neu);
        CDBFiles.CreateFile(Pfad("Data", "neu.cdb"));

        byte[] d = File.ReadAllBytes(Pfad("Data", "neu.cdb"));
        Assert.Equal(Datei.Take(112).Concat(neu).Concat(B).Skip(112), d.Skip(112));
        Assert.Equal(d.Length, BitConverter.ToInt32(d, 4));
        Assert.Equal(d.Length - 84, BitConverter.ToInt32(d, 84));
    }
}
