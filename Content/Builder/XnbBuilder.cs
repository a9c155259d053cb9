// Build step (an MSBuild inline task, see Content/Content.targets): writes the game's .xnb files.
// - every data source file under Content/ (Builder/ and Placeholders/ aside) -> asset = its path
//   without extension, raw bytes read by MiveNix.Content.StreamReader;
// - the names in Content/Placeholders/*.txt -> blank placeholders: flat-colour Texture2D,
//   ColorArray, silent SoundEffect, Song (a silent .ogg beside it), and .spritefont descriptions
//   (DejaVuSans) that mgcb then builds.
// Source="..", Icon="..", Font=".." attributes in data files (page layouts) add textures/fonts.
// A list line is an asset name as the code spells it, optionally followed by WxH (texture size).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

/// <summary>
/// Order matters: data files are claimed first, so a placeholder that repeats a data file's name is
/// dropped with a warning. Every name claimed along the way ends up in _written, which the final
/// cleanup uses to decide which old outputs survive.
/// </summary>
public class XnbBuilder : Task
{
    [Required] public string ContentDir { get; set; }
    [Required] public string OutputDir { get; set; }
    /// <summary>
    /// Receives generated .spritefont descriptions, not built fonts; FontFile is written verbatim
    /// as each one's FontName.
    /// </summary>
    [Required] public string FontSourceDir { get; set; }
    [Required] public string FontFile { get; set; }

    /// <summary>
    /// These assembly-qualified reader names go into each XNB's reader list, so the game resolves
    /// readers by these exact strings.
    /// </summary>
    const string DataReader = "MiveNix.Content.StreamReader, Taptitude";
    const string ColorArrayReader = "MiveNix.Content.ColorArrayReader, Taptitude";
    const string Xna = "Microsoft.Xna.Framework.Content.";
    // Names that page layouts (data files) load: Source/Icon -> textures, Font -> fonts.
    readonly List<string> _xmlTextures = new List<string>(), _xmlFonts = new List<string>();
    /// <summary>
    /// Every asset name claimed in this run, compared case-sensitively: data files, placeholders
    /// and fonts. It catches duplicates and tells the cleanup which .xnb and .ogg files to keep.
    /// </summary>
    readonly HashSet<string> _written = new HashSet<string>(StringComparer.Ordinal);

