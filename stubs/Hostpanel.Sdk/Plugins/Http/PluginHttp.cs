// Stands in for the host's SDK, which no registry serves.
namespace Hostpanel.Sdk.Plugins.Http;

/// <summary>
/// Sends a plug-in's requests and reads their answers within time-outs kept on the clock it was given.
/// The caller's own cancellation stays a cancellation; every other failure is a PluginHttpException.
/// </summary>
public sealed class PluginHttp(TimeProvider timeProvider)
{
    private const int ChunkBytes = 81_920;

    /// <summary>
    /// Sends the request and returns once the answer's headers are in.
    /// </summary>
    public async Task<HttpResponseMessage> SendAsync(HttpClient client, HttpRequestMessage request,
        TimeSpan headersTimeout, CancellationToken ct)
    {
        using var timeout = new CancellationTokenSource(headersTimeout, timeProvider);
        using var linked = CancellationTokenSource.CreateLinkedTokenSource(ct, timeout.Token);
        try
        {
            return await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, linked.Token);
        }
        catch (OperationCanceledException exception) when (!ct.IsCancellationRequested)
        {
            throw new PluginHttpException(PluginHttpFault.Timeout, exception);
        }
        catch (HttpRequestException exception)
        {
            throw new PluginHttpException(PluginHttpFault.Transport, exception);
        }
    }

    /// <summary>
    /// Reads the whole body, refusing one of more than maxBytes.
    /// </summary>
    public async Task<byte[]> ReadBoundedAsync(HttpResponseMessage response, int maxBytes, TimeSpan bodyTimeout,
        CancellationToken ct)
    {
        if (response.Content.Headers.ContentLength > maxBytes)
        {
            throw new PluginHttpException(PluginHttpFault.ResponseTooLarge);
        }

        using var timeout = new CancellationTokenSource(bodyTimeout, timeProvider);
        using var linked = CancellationTokenSource.CreateLinkedTokenSource(ct, timeout.Token);
        try
        {
            await using var body = await response.Content.ReadAsStreamAsync(linked.Token);
            using var read = new MemoryStream();
            var chunk = new byte[ChunkBytes];
            int count;
            while ((count = await body.ReadAsync(chunk, linked.Token)) > 0)
            {
                if (read.Length + count > maxBytes)
                {
                    throw new PluginHttpException(PluginHttpFault.ResponseTooLarge);
                }

                read.Write(chunk, 0, count);
            }

            return read.ToArray();
        }
        catch (OperationCanceledException exception) when (!ct.IsCancellationRequested)
        {
            throw new PluginHttpException(PluginHttpFault.Timeout, exception);
        }
        catch (Exception exception) when (exception is HttpRequestException or IOException)
        {
            throw new PluginHttpException(PluginHttpFault.Transport, exception);
        }
    }

    /// <summary>
    /// Refuses an answer whose final request, after any redirect, did not go to the panel's scheme, host
    /// and port.
    /// </summary>
    public static void EnsureFinalHost(HttpResponseMessage response, Uri baseAddress)
    {
        var final = response.RequestMessage?.RequestUri;
        if (final is null || Uri.Compare(final, baseAddress, UriComponents.SchemeAndServer, UriFormat.Unescaped,
                StringComparison.OrdinalIgnoreCase) != 0)
        {
            throw new PluginHttpException(PluginHttpFault.FinalHostMismatch);
        }
    }
}
