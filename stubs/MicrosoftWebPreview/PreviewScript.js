// Stand-in for the script of Microsoft.Web.Preview (ASP.NET Futures), which LantaVio's pages load:
// the Sys.Preview namespace that the preview script opens.
Type.registerNamespace('Sys.Preview');
if (typeof (Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
