/*
 * Institution data plus a computed absolute logo address built from the stored relative logo path.
 */
namespace WeldaNia.Mobile.Models
{
    public class InstitucionModel
    {
        public Guid Id                  { get; set; }
        public string Nombre            { get; set; } = string.Empty;
        public string? NombreParroquia  { get; set; }
        public string? Direccion        { get; set; }
        public string? Ciudad           { get; set; }
        public string? Telefono         { get; set; }
        public string? Email            { get; set; }
        public string? LogoPath         { get; set; }
        public string? ResponsableNombre { get; set; }
        public string? ResponsableCargo  { get; set; }
        public bool Activa              { get; set; }

        /// <summary>
        /// LogoPath is appended to a fixed base address with no separator added, so a path such as
        /// "/logos/a.png" directly follows the host; a null or empty path gives an empty string.
        /// </summary>
        public string LogoFullUrl => string.IsNullOrEmpty(LogoPath)
            ? string.Empty
            : "https://api.capilla.example" + LogoPath;
    }
}
