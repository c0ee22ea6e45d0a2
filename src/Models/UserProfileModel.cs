/*
 * User profile with default theme and language preferences and display helpers for its roles and
 * name.
 */
namespace WeldaNia.Mobile.Models
{
    public class UserProfileModel
    {
        public Guid Id                          { get; set; }
        public string Username                  { get; set; } = string.Empty;
        public string NombreCompleto            { get; set; }
        public string Email                     { get; set; }
        public string Telefono                  { get; set; }
        public string PreferenciaTema           { get; set; } = "Claro";
        public string PreferenciaIdioma         { get; set; } = "es-AR";
        public bool DebeCambiarPassword         { get; set; }
        public List<string> Roles               { get; set; } = new();

        /// <summary>
        /// With no roles this shows "Sin rol"; roles "A" and "B" show as "A, B".
        /// </summary>
        public string RolesFormatted            => Roles.Count > 0 ? string.Join(", ", Roles) : "Sin rol";
        /// <summary>
        /// A name that is null, empty or only whitespace falls back to Username.
        /// </summary>
        public string DisplayName               => !string.IsNullOrWhiteSpace(NombreCompleto)
            ? NombreCompleto : Username;
    }
}
