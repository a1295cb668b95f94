/*
 * Loads sentence templates once, when an instance is constructed, from templates.json in a data
 * folder, and falls back to five built-in patterns. It hands templates out by random pick, by
 * wrapped index, or while avoiding patterns the caller has already used.
 */
using System.Text.Json;
using RaveBuilderWeb.Domain;
namespace RaveBuilderWeb.Services;
public class TemplateService
{
    private readonly List<Template> _templates;
    /// <summary>
    /// This path is static and is read only in the constructor, so SetDataPath must run before an
    /// instance is created. Instances built earlier keep the templates they have already loaded.
    /// </summary>
    private static string? _dataPath;
    public static void SetDataPath(string path)
    {
        _dataPath = path;
    }
    private readonly Random _random;
    public TemplateService()
    {
        _random = Random.Shared;
        var path = _dataPath ?? Path.Combine(AppContext.BaseDirectory, "Data");
        _templates = LoadTemplates(path);
    }
    private List<Template> LoadTemplates(string dataPath)
    {
        var jsonFile = Path.Combine(dataPath, "templates.json");
        if (File.Exists(jsonFile))
        {
            // Any exception while reading or parsing is swallowed. A missing file, a root that
            // isn't an array, or no usable pattern also ends in the built-in defaults.
            try
            {
                var json = File.ReadAllText(jsonFile);
                using var doc = JsonDocument.Parse(json);
                var root = doc.RootElement;

                var templates = new List<Template>();
                if (root.ValueKind == JsonValueKind.Array)
                {
                    foreach (var item in root.EnumerateArray())
                    {
                        // Only "pattern" is read, and category and weight are fixed. A pattern
                        // that isn't a string or null makes GetString throw, which sends the whole
                        // file to the defaults.
                        var pattern = item.TryGetProperty("pattern", out var p) ? p.GetString() ?? "" : "";
                        if (!string.IsNullOrEmpty(pattern))
                        {
                            templates.Add(new Template { Pattern = pattern, Category = "general", Weight = 1.0 });
                        }
                    }
                }

                if (templates.Count > 0) return templates;
            }
            catch { }
        }

        return GetDefaultTemplates();
    }
    private List<Template> GetDefaultTemplates()
    {
        return new List<Template>
        {
            new Template { Pattern = "我{laugh_state}，{laugh_result}，{crazy_action}，{metaphor}，{ending}{punctuation}", Category = "laugh", Weight = 1.0 },
            new Template { Pattern = "{opener_wonder}，我{situation}的时候，{laugh_result}，{reversal}，{ending}{punctuation}", Category = "wonder", Weight = 1.0 },
            new Template { Pattern = "{opener_laugh}，我笑到{laugh_result}，{crazy_action}，{metaphor}，{ending}{punctuation}", Category = "laugh", Weight = 1.0 },
            new Template { Pattern = "{person}问我为什么发疯，{reason}，你们不懂发疯的快乐，{ending}{punctuation}", Category = "question", Weight = 1.0 },
            new Template { Pattern = "{opener_question}？{reason}，只有我这样的废物才有时间发疯，{ending}{punctuation}", Category = "question", Weight = 1.0 }
        };
    }
    public int TemplateCount => _templates.Count;
    public Template GetRandomTemplate()
    {
        // This minimal template is returned but never stored in the list.
        if (_templates.Count == 0)
            return new Template { Pattern = "{opener_wonder}，{ending}{punctuation}", Category = "default" };
        return _templates[_random.Next(_templates.Count)];
    }
    public Template GetTemplateAt(int index)
    {
        if (_templates.Count == 0)
            return new Template { Pattern = "{opener_wonder}，{ending}{punctuation}", Category = "default" };
        // The index wraps around the list, so -7 with five templates gives 7 % 5 = 2.
        index = Math.Abs(index) % _templates.Count;
        return _templates[index];
    }
    public Template GetRandomTemplateExcluding(HashSet<string> usedPatterns)
    {
        // Exclusion matches the exact Pattern string. Once every pattern has been used, the method
        // picks from the full list, so a repeat is then possible.
        var available = _templates.Where(t => !usedPatterns.Contains(t.Pattern)).ToList();
        if (available.Count == 0) return GetRandomTemplate();
        return available[_random.Next(available.Count)];
    }
}
