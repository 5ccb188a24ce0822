// Stand-in for the CANC API, which can't be reached from here: serves the made-up addresses in addresses.json.
#:sdk Microsoft.NET.Sdk.Web
#:property PublishAot=false
using System.Text.Json;
var app=WebApplication.Create(args);
var addresses=JsonSerializer.Deserialize<Dictionary<string,JsonElement>>(File.ReadAllText("addresses.json"))!;
string? token=Environment.GetEnvironmentVariable("CANC_API_TOKEN");
app.MapGet("/enterprise/addresses/{code}",(string code,HttpRequest request)=>
 request.Headers.Authorization!="Bearer "+token?Results.Unauthorized():addresses.TryGetValue(code,out var entry)?Results.Json(new{data=entry}):Results.NotFound());
app.Run();
