/*
 * Tests the client by pointing it, through process-wide environment variables, at a local
 * HttpListener on a free loopback port. The listener answers one request with a chosen status and
 * body, so each test checks the sent path and header, the parsed data, or the exception thrown.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using Xunit;
// One class, so that these run one at a time: the settings are process-wide.
public class CancClientTests {
 static void Configure(string baseUrl,string? token){ Environment.SetEnvironmentVariable("CANC_API_BASE_URL",baseUrl); Environment.SetEnvironmentVariable("CANC_API_TOKEN",token);}
 // Looks the code up on a listener that answers the one request with status and body.
 static async Task<(JsonElement? data,HttpListenerRequest request)> Lookup(string code,HttpStatusCode status,string body="{}"){
  // Binding to port 0 makes the OS pick an unused loopback port, which is then released for the
  // HttpListener.
  var free=new TcpListener(IPAddress.Loopback,0); free.Start(); var url=$"http://{free.LocalEndpoint}/"; free.Stop();
  using var server=new HttpListener(); server.Prefixes.Add(url); server.Start(); Configure(url,"t0k");
  using var client=new CancClient(); var lookup=client.LookupAsync(code); var accept=server.GetContextAsync();
  // If the lookup ends before any request arrives, awaiting it rethrows its exception, so a
  // refused request fails here instead of waiting on accept forever.
  if(await Task.WhenAny(lookup,accept)==lookup)await lookup;
  // The redirect target turns the Found case into a real redirect, which the client must report as
  // status 302 rather than follow.
  var context=await accept; context.Response.StatusCode=(int)status; context.Response.RedirectLocation="/elsewhere";
  context.Response.Close(Encoding.UTF8.GetBytes(body),false); return (await lookup,context.Request);
 }
 [Fact] public async Task LooksUpTheNormalisedCode(){
  // The code " ab-12 " must arrive trimmed and upper-cased as AB-12.
  var (data,request)=await Lookup(" ab-12 ",HttpStatusCode.OK,"""{"data":{"city":"Lyon"}}""");
  Assert.Equal("/enterprise/addresses/AB-12",request.Url!.AbsolutePath); Assert.Equal("Bearer t0k",request.Headers["Authorization"]);
  Assert.Equal("Lyon",data!.Value.GetProperty("city").GetString());
 }
 [Fact] public async Task BlankIsNullAndABadCodeThrows(){
  using var client=new CancClient();
  Assert.Null(await client.LookupAsync("  ")); await Assert.ThrowsAsync<ArgumentException>(()=>client.LookupAsync("AB--12"));
 }
 [Theory,InlineData("http://example.com","t0k"),InlineData("http://127.0.0.1:1",null)]
 public async Task RefusesAnUnsafeOrIncompleteConfiguration(string baseUrl,string? token){
  Configure(baseUrl,token); using var client=new CancClient();
  await Assert.ThrowsAsync<InvalidOperationException>(()=>client.LookupAsync("X9"));
 }
 [Theory,InlineData(HttpStatusCode.NotFound),InlineData(HttpStatusCode.Found)]
 public async Task ThrowsTheStatusOfAReplyThatIsNot200(HttpStatusCode status)=>
  Assert.Equal(status,(await Assert.ThrowsAsync<HttpRequestException>(()=>Lookup("X9",status))).StatusCode);
}
