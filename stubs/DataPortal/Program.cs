// Stand-in for the Data Portal agent API, not the real service: it answers the calls the Data
// Transfer Client makes, with the actions read from actions.json and the key from appsettings.json.
using System.Collections.Concurrent;
using System.Text;
using System.Text.Json;

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();

string secretKey = app.Configuration["SecretKey"];
var jsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web);
var actions = JsonSerializer.Deserialize<List<AgentAction>>(
    File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "actions.json")), jsonOptions);
var uploads = new ConcurrentDictionary<string, Upload>();

async Task<AgentRequest> ReadRequest(HttpRequest request) =>
    await JsonSerializer.DeserializeAsync<AgentRequest>(request.Body, jsonOptions);

app.MapGet("/Modules/", () => "OK");

app.MapGet("/dta/api/agent/actions", async (HttpRequest request) =>
{
    var body = await ReadRequest(request);
    if (body?.SecretKey != secretKey) return Results.Text("Not Authorised");
    return Results.Json(actions);
});

app.MapPost("/dta/api/agent/upload", async (HttpRequest request) =>
{
    var body = await ReadRequest(request);
    if (body?.SecretKey != secretKey) return Results.Text("Not Authorised");
    var action = actions.FirstOrDefault(a => a.Name == body.ActionName);
    if (action == null) return Results.Text("Rejected: unknown action " + body.ActionName);
    string extension = Path.GetExtension(body.FileName ?? "").TrimStart('.');
    if (!action.SupportedTypes.Contains(extension, StringComparer.OrdinalIgnoreCase))
        return Results.Text("Rejected: " + action.Title + " does not take ." + extension + " files");
    uploads[body.RequestId] = new Upload(Convert.FromBase64String(body.Payload ?? ""), DateTime.UtcNow);
    return Results.Text("Uploaded " + body.FileName);
});

app.MapPost("/dta/api/agent/status", async (HttpRequest request) =>
{
    var body = await ReadRequest(request);
    if (body?.SecretKey != secretKey) return Results.Text("Not Authorised");
    if (body.RequestId == null || !uploads.TryGetValue(body.RequestId, out var upload))
        return Results.Text("No matching record");
    int lapsedTime = (int)(DateTime.UtcNow - upload.At).TotalMilliseconds;
    if (lapsedTime < 1000)
        return Results.Json(new { status = "processing", statusDetail = "Processing", lapsedTime });
    if (upload.Content.Length == 0)
        return Results.Json(new { status = "failed", statusDetail = "File is empty", lapsedTime });
    int lines = Encoding.UTF8.GetString(upload.Content).Split('\n', StringSplitOptions.RemoveEmptyEntries).Length;
    return Results.Json(new { status = "completed", statusDetail = $"Processed {lines} lines", lapsedTime });
});

app.Run();

record AgentAction(string Name, string Title, List<string> SupportedTypes);
record AgentRequest(string SecretKey, string RequestId, string FileName, string ActionName, string Payload);
record Upload(byte[] Content, DateTime At);
