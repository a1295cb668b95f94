/*
 * Exercises the generator in two ways: through the HTTP API hosted in memory, and directly against
 * a service built over a temporary templates file. The API tests check default lengths, clamping
 * of lengths and batch size, and the status counts. The rule tests check template loading with
 * fallback, sensitive-word masking, and the choice between the Markov chain and hybrid mode.
 */
using System.Net.Http.Json;
using Microsoft.AspNetCore.Mvc.Testing;
using RaveBuilderWeb.Controllers;
using RaveBuilderWeb.Domain;
using RaveBuilderWeb.Services;
using Xunit;
// TemplateService.SetDataPath is static, so no test may change it while another builds a TemplateService.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
namespace RaveBuilderWeb.Tests;
public class ApiTests : IClassFixture<WebApplicationFactory<Program>>
{
    private readonly HttpClient _client;
    public ApiTests(WebApplicationFactory<Program> factory)
    {
        _client = factory.CreateClient();
    }
    /// <summary>
    /// Posts JSON to the generator route and fails the test on any non-success status.
    /// </summary>
    private async Task<T> Post<T>(string path, object request)
    {
        var response = await _client.PostAsJsonAsync("api/generator/" + path, request);
        response.EnsureSuccessStatusCode();
        return (await response.Content.ReadFromJsonAsync<T>())!;
    }
    [Fact]
    public async Task SingleReturnsTextWithinDefaultLengths()
    {
        // An empty body relies on the default config.
        var text = (await Post<GenerateResponse>("single", new { })).Text;
        Assert.InRange(text.Length, 50, 200);
    }
    [Fact]
    public async Task SingleClampsLengths()
    {
        // The expected result is exactly 1000 characters, whatever minimum and maximum were
        // requested.
        var text = (await Post<GenerateResponse>("single", new { minLength = 1500, maxLength = 300 })).Text;
        Assert.Equal(1000, text.Length);
    }
    [Theory]
    [InlineData(5, 5)]
    [InlineData(0, 10)]
    [InlineData(50, 30)]
    public async Task BatchReturnsClampedNumberOfTexts(int batchSize, int expected)
    {
        var texts = (await Post<BatchGenerateResponse>("batch", new { batchSize })).Texts;
        Assert.Equal(expected, texts.Count);
        Assert.All(texts, t => Assert.InRange(t.Length, 50, 200));
    }
    [Fact]
    public async Task StatusReturnsCounts()
    {
        var status = (await _client.GetFromJsonAsync<StatusResponse>("api/generator/status"))!;
        Assert.True(status.CorpusCount > 0 && status.ChainSize > 0 && status.TemplateCount > 0);
    }
}
public class GeneratorRuleTests
{
    /// <summary>
    /// Each call gets a fresh directory, and the static path is set before the new TemplateService
    /// is constructed.
    /// </summary>
    private static RaveGeneratorService ServiceWith(string templatesJson)
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(dir, "templates.json"), templatesJson);
        TemplateService.SetDataPath(dir);
        return new RaveGeneratorService(new TemplateService());
    }
    /// <summary>
    /// Both rates at zero mean no segment is ever repeated or given an outburst.
    /// </summary>
    private static GenerationConfig Plain() => new GenerationConfig { CrazyLevel = 0, RepetitionRate = 0 };
    [Fact]
    public void TemplatesFileIsLoadedOrFallsBackToBuiltIns()
    {
        // An entry without "pattern" is not counted. Malformed JSON is expected to yield the five
        // built-in templates.
        Assert.Equal(1, ServiceWith("""[{"pattern":"甲"},{"other":"乙"}]""").GetTemplateCount());
        Assert.Equal(5, ServiceWith("[{oops").GetTemplateCount());
    }
    [Fact]
    public void SensitiveFilterMasksListedWordsOnlyWhenOn()
    {
        // With a single template, every segment is "你个傻逼". The first Generate expects masking to
        // be on by default.
        var service = ServiceWith("""[{"pattern":"你个傻逼"}]""");
        var config = Plain();
        var masked = service.Generate(config);
        Assert.Contains("你个**", masked);
        Assert.DoesNotContain("傻逼", masked);
        config.EnableSensitiveFilter = false;
        Assert.Contains("你个傻逼", service.Generate(config));
    }
    [Fact]
    public void MarkovChainReplacesTemplatesUnlessHybrid()
    {
        var service = ServiceWith("""[{"pattern":"【模板】"}]""");
        var config = Plain();
        config.UseMarkovChain = true;
        config.UseHybridMode = false;
        // The chain is trained only on the phrase lists, so template text cannot appear in its
        // output.
        Assert.DoesNotContain("【", service.Generate(config));
        config.UseHybridMode = true;
        // Segment 0 comes from the template, and any odd-numbered segment adds chain text with a
        // comma, so text remains once the pattern is removed.
        var hybrid = service.Generate(config);
        Assert.Contains("【模板】", hybrid);
        Assert.NotEmpty(hybrid.Replace("【模板】", ""));
    }
}
