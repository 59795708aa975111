/*
 * Holds four service-name string constants, one per supported app service, so every reference uses
 * the same compile-time name.
 */
namespace NorraRen.SMM.Connector.Core
{
    public class ApplicationDefinitions
    {
        public const string ZirveAppServiceName = "AlleNixZirveAppService";

        public const string MikroKomGmsNetAppServiceName = "AlleNixMikroKomGmsNetAppService";

        public const string OrkaAppServiceName = "AlleNixOrkaAppService";

        public const string LucaAppServiceName = "AlleNixLucaAppService";

    }
}
