using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MyKomponents;
using Xunit;

public class MessageBoxTests
{
    private static IEnumerable<Control> Alle(Control c)
    {
        return c.Controls.Cast<Control>().SelectMany(k => new[] { k }.Concat(Alle(k)));
    }

    /* Zeigt den Dialog, prüft ihn, sobald er offen ist, und klickt dann den Knopf Nummer knopf */
    private static T Antworte<T>(int knopf, Func<T> zeige, Action<Form> pruefe = null)
    {
        Exception fehler = null;
        Timer timer = new Timer { Interval = 300 };
        timer.Tick += (s, e) =>
        {
            Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible);
            if (dialog == null) return;
            timer.Stop();
            try { pruefe?.Invoke(dialog); }
            catch (Exception ex) { fehler = ex; }
            finally { Alle(dialog).OfType<Button>().OrderBy(b => b.Left).ElementAt(knopf).PerformClick(); }
        };
        timer.Start();
        T ergebnis = zeige();
        timer.Dispose();
        if (fehler != null) throw fehler;
        return ergebnis;
    }

    [Fact]
    public void JederKnopfGibtSeinErgebnis()
    {
        var saetze = new Dictionary<MyMessageBoxButtons, MyMessageBoxResult[]>
        {
            { MyMessageBoxButtons.OK, new[] { MyMessageBoxResult.OK } },
            { MyMessageBoxButtons.OKCancel, new[] { MyMessageBoxResult.OK, MyMessageBoxResult.Cancel } },
            { MyMessageBoxButtons.AbbrechenÜberschreibenResume, new[] { MyMessageBoxResult.Abort, MyMessageBoxResult.Überschreiben, MyMessageBoxResult.Resume } },
            { MyMessageBoxButtons.JaNeinCancel, new[] { MyMessageBoxResult.Ja, MyMessageBoxResult.Nein, MyMessageBoxResult.Cancel } },
            { MyMessageBoxButtons.JaNein, new[] { MyMessageBoxResult.Ja, MyMessageBoxResult.Nein } },
            { MyMessageBoxButtons.ÜberschreibenCancel, new[] { MyMessageBoxResult.Überschreiben, MyMessageBoxResult.Cancel } },
        };
        foreach (var satz in saetze)
        {
            for (int i = 0; i < satz.Value.Length; i++)
            {
                Assert.Equal(satz.Value[i], Antworte(i, () => MyMessageBox.ShowDialog("Titel", "Frage?", MyMessageBoxIcon.Question, satz.Key),
                    d => Assert.Equal(satz.Value.Length, Alle(d).OfType<Button>().Count())));
            }
        }
    }

    /* Text, Knöpfe und Checkbox liegen ganz in ihrem Panel, sind also zu sehen und zu klicken */
    private static void PruefeSichtbar(Form d)
    {
        foreach (Control c in Alle(d).Where(c => c is Button || c is CheckBox || c is Label))
            Assert.True(c.Parent.ClientRectangle.Contains(c.Bounds), c.Text + " " + c.Bounds + " in " + c.Parent.ClientRectangle);
        Assert.True(Alle(d).OfType<CheckBox>().Single().Visible);
    }

    [Fact]
    public void NichtMehrFragen()
    {
        MyMessageBoxResultSet r = Antworte(0, () => MyMessageBox.ShowDialog("Titel", "Überschreiben?", MyMessageBoxIcon.Warning, MyMessageBoxButtons.ÜberschreibenCancel, true),
            d => { PruefeSichtbar(d); Alle(d).OfType<CheckBox>().Single().Checked = true; });
        Assert.Equal(MyMessageBoxResult.Überschreiben, r.Result);
        Assert.True(r.Always);

        using (Form owner = new Form())
        {
            owner.Show();
            r = Antworte(1, () => MyMessageBox.ShowDialog(owner, "Titel", "Überschreiben?", MyMessageBoxIcon.Warning, MyMessageBoxButtons.ÜberschreibenCancel, true), PruefeSichtbar);
        }
        Assert.Equal(MyMessageBoxResult.Cancel, r.Result);
        Assert.False(r.Always);
    }

    [Fact]
    public void StehtMittigAufDemOwner()
    {
        using (Form owner = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(100, 100), Size = new Size(600, 400) })
        {
            owner.Show();
            Point ort = Point.Empty, mitte = Point.Empty;
            Assert.Equal(MyMessageBoxResult.OK, Antworte(0, () => MyMessageBox.ShowDialog(owner, "Titel", "Mitte", MyMessageBoxIcon.Information, MyMessageBoxButtons.OK), d =>
            {
                ort = d.Location;
                mitte = new Point(100 + 300 - d.Width / 2, 100 + 200 - d.Height / 2);
            }));
            Assert.Equal(mitte, ort);
        }
    }

    [Fact]
    public void StopIconAusDenRessourcen()
    {
        Image bild = null;
        Assert.Equal(MyMessageBoxResult.OK, Antworte(0, () => MyMessageBox.ShowDialog("Titel", "Stop", MyMessageBoxIcon.Stop, MyMessageBoxButtons.OK),
            d => bild = Alle(d).OfType<PictureBox>().Single().Image));
        Assert.NotNull(bild);
    }
}
