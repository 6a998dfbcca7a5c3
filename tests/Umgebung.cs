using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

// Die Tests teilen Application.StartupPath, das Access_Class-Singleton und MyMessageBox
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/* Legt Data\ und DB\ neben dem Programm an, wie es der Host tut, und räumt danach auf */
public class Umgebung : IDisposable
{
    public static string Pfad(params string[] teile)
    {
        return Path.Combine(Application.StartupPath, Path.Combine(teile));
    }

    public Umgebung()
    {
        Directory.CreateDirectory(Pfad("Data"));
        Directory.CreateDirectory(Pfad("DB"));
    }

    public void Dispose()
    {
        if (AccessDLL.Access_Class.GetInstanz() != null) AccessDLL.Access_Class.GetInstanz().CloseDB();
        Directory.Delete(Pfad("Data"), true);
        Directory.Delete(Pfad("DB"), true);
        File.Delete(Pfad("tables.txt"));
        File.Delete(Pfad("header.hex"));
    }
}
