/*
 * Holds the generation settings with CrazyLevel and RepetitionRate as fractions, plus a Template
 * whose Pattern contains brace-delimited placeholder names, with a category and a weight.
 */
namespace RaveBuilderWeb.Domain;
public class GenerationConfig
{
    public double CrazyLevel { get; set; } = 0.7;
    public int MinLength { get; set; } = 50;
    public int MaxLength { get; set; } = 200;
    public bool UseMarkovChain { get; set; } = false;
    public double RepetitionRate { get; set; } = 0.2;
    public bool UseHybridMode { get; set; } = true;
    public bool EnableSensitiveFilter { get; set; } = true;
    public int DefaultTemplateCount { get; set; } = 2;
    public int BatchSize { get; set; } = 5;
    public int Seed { get; set; } = 0;
}
public class Template
{
    public string Pattern { get; set; } = "";
    public string Category { get; set; } = "general";
    public double Weight { get; set; } = 1.0;
}
