// Themes.aspx: each colour's preview (its three boxes, prefix + R, G, B) and each font size's
// preview, redrawn when one of its boxes loses focus.
function themeBox(name) {
    return document.querySelector('input[id$="_' + name + '"]');
}

function changeColor(prefix) {
    var preview = document.getElementById(prefix + 'Preview');
    preview.style.backgroundColor = 'rgb(' + themeBox(prefix + 'R').value + ', ' + themeBox(prefix + 'G').value + ', ' + themeBox(prefix + 'B').value + ')';
}

function changeFontSize(prefix) {
    document.getElementById(prefix + 'Preview').style.fontSize = themeBox(prefix + 'FontSize').value;
}

window.addEventListener('load', function () {
    ['bg', 'dt', 'dtb', 'fc', 'cr', 'crfc'].forEach(changeColor);
    ['glb', 'hdr'].forEach(changeFontSize);
});
