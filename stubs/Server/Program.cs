// Stand-in for the lab server: listens on http://localhost:22133 and serves /andro/{type}, where
// type is the short name of a request class in Contracts. GET and DELETE carry the request as JSON
// in the query parameter "data", POST in the body; the answer is the response as JSON.
using Contracts.Requests;
using Newtonsoft.Json;
using Server;

var requestTypes = typeof(UserLoginRequest).Assembly.GetTypes()
    .Where(t => t.IsClass && t.Name.EndsWith("Request"))
    .ToDictionary(t => t.Name);
var store = new Store();
var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();

app.MapMethods("/andro/{type}", new[] { "GET", "POST", "DELETE" }, async (HttpContext context, string type) =>
{
    if (!requestTypes.TryGetValue(type, out var requestType))
    {
        return Results.NotFound();
    }

    string json;
    if (HttpMethods.IsPost(context.Request.Method))
    {
        using var reader = new StreamReader(context.Request.Body);
        json = await reader.ReadToEndAsync();
    }
    else
    {
        json = context.Request.Query["data"];
    }

    try
    {
        var request = (string.IsNullOrWhiteSpace(json) ? null : JsonConvert.DeserializeObject(json, requestType))
            ?? Activator.CreateInstance(requestType);
        return Results.Content(store.Handle(request), "application/json");
    }
    catch (KeyNotFoundException)
    {
        return Results.NotFound();
    }
    catch (Exception e) when (e is JsonException || e is ArgumentException)
    {
        return Results.BadRequest(e.Message);
    }
});

app.Run("http://localhost:22133");
