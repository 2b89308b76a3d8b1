/*
 * Holds one constant namespace string used by the services.
 */
namespace Torbeto.Service
{
    public class ServiceSettings
    {
        public const string Namespace = "Torbeto";
    }

}
