/*
 * Holds four public string constants naming services, so other code can refer to each service by
 * one shared literal.
 */
namespace NorraRen.SMM.Connector.Core;

public class ApplicationDefinitions
{
    public const string ZirveAppServiceName = "AlleNixZirveAppService";
    public const string MikroKomGmsNetAppServiceName = "AlleNixMikroKomGmsNetAppService";
    public const string OrkaAppServiceName = "AlleNixOrkaAppService";
    public const string LucaAppServiceName = "AlleNixLucaAppService";
}
