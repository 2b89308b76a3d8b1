// Shared client helpers of the working papers.
Type.registerNamespace('ADDB');

ADDB.Common = {
    config: function () { return window.__TorbetoConfig || {}; },
    // The element of a server control, named as the page's master names it.
    get: function (id) { return $get(id) || $get(ADDB.Common.config().namingPrefix + id); },
    showError: function (error) { alert(error && error.get_message ? error.get_message() : error); }
};

if (typeof (Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
