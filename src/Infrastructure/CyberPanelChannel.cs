namespace Renrelia.Hostpanel.Plugins.CyberPanel.Infrastructure;

using System.Net;
using System.Text;
using System.Text.Json;
using Configuration;
using Domain.Exceptions;
using Dtos;
using global::Hostpanel.Sdk.Plugins.Enums;
using global::Hostpanel.Sdk.Plugins.Http;
using Microsoft.Extensions.Logging;

/// <summary>
///     Talks to one CyberPanel. Each command is a JSON POST to the panel's <c>api</c> folder with the
///     command joined on. The sign-in is the panel's own pair of user and password form fields in the body,
///     not a header. It returns a reply or a <see cref="CyberPanelApiException" /> saying which way that
///     went wrong, and never logs the username or password.
/// </summary>
internal sealed class CyberPanelChannel : IDisposable
{
  /// <summary>How long the common side may take to send a request and for CyberPanel to return its response headers.</summary>
  public static readonly TimeSpan HeadersTimeout = TimeSpan.FromSeconds(60);

  /// <summary>How long to read one complete response body after its response headers arrive.</summary>
  public static readonly TimeSpan BodyTimeout = TimeSpan.FromSeconds(60);

  /// <summary>The most of one answer that is read, counted in bytes.</summary>
  public const int MaxResponseBytes = 16 * 1_024 * 1_024;

  private const string JsonMediaType = "application/json";
  private readonly HttpClient _http;
  private readonly CyberPanelEndpoint _endpoint;
  private readonly PluginHttp _pluginHttp;
  private readonly ILogger _logger;

  public CyberPanelChannel(
    HttpClient http,
    CyberPanelEndpoint endpoint,
    PluginHttp pluginHttp,
    ILogger logger)
  {
    _http = http;
    _endpoint = endpoint;
    _pluginHttp = pluginHttp;
    _logger = logger;
  }

  /// <summary>Disposes the HTTP client this channel was given.</summary>
  public void Dispose() =>
    _http.Dispose();

  /// <summary>
  ///     Sends one command and returns its reply: the status it gave and what is readable from its body.
  /// </summary>
  public async Task<CyberPanelReplyWire> SendAsync(CyberPanelCall call, CancellationToken ct)
  {
    using HttpRequestMessage message = BuildRequest(call);
    // Left null until a response arrives, so a fault raised before any headers, such as a
    // transport failure or a header timeout, is reported with no status. A fault after that point,
    // such as an oversized body or a body timeout, keeps the status.
    int? status = null;
    try
    {
      using HttpResponseMessage response = await _pluginHttp.SendAsync(
          _http,
          message,
          HeadersTimeout,
          ct
        );
      status = (int)response.StatusCode;
      // The final host is checked before the status is judged or any body is read, so an answer
      // from another host is never read as the panel's own.
      PluginHttp.EnsureFinalHost(response, _endpoint.BaseAddress);
      // Only 401, 403 and 5xx stop here. Any other status, 4xx included, goes on to have its body
      // read and is returned with that status.
      ThrowForStatus(call, response.StatusCode);
      var bytes = await _pluginHttp.ReadBoundedAsync(response, MaxResponseBytes, BodyTimeout, ct);
      // Invalid UTF-8 bytes become replacement characters rather than throwing, so a bad encoding
      // surfaces later as malformed JSON.
      string body = Encoding.UTF8.GetString(bytes);
      return CyberPanelReplyReader.Read(call.Command, status.Value, body);
    }
    catch (PluginHttpException exception)
    {
      // Only plugin HTTP faults are mapped here. A CyberPanelApiException from the status check or
      // the reader passes through unchanged.
      throw Failure(call.Command, status, exception.Fault);
    }
  }

  private void ThrowForStatus(CyberPanelCall call, HttpStatusCode statusCode)
  {
    int status = (int)statusCode;
    if (statusCode == HttpStatusCode.Unauthorized)
    {
      _logger.LogWarning("CyberPanel {Command} was not allowed (HTTP {Status}).", call.Command, status);
      throw CyberPanelApiException.CredentialsRejected(call.Command, status);
    }

    if (statusCode == HttpStatusCode.Forbidden)
    {
      _logger.LogWarning("CyberPanel {Command} was forbidden (HTTP {Status}).", call.Command, status);
      throw new CyberPanelApiException(
        call.Command,
        Domain.Enums.CyberPanelFailureKind.AccessDenied,
        status,
        "something in front of the panel refused the request"
      );
    }

    if (status >= 500)
      throw new CyberPanelApiException(
        call.Command,
        Domain.Enums.CyberPanelFailureKind.UnexpectedStatus,
        status,
        "unexpected status"
      );
  }

  /// <summary>The command path, then the sign-in fields and the command's arguments as one ordinal JSON object.</summary>
  private HttpRequestMessage BuildRequest(CyberPanelCall call)
  {
    var form = new Dictionary<string, string>(StringComparer.Ordinal);
    // Sign-in fields go in first and arguments after, and the indexer overwrites. An argument with
    // the same name as the user or password field therefore replaces the sign-in value that is
    // sent.
    foreach (var (key, value) in _endpoint
               .Credentials(call.UserField, call.PasswordField)
               .Concat(call.Arguments))
      form[key] = value;

    // The command path replaces any path on the base address, so every call lands under api at the
    // root.
    return new HttpRequestMessage(HttpMethod.Post, _endpoint.CommandUri(call.Command))
    {
      Content = new StringContent(
        JsonSerializer.Serialize(form),
        Encoding.UTF8,
        JsonMediaType
      ),
      Headers = { Accept = { new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue(JsonMediaType) } },
    };
  }

  private CyberPanelApiException Failure(
    string command,
    int? status,
    PluginHttpFault fault)
  {
    // Only the command and fault kind are logged, never the request body that holds the sign-in
    // pair.
    _logger.LogWarning("CyberPanel {Command} could not get a usable answer ({Fault}).", command, fault);
    // The default arm throws, so a new PluginHttpFault member needs its own arm here.
    return fault switch
    {
      PluginHttpFault.ResponseTooLarge => new CyberPanelApiException(
        command,
        Domain.Enums.CyberPanelFailureKind.ResponseTooLarge,
        status,
        "the answer is too large"
      ),
      PluginHttpFault.FinalHostMismatch => new CyberPanelApiException(
        command,
        Domain.Enums.CyberPanelFailureKind.UnexpectedHost,
        status,
        "the answer did not come from the panel's address"
      ),
      PluginHttpFault.Transport => new CyberPanelApiException(
        command,
        Domain.Enums.CyberPanelFailureKind.TransportFailed,
        status,
        "the connection to the panel failed"
      ),
      PluginHttpFault.Timeout => new CyberPanelApiException(
        command,
        Domain.Enums.CyberPanelFailureKind.TimedOut,
        status,
        "the panel did not answer in time"
      ),
      _ => throw new ArgumentOutOfRangeException(nameof(fault), fault, "Unknown plugin HTTP fault."),
    };
  }
}
