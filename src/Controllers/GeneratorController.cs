/*
 * Exposes HTTP endpoints that turn a request's integer percentages and lengths into a
 * GenerationConfig and hand it to the injected RaveGeneratorService. The single and batch
 * endpoints clamp and scale their input the same way, and differ only in which generator method
 * they call and in the batch size. The status endpoint reports the three counts that the same
 * service exposes.
 */
using Microsoft.AspNetCore.Mvc;
using RaveBuilderWeb.Domain;
using RaveBuilderWeb.Services;
namespace RaveBuilderWeb.Controllers;
[ApiController]
[Route("api/[controller]")]
public class GeneratorController : ControllerBase
{
    private readonly RaveGeneratorService _generator;
    public GeneratorController(RaveGeneratorService generator)
    {
        _generator = generator;
    }
    [HttpPost("single")]
    public ActionResult<GenerateResponse> GenerateSingle([FromBody] GenerateRequest request)
    {
        // MinLength is held to 20..1000, and MaxLength is then clamped with minLen as its floor,
        // so the maximum is never below the minimum; for example, Min 5 and Max 10 become 20 and
        // 20.
        var minLen = Math.Clamp(request.MinLength, 20, 1000);
        var maxLen = Math.Clamp(request.MaxLength, minLen, 2000);

        // Percent inputs are divided by 100.0, so a CrazyLevel of 70 becomes 0.7. Seed is not set,
        // so the config keeps its default of 0.
        var config = new GenerationConfig
        {
            CrazyLevel = request.CrazyLevel / 100.0,
            MinLength = minLen,
            MaxLength = maxLen,
            RepetitionRate = request.RepetitionRate / 100.0,
            UseMarkovChain = request.UseMarkovChain,
            UseHybridMode = request.UseHybridMode,
            EnableSensitiveFilter = request.EnableSensitiveFilter,
            DefaultTemplateCount = 2
        };

        var text = _generator.Generate(config);
        return Ok(new GenerateResponse { Text = text });
    }
    [HttpPost("batch")]
    public ActionResult<BatchGenerateResponse> GenerateBatch([FromBody] GenerateRequest request)
    {
        var minLen = Math.Clamp(request.MinLength, 20, 1000);
        var maxLen = Math.Clamp(request.MaxLength, minLen, 2000);
        // A zero or negative BatchSize means 10, and the result is then held to 1..30; for
        // example, 0 gives 10 and 50 gives 30. A body that omits the field gets the request
        // default of 5.
        var batchSize = Math.Clamp(request.BatchSize > 0 ? request.BatchSize : 10, 1, 30);

        var config = new GenerationConfig
        {
            CrazyLevel = request.CrazyLevel / 100.0,
            MinLength = minLen,
            MaxLength = maxLen,
            RepetitionRate = request.RepetitionRate / 100.0,
            UseMarkovChain = request.UseMarkovChain,
            UseHybridMode = request.UseHybridMode,
            EnableSensitiveFilter = request.EnableSensitiveFilter,
            BatchSize = batchSize,
            DefaultTemplateCount = 2
        };

        var texts = _generator.GenerateBatch(config);
        return Ok(new BatchGenerateResponse { Texts = texts });
    }
    [HttpGet("status")]
    public ActionResult<StatusResponse> GetStatus()
    {
        // The counts are read from the generator each time, so they reflect whatever the service
        // currently holds.
        return Ok(new StatusResponse
        {
            CorpusCount = _generator.GetCorpusCount(),
            ChainSize = _generator.GetChainSize(),
            TemplateCount = _generator.GetTemplateCount()
        });
    }
}
/// <summary>
/// The JSON body of both generate endpoints. A field left out of the body keeps the default shown
/// here, and the percent fields are whole numbers that the controller scales to fractions.
/// </summary>
public class GenerateRequest
{
    public int CrazyLevel { get; set; } = 70;
    public int MinLength { get; set; } = 50;
    public int MaxLength { get; set; } = 200;
    public bool UseMarkovChain { get; set; } = false;
    public int RepetitionRate { get; set; } = 20;
    public bool UseHybridMode { get; set; } = true;
    public bool EnableSensitiveFilter { get; set; } = true;
    public int BatchSize { get; set; } = 5;
}
public class GenerateResponse
{
    public string Text { get; set; } = "";
}
public class BatchGenerateResponse
{
    public List<string> Texts { get; set; } = new List<string>();
}
public class StatusResponse
{
    public int CorpusCount { get; set; }
    public int ChainSize { get; set; }
    public int TemplateCount { get; set; }
}
