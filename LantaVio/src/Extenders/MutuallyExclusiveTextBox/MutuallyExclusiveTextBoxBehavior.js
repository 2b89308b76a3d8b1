// Two text boxes of which only one may hold a value: typing into one empties the other.
Type.registerNamespace('ADDB');

ADDB.MutuallyExclusiveTextBoxBehavior = function (element) {
    ADDB.MutuallyExclusiveTextBoxBehavior.initializeBase(this, [element]);
    this._mutuallyExclusiveTextBoxID = '';
};

ADDB.MutuallyExclusiveTextBoxBehavior.prototype = {
    initialize: function () {
        ADDB.MutuallyExclusiveTextBoxBehavior.callBaseMethod(this, 'initialize');
        var behavior = this, element = this.get_element();
        this._input = function () {
            var other = $get(behavior._mutuallyExclusiveTextBoxID);
            if (other && element.value !== '') other.value = '';
        };
        $addHandler(element, 'keyup', this._input);
    },
    dispose: function () {
        $removeHandler(this.get_element(), 'keyup', this._input);
        ADDB.MutuallyExclusiveTextBoxBehavior.callBaseMethod(this, 'dispose');
    },
    get_mutuallyExclusiveTextBoxID: function () { return this._mutuallyExclusiveTextBoxID; },
    set_mutuallyExclusiveTextBoxID: function (v) { this._mutuallyExclusiveTextBoxID = v; }
};

ADDB.MutuallyExclusiveTextBoxBehavior.registerClass('ADDB.MutuallyExclusiveTextBoxBehavior', Sys.UI.Behavior);

if (typeof (Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
