/*
 * The settings that MainForm restores at start and saves on closing, kept as XML in the user's
 * application-data folder. Load gives the defaults when nothing is saved yet or the file cannot be
 * read.
 */
using System.Xml.Serialization;

namespace Valreza.ServiceControl;

public sealed class AppSettings
{
    private static readonly XmlSerializer Serializer = new(typeof(AppSettings));

    private static string FilePath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
        "Valreza", "ServiceControl", "settings.xml");

    public string Prefix { get; set; } = "";
    public bool SearchDisplayName { get; set; }
    public bool AutoRefresh { get; set; }
    /// <summary>Newest first.</summary>
    public List<string> RecentPrefixes { get; set; } = new();

    public static AppSettings Load()
    {
        try
        {
            using var stream = File.OpenRead(FilePath);
            return (AppSettings)Serializer.Deserialize(stream);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or InvalidOperationException)
        {
            return new AppSettings();
        }
    }

    public void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
        using var stream = File.Create(FilePath);
        Serializer.Serialize(stream, this);
    }
}
