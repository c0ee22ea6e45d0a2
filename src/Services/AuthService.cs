using System.Net.Http.Headers;
using System.Net.Http.Json;
using WeldaNia.Mobile.Models;

namespace WeldaNia.Mobile.Services;

/// <summary>
/// Signs in against the chapel's server and keeps the session token on the one HttpClient that
/// every service shares, so a service created with new uses the same session.
/// </summary>
public class AuthService
{
    /// <summary>
    /// The server address comes from the setting WELDANIA_API_URL.
    /// </summary>
    internal static readonly HttpClient Http = new()
    {
        BaseAddress = new Uri((Environment.GetEnvironmentVariable("WELDANIA_API_URL")
            ?? "https://api.capilla.example").TrimEnd('/') + "/")
    };

    public async Task<(bool success, string? error)> LoginAsync(string username, string password)
    {
        try
        {
            var response = await Http.PostAsJsonAsync("api/auth/login", new { username, password });
            if (!response.IsSuccessStatusCode)
                return (false, await LeerErrorAsync(response));

            var login = await response.Content.ReadFromJsonAsync<LoginResponse>();
            Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", login!.Token);
            return (true, null);
        }
        catch (Exception ex)
        {
            return (false, $"No se pudo conectar con el servidor: {ex.Message}");
        }
    }

    public void Logout()
    {
        Http.DefaultRequestHeaders.Authorization = null;
    }

    /// <summary>
    /// Reads a JSON answer; a failed call throws with the server's message.
    /// </summary>
    internal static async Task<T> GetAsync<T>(string url)
    {
        var response = await Http.GetAsync(url);
        if (!response.IsSuccessStatusCode)
            throw new HttpRequestException(await LeerErrorAsync(response));
        return (await response.Content.ReadFromJsonAsync<T>())!;
    }

    /// <summary>
    /// Sends a write (body as JSON when given) and answers the server's message on failure.
    /// </summary>
    internal static async Task<(bool, string?)> EnviarAsync(HttpMethod method, string url, object? body = null)
    {
        try
        {
            var request = new HttpRequestMessage(method, url);
            if (body != null)
                request.Content = JsonContent.Create(body, body.GetType());
            var response = await Http.SendAsync(request);
            return response.IsSuccessStatusCode ? (true, null) : (false, await LeerErrorAsync(response));
        }
        catch (Exception ex)
        {
            return (false, $"No se pudo conectar con el servidor: {ex.Message}");
        }
    }

    private static async Task<string> LeerErrorAsync(HttpResponseMessage response)
    {
        try
        {
            var error = await response.Content.ReadFromJsonAsync<ApiError>();
            if (!string.IsNullOrWhiteSpace(error?.Message))
                return error.Message;
        }
        catch
        {
            // The body is not an ApiError; the status is shown instead.
        }
        return $"Error del servidor ({(int)response.StatusCode}).";
    }
}
