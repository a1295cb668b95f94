/*
 * Configures the web host, setting the template data folder before TemplateService and the
 * generator are registered as singletons, then serves controllers.
 */
using RaveBuilderWeb.Services;
var builder = WebApplication.CreateBuilder(args);
builder.Services.AddControllers();
TemplateService.SetDataPath(Path.Combine(builder.Environment.ContentRootPath, "Data"));
builder.Services.AddSingleton<TemplateService>();
builder.Services.AddSingleton<RaveGeneratorService>();
var app = builder.Build();
app.MapControllers();
app.Run();
