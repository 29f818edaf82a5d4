#!/usr/bin/python3
# Stand-in server for the outside hosts of the program (Alike.exe). Nothing here is the real
# service and nothing here ever contacts another machine: every answer is made on 127.0.0.1
# from the data files in stubs/data/ and from the request.
#
#  - HTTP proxy (STUB_PORT, default 18888): the program's http_proxy. Plain requests come in
#    proxy form (GET http://host/path); HTTPS comes as CONNECT host:443, is answered 200 and
#    TLS is ended here with a certificate for the host signed by the stand-in CA (stubs/.ca/).
#    Each host has a handler; an unknown host gets 502. It never forwards anywhere.
#  - Chat helper API (WX_PORT, default 18889): stand-in of the WeChat PC client + helper.
#  - FTP (FTP_PORT, default 2121): stand-in of the order upload server.
# See stubs/README.md.
import hashlib
import html
import json
import logging
import os
import re
import socketserver
import ssl
import subprocess
import sys
import threading
import time
import traceback
from datetime import date, datetime, timedelta
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qsl, quote, urlsplit

HERE = os.path.dirname(os.path.abspath(__file__))
DATA = os.path.join(HERE, 'data')
RUN = os.path.join(HERE, '.run')
CA_DIR = os.path.join(HERE, '.ca')
SRC = os.path.join(os.path.dirname(HERE), 'src')

STUB_PORT = int(os.environ.get('STUB_PORT', '18888'))
WX_PORT = int(os.environ.get('WX_PORT', '18889'))
FTP_PORT = int(os.environ.get('FTP_PORT', '2121'))

log = logging.getLogger('stub')

# in-memory state set by the control endpoints (http://stub.control/...)
STATE_LOCK = threading.Lock()
OVERRIDES = {}          # key -> value (e.g. version, log)
FAIL = set()            # short URL platforms that must fail (t.cn, rrd.me, ...)
SHORT = {}              # (platform, code) -> long URL
GOODS_PAGES = {}        # account -> [goods dict, newest first]
ORDER_TABLES = {}       # wxid -> posted order record JSON


def json_bytes(obj, compact=True):
    return json.dumps(obj, ensure_ascii=False, separators=(',', ':') if compact else None).encode('utf-8')


def load_json(name):
    with open(os.path.join(DATA, name), encoding='utf-8') as f:
        return json.load(f)


# ---------------------------------------------------------------- request object

class Req(object):
    """One decoded request as the handlers see it."""

    def __init__(self, method, scheme, host, port, target, headers, body):
        self.method = method
        self.scheme = scheme
        self.host = host
        self.port = port
        parts = urlsplit(target)
        self.path = parts.path or '/'
        self.raw_query = parts.query
        self.url = '%s://%s%s%s' % (scheme, host if port in (80, 443) else '%s:%d' % (host, port),
                                    self.path, '?' + parts.query if parts.query else '')
        self.query = first_values(parts.query)
        self.headers = headers
        self.body = body
        ctype = headers.get('Content-Type', '') or ''
        self.form = {}
        if body and 'json' not in ctype and not body.lstrip().startswith(b'{'):
            self.form = first_values(body.decode('utf-8', 'replace'))
        self.cookies = {}
        for part in (headers.get('Cookie', '') or '').split(';'):
            if '=' in part:
                k, v = part.split('=', 1)
                self.cookies[k.strip()] = v.strip()

    def text(self):
        return self.body.decode('utf-8', 'replace')

    def json(self):
        try:
            return json.loads(self.text())
        except ValueError:
            return None


def first_values(qs):
    out = {}
    for k, v in parse_qsl(qs, keep_blank_values=True, encoding='utf-8', errors='replace'):
        out.setdefault(k, v)
    return out


def param_url(req, name='url'):
    """The long URL, given encoded as a query parameter."""
    return req.query.get(name, '')


def text_reply(status, text, ctype='text/plain; charset=utf-8'):
    return status, ctype, text, None


def json_reply(obj, status=200):
    return status, 'application/json; charset=utf-8', json_bytes(obj), None


# ---------------------------------------------------------------- software.example

