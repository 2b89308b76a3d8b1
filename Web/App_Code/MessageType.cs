/*
 * Lists four message categories: error, info, issue and valid.
 */
using System.Web;
using System.Web.UI;

public enum MessageType { Error, Info, Issue, Valid };
