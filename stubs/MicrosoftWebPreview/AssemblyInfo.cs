// Stand-in for the Microsoft.Web.Preview assembly (ASP.NET Futures, not served here): it serves
// the PreviewScript.js that LantaVio.Common registers.
using System.Web.UI;

[assembly: WebResource("PreviewScript.js", "text/javascript")]