def def_version():
    try:
        with open(os.path.join(SRC, 'MyDefaultData.cs'), encoding='utf-8-sig') as f:
            m = re.search(r'Def_Version\s*=\s*"([^"]*)"', f.read())
            return m.group(1) if m else ''
    except OSError:
        return ''


def h_software(req):
    """version.txt, log.txt and the program file; any file in data/software/ by its name."""
    name = os.path.basename(req.path)
    folder = os.path.join(DATA, 'software')
    with STATE_LOCK:
        over = OVERRIDES.get(name[:-4]) if name in ('version.txt', 'log.txt') else None
    if over is not None:
        return text_reply(200, over)
    fpath = os.path.join(folder, name)
    if name and os.path.isfile(fpath):
        with open(fpath, 'rb') as f:
            data = f.read()
    elif name == 'version.txt':
        data = def_version().encode('utf-8')
    elif name.lower().endswith('.exe'):
        with open(os.path.join(folder, 'placeholder.txt'), 'rb') as f:
            data = f.read()
    else:
        return text_reply(404, 'not found: ' + req.path)
    ctype = 'text/plain; charset=utf-8' if name.endswith('.txt') else 'application/octet-stream'
    return 200, ctype, data, None


# ---------------------------------------------------------------- seller's server (licence)

def h_licence(req):
    path = req.path.strip('/').lower()
    if path == 'query/getservertime':
        return json_reply({'code': 1, 'result': datetime.now().strftime('%Y-%m-%d %H:%M:%S'), 'msg': 'success'})
    if path == 'oem/query/softname':
        oem = load_json('licence.json').get('oem', {}).get(req.query.get('oemId', ''))
        if not oem:
            return json_reply({'code': 0, 'msg': 'oem不存在', 'result': None})
        return json_reply({'code': 1, 'msg': 'success',
                           'result': {'oemId': req.query.get('oemId'), 'softName': oem.get('softName'),
                                      'remark1': oem.get('remark1'), 'remark2': None}})
    if path == 'query/count':
        return json_reply({'code': 1, 'msg': 'success', 'data': lord_counts(req.query.get('headAccount', ''))})
    # everything else (the licence login and any other account call) is refused
    return json_reply({'code': 0, 'msg': '账号或密码错误', 'result': None})


def lord_counts(head):
    today = date.today()
    this_month = today.strftime('%Y-%m')
    last_month = (today.replace(day=1) - timedelta(days=1)).strftime('%Y-%m')
    sums = {'y': 0.0, 't': 0.0, 'l': 0.0}
    for rec in load_json('licence.json').get('lord_commission', []):
        if rec.get('headAccount') not in ('*', head):
            continue
        day = today - timedelta(days=int(rec.get('daysAgo', 0)))
        amount = float(rec.get('amount', 0))
        if day == today - timedelta(days=1):
            sums['y'] += amount
        if day.strftime('%Y-%m') == this_month:
            sums['t'] += amount
        elif day.strftime('%Y-%m') == last_month:
            sums['l'] += amount
    return {'headAccount': head, 'yesterdaySeparate': '%.2f' % sums['y'],
            'lastMonthSeparate': '%.2f' % sums['l'], 'thisMonthSeparate': '%.2f' % sums['t']}


# ---------------------------------------------------------------- short URL platforms

# API host -> platform name (as in the program's short URL setting)
SHORT_API = {'api.t.sina.com.cn': 't.cn', 'api.rrd.me': 'rrd.me', 'api.c7.gg': 'c7.gg',
             'api.kks.me': 'kks.me', 'api.uee.me': 'uee.me', 'api.u6.gg': 'u6.gg', 'suo.im': 'suo.im'}
ALPHABET = '0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ'


def shorten(platform, long_url):
    """Really shortens: remembers code -> long URL and returns http://platform/code."""
    n = int(hashlib.sha1((platform + '\n' + long_url).encode('utf-8')).hexdigest(), 16)
    code = ''
    for _ in range(7):
        n, r = divmod(n, 62)
        code += ALPHABET[r]
    with STATE_LOCK:
        SHORT[(platform, code)] = long_url
    return 'http://%s/%s' % (platform, code)


