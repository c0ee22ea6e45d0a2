/*
 * Holds the token from a login reply and an error message from the API.
 */
namespace WeldaNia.Mobile.Models
{
    public class LoginResponse
    {
        public string Token { get; set; } = string.Empty;
    }

    public class ApiError
    {
        public string? Message { get; set; }
    }
}
