/*
 * Builds rant-style Chinese text from short segments, each either a template with its placeholders
 * filled from the phrase lists or two random walks over a character chain trained on those same
 * phrases. The constructor builds the chain once, and later calls only read it and the phrase
 * lists. Generate and GenerateBatch create a Random from the config and pass it to Build. Build
 * loops over segments, may repeat a segment's opening clause or add an outburst, masks listed
 * words, and truncates the result.
 */
using System.Text;
using System.Text.RegularExpressions;
using RaveBuilderWeb.Domain;
namespace RaveBuilderWeb.Services;
/// <summary>
/// Fills templates from the phrase lists below and walks a character-level Markov chain built from them.
/// </summary>
public class RaveGeneratorService
{
    /// <summary>
    /// Each next character is chosen from the last two characters only.
    /// </summary>
    private const int ChainOrder = 2;
    /// <summary>
    /// Caps a walk that never draws the end marker.
    /// </summary>
    private const int MaxWalkLength = 40;
    private readonly TemplateService _templates;
    private readonly Dictionary<string, List<string>> _corpus = new Dictionary<string, List<string>>
    {
        ["laugh_state"] = new List<string> { "笑疯了", "笑到打鸣", "笑得满地打滚", "笑出了猪叫" },
        ["laugh_result"] = new List<string> { "邻居以为我家在杀鸡", "腹肌都笑出来了", "眼泪鼻涕一起流", "下巴都笑掉了" },
        ["crazy_action"] = new List<string> { "在床上扭成麻花", "抱着枕头狂捶", "原地转了三圈", "对着墙壁嚎叫" },
        ["metaphor"] = new List<string> { "像一只被电到的土拨鼠", "像烧开的水壶一样尖叫", "像一条离水的咸鱼", "像失控的洗衣机" },
        ["ending"] = new List<string> { "我真的会谢", "这个世界终于疯了", "毁灭吧赶紧的", "我不活了" },
        ["punctuation"] = new List<string> { "！", "！！！", "。", "？！" },
        ["opener_wonder"] = new List<string> { "谁懂啊", "家人们谁懂啊", "我真的不理解", "救命" },
        ["situation"] = new List<string> { "上班摸鱼", "半夜刷手机", "开会走神", "排队买奶茶" },
        ["reversal"] = new List<string> { "结果老板就站在我身后", "结果手机砸到了脸上", "结果发现今天才周一", "结果奶茶卖完了" },
        ["opener_laugh"] = new List<string> { "哈哈哈哈哈哈", "笑死", "绷不住了", "蚌埠住了" },
        ["person"] = new List<string> { "我妈", "同事", "室友", "路过的狗" },
        ["reason"] = new List<string> { "因为生活太苦了", "因为工资又没涨", "因为明天还要上班", "因为我本来就疯" },
        ["opener_question"] = new List<string> { "你以为我想发疯吗", "凭什么", "为什么是我", "谁还不是个疯子" }
    };
    private readonly List<string> _outbursts = new List<string> { "啊啊啊啊啊啊！", "我疯了我真的疯了！", "去死吧破班！", "脑子嗡嗡的！" };
    private readonly List<string> _sensitiveWords = new List<string> { "傻逼", "去死", "他妈的", "脑残" };
    /// <summary>
    /// Maps each prefix of up to ChainOrder characters to the characters that follow it; '\0' ends a phrase.
    /// </summary>
    private readonly Dictionary<string, List<char>> _chain = new Dictionary<string, List<char>>();
    public RaveGeneratorService(TemplateService templates)
    {
        _templates = templates;
        // For the phrase "笑死", the prefixes "", "笑" and "笑死" record '笑', '死' and '\0'. The empty
        // prefix therefore collects every phrase's first character.
        foreach (var phrase in _corpus.Values.SelectMany(p => p))
        {
            for (var i = 0; i <= phrase.Length; i++)
            {
                var prefix = phrase[Math.Max(0, i - ChainOrder)..i];
                if (!_chain.TryGetValue(prefix, out var next)) _chain[prefix] = next = new List<char>();
                next.Add(i < phrase.Length ? phrase[i] : '\0');
            }
        }
    }
    public int GetCorpusCount() => _corpus.Values.Sum(p => p.Count);
    public int GetChainSize() => _chain.Count;
    public int GetTemplateCount() => _templates.TemplateCount;
    /// <summary>
    /// A single text starts from a random template.
    /// </summary>
    public string Generate(GenerationConfig config) => Build(config, CreateRandom(config), null);
    public List<string> GenerateBatch(GenerationConfig config)
    {
        var random = CreateRandom(config);
        // All texts share one Random, so a seeded batch can be reproduced, yet its texts still
        // differ. Text i starts from the template at index i.
        return Enumerable.Range(0, config.BatchSize).Select(i => Build(config, random, _templates.GetTemplateAt(i))).ToList();
    }
    /// <summary>
    /// A seed of 0 uses the shared, unseeded generator. Any other seed gives repeatable output.
    /// </summary>
    private static Random CreateRandom(GenerationConfig config) => config.Seed == 0 ? Random.Shared : new Random(config.Seed);
    private static string Pick(Random random, List<string> list) => list[random.Next(list.Count)];
    private string Build(GenerationConfig config, Random random, Template? first)
    {
        var text = new StringBuilder();
        var usedPatterns = new HashSet<string>();
        // At least DefaultTemplateCount segments are built, and the loop continues until MinLength
        // is reached.
        for (var count = 0; count < config.DefaultTemplateCount || text.Length < config.MinLength; count++)
        {
            string segment;
            // In hybrid mode, even-numbered segments use templates and odd-numbered ones use the
            // chain.
            if (config.UseMarkovChain && (!config.UseHybridMode || count % 2 == 1))
            {
                segment = Walk(random) + "，" + Walk(random) + Pick(random, _corpus["punctuation"]);
            }
            else
            {
                // Only the first template segment can use `first`. Later ones skip patterns
                // already used in this text.
                var template = usedPatterns.Count == 0 ? first ?? _templates.GetRandomTemplate() : _templates.GetRandomTemplateExcluding(usedPatterns);
                usedPatterns.Add(template.Pattern);
                // Each {name} gets its own random pick. A name with no phrase list is left as
                // written.
                segment = Regex.Replace(template.Pattern, @"\{(\w+)\}", m => _corpus.TryGetValue(m.Groups[1].Value, out var list) ? Pick(random, list) : m.Value);
            }
            // Text up to the first full-width comma is repeated in front. "笑死，我不活了" becomes
            // "笑死，笑死，我不活了", and a segment with no comma is doubled in full.
            if (random.NextDouble() < config.RepetitionRate) segment = segment.Split('，')[0] + "，" + segment;
            if (random.NextDouble() < config.CrazyLevel) segment += Pick(random, _outbursts);
            text.Append(segment);
        }
        var result = text.ToString();
        if (config.EnableSensitiveFilter)
        {
            // Masking runs on the joined text, so it also covers outbursts. "去死吧破班！" becomes
            // "**吧破班！".
            foreach (var word in _sensitiveWords) result = result.Replace(word, new string('*', word.Length));
        }
        // Truncation comes last, so MinLength can push the text past MaxLength before it is cut.
        return result.Length > config.MaxLength ? result[..config.MaxLength] : result;
    }
    private string Walk(Random random)
    {
        var sentence = new StringBuilder();
        while (sentence.Length < MaxWalkLength)
        {
            // Every prefix formed here was recorded during construction, because each appended
            // character came from the chain.
            var next = _chain[sentence.ToString(Math.Max(0, sentence.Length - ChainOrder), Math.Min(sentence.Length, ChainOrder))];
            var c = next[random.Next(next.Count)];
            // The end marker stops the walk without being appended.
            if (c == '\0') break;
            sentence.Append(c);
        }
        return sentence.ToString();
    }
}