    public override bool Execute()
    {
        // The trailing slash is forced so that Substring(root.Length) yields a relative path with
        // no leading separator.
        string root = Path.GetFullPath(ContentDir).TrimEnd('/', '\\') + "/";
        string place = Path.Combine(root, "Placeholders");
        foreach (var file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
        {
            string rel = file.Substring(root.Length).Replace('\\', '/');
            if (rel.StartsWith("Builder/") || rel.StartsWith("Placeholders/") || rel.EndsWith(".md"))
                continue;
            // Only the last extension is cut: "Pages/Main.xml" becomes "Pages/Main", and "a.b.txt"
            // becomes "a.b".
            string name = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
            // When two sources share a name, such as Main.xml and Main.json, whichever
            // Directory.GetFiles returned first is kept.
            if (!_written.Add(name))
            {
                Log.LogWarning("Content: two data files for the asset " + name + "; " + rel + " left out");
                continue;
            }
            byte[] data = File.ReadAllBytes(file);
            // The file is scanned as UTF-8 text whatever its type. A value holding quotes, braces
            // or whitespace is not matched. A doubled backslash collapses to one, so
            // Source="ui\\bar" yields ui\bar, which List later turns into ui/bar.
            foreach (Match m in Regex.Matches(Encoding.UTF8.GetString(data), @"\b(Source|Icon|Font)=""([^""{}\s]+)"""))
                (m.Groups[1].Value == "Font" ? _xmlFonts : _xmlTextures).Add(m.Groups[2].Value.Replace("\\\\", "\\"));
            // The bytes are written as they are; Write skips its duplicate check for data files
            // because their name was claimed above.
            Write(name, new[] { DataReader }, w => w.Write(data));
        }
        // Each list file and silence.ogg must exist, or ReadAllLines or ReadAllBytes throws.
        // Listed entries come first, so a layout name already in the list adds nothing, and the
        // listed size wins.
        var textures = new List<(string, int, int)>(List(File.ReadAllLines(Path.Combine(place, "textures.txt"))));
        foreach (var t in List(_xmlTextures.ToArray()))
            if (!textures.Exists(x => x.Item1 == t.Item1)) textures.Add(t);
        var fonts = new List<(string, int, int)>(List(File.ReadAllLines(Path.Combine(place, "fonts.txt"))));
        foreach (var t in List(_xmlFonts.ToArray()))
            if (!fonts.Exists(x => x.Item1 == t.Item1)) fonts.Add(t);
        foreach (var (name, w, h) in textures)
            Write(name, new[] { Xna + "Texture2DReader" }, b =>
            {
                // Texture2DReader layout: surface format 0, width, height, one mip level, then
                // that level's byte count at four bytes per pixel; for example, 64x8 gives 2048.
                b.Write(0); b.Write(w); b.Write(h); b.Write(1); b.Write(w * h * 4);
                for (int i = 0; i < w * h; i++) b.Write(0x80404040u);
            });
        foreach (var (name, w, h) in List(File.ReadAllLines(Path.Combine(place, "colorarrays.txt"))))
            Write(name, new[] { ColorArrayReader }, b =>
            {
                // Width and height, then the element count followed by one uint per element.
                b.Write(w); b.Write(h); b.Write(w * h);
                for (int i = 0; i < w * h; i++) b.Write(0xFFFFFFFFu);
            });
        foreach (var (name, _, _) in List(File.ReadAllLines(Path.Combine(place, "sounds.txt"))))
            Write(name, new[] { Xna + "SoundEffectReader" }, b =>
            {
                const int rate = 22050, samples = 2205;
                // WAVEFORMATEX: an 18-byte header, PCM tag 1, mono, 22050 Hz, 44100 bytes per
                // second, block align 2, 16 bits and no extra bytes. Then come 4410 zero bytes of
                // data (2205 samples, 0.1 s), loop start 0, loop length 2205 and a duration of
                // 2205*1000/22050 = 100 ms.
                b.Write(18); b.Write((short)1); b.Write((short)1); b.Write(rate); b.Write(rate * 2);
                b.Write((short)2); b.Write((short)16); b.Write((short)0);
                b.Write(samples * 2); b.Write(new byte[samples * 2]);
                b.Write(0); b.Write(samples); b.Write(samples * 1000 / rate);
            });
        // Read once and copied next to every song; WriteFile skips copies that already match.
        byte[] ogg = File.ReadAllBytes(Path.Combine(place, "silence.ogg"));
        foreach (var (name, _, _) in List(File.ReadAllLines(Path.Combine(place, "songs.txt"))))
        {
            string leaf = Path.GetFileName(name);
            Write(name, new[] { Xna + "SongReader", Xna + "Int32Reader" }, b =>
            {
                // Only the file name is written, because the .ogg goes beside the .xnb. Index 2
                // picks the second reader, Int32Reader, since indices count from 1 and 0 means
                // null; it gives a 1000 ms duration.
                b.Write(leaf + ".ogg"); Write7Bit(b, 2); b.Write(1000);
            });
            WriteFile(Path.Combine(OutputDir, name + ".ogg"), ogg);
        }
        foreach (var (name, _, _) in fonts)
        {
            // The name is claimed without writing an .xnb, so the fonts mgcb builds into OutputDir
            // survive the cleanup below.
            _written.Add(name);
            var m = Regex.Match(Path.GetFileName(name), @"\d+");
            // The first run of digits in the leaf name sets the point size: Fonts/Title36 gives
            // 36, and Fonts/Body falls back to 24.
            string size = m.Success ? m.Value : "24";
            WriteFile(Path.Combine(FontSourceDir, name + ".spritefont"), Encoding.UTF8.GetBytes(
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<XnaContent xmlns:Graphics=\"Microsoft.Xna.Framework.Content.Pipeline.Graphics\">\n" +
                "<Asset Type=\"Graphics:FontDescription\"><FontName>" + FontFile + "</FontName><Size>" + size +
                "</Size><Spacing>0</Spacing><UseKerning>true</UseKerning><Style>Regular</Style><DefaultCharacter>?</DefaultCharacter>\n" +
                "<CharacterRegions><CharacterRegion><Start>&#32;</Start><End>&#126;</End></CharacterRegion>" +
                "<CharacterRegion><Start>&#160;</Start><End>&#255;</End></CharacterRegion></CharacterRegions></Asset>\n</XnaContent>\n"));
        }
        // Drops what an earlier build wrote for assets that are gone.
        string outRoot = Path.GetFullPath(OutputDir).TrimEnd('/') + "/";
        // Only .xnb and .ogg files are considered. Such a file is deleted when its path without
        // extension was not claimed in this run; other files stay.
        foreach (var file in Directory.GetFiles(outRoot, "*", SearchOption.AllDirectories))
        {
            string rel = file.Substring(outRoot.Length);
            string ext = Path.GetExtension(rel);
            if ((ext == ".xnb" || ext == ".ogg") && !_written.Contains(rel.Substring(0, rel.Length - ext.Length)))
                File.Delete(file);
        }
        string fontRoot = Path.GetFullPath(FontSourceDir).TrimEnd('/') + "/";
        // A .spritefont is kept only when its relative path equals a font name plus the extension.
        foreach (var file in Directory.GetFiles(fontRoot, "*.spritefont", SearchOption.AllDirectories))
            if (!fonts.Exists(x => x.Item1 + ".spritefont" == file.Substring(fontRoot.Length)))
                File.Delete(file);
        // Duplicates only produce warnings, and the task still reports success.
        return true;
    }

    // The names of one list, with a size: WxH after the name, else one in the name, else 32x32.
    static IEnumerable<(string, int, int)> List(string[] lines)
    {
        foreach (var raw in lines)
        {
            // A null separator splits on any whitespace.
            var parts = raw.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are skipped.
            if (parts.Length == 0 || parts[0].StartsWith("#"))
                continue;
            // The size is looked for in the second token if there is one, else in the name:
            // "ui/bar 64x8" gives 64x8, "Bar_16x4" gives 16x4, and "ui/bar big" gives 32x32.
            var m = Regex.Match(parts.Length > 1 ? parts[1] : parts[0], @"(\d+)x(\d+)");
            int w = m.Success ? int.Parse(m.Groups[1].Value) : 32, h = m.Success ? int.Parse(m.Groups[2].Value) : 32;
            // Sizes are clamped to 1..1024, so "x 2000x0" becomes 1024x1, and backslashes in the
            // name become slashes.
            yield return (parts[0].Replace('\\', '/'), Math.Max(1, Math.Min(w, 1024)), Math.Max(1, Math.Min(h, 1024)));
        }
    }

    // XNB: "XNB", platform 'd' (DesktopGL), version 5, flags 0, file size, reader list,
    // no shared resources, then the object, read by the first reader.
    void Write(string name, string[] readers, Action<BinaryWriter> body)
    {
        // Data files were already claimed in Execute, so this check applies only to the other
        // readers.
        if (readers[0] != DataReader && !_written.Add(name))
        {
            Log.LogWarning("Content: the asset " + name + " is listed twice (or is a data file too); one kept");
            return;
        }
        var ms = new MemoryStream();
        var b = new BinaryWriter(ms);
        // The file size is left as 0 here and patched at offset 6, after "XNBd", the version and
        // the flags, once the length is known.
        b.Write(Encoding.ASCII.GetBytes("XNBd")); b.Write((byte)5); b.Write((byte)0); b.Write(0);
        Write7Bit(b, readers.Length);
        // Each reader name is followed by reader version 0.
        foreach (var r in readers) { b.Write(r); b.Write(0); }
        Write7Bit(b, 0);
        // Type index 1 for the root object, meaning the first reader in the list.
        Write7Bit(b, 1);
        body(b);
        b.Flush();
        byte[] bytes = ms.ToArray();
        BitConverter.GetBytes(bytes.Length).CopyTo(bytes, 6);
        WriteFile(Path.Combine(OutputDir, name + ".xnb"), bytes);
    }

    static void Write7Bit(BinaryWriter b, int v)
    {
        // 7-bit encoding, low bits first, with the high bit marking that more bytes follow: 300
        // becomes 0xAC 0x02.
        for (; v >= 0x80; v >>= 7) b.Write((byte)(v | 0x80));
        b.Write((byte)v);
    }

    // Writes only what changed, so that copies to the output stay incremental.
    static void WriteFile(string path, byte[] bytes)
    {
        // The length is compared before the old file is read; an unchanged file is not rewritten,
        // so its timestamp stays.
        if (File.Exists(path) && new FileInfo(path).Length == bytes.Length && System.Linq.Enumerable.SequenceEqual(File.ReadAllBytes(path), bytes))
            return;
        // Creates the folders for nested names such as Pages/Main.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, bytes);
    }
}
