/*
 * Holds the signing key, issuer, audience and token lifetime in minutes for JSON Web Tokens.
 */
namespace Domain.Settings
{
    public class JWTSettings
    {
        public string Key { get; set; }
        public string Issuer { get; set; }
        public string Audience { get; set; }
        public double DurationInMinutes { get; set; }

    }
}
