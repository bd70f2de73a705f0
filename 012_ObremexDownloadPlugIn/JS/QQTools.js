// QQ web tools loaded by JSPManager (JS\QQTools.js beside the program).
// getGTK: the g_tk token qzone requests carry, computed from the skey cookie of qq.com.
function getGTK(skey) {
    var hash = 5381;
    for (var i = 0, len = skey.length; i < len; ++i) {
        hash += (hash << 5) + skey.charCodeAt(i);
    }
    return hash & 0x7fffffff;
}