def h_short_api(req):
    platform = SHORT_API[req.host]
    if platform == 'suo.im' and not req.path.startswith('/api.php'):
        return h_short_code(req)
    long_url = param_url(req, 'url_long' if platform == 't.cn' else 'url')
    with STATE_LOCK:
        failing = platform in FAIL
    ok = bool(re.match(r'https?://\S+$', long_url)) and not failing
    why = 'service unavailable' if failing else 'url is not valid'
    if platform == 't.cn':
        if not ok:
            return json_reply({'request': req.path, 'error_code': 21506 if failing else 10014, 'error': why})
        return json_reply([{'url_short': shorten(platform, long_url), 'url_long': long_url, 'type': 0}])
    if platform == 'suo.im':
        return text_reply(200, shorten(platform, long_url) if ok else 'error: ' + why)
    if not ok:
        return json_reply({'error': 1, 'msg': why})
    body = json.dumps({'error': 0, 'url': shorten(platform, long_url)}, separators=(',', ':'))
    return 200, 'application/json; charset=utf-8', body.replace('/', '\\/'), None


def h_short_code(req):
    code = req.path.strip('/')
    with STATE_LOCK:
        target = SHORT.get((req.host, code))
    if not target:
        return text_reply(404, 'short link not found: ' + req.url)
    return 302, 'text/html; charset=utf-8', '<a href="%s">%s</a>' % (html.escape(target), html.escape(target)), \
        {'Location': target}


# ---------------------------------------------------------------- wx.goodspage.example

GOODS_KEYS = ('account', 'goodsid', 'tkl', 'remarks', 'imgurl', 'title')


def h_goodspage(req):
    path = req.path.lower()
    if path == '/getdata.ashx' and req.method == 'POST':
        goods = dict((k, req.form.get(k, '')) for k in GOODS_KEYS)
        if not goods['account'] or not goods['goodsid']:
            return text_reply(200, '0002')
        goods['time'] = datetime.now().strftime('%Y-%m-%d %H:%M:%S')
        with STATE_LOCK:
            GOODS_PAGES.setdefault(goods['account'], []).insert(0, goods)
            del GOODS_PAGES[goods['account']][20:]
        return text_reply(200, '0001')
    if path == '/getjsonstr.ashx' and req.method == 'POST':
        data = req.json()
        if not isinstance(data, dict) or not data.get('wxid'):
            return text_reply(200, '0002')
        with STATE_LOCK:
            ORDER_TABLES[data['wxid']] = data
        return text_reply(200, '0001')
    if path == '/goods_test.html':
        with STATE_LOCK:
            goods = list(GOODS_PAGES.get(req.query.get('account', ''), []))
        if not goods:
            return text_reply(404, page('商品', '<p>没有商品</p>'), 'text/html; charset=utf-8')
        items = ''.join('<div class="goods"><img src="%s"><h3>%s</h3><p>%s</p><p>淘口令：<b>%s</b></p>'
                        '<p>商品ID：%s</p></div>' % tuple(html.escape(g[k]) for k in
                                                      ('imgurl', 'title', 'remarks', 'tkl', 'goodsid'))
                        for g in goods)
        return text_reply(200, page(goods[0]['title'], items), 'text/html; charset=utf-8')
    if path == '/table.html':
        with STATE_LOCK:
            data = ORDER_TABLES.get(req.query.get('wxid', ''))
        if not data:
            return text_reply(404, page('订单记录', '<p>没有记录</p>'), 'text/html; charset=utf-8')
        head = ['序号', '下单时间', '商品', '付款金额', '数量', data.get('score_name') or '返利', '状态']
        rows = ''.join('<tr>%s</tr>' % ''.join('<td>%s</td>' % html.escape(str(c)) for c in row)
                       for row in data.get('content') or [])
        body = '<h3>%s 的订单记录</h3><table border="1"><tr>%s</tr>%s</table>' % (
            html.escape(str(data.get('nick_name', ''))), ''.join('<th>%s</th>' % h for h in head), rows)
        return text_reply(200, page('订单记录', body), 'text/html; charset=utf-8')
    return text_reply(404, 'not found: ' + req.path)


def page(title, body):
    return ('<!DOCTYPE html><html><head><meta charset="utf-8"><title>%s</title></head><body>%s</body></html>'
            % (html.escape(title), body))


# ---------------------------------------------------------------- Tuling robot

