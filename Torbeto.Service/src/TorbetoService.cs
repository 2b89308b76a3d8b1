/*
 * Base class for script services that write JSON directly. It supplies a shared log4net logger,
 * writes any object as JSON to the current response, and creates a new unit of work for each call,
 * which HeaderService disposes through a using block.
 */
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Services;
using log4net;

namespace Torbeto.Service
{
    [System.Web.Script.Services.ScriptService]
    [WebService(Namespace = "TORBETO")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public abstract class TorbetoService : System.Web.Services.WebService
    {
        /// <summary>
        /// GetCurrentMethod in this static initializer refers to TorbetoService itself, so derived
        /// services log under this class's name.
        /// </summary>
        protected static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected TorbetoService()
        {
        }

        protected void WriteJSON(object value)
        {
            StringBuilder builder = new StringBuilder();
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            serializer.Serialize(value, builder);
            HttpContext.Current.Response.Write(builder);
        }

        protected Torbeto.Domain.IUnitOfWork GetUnitOfWork()
        {
            return new Torbeto.Repository.MsSql.UnitOfWork();
        }
    }
}
