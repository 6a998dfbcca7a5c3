using System.Globalization;
using System.IO;
using AccessDLL;
using Xunit;

public class AccessTests : Umgebung
{
    private static readonly string Db = Pfad("DB", "test.mdb");

    [Fact]
    public void OeffnenUndSchliessen()
    {
        Access_Class a = Access_Class.GetInstanz(Db);
        Assert.NotNull(a);
        Assert.Same(a, Access_Class.GetInstanz());
        Assert.Same(a, Access_Class.GetInstanz(Db));
        a.CloseDB();
        Assert.Null(Access_Class.GetInstanz());

        a = Access_Class.GetInstanz(Db, "geheim");
        Assert.True(a.doNonQuery("Create Table t ( id INTEGER )"));
        a.CloseDB();
        Assert.Null(Access_Class.GetInstanz());
        Assert.True(File.Exists(Db));
    }

    [Fact]
    public void SqlAusfuehren()
    {
        Access_Class a = Access_Class.GetInstanz(Db);
        Assert.True(a.doNonQuery("Create Table kunden ( id INTEGER, name MEMO, preis DOUBLE )"));
        Assert.True(a.doNonQuery(Access_Class.InsertBuilder(new object[] { "id", "name", "preis" }, new object[] { 1, "O'Brien", 2.5 }, "kunden")));
        Assert.True(a.doNonQuery(Access_Class.InsertBuilder(new object[] { "id", "name", "preis" }, new object[] { 2, "7", 1.25 }, "kunden")));
        Assert.False(a.doNonQuery("Insert Into fehlt ( id ) Values (1)"));

        Assert.Equal(new object[] { 1, "O'Brien", 2.5, 2, "7", 1.25 }, a.doQuery("Select id, name, preis From kunden Order by id").ToArray());
        Assert.Null(a.doQuery("Select nichts From kunden"));

        var reader = a.doQueryOnly("Select name From kunden Order by id");
        Assert.True(reader.Read());
        Assert.Equal("O'Brien", reader[0]);
        Assert.True(reader.Read());
        Assert.Equal("7", reader[0]);
        Assert.False(reader.Read());
        reader.Close();
        Assert.Null(a.doQueryOnly("Select From"));

        Assert.Equal(2, a.doRowQuery("Select count(id) From kunden"));
        Assert.Null(a.doRowQuery("Select count(*) From fehlt"));
    }

    /* Zahlen ohne Anführungszeichen und mit Punkt, auch unter deutscher Kultur */
    [Fact]
    public void SqlBauen()
    {
        CultureInfo alt = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Assert.Equal("Insert Into kunden ( id,name,preis ) Values (1,'O''Brien',2.5)",
                Access_Class.InsertBuilder(new object[] { "id", "name", "preis" }, new object[] { 1, "O'Brien", 2.5 }, "kunden"));
            Assert.Equal("Select id,name From kunden", Access_Class.SelectBuilder(new[] { "id", "name" }, "kunden"));
            Assert.Equal("Select id From kunden Where id=1", Access_Class.SelectBuilder(new[] { "id" }, "kunden", "id=1"));
            Assert.Equal("Select k.id,a.nr FROM kunden k,auftrag a Where k.id=a.id",
                Access_Class.SelectBuilder(new[] { "k.id", "a.nr" }, new[] { "kunden k", "auftrag a" }, "k.id=a.id"));
            Assert.Equal("Update kunden Set name='D''Arcy',preis=0.75,nr=3 Where id=1",
                Access_Class.UpdateBuilder("kunden", new[] { "name", "preis", "nr" }, new object[] { "D'Arcy", 0.75, 3 }, "id=1"));
        }
        finally { CultureInfo.CurrentCulture = alt; }
    }
}
