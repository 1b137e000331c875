// Stand-in for the game's install folder: the language files shipped with the game, placed in the working folder.
using System;
using System.IO;

public static class GameFolder
{
    public const string Languages = "data/lang";

    public static void Prepare()
    {
        string from = Path.Combine(AppContext.BaseDirectory, Languages);
        if (!Directory.Exists(from) || Path.GetFullPath(from) == Path.GetFullPath(Languages)) return;
        Directory.CreateDirectory(Languages);
        foreach (string file in Directory.GetFiles(from, "*.ini"))
        {
            string to = Path.Combine(Languages, Path.GetFileName(file));
            if (!File.Exists(to)) File.Copy(file, to);
        }
    }
}
