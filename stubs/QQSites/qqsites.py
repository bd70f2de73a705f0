#!/usr/bin/env python3
"""Stand-in for the photo sites the album plug-ins of 012_ObremexDownloadPlugIn read (qzone, qun,
photo.qq.com, route.store.qq.com, the QQ sign-in, weibo, 1688). The real sites can't be had here.

It is an HTTP proxy target: point the program at it with http_proxy=http://127.0.0.1:PORT (Mono's
HttpWebRequest/WebClient honour it); requests come with absolute URIs and are dispatched by host.
Every answer is computed from one local folder:

    ROOT/<album>/<picture files>    the albums and pictures of every QQ number, group, weibo user
                                    and 1688 shop
    ROOT/<album>/question.txt       optional: line 1 question, line 2 answer (qzone priv 5 album)
    ROOT/question.txt               optional: the qzone space itself asks this question
    ROOT/accounts.txt               "number password" per line: who can sign in

Start: python3 stubs/QQSites/qqsites.py --root ALBUMS_DIR [--port 8118]
"""
import argparse
import hashlib
import json
import os
import random
import string
import sys
import zlib
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, quote, unquote, urlsplit

PICTURE_EXTS = ('.jpg', '.jpeg', '.png', '.gif', '.bmp')
ROOT = '.'
SESSIONS = {}  # signed-in QQ number -> skey


def gtk(skey):
    """The g_tk token: JS hash += (hash << 5) + charCode, with JS's 32-bit shift."""
    h = 5381
    for c in skey:
        x = h & 0xffffffff
        if x >= 0x80000000:
            x -= 0x100000000
        s = (x << 5) & 0xffffffff
        if s >= 0x80000000:
            s -= 0x100000000
        h += s + ord(c)
    return h & 0x7fffffff


def read_lines(path):
    try:
        with open(path, encoding='utf-8') as f:
            return [l.strip() for l in f.read().splitlines()]
    except OSError:
        return None


def albums():
    """[(id, name, folder, pictures, question, answer)] sorted by name."""
    result = []
    for name in sorted(os.listdir(ROOT)):
        folder = os.path.join(ROOT, name)
        if not os.path.isdir(folder):
            continue
        pics = sorted(f for f in os.listdir(folder) if f.lower().endswith(PICTURE_EXTS))
        qa = read_lines(os.path.join(folder, 'question.txt')) or []
        aid = hashlib.md5(name.encode('utf-8')).hexdigest()[:16]
        result.append((aid, name, folder, pics, qa[0] if qa else '', qa[1] if len(qa) > 1 else ''))
    return result


def album_by_id(aid):
    for i, a in enumerate(albums()):
        if a[0] == aid or str(1001 + i) == aid:
            return a
    return None


def stem(filename):
    return os.path.splitext(filename)[0]


def md5_upper(text):
    return hashlib.md5(text.encode('utf-8')).hexdigest().upper()


def logged_in(q):
    """A request naming a signed-in uin must carry the g_tk of that uin's skey."""
    uin = q.get('uin', '')
    return uin in SESSIONS and q.get('g_tk') == str(gtk(SESSIONS[uin]))