def h_tuling(req):
    data = req.json() if req.method == 'POST' else None
    try:
        text = data['perception']['inputText']['text'].strip()
    except (TypeError, KeyError, AttributeError):
        text = ''
    if req.path.rstrip('/') != '/openapi/api/v2' or not text:
        return json_reply({'intent': {'code': 4000},
                           'results': [{'groupType': 0, 'resultType': 'text', 'values': {'text': '请求参数格式错误'}}]})
    results = [{'groupType': 1, 'resultType': 'text', 'values': {'text': '你说的是：' + text}}]
    if '网址' in text:
        results.append({'groupType': 1, 'resultType': 'url',
                        'values': {'url': 'http://www.tuling123.com/search?q=' + quote(text)}})
    return json_reply({'intent': {'code': 10004}, 'results': results})


# ---------------------------------------------------------------- control

def h_control(req):
    path = req.path.rstrip('/') or '/'
    key = req.query.get('key', req.form.get('key', ''))
    value = req.query.get('value', req.form.get('value', ''))
    with STATE_LOCK:
        if path == '/set' and key == 'fail':
            FAIL.clear()
            FAIL.update(v.strip() for v in value.split(',') if v.strip())
        elif path == '/set' and key:
            OVERRIDES[key] = value
        elif path == '/unset' and key:
            OVERRIDES.pop(key, None)
            if key == 'fail':
                FAIL.clear()
        elif path == '/reset':
            OVERRIDES.clear()
            FAIL.clear()
            SHORT.clear()
            GOODS_PAGES.clear()
            ORDER_TABLES.clear()
        elif path != '/get':
            return text_reply(404, 'control endpoints: /set?key=K&value=V, /unset?key=K, /get, /reset')
        state = {'overrides': dict(OVERRIDES), 'fail': sorted(FAIL), 'short_links': len(SHORT)}
    if path == '/reset' and hasattr(AFFILIATE, 'reset'):
        AFFILIATE.reset()
    return json_reply(state)


# ---------------------------------------------------------------- dispatch

HOSTS = {
    'software.example': h_software,
    '203.0.113.10:18080': h_licence,
    'wx.goodspage.example': h_goodspage,
    'openapi.tuling123.com': h_tuling,
    'stub.control': h_control,
}
for _h in SHORT_API:
    HOSTS[_h] = h_short_api
for _p in ('t.cn', 'rrd.me', 'c7.gg', 'kks.me', 'uee.me', 'u6.gg'):
    HOSTS[_p] = h_short_code

try:
    import affiliate as AFFILIATE  # stubs/affiliate.py, written separately
    if hasattr(AFFILIATE, 'setup'):
        AFFILIATE.setup({'overrides': OVERRIDES, 'lock': STATE_LOCK, 'data_dir': DATA, 'shorten': shorten})
    HOSTS.update(getattr(AFFILIATE, 'HOSTS', {}))
except ImportError as _e:
    if getattr(_e, 'name', None) != 'affiliate':
        logging.getLogger('stub').error('affiliate module failed to load:\n%s', traceback.format_exc())
    AFFILIATE = None
except Exception:
    logging.getLogger('stub').error('affiliate module failed to load:\n%s', traceback.format_exc())
    AFFILIATE = None


def find_handler(host, port):
    return HOSTS.get('%s:%d' % (host, port)) or HOSTS.get(host)


# ---------------------------------------------------------------- TLS certificates

CERT_LOCK = threading.Lock()
CONTEXTS = {}


def openssl(*args):
    subprocess.run(('openssl',) + args, check=True, stdout=subprocess.DEVNULL, stderr=subprocess.PIPE)


