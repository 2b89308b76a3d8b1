// Formats what is typed into a text box, through Format.FormatValue, when it loses focus.
Type.registerNamespace('ADDB');

ADDB.FormatBehavior = function (element) {
    ADDB.FormatBehavior.initializeBase(this, [element]);
    this._formatExpression = '{0}';
    this._formatType = 0;
    this._maxLength = 0;
};

ADDB.FormatBehavior.prototype = {
    initialize: function () {
        ADDB.FormatBehavior.callBaseMethod(this, 'initialize');
        var behavior = this, element = this.get_element();
        if (this._maxLength > 0) element.maxLength = this._maxLength;
        this._blur = function () {
            if (element.value === '') return;
            Format.FormatValue(behavior._formatType, behavior._formatExpression, element.value,
                function (text) { element.value = text; }, function () { });
        };
        $addHandler(element, 'blur', this._blur);
    },
    dispose: function () {
        $removeHandler(this.get_element(), 'blur', this._blur);
        ADDB.FormatBehavior.callBaseMethod(this, 'dispose');
    },
    get_formatExpression: function () { return this._formatExpression; },
    set_formatExpression: function (v) { this._formatExpression = v; },
    get_formatType: function () { return this._formatType; },
    set_formatType: function (v) { this._formatType = v; },
    get_maxLength: function () { return this._maxLength; },
    set_maxLength: function (v) { this._maxLength = v; }
};

ADDB.FormatBehavior.registerClass('ADDB.FormatBehavior', Sys.UI.Behavior);

if (typeof (Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
