/*
 * Builds an in-memory zip holding one entry, art/c1.png, and checks that a homebrew character's
 * image path is read from it. It also checks that a bad index, a missing archive and a missing
 * entry each throw.
 */
using System.IO.Compression;
using Soldenia.ReadWriteScript.Core;
using Soldenia.ReadWriteScript.Offline;

namespace Soldenia.Tests;

public class ImageTests
{
    private static readonly byte[] Png = [0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 1, 2, 3];

    private static ZipArchive Archive(ZipArchiveMode mode)
    {
        MemoryStream stream = new();
        // The writer is opened with leaveOpen true, so disposing it finishes the zip without
        // closing the stream; the stream is then rewound and reopened in the requested mode.
        using (ZipArchive writer = new(stream, ZipArchiveMode.Create, true))
        {
            using Stream entry = writer.CreateEntry("art/c1.png").Open();
            entry.Write(Png);
        }
        stream.Position = 0;
        return new ZipArchive(stream, mode);
    }

    private static Character Homebrew(string image) =>
        ScriptParse.DeserializeScript($$"""[{"id":"c1","name":"C1","ability":"x","image":"{{image}}"}]""").Characters[0];

    [Fact]
    public void ReadsAHomebrewImageFromAnArchiveOpenedForReading()
    {
        using ZipArchive archive = Archive(ZipArchiveMode.Read);

        Assert.Equal(Png, Homebrew("art/c1.png").GetImageBytes(0, archive));
    }

    [Fact]
    public void BadIndexMissingArchiveAndMissingEntryThrow()
    {
        using ZipArchive archive = Archive(ZipArchiveMode.Read);

        // The character lists one image, so indexes 1 and -1 are out of range; with no archive, a
        // homebrew image throws ArgumentException, and a path absent from the zip throws
        // FileNotFoundException.
        Assert.Throws<IndexOutOfRangeException>(() => Homebrew("art/c1.png").GetImageStream(1, archive));
        Assert.Throws<IndexOutOfRangeException>(() => Homebrew("art/c1.png").GetImageStream(-1));
        Assert.Throws<ArgumentException>(() => Homebrew("art/c1.png").GetImageStream(0));
        Assert.Throws<FileNotFoundException>(() => Homebrew("art/none.png").GetImageStream(0, archive));
    }
}