def tls_context(host):
    """SSL context with a certificate for host signed by the stand-in CA (made on first use)."""
    with CERT_LOCK:
        if host in CONTEXTS:
            return CONTEXTS[host]
        ca_crt, ca_key = os.path.join(CA_DIR, 'ca.crt'), os.path.join(CA_DIR, 'ca.key')
        hosts_dir = os.path.join(CA_DIR, 'hosts')
        os.makedirs(hosts_dir, exist_ok=True)
        key = os.path.join(hosts_dir, 'leaf.key')
        crt = os.path.join(hosts_dir, re.sub(r'[^A-Za-z0-9.-]', '_', host) + '.crt')
        if not os.path.isfile(key):
            openssl('genrsa', '-out', key, '2048')
        if not os.path.isfile(crt) or os.path.getmtime(crt) < os.path.getmtime(ca_crt):
            is_ip = re.match(r'^[0-9.]+$', host) or ':' in host
            ext = os.path.join(hosts_dir, 'ext.tmp')
            with open(ext, 'w') as f:
                f.write('basicConstraints=CA:FALSE\nkeyUsage=digitalSignature,keyEncipherment\n'
                        'extendedKeyUsage=serverAuth\nsubjectAltName=%s:%s\n'
                        'authorityKeyIdentifier=keyid\n' % ('IP' if is_ip else 'DNS', host))
            csr = os.path.join(hosts_dir, 'csr.tmp')
            openssl('req', '-new', '-key', key, '-subj', '/CN=' + host, '-out', csr)
            openssl('x509', '-req', '-in', csr, '-CA', ca_crt, '-CAkey', ca_key, '-set_serial',
                    str(int.from_bytes(os.urandom(8), 'big')), '-days', '825', '-sha256',
                    '-extfile', ext, '-out', crt)
            os.remove(csr)
            os.remove(ext)
        ctx = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
        ctx.load_cert_chain(crt, key)
        CONTEXTS[host] = ctx
        return ctx


# ---------------------------------------------------------------- HTTP proxy

