/*
 * Looks up a normalized code over HTTP and returns the response's "data" element, or null for
 * blank input. Configuration is read from environment variables on every call, and invalid input
 * or config throws before any request is sent.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
public sealed class CancClient : IDisposable {
 /// <summary>
 /// Redirects are off, so a 3xx response fails the OK check below instead of being followed.
 /// </summary>
 private readonly HttpClient client = new(new HttpClientHandler{AllowAutoRedirect=false});
 public CancClient(){ client.Timeout=TimeSpan.FromSeconds(8);}
 public async Task<JsonElement?> LookupAsync(string input,CancellationToken cancellationToken=default){
  string code=(input??"").Trim().ToUpperInvariant();
  // For example, " ab-12 " becomes "AB-12" and passes, while "AB--12" or "-AB" is rejected.
  if(code.Length==0)return null; if(code.Length>128||!Regex.IsMatch(code,"\\A[A-Z0-9]+(?:-[A-Z0-9]+)*\\z"))throw new ArgumentException("CANC invalid code");
  string? token=Environment.GetEnvironmentVariable("CANC_API_TOKEN");
  string configuredBase=Environment.GetEnvironmentVariable("CANC_API_BASE_URL")??"";
  // HTTP is allowed only for loopback hosts. The token must be non-blank and free of CR/LF so it
  // cannot break the header.
  if(!Uri.TryCreate(configuredBase,UriKind.Absolute,out var baseUri)||(baseUri.Scheme!="https"&&(baseUri.Scheme!="http"||(baseUri.Host!="localhost"&&baseUri.Host!="127.0.0.1"&&baseUri.Host!="[::1]"))||baseUri.UserInfo!=""||baseUri.Query!=""||baseUri.Fragment!=""||string.IsNullOrWhiteSpace(token)||token.Contains('\r')||token.Contains('\n')))throw new InvalidOperationException("CANC configuration unavailable");
  using var request=new HttpRequestMessage(HttpMethod.Get,configuredBase.TrimEnd('/')+"/enterprise/addresses/"+Uri.EscapeDataString(code));
  request.Headers.Accept.ParseAdd("application/json"); request.Headers.Authorization=new AuthenticationHeaderValue("Bearer",token);
  using var response=await client.SendAsync(request,cancellationToken);
  if(response.StatusCode!=HttpStatusCode.OK)throw new HttpRequestException("CANC lookup failed",null,response.StatusCode);
  string raw=await response.Content.ReadAsStringAsync(cancellationToken); if(raw.Length>65536)throw new HttpRequestException("CANC response too large");
  // Clone keeps the element valid after the document is disposed. A missing "data" property throws
  // KeyNotFoundException.
  using var json=JsonDocument.Parse(raw); return json.RootElement.GetProperty("data").Clone();
 }
 public void Dispose()=>client.Dispose();
}
