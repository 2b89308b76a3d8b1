// The page's questionnaire, drawn by common.js (loaded after this script).
window.addEventListener('load', function () { showQuestionnaire(); });
