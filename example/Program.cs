/*
 * Reads the script file named by the first argument. It prints the meta line, then each character
 * with its team, sort text and image size, then each load error. It then reloads the same text as
 * a mutable script to print both night orders, and finally writes the immutable script back out as
 * indented JSON.
 */
using System.IO.Compression;
using Newtonsoft.Json;
using Soldenia.ReadWriteScript.Core;
using Soldenia.ReadWriteScript.Core.Mutable;
using Soldenia.ReadWriteScript.Offline;

// Reads a script, lists its characters and load errors, its night orders, and writes it back.
if (args.Length < 1)
{
    Console.Error.WriteLine("usage: dotnet run --project example -- <script.json> [images.zip]");
    return 1;
}

string json = File.ReadAllText(args[0]);
using ZipArchive? images = args.Length > 1 ? ZipFile.OpenRead(args[1]) : null;

BotcScript script = ScriptParse.DeserializeScript(json);
Console.WriteLine($"{script.Meta.Name} by {script.Meta.Author ?? "no author"}");
foreach (Character character in script.Characters)
{
    bool official = ScriptParse.IsOfficial(character.Id);
    // Only image 0 is read, and only when the character lists an image and either it is official,
    // which reads the embedded art without the zip, or a zip was given to hold the homebrew file.
    string image = character.Image.Length > 0 && (official || images is not null)
        ? $"{character.GetImageBytes(0, official ? null : images).Count()} bytes"
        : "no image";
    Console.WriteLine($"{character.Id}, {character.Name}, {character.Team}, {(official ? "official" : "homebrew")}, {character.SortInfo.ToNormalString()}, {image}");
}
foreach (string error in script.Errors)
{
    Console.WriteLine($"error: {error}");
}

MutableBotcScript editable = ScriptParse.DeserializeMutableBotcScript(json);
Console.WriteLine($"first night: {string.Join(", ", editable.Meta.FirstNight.Select(c => c.Id))}");
Console.WriteLine($"other nights: {string.Join(", ", editable.Meta.OtherNight.Select(c => c.Id))}");

Console.WriteLine(ScriptParse.SerializeScript(script, Formatting.Indented));
return 0;
