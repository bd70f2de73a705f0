// Menu behaviour for the markup BLL.Admin.Menu writes (getHtmlMenuChildren).

// A level-2 menu title opens or closes the block of its level-3 items.
function show_or_hide(id) {
    var el = document.getElementById(id);
    if (el) {
        el.style.display = (el.style.display == "none") ? "" : "none";
    }
}

// Called on mouse over and mouse out: switches the hover look on and off.
function level2menu_highlight(el) {
    el.className = (el.className == "level2menu") ? "level2menu_highlight" : "level2menu";
}

// Marks the clicked level-3 item as the current one.
function level3menu_click(id) {
    var items = document.getElementsByTagName("div");
    for (var i = 0; i < items.length; i++) {
        if (items[i].className == "level3menu_highlight") {
            items[i].className = "level3menu";
        }
    }
    var el = document.getElementById(id);
    if (el) {
        el.className = "level3menu_highlight";
    }
}
