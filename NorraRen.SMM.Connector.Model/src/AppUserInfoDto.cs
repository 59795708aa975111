/*
 * Describes a signed-in user; an unset ClientApplicationType reads as Luca, the enum's zero value.
 */
namespace NorraRen.SMM.Connector.Model
{
    public class AppUserInfoDto
    {
        public int Id { get; set; }

        public string? Username { get; set; }

        public string? Mail { get; set; }

        public string? Name { get; set; }

        public ClientApplicationType ClientApplicationType { get; set; }
    }
}
