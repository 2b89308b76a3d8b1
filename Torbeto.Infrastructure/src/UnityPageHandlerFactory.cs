/*
 * Creates pages through the standard ASP.NET factory, then injects dependencies from the shared
 * Locator container into each one.
 */
namespace Torbeto.Infrastructure
{
    using System.Web;
    using System.Web.UI;

    public class UnityPageHandlerFactory : PageHandlerFactory
    {
        public override IHttpHandler GetHandler(HttpContext context, string requestType, string virtualPath, string path)
        {
            IHttpHandler result = base.GetHandler(context, requestType, virtualPath, path);
            // The runtime type reaches the concrete page's members.
            Locator.Unity.BuildUp(result.GetType(), result, string.Empty);
            return result;
        }
    }
}