class Handler(BaseHTTPRequestHandler):
    def log_message(self, fmt, *args):
        sys.stderr.write('qqsites: ' + (fmt % args) + '\n')

    def do_GET(self):
        self.dispatch({})

    def do_POST(self):
        length = int(self.headers.get('Content-Length') or 0)
        body = self.rfile.read(length).decode('latin-1')
        form = {k: v[0] for k, v in parse_qs(body, keep_blank_values=True, encoding='latin-1').items()}
        self.dispatch(form)

    def send(self, body, ctype='text/html', charset='utf-8', status=200, headers=()):
        data = body if isinstance(body, bytes) else body.encode(charset)
        self.send_response(status)
        self.send_header('Content-Type', ctype + ('; charset=' + charset if charset else ''))
        self.send_header('Content-Length', str(len(data)))
        for k, v in headers:
            self.send_header(k, v)
        self.end_headers()
        self.wfile.write(data)

    def jsonp(self, q, obj, default_cb='_Callback'):
        cb = q.get('callback') or ((q.get('callbackFun') + '_Callback') if q.get('callbackFun') else default_cb)
        charset = 'gbk' if q.get('outCharset', '').lower() in ('gbk', 'gb2312') else 'utf-8'
        self.send(cb + '(' + json.dumps(obj, ensure_ascii=False) + ');', 'application/x-javascript', charset)

    def dispatch(self, form):
        parts = urlsplit(self.path)
        host = (parts.hostname or self.headers.get('Host', '').split(':')[0]).lower()
        path = unquote(parts.path)
        q = {k: v[0] for k, v in parse_qs(parts.query, keep_blank_values=True).items()}
        q.update(form)
        if path.startswith(('/psb/', '/large/', '/img/ibank/')):
            return self.picture(path)
        for suffix, handler in (('route.store.qq.com', self.route), ('ptlogin2.qq.com', self.login),
                                ('user.qzone.qq.com', self.qzone_home), ('base.qzone.qq.com', self.qzone_auth),
                                ('qun.qzone.qq.com', self.qun), ('u.photo.qq.com', self.qun_photo),
                                ('photo.qq.com', self.qzone_photo), ('photo.weibo.com', self.weibo_photo),
                                ('weibo.com', self.weibo_home), ('picman.1688.com', self.picman),
                                ('1688.com', self.shop)):
            if host == suffix or host.endswith('.' + suffix):
                return handler(host, path, q)
        self.send('no such site: ' + host, 'text/plain', status=404)

    # -- QQ -------------------------------------------------------------------------------------
    def route(self, host, path, q):
        self.send('<?xml version="1.0" encoding="utf-8"?><data><domain><default>xa</default></domain>'
                  '<xa><p>xaalist.photo.qq.com</p><s>xaplist.photo.qq.com</s></xa><idcno>1</idcno></data>',
                  'text/xml')

    def login(self, host, path, q):
        u, p, u1 = q.get('u', ''), q.get('p', ''), q.get('u1', '')
        accounts = dict(l.split(None, 1) for l in (read_lines(os.path.join(ROOT, 'accounts.txt')) or []) if ' ' in l)
        if not u or accounts.get(u) != p:
            return self.send("ptuiCB('3','0','','0','您输入的帐号或密码不正确，请重新输入。', '');", 'application/x-javascript')
        skey = '@' + ''.join(random.choice(string.ascii_letters + string.digits) for _ in range(9))
        SESSIONS[u] = skey
        cookies = [('Set-Cookie', 'skey=%s; Domain=qq.com; Path=/' % skey),
                   ('Set-Cookie', 'uin=o%s; Domain=qq.com; Path=/' % u.zfill(10))]
        self.send("ptuiCB('0','0','%s','0','登录成功！', '%s');" % (u1, u), 'application/x-javascript', headers=cookies)

    def qzone_home(self, host, path, q):
        qq = path.strip('/').split('/')[0]
        flag = 'answer_form' if read_lines(os.path.join(ROOT, 'question.txt')) else 'no_login'
        self.send('<html><head><meta charset="utf-8"><title>%s的空间</title></head><body>'
                  '<div id="%s">QQ空间 %s 相册</div></body></html>' % (qq, flag, qq))

    def qzone_auth(self, host, path, q):
        qa = read_lines(os.path.join(ROOT, 'question.txt')) or ['', '']
        question = q.get('question', '').encode('latin-1').decode('gbk', 'replace')
        answer = q.get('answer', '').encode('latin-1').decode('gbk', 'replace')
        ok = question == qa[0] and answer == (qa[1] if len(qa) > 1 else '')
        self.send('<html><body>%s</body></html>' % ('鉴权成功' if ok else '答案输入错误'), charset='gbk')

    def qzone_photo(self, host, path, q):
        if q.get('uin') not in (None, '', '0') and not logged_in(q):
            return self.jsonp(q, {'code': -3000, 'message': '请先登录空间'})
        if path.endswith('/fcg_list_album_v2'):
            return self.jsonp(q, {'code': 0, 'data': {'album': [
                {'id': a[0], 'name': a[1], 'total': len(a[3]), 'priv': 5 if a[4] else 1, 'question': a[4]}
                for a in albums()]}})
        a = album_by_id(q.get('albumid') or q.get('topicId', ''))
        if a is None:
            return self.jsonp(q, {'code': -4404, 'message': '相册不存在'})
        pic_url = 'http://b%d.photo.store.qq.com/psb/%s/%s'
        if path.endswith('/fcg_list_photo_v2'):
            if a[4]:
                return self.jsonp(q, {'code': -4404, 'message': '相册需要回答问题'})
            return self.jsonp(q, {'code': 0, 'data': {'pic': [
                {'name': stem(f), 'origin_url': pic_url % (i % 4 + 1, a[0], quote(stem(f)))} for i, f in enumerate(a[3])]}})
        if path.endswith('/cgi_list_photo'):
            if a[4] and q.get('answer') != md5_upper(a[5]):
                return self.jsonp(q, {'code': -4404, 'message': '答案输入错误'})
            start, num = int(q.get('pageStart') or 0), int(q.get('pageNum') or 500)
            return self.jsonp(q, {'code': 0, 'data': {'totalInAlbum': len(a[3]), 'photoList': [
                {'name': stem(f), 'url': pic_url % (i % 4 + 1, a[0], quote(stem(f)))}
                for i, f in enumerate(a[3]) if start <= i < start + num]}})
        self.send('not found', 'text/plain', status=404)

    def qun(self, host, path, q):
        if path.endswith('/get_group_member'):
            if not logged_in(q):
                return self.jsonp(q, {'code': -3000, 'message': '请先登录'})
            return self.jsonp(q, {'code': 0, 'data': {'group_name': os.path.basename(os.path.abspath(ROOT)),
                                                      'groupid': q.get('groupid', ''), 'item': []}})
        self.send('<html><head><meta charset="utf-8"><title>QQ群空间</title></head><body>群相册</body></html>')

    def qun_photo(self, host, path, q):
        if not logged_in(q):
            return self.jsonp(q, {'code': -3000, 'message': '请先登录'})
        if path.endswith('/qun_list_album_v2'):
            return self.jsonp(q, {'code': 0, 'data': {'album': [
                {'id': a[0], 'title': a[1], 'photocnt': len(a[3])} for a in albums()]}})
        a = album_by_id(q.get('albumId', ''))
        if a is None:
            return self.jsonp(q, {'code': -4404, 'message': '相册不存在'})
        start, num = int(q.get('start') or 0), int(q.get('num') or 36)
        self.jsonp(q, {'code': 0, 'data': {'photos': [
            {'name': stem(f), 'burl': 'http://b%d.photo.store.qq.com/psb/%s/%s' % (i % 4 + 1, a[0], quote(stem(f)))}
            for i, f in enumerate(a[3]) if start <= i < start + num]}})

    # -- weibo ----------------------------------------------------------------------------------
    def weibo_home(self, host, path, q):
        name = path.strip('/')
        uid = name[2:] if name.startswith('u/') and name[2:].isdigit() else str(1000000000 + zlib.crc32(name.encode('utf-8')) % 9000000000)
        self.send("<html><head><meta charset=\"utf-8\"><script>var $CONFIG = {};$CONFIG['oid']='%s';"
                  "$CONFIG['onick']='%s';</script></head><body>%s的微博</body></html>" % (uid, name, name))

    def weibo_photo(self, host, path, q):
        if path == '/albums/get_all':
            return self.jsonp(q, {'code': 0, 'data': {'total': len(albums()), 'album': [
                {'id': a[0], 'name': a[1], 'uid': q.get('uid', '')} for a in albums()]}})
        a = album_by_id(q.get('album_id', ''))
        if path != '/photos/get_all' or a is None:
            return self.send('not found', 'text/plain', status=404)
        self.jsonp(q, {'code': 0, 'data': {'total': len(a[3]), 'pic': [
            {'name': stem(f), 'origin_url': 'http://ww%d.sinaimg.cn/large/%s/%s' % (i % 4 + 1, a[0], quote(stem(f)))}
            for i, f in enumerate(a[3])]}})

    # -- 1688 -----------------------------------------------------------------------------------
    def shop(self, host, path, q):
        shop = host.split('.')[0]
        if path == '/page/albumlist.htm':
            links = ''.join('<li><a href="/page/albumdetail_%d.htm">%s</a></li>' % (1001 + i, a[1]) for i, a in enumerate(albums()))
            return self.send('<html><head><meta charset="utf-8"><title>%s 相册</title><script>var pageConfig = '
                             '{memberId:"b2b-%s"};</script></head><body><ul>%s</ul></body></html>' % (shop, shop, links))
        if path.startswith('/page/albumdetail_'):
            a = album_by_id(path[len('/page/albumdetail_'):-len('.htm')])
            n = int(q.get('imageNum') or 1)
            if a is not None and 1 <= n <= len(a[3]):
                f = a[3][n - 1]
                return self.send('<html><head><meta charset="utf-8"><title>%s</title></head><body><img id="mainImage" '
                                 'src="http://img.china.alibaba.com/img/ibank/%s/%s" alt="%s"/></body></html>'
                                 % (a[1], a[0], quote(f), stem(f)))
        self.send('not found', 'text/plain', status=404)

    def picman(self, host, path, q):
        member = q.get('memberId', '')
        found = member.startswith('b2b-') and len(member) > 4
        body = {'dataList': {'albums': [{'id': 1001 + i, 'title': a[1], 'count': len(a[3])}
                                        for i, a in enumerate(albums())] if found else []}}
        self.send((q.get('jsResponseDataName') or 'data') + '=' + json.dumps(body, ensure_ascii=False), 'application/x-javascript')

    # -- pictures -------------------------------------------------------------------------------
    def picture(self, path):
        parts = path.split('/')
        a = album_by_id(parts[-2])
        name = parts[-1]
        if a is not None:
            for f in a[3]:
                if name in (f, stem(f), stem(f) + '.jpg', f + '.jpg'):
                    with open(os.path.join(a[2], f), 'rb') as fh:
                        return self.send(fh.read(), 'image/' + os.path.splitext(f)[1][1:].lower().replace('jpg', 'jpeg'), None)
        self.send('no such picture', 'text/plain', status=404)


def main():
    global ROOT
    ap = argparse.ArgumentParser(description=__doc__.split('\n')[0])
    ap.add_argument('--root', required=True)
    ap.add_argument('--port', type=int, default=8118)
    args = ap.parse_args()
    ROOT = args.root
    server = ThreadingHTTPServer(('127.0.0.1', args.port), Handler)
    print('qqsites: serving %s on 127.0.0.1:%d' % (ROOT, server.server_address[1]), flush=True)
    server.serve_forever()


if __name__ == '__main__':
    main()