class ProxyHandler(BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'
    server_version = 'stub'
    timeout = 120
    tunnel = None  # (host, port) inside a CONNECT tunnel

    def log_message(self, fmt, *args):
        log.info('%s %s', self.tunnel[0] if self.tunnel else '-', fmt % args)

    def do_CONNECT(self):
        host, _, port = self.path.rpartition(':')
        host = host.strip('[]').lower()
        try:
            ctx = tls_context(host)
        except Exception as e:  # no CA yet, openssl failed...
            log.error('certificate for %s: %s', host, e)
            self.send_error(502, 'stub: no certificate for ' + host)
            return
        self.send_response(200, 'Connection Established')
        self.end_headers()
        try:
            tls = ctx.wrap_socket(self.connection, server_side=True)
        except (ssl.SSLError, OSError) as e:
            log.warning('TLS handshake for %s failed: %s', host, e)
            self.close_connection = True
            return
        self.connection = tls
        self.rfile = tls.makefile('rb', self.rbufsize)
        self.wfile = socketserver._SocketWriter(tls)
        self.tunnel = (host, int(port or 443))
        self.close_connection = False

    def handle_any(self):
        if self.tunnel:
            scheme, (host, port) = 'https', self.tunnel
            target = self.path
        elif re.match(r'^https?://', self.path, re.I):
            parts = urlsplit(self.path)
            scheme, host = parts.scheme.lower(), (parts.hostname or '').lower()
            port = parts.port or (443 if scheme == 'https' else 80)
            target = (parts.path or '/') + ('?' + parts.query if parts.query else '')
        else:
            # a direct (non-proxy) request to this port goes to the control endpoints
            scheme, host, port, target = 'http', 'stub.control', 80, self.path
        body = self.read_body()
        handler = find_handler(host, port)
        if handler is None:
            return self.reply(502, 'text/plain; charset=utf-8',
                              ('stub: no stand-in for host %s:%d (nothing is forwarded)\n' % (host, port)).encode())
        req = Req(self.command, scheme, host, port, target, self.headers, body)
        try:
            status, ctype, data, extra = handler(req)
        except Exception:
            log.error('handler for %s failed:\n%s', req.url, traceback.format_exc())
            status, ctype, data, extra = 500, 'text/plain; charset=utf-8', 'stub handler error', None
        if isinstance(data, str):
            data = data.encode('utf-8')
        self.reply(status, ctype, data or b'', extra)

    do_GET = do_POST = do_PUT = do_DELETE = do_HEAD = do_OPTIONS = handle_any

    def finish(self):
        BaseHTTPRequestHandler.finish(self)
        if self.tunnel:
            try:
                self.connection.close()
            except OSError:
                pass

    def read_body(self):
        if 'chunked' in (self.headers.get('Transfer-Encoding') or '').lower():
            out = b''
            while True:
                size = int(self.rfile.readline().split(b';')[0].strip() or b'0', 16)
                if size == 0:
                    while self.rfile.readline() not in (b'\r\n', b'\n', b''):
                        pass
                    return out
                out += self.rfile.read(size)
                self.rfile.readline()
        length = int(self.headers.get('Content-Length') or 0)
        return self.rfile.read(length) if length > 0 else b''

    def reply(self, status, ctype, data, extra=None):
        self.send_response(status)
        self.send_header('Content-Type', ctype)
        self.send_header('Content-Length', str(len(data)))
        for k, v in (extra or {}).items():
            self.send_header(k, v)
        self.end_headers()
        if self.command != 'HEAD':
            self.wfile.write(data)


# ---------------------------------------------------------------- chat helper stand-in

class WxState(object):
    def __init__(self):
        self.cond = threading.Condition()
        self.sent_n = 0
        self.load()

    def load(self):
        with self.cond:
            data = load_json('wx.json')
            self.own = data['own']
            self.friends = data['friends']
            self.rooms = data['rooms']
            self.queue = []
            self.sent = []

    def room(self, room_id):
        return next((r for r in self.rooms if r['roomID'] == room_id), None)

    def add_member(self, room_id, name):
        room = self.room(room_id)
        if room is not None and name and not any(m['name'] == name for m in room['members']):
            friend = next((f for f in self.friends if f['name'] == name), None)
            wxid = friend['wxid'] if friend else 'wxid_' + hashlib.md5(name.encode('utf-8')).hexdigest()[:12]
            room['members'].append({'id': wxid, 'name': name})

    def post(self, msg):
        """Queue a message for the robot; system messages change rooms and friends first."""
        with self.cond:
            src, room = msg['src'], msg['roomchat']
            if msg['type'] == 10000:
                m = re.match(r'^"(.*?)"邀请"(.*?)"加入了群聊', src) or re.match(r'^你邀请"(.*?)"加入了群聊', src)
                if m:
                    self.add_member(room, m.groups()[-1])
                m = re.match(r'^你已添加了(.*?)，现在可以开始聊天了。$', src)
                if m and not any(f['wxid'] == msg['sender'] for f in self.friends):
                    self.friends.append({'wxid': msg['sender'], 'wxid2': '', 'name': m.group(1), 'headurl': ''})
            self.queue.append(msg)
            self.cond.notify_all()

    def poll(self, wait):
        with self.cond:
            end = time.time() + wait
            while not self.queue and time.time() < end:
                self.cond.wait(end - time.time())
            msgs, self.queue = self.queue, []
            return msgs

    def record(self, entry):
        with self.cond:
            self.sent_n += 1
            entry = dict(n=self.sent_n, time=datetime.now().strftime('%Y-%m-%d %H:%M:%S'), **entry)
            self.sent.append(entry)
            return entry['n']


WX = None


class WxHandler(BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'
    server_version = 'stub-wx'
    timeout = 120

    def log_message(self, fmt, *args):
        log.info('wx %s', fmt % args)

    def do_GET(self):
        self.route()

    def do_POST(self):
        self.route()

    def route(self):
        parts = urlsplit(self.path)
        path, q = parts.path.rstrip('/'), first_values(parts.query)
        length = int(self.headers.get('Content-Length') or 0)
        raw = self.rfile.read(length) if length > 0 else b''
        try:
            body = json.loads(raw.decode('utf-8')) if raw.strip().startswith(b'{') else first_values(raw.decode('utf-8'))
        except ValueError:
            return self.reply({'ok': False, 'error': 'bad JSON'}, 400)
        fn = getattr(self, 'api_' + path.strip('/'), None)
        if fn is None:
            return self.reply({'ok': False, 'error': 'unknown endpoint ' + path}, 404)
        try:
            self.reply(fn(q, body))
        except (KeyError, ValueError, TypeError) as e:
            self.reply({'ok': False, 'error': 'bad request: %r' % (e,)}, 400)

    def reply(self, obj, status=200):
        data = json_bytes(obj)
        self.send_response(status)
        self.send_header('Content-Type', 'application/json; charset=utf-8')
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    # robot side
    def api_login(self, q, body):
        return {k: WX.own.get(k, '') for k in ('wxid', 'wxid2', 'name', 'headurl')}

    def api_contacts(self, q, body):
        with WX.cond:
            return json.loads(json.dumps({'friends': WX.friends, 'rooms': WX.rooms}))

    def api_member(self, q, body):
        with WX.cond:
            room = WX.room(q.get('room', ''))
            m = next((m for m in room['members'] if m['name'] == q.get('name')), None) if room else None
        return {'found': True, 'id': m['id'], 'name': m['name']} if m else {'found': False}

    def api_poll(self, q, body):
        return {'msgs': WX.poll(min(float(q.get('wait') or 0), 30.0))}

    def api_send(self, q, body):
        if not body.get('to') or not body.get('text'):
            return {'ok': False, 'error': 'to and text are needed'}
        return {'ok': True, 'n': WX.record({'kind': 'text', 'to': body['to'], 'text': body['text']})}

    def api_sendurl(self, q, body):
        if not body.get('to') or not body.get('url'):
            return {'ok': False, 'error': 'to and url are needed'}
        entry = dict((k, body.get(k) or '') for k in ('to', 'title', 'desc', 'url', 'img'))
        entry['kind'] = 'url'
        return {'ok': True, 'n': WX.record(entry)}

    # tester side
    def api_post(self, q, body):
        mtype = int(body.get('type') or 1)
        msg = {'type': mtype, 'sender': body.get('sender') or ('fmessage' if mtype == 37 else ''),
               'recver': WX.own['wxid'], 'roomchat': body.get('roomchat') or '', 'src': body.get('src') or '',
               'time': int(time.time())}
        if not msg['sender']:
            return {'ok': False, 'error': 'sender is needed'}
        if msg['roomchat'] and WX.room(msg['roomchat']) is None:
            return {'ok': False, 'error': 'unknown room ' + msg['roomchat']}
        WX.post(msg)
        return {'ok': True}

    def api_sent(self, q, body):
        since = int(q.get('since') or 0)
        with WX.cond:
            return {'next': WX.sent_n, 'sent': [e for e in WX.sent if e['n'] > since]}

    def api_reset(self, q, body):
        WX.load()
        return {'ok': True}


# ---------------------------------------------------------------- FTP stand-in

def start_ftp():
    from pyftpdlib.authorizers import AuthenticationFailed, DummyAuthorizer
    from pyftpdlib.handlers import FTPHandler
    from pyftpdlib.servers import FTPServer

    class AnyPassword(DummyAuthorizer):
        # the program's password is a placeholder; the stand-in accepts any password for ftpuser
        def validate_authentication(self, username, password, handler):
            if username != 'ftpuser':
                raise AuthenticationFailed('unknown user')

    home = os.path.join(RUN, 'ftp')
    os.makedirs(os.path.join(home, 'in'), exist_ok=True)
    auth = AnyPassword()
    auth.add_user('ftpuser', '', home, perm='elradfmwMT')
    handler = type('StubFTPHandler', (FTPHandler,), {'authorizer': auth, 'banner': 'stand-in FTP ready'})
    server = FTPServer(('127.0.0.1', FTP_PORT), handler)
    threading.Thread(target=server.serve_forever, kwargs={'handle_exit': False}, daemon=True).start()
    return server


# ---------------------------------------------------------------- main

def main():
    global WX
    logging.basicConfig(level=logging.INFO, stream=sys.stderr,
                        format='%(asctime)s %(name)s %(levelname)s %(message)s')
    os.makedirs(RUN, exist_ok=True)
    WX = WxState()
    proxy = ThreadingHTTPServer(('127.0.0.1', STUB_PORT), ProxyHandler)
    wx = ThreadingHTTPServer(('127.0.0.1', WX_PORT), WxHandler)
    proxy.daemon_threads = wx.daemon_threads = True
    start_ftp()
    threading.Thread(target=wx.serve_forever, daemon=True).start()
    log.info('stand-ins up: proxy %d, chat helper %d, ftp %d, affiliate module %s',
             STUB_PORT, WX_PORT, FTP_PORT, 'loaded' if AFFILIATE else 'missing')
    try:
        proxy.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == '__main__':
    main()
