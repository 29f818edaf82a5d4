"""Stand-ins for the affiliate hosts: Alimama (pub.alimama.com), the Top gateway, the 淘口令
services (kl.00o.cn, api.00o.cn), highapi.example, taoKL (203.0.113.10:8080), JD union
(union.jd.com), api.dataoke.com, openapi.qingtaoke.com and vipvideo.duapp.com.

Replies are computed from data/goods.json, data/orders.json (read on every request, so a tester
may edit them while the server runs) and the request. Passwords (淘口令), high-commission tokens
and joined campaigns live in memory for the life of the process.

Needs Debian's python3-xlwt (apt-get install -y python3-xlwt).
"""
import datetime
import hashlib
import io
import json
import os
import re
import string
import sys
import threading
import time
import urllib.parse

try:
    import xlwt
except ImportError:  # a non-Debian python3 (e.g. pyenv): use Debian's pure-Python copy
    sys.path.append("/usr/lib/python3/dist-packages")
    import xlwt

DATA_DIR = os.path.join(os.path.dirname(os.path.abspath(__file__)), "data")
# api.00o.cn/user.php: password = md5(username + this salt), as MyTBAPIClass.CheckLogin sends it
HIGHAPI_SALT = "SALT_PLACEHOLDER"

_lock = threading.Lock()
PASSWORDS = {}   # password code -> {"url", "text", "logo"}
TOKENS = {}      # high-commission token -> member id
JOINED = {}      # (member id, campaign id) -> {"id", "status", "time"}
SHORT00O = {}    # 00o.cn short code -> long URL
_next_joined_id = [9000001]


def reset():
    """Called by stub.control/reset: forget passwords, tokens, joined campaigns and short links."""
    with _lock:
        PASSWORDS.clear()
        TOKENS.clear()
        JOINED.clear()
        SHORT00O.clear()
        _next_joined_id[0] = 9000001


# ---------------------------------------------------------------- helpers

def _load(name):
    with open(os.path.join(DATA_DIR, name), encoding="utf-8") as f:
        return json.load(f)


def _reply(obj, status=200):
    return (status, "application/json;charset=UTF-8",
            json.dumps(obj, ensure_ascii=False, separators=(",", ":")), None)


def _text(s, ctype="text/plain;charset=UTF-8", status=200):
    return (status, ctype, s, None)


def _num(x):
    """int when whole, so int-typed C# fields bind; 2 decimals otherwise."""
    x = float(x or 0)
    return int(x) if x == int(x) else round(x, 2)


def _when(s):
    """'YYYY-MM-DD HH:MM:SS' or '-Nd HH:MM:SS' (N days before today); None when blank."""
    s = (s or "").strip()
    if not s:
        return None
    m = re.match(r"^-(\d+)d(?:\s+(\d{1,2}):(\d{2})(?::(\d{2}))?)?$", s)
    if m:
        day = datetime.date.today() - datetime.timedelta(days=int(m.group(1)))
        return datetime.datetime(day.year, day.month, day.day,
                                 int(m.group(2) or 0), int(m.group(3) or 0), int(m.group(4) or 0))
    for fmt in ("%Y-%m-%d %H:%M:%S", "%Y-%m-%d %H:%M", "%Y-%m-%d", "%Y%m%d"):
        try:
            return datetime.datetime.strptime(s, fmt)
        except ValueError:
            pass
    return None


def _fmt(dt):
    return dt.strftime("%Y-%m-%d %H:%M:%S") if dt else ""


def _date_range(start, end):
    """Inclusive [start day 00:00, end day 23:59:59]; a missing end means today."""
    a = _when(start) or datetime.datetime(1970, 1, 1)
    b = _when(end) or datetime.datetime.now()
    a = datetime.datetime(a.year, a.month, a.day)
    b = datetime.datetime(b.year, b.month, b.day, 23, 59, 59)
    return a, b


def _int(s, default):
    try:
        return int(str(s).strip())
    except (TypeError, ValueError):
        return default


def _params(req):
    """query + urlencoded form + JSON body, later ones winning."""
    p = dict(req.query or {})
    p.update(req.form or {})
    body = req.body or b""
    if body[:1] in (b"{",):
        try:
            j = json.loads(body.decode("utf-8"))
            if isinstance(j, dict):
                p.update({k: v for k, v in j.items() if not isinstance(v, (dict, list))})
        except (ValueError, UnicodeDecodeError):
            pass
    return p


def _item_id(text):
    """Goods id from '...id=123...' or from a bare number."""
    text = urllib.parse.unquote(str(text or ""))
    m = re.search(r"(?:[?&]|\b)(?:id|item_id|itemId|auctionid)=(\d{6,15})", text)
    if m:
        return int(m.group(1))
    m = re.fullmatch(r"\s*(\d{6,15})\s*", text)
    return int(m.group(1)) if m else None


def _tb_goods():
    return _load("goods.json")["taobao"]


def _tb_item(item_id):
    for g in _tb_goods():
        if item_id is not None and int(g["item_id"]) == int(item_id):
            return g
    return None


def _item_url(item_id):
    return "https://item.taobao.com/item.htm?id=%s" % item_id


def _coupon_ok(c, now=None):
    if not c:
        return False
    now = now or datetime.datetime.now()
    a, b = _date_range(c.get("start"), c.get("end"))
    return a <= now <= b


# ---------------------------------------------------------------- 淘口令 (passwords)

_B62 = string.digits + string.ascii_letters


def _code_for(url):
    n = int(hashlib.md5(url.encode("utf-8")).hexdigest(), 16)
    s = ""
    for _ in range(11):
        n, r = divmod(n, 62)
        s += _B62[r]
    return s


def make_password(url, text="", logo=""):
    """'￥<11 letters/digits>￥' for url, the same each time for the same url; remembered."""
    code = _code_for(url)
    with _lock:
        PASSWORDS[code] = {"url": url, "text": text or "", "logo": logo or ""}
    return "￥%s￥" % code


def _password_code(tkl):
    tkl = urllib.parse.unquote(str(tkl or ""))
    m = re.search(r"[《￥\ue03f\ue12f\ue104\ue03e✔\ue057\ue144€]([a-zA-Z0-9]{5,20})[《￥\ue03f\ue12f\ue104\ue03e✔\ue057\ue144€]", tkl)
    if m:
        return m.group(1)
    return re.sub(r"[^a-zA-Z0-9]", "", tkl)


def decode_password(tkl):
    """{'url','title','pic'} for a password made here or listed in goods.json, else None."""
    code = _password_code(tkl)
    if not code:
        return None
    with _lock:
        hit = PASSWORDS.get(code)
    if hit:
        return {"url": hit["url"], "title": hit["text"], "pic": hit["logo"]}
    for g in _tb_goods():
        if g.get("tkl") and _password_code(g["tkl"]) == code:
            return {"url": _item_url(g["item_id"]), "title": g["title"], "pic": g["image"]}
    return None


def handle_password_decoder(req):
    """kl.00o.cn/query.php and api.00o.cn/tkl.php: tkl -> the URL it stands for."""
    p = _params(req)
    hit = decode_password(p.get("tkl") or p.get("content") or "")
    if not hit:
        return _reply({"code": 0, "msg": "口令不存在或已失效", "url": "", "title": "", "pic": ""})
    return _reply({"code": 1, "msg": "ok", "url": hit["url"], "title": hit["title"], "pic": hit["pic"]})


# ---------------------------------------------------------------- Top gateway

def _top_sign(params, secret):
    s = secret + "".join(k + params[k] for k in sorted(params) if k != "sign") + secret
    return hashlib.md5(s.encode("utf-8")).hexdigest().upper()


def handle_top(req):
    p = _params(req)

    def error(code, msg, sub=None):
        e = {"code": code, "msg": msg, "request_id": _code_for(str(time.time()))}
        if sub:
            e["sub_msg"] = sub
        return _reply({"error_response": e})

    if req.path.rstrip("/") != "/router/rest":
        return _text("not found", status=404)
    if p.get("method") != "taobao.wireless.share.tpwd.create":
        return error(22, "Invalid method")
    if not p.get("app_key"):
        return error(29, "Invalid app Key")
    secret = _load("goods.json").get("top_app_secrets", {}).get(p["app_key"])
    if secret is not None and _top_sign(p, secret) != (p.get("sign") or "").upper():
        return error(25, "Invalid signature")
    try:
        tp = json.loads(p.get("tpwd_param") or p.get("param_tpwd_request") or "{}")
    except ValueError:
        tp = {}
    url = (tp.get("url") or "").strip()
    if not url:
        return error(41, "Missing required arguments", "url")
    return _reply({"wireless_share_tpwd_create_response": {
        "model": make_password(url, tp.get("text"), tp.get("logo")),
        "request_id": _code_for(url + str(time.time()))}})


# ---------------------------------------------------------------- 00o.cn, highapi.example

def handle_kl00o(req):
    path = req.path.rstrip("/")
    if path == "/index.php":  # create: url, logo, title -> plain '￥xxxx￥'
        p = _params(req)
        url = (p.get("url") or "").strip()
        if not url:
            return _text("")
        return _text(make_password(url, p.get("title"), p.get("logo")))
    if path == "/query.php":
        return handle_password_decoder(req)
    return _text("not found", status=404)


def handle_api00o(req):
    path = req.path.rstrip("/")
    if path == "/user.php":  # high-commission login: username, memberid, password
        p = _params(req)
        user, member = p.get("username") or "", (p.get("memberid") or "").strip()
        want = hashlib.md5((user + HIGHAPI_SALT).encode("utf-8")).hexdigest()
        if not user or not member.isdigit() or (p.get("password") or "").lower() != want:
            return _reply({"code": "1001", "msg": "用户名或密码错误"})
        token = hashlib.md5(("token" + member + str(time.time())).encode()).hexdigest()
        with _lock:
            TOKENS[token] = member
        expire = int(time.time()) + 30 * 86400
        return _reply({"code": "1002", "msg": "登录成功",
                       "data": {"token": token, "expire_time": str(expire), "memberid": member}})
    if path == "/tkl.php":
        return handle_password_decoder(req)
    return _text("not found", status=404)


def handle_00o(req):
    """00o.cn short URLs: POST /api.php smallurl=URL -> {"url":"http://00o.cn/CODE"}; GET /CODE -> 302."""
    path = req.path.rstrip("/")
    if path == "/api.php":
        url = (_params(req).get("smallurl") or "").strip()
        if not re.match(r"^https?://\S+$", url):
            return _reply({"url": "", "msg": "url is not valid"})
        code = _code_for("00o.cn\n" + url)[:6]
        with _lock:
            SHORT00O[code] = url
        return _reply({"url": "http://00o.cn/" + code})
    with _lock:
        target = SHORT00O.get(path.strip("/"))
    if not target:
        return _text("short link not found", status=404)
    return (302, "text/html;charset=UTF-8", '<a href="%s">%s</a>' % (target, target), {"Location": target})


def handle_highapi(req):
    """POST item_id, adzone_id, platform, site_id, token -> JsonAPIHighInfo."""
    if req.path.rstrip("/") != "/highapi.php":
        return _text("not found", status=404)
    p = _params(req)
    with _lock:
        member = TOKENS.get(p.get("token") or "")
    if not member:
        return _reply({"code": "27", "msg": "授权已失效，请重新授权", "result": None})
    g = _tb_item(_int(p.get("item_id"), None))
    if not g or not g.get("promoted"):
        return _reply({"code": "15", "msg": "该商品不支持推广", "result": None})
    rates = [float(g.get("commission_rate") or 0)] + [float(c["rate"]) for c in g.get("campaigns") or []]
    pid = "mm_%s_%s_%s" % (member, p.get("site_id") or "", p.get("adzone_id") or "")
    e = hashlib.md5((pid + str(g["item_id"])).encode()).hexdigest()[:24]
    url = "https://uland.taobao.com/coupon/edetail?e=%s&id=%s&pid=%s" % (e, g["item_id"], pid)
    return _reply({"code": "200", "msg": "success", "result": {"data": {
        "itemId": str(g["item_id"]), "maxCommissionRate": "%.2f" % max(rates), "couponClickUrl": url}}})


# ---------------------------------------------------------------- pub.alimama.com

def _ali_account(req, p=None):
    """The logged-in Alimama account, or None. Logged in = cookie _tb_token_ present; a cookie
    unb picks the account with that unb (default: the first), and a _tb_token_ parameter, when
    sent, must equal the cookie."""
    cookies = req.cookies or {}
    token = cookies.get("_tb_token_") or ""
    if not token:
        return None
    if p is not None and p.get("_tb_token_") not in (None, "", token):
        return None
    accounts = _load("orders.json")["alimama_accounts"]
    unb = cookies.get("unb")
    for a in accounts:
        if unb and str(a.get("unb")) == unb:
            return a
    return accounts[0] if accounts else None


def _nologin():
    return _reply({"data": None, "info": {"message": "nologin", "ok": False}, "ok": False, "invalidKey": None})


def _ok(data):
    return _reply({"data": data, "info": {"message": None, "pvid": _code_for(str(time.time())), "ok": True},
                   "ok": True, "invalidKey": None})


def _paginator(total, page, size):
    pages = max(1, (total + size - 1) // size)
    begin = min(total, (page - 1) * size + 1)
    end = min(total, page * size)
    return {"length": size, "offset": (page - 1) * size, "page": page, "beginIndex": begin, "endIndex": end,
            "items": total, "pages": pages, "itemsPerPage": size, "firstPage": 1, "lastPage": pages,
            "previousPage": max(1, page - 1), "nextPage": min(pages, page + 1), "slider": list(range(1, pages + 1))}


def _coupon_link(g):
    c = g.get("coupon")
    if not c:
        return ""
    return "https://uland.taobao.com/coupon/edetail?itemId=%s&activityid=%s" % (g["item_id"], c["activity_id"])


def _search_row(g):
    c = g.get("coupon") or {}
    price, rate = float(g["price"]), float(g.get("commission_rate") or 0)
    return {
        "auctionId": g["item_id"], "title": g["title"], "pictUrl": g["image"],
        "auctionUrl": "http://item.taobao.com/item.htm?id=%s" % g["item_id"],
        "nick": g["shop"], "shopTitle": g["shop"], "sellerId": g["seller_id"], "userType": 1 if g.get("tmall") else 0,
        "zkPrice": _num(price), "reservePrice": _num(price), "biz30day": g.get("sales30", 0),
        "tkRate": _num(rate), "tkCommFee": _num(round(price * rate / 100, 2)),
        "tkMktStatus": g.get("tk_mkt_status", 0), "includeDxjh": 1 if g.get("campaigns") else 0,
        "couponActivityId": c.get("activity_id"), "couponAmount": _num(c.get("amount", 0)),
        "couponStartFee": _num(c.get("start_fee", 0)),
        "couponEffectiveStartTime": c.get("start", ""), "couponEffectiveEndTime": c.get("end", ""),
        "couponTotalCount": c.get("total", 0), "couponLeftCount": c.get("left", 0),
        "couponInfo": ("满%s元减%s元" % (_num(c["start_fee"]), _num(c["amount"]))) if c else "无",
        "couponLink": _coupon_link(g), "couponShortLink": None,
    }


def _page_args(p, default_size):
    page = max(1, _int(p.get("toPage"), 1))
    size = max(1, _int(p.get("perPageSize"), default_size))
    return page, size


def _ali_search(p):
    q = (p.get("q") or "").strip()
    wanted = _item_id(q) if ("id=" in q or q.isdigit()) else None
    rows = []
    for g in _tb_goods():
        if not g.get("promoted"):
            continue
        if wanted is not None:
            if int(g["item_id"]) != wanted:
                continue
        else:
            words = [w for w in re.split(r"\s+", q) if w]
            if not words or not all(w.lower() in g["title"].lower() for w in words):
                continue
            if p.get("dpyhq") == "1" and not _coupon_ok(g.get("coupon")):
                continue
        rows.append(g)
    page, size = _page_args(p, 40)
    part = rows[(page - 1) * size: page * size]
    return _ok({"head": {"status": "OK", "pageNo": page, "pageSize": size, "docsfound": len(rows),
                         "docsreturn": len(part)},
                "paginator": _paginator(len(rows), page, size),
                "pageList": [_search_row(g) for g in part]})


def _ali_qqhd(p):
    g = _tb_item(_item_id(p.get("q")))
    rows = []
    if g and g.get("promoted") and g.get("qqhd"):
        r = _search_row(g)
        q = g["qqhd"]
        r.update({"eventRate": _num(q["event_rate"]), "tk3rdRate": _num(q["tk3rd_rate"]),
                  "eventCreatorId": q.get("event_creator_id", 0), "dayLeft": 30})
        rows.append(r)
    page, size = _page_args(p, 10)
    return _ok({"head": {"status": "OK", "pageNo": page, "pageSize": size, "docsfound": len(rows),
                         "docsreturn": len(rows)},
                "paginator": _paginator(len(rows), page, size), "pageList": rows})


def _campaign(campaign_id):
    for g in _tb_goods():
        for c in g.get("campaigns") or []:
            if str(c["id"]) == str(campaign_id):
                return g, c
    return None, None


def _ali_campaigns(acct, p):
    g = _tb_item(_item_id("id=" + str(p.get("itemId") or "")))
    data = []
    for c in (g.get("campaigns") or []) if g and g.get("promoted") else []:
        with _lock:
            j = JOINED.get((acct["memberid"], c["id"]))
        data.append({"commissionRate": _num(c["rate"]), "CampaignID": c["id"], "CampaignName": c["name"],
                     "CampaignType": "定向", "AvgCommission": "%.2f" % (float(g["price"]) * float(c["rate"]) / 100),
                     "Exist": j is not None, "ExistStatus": j["status"] if j else None,
                     "manualAudit": c.get("manual_audit", 0), "ShopKeeperID": c["shopkeeper_id"],
                     "Properties": c.get("properties", "否")})
    return _reply({"data": data, "info": {"message": None, "ok": True}, "ok": True, "invalidKey": None})


def _ali_apply(acct, p):
    g, c = _campaign(p.get("campId"))
    if not c or str(c["shopkeeper_id"]) != str(p.get("keeperid") or c["shopkeeper_id"]):
        return _reply({"data": None, "info": {"message": "计划不存在", "ok": False}, "ok": False, "invalidKey": None})
    key = (acct["memberid"], c["id"])
    with _lock:
        if key not in JOINED:
            JOINED[key] = {"id": _next_joined_id[0], "status": 1 if c.get("manual_audit") else 2,
                           "time": _fmt(datetime.datetime.now())}
            _next_joined_id[0] += 1
        j = dict(JOINED[key])
    return _ok({"campId": c["id"], "id": j["id"], "status": j["status"]})


def _ali_joined(acct, p):
    status = _int(p.get("status"), 2)
    rows = []
    with _lock:
        joined = [(k, dict(v)) for k, v in JOINED.items() if k[0] == acct["memberid"]]
    for (member, cid), j in sorted(joined, key=lambda x: x[1]["id"]):
        g, c = _campaign(cid)
        if not c or j["status"] != status:
            continue
        rows.append({"id": j["id"], "reason": "推广", "status": j["status"], "createTime": j["time"],
                     "oriMemberId": member, "pubId": member, "campaignName": c["name"], "campaignType": 1,
                     "shopKeeperId": c["shopkeeper_id"], "campaignId": c["id"], "updateTime": j["time"],
                     "shopName": g["shop"], "needAutoPass": not c.get("manual_audit"), "campaignStatus": 1,
                     "keeperExtName": g["shop"], "invalideCampaign": False})
    page, size = _page_args(p, 40)
    part = rows[(page - 1) * size: page * size]
    pages = max(1, (len(rows) + size - 1) // size)
    return _ok({"statusList": [{"key": "1", "keycode": "1", "keyname": "待审核"},
                               {"key": "2", "keycode": "2", "keyname": "已通过"}],
                "pagelist": part, "hasNextPage": page < pages,
                "paginator": {"toPage": page, "perPageSize": size, "totalItem": len(rows), "totalPage": pages,
                              "firstPage": page == 1, "lastPage": page >= pages, "previousPage": max(1, page - 1),
                              "nextPage": min(pages, page + 1), "startRow": (page - 1) * size,
                              "endRow": min(len(rows), page * size)}})


def _ali_exit(acct, p):
    rid = _int(p.get("pubCampaignid"), None)
    with _lock:
        for k, v in list(JOINED.items()):
            if k[0] == acct["memberid"] and v["id"] == rid:
                del JOINED[k]
                return _ok({"id": rid})
    return _reply({"data": None, "info": {"message": "记录不存在", "ok": False}, "ok": False, "invalidKey": None})


def _ali_adzone(acct, siteid, adzoneid):
    for s in acct.get("sites", []):
        for z in s.get("adzones", []):
            if str(s["siteid"]) == str(siteid) and str(z["adzoneid"]) == str(adzoneid):
                return s, z
    return None, None


def _ali_auction_code(acct, p):
    g = _tb_item(_int(p.get("auctionid"), None))
    site, zone = _ali_adzone(acct, p.get("siteid"), p.get("adzoneid"))
    if not site:
        return _reply({"data": None, "info": {"message": "推广位不存在", "ok": False}, "ok": False, "invalidKey": None})
    if not g or not g.get("promoted"):
        return _reply({"data": None, "info": {"message": "该商品不支持推广", "ok": False}, "ok": False, "invalidKey": None})
    pid = "mm_%s_%s_%s" % (acct["memberid"], site["siteid"], zone["adzoneid"])
    e = hashlib.md5((pid + str(g["item_id"]) + (p.get("channel") or "")).encode()).hexdigest()[:24]
    click = "https://uland.taobao.com/item/edetail?e=%s&id=%s&pid=%s" % (e, g["item_id"], pid)
    if p.get("channel"):
        click += "&channel=" + p["channel"]
    tkl = make_password(click, g["title"], g["image"])
    return _ok({"taoToken": tkl, "couponShortLinkUrl": None, "clickUrl": click, "couponLink": _coupon_link(g),
                "qrCodeUrl": "//gqrcode.alicdn.com/img?type=ci&item_id=%s&adzoneId=%s" % (g["item_id"], zone["adzoneid"]),
                "type": "auction", "shortLinkUrl": "https://s.click.taobao.com/" + _password_code(tkl)[:7]})


def _ali_context(acct):
    return _ok({"memberid": acct["memberid"], "mmNick": acct["nick"], "avatar": "", "noticeNum": 0})


def _ali_adzones(acct, p):
    rows = []
    for s in acct.get("sites", []):
        for z in s.get("adzones", []):
            rows.append({"name": z["name"], "tag": "29", "autoGeneratedSite": False, "siteid": s["siteid"],
                         "adzoneid": z["adzoneid"], "memberid": acct["memberid"], "gcid": _int(p.get("gcid"), 8),
                         "sitename": s["sitename"], "clickRate": "0.00%", "mixPv30day": 0, "mixClick30day": 0,
                         "rec30day": 0, "mixAlipayNum30day": 0, "mixAlipayRec30day": 0, "textLinkGridNum": 0,
                         "adzonePid": "mm_%s_%s_%s" % (acct["memberid"], s["siteid"], z["adzoneid"]),
                         "canDailyBuy": "false"})
    page, size = _page_args(p, 40)
    return _ok({"paginator": _paginator(len(rows), page, size), "adzonesDO": None,
                "pagelist": rows[(page - 1) * size: page * size]})


# ---- reports (.xls)

ORDER_HEADER = ["创建时间", "点击时间", "商品信息", "商品ID", "掌柜旺旺", "所属店铺", "商品数", "商品单价",
                "订单状态", "订单类型", "收入比率", "分成比率", "付款金额", "效果预估", "结算金额", "预估收入",
                "结算时间", "佣金比率", "佣金金额", "补贴比率", "补贴金额", "补贴类型", "成交平台",
                "第三方服务来源", "订单编号", "类目名称", "来源媒体ID", "来源媒体名称", "广告位ID", "广告位名称"]
REFUND_HEADER = ["淘宝订单编号", "淘宝子订单编号", "商品名称", "维权退款金额", "应返还佣金", "维权状态",
                 "订单结算时间", "维权创建时间", "维权完成时间"]
PAY_STATUS = {"3": "订单结算", "12": "订单付款", "13": "订单失效", "14": "订单成功"}


def _xls(header, rows):
    book = xlwt.Workbook(encoding="utf-8")
    sheet = book.add_sheet("Page1")
    for r, row in enumerate([header] + rows):
        for c, v in enumerate(row):
            sheet.write(r, c, "" if v is None else str(v))
    out = io.BytesIO()
    book.save(out)
    return out.getvalue()


def _order_rows(acct, report):
    """Orders of this account in that report ('tk' or 'tk3'), with goods defaults filled in."""
    data = _load("orders.json")
    sites = {str(s["siteid"]): s for s in acct.get("sites", [])}
    out = []
    for o in data.get("alimama_orders", []):
        parts = str(o.get("pid", "")).split("_")
        if o.get("report", "tk") != report or len(parts) != 4 or parts[1] != str(acct["memberid"]):
            continue
        g = _tb_item(o.get("item_id")) or {}
        site = sites.get(parts[2], {})
        zone = next((z for z in site.get("adzones", []) if str(z["adzoneid"]) == parts[3]), {})
        rate = float(o.get("commission_rate", g.get("commission_rate", 0)))
        div = float(o.get("division_rate", 100))
        pay = float(o.get("pay", 0))
        est = o.get("estimate")
        est = float(est) if est is not None else round(pay * rate / 100 * div / 100, 2)
        if o.get("status") == "订单失效":
            est = 0.0
        out.append(dict(o, _g=g, _site=site, _zone=zone, _rate=rate, _div=div, _pay=pay, _est=est,
                        _title=o.get("title", g.get("title", "")), _created=_when(o.get("create_time")),
                        _settled=_when(o.get("settle_time"))))
    return out


def _report_orders(acct, p, report):
    a, b = _date_range(p.get("startTime"), p.get("endTime"))
    want = PAY_STATUS.get(p.get("payStatus") or "")
    rows = []
    for o in _order_rows(acct, report):
        if not o["_created"] or not (a <= o["_created"] <= b) or (want and o["status"] != want):
            continue
        g, settled = o["_g"], o["_settled"]
        count = _int(o.get("count"), 1)
        price = float(o.get("price", g.get("price", o["_pay"] / max(count, 1))))
        done = o["status"] == "订单结算"
        rows.append([
            _fmt(o["_created"]), _fmt(o["_created"] - datetime.timedelta(minutes=5)), o["_title"],
            o.get("item_id", ""), g.get("shop", ""), g.get("shop", ""), count, "%.2f" % price, o["status"],
            "天猫" if g.get("tmall") else "淘宝", "%.2f%%" % o["_rate"], "%.2f%%" % o["_div"], "%.2f" % o["_pay"],
            "%.2f" % o["_est"], "%.2f" % (o["_pay"] if done else 0), "%.2f" % (o["_est"] if done else 0),
            _fmt(settled), "%.2f %%" % o["_rate"], "%.2f" % (o["_est"] if done else 0), "0.00 %", "0.00", "--",
            "无线", "--" if report == "tk" else "导购", o["parent_id"], g.get("category", ""),
            o["_site"].get("siteid", o["pid"].split("_")[2]), o["_site"].get("sitename", ""),
            o["_zone"].get("adzoneid", o["pid"].split("_")[3]), o["_zone"].get("name", "")])
    rows.sort(key=lambda r: (r[0], r[24]), reverse=True)  # lines of one parent stay adjacent
    return rows


def _report_refunds(acct, p):
    a, b = _date_range(p.get("startTime"), p.get("endTime"))
    report = "tk3" if p.get("refundType") == "2" else "tk"
    rows = []
    for o in _order_rows(acct, report):
        r = o.get("refund")
        created = _when((r or {}).get("create_time"))
        if not r or not created or not (a <= created <= b):
            continue
        rows.append([o["parent_id"], o.get("child_id", o["parent_id"]), o["_title"], "%.2f" % float(r.get("amount", 0)),
                     "%.2f" % float(r.get("return_commission", 0)), r.get("status", "维权创建"), _fmt(o["_settled"]),
                     _fmt(created), _fmt(_when(r.get("complete_time")))])
    return rows


def _xls_reply(name, header, rows):
    return (200, "application/vnd.ms-excel", _xls(header, rows),
            {"Content-Disposition": "attachment; filename=%s.xls" % name})


LOGIN_PAGE = ("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>阿里妈妈</title></head>"
              "<body><p>请先登录 (no login cookie _tb_token_)</p></body></html>")


def handle_alimama(req):
    p = _params(req)
    path = req.path.rstrip("/")
    acct = _ali_account(req, p)
    if path.startswith("/report/"):
        if not acct:
            return _text(LOGIN_PAGE, "text/html;charset=UTF-8")
        if path == "/report/getTbkPaymentDetails.json":
            return _xls_reply("TaokeDetail", ORDER_HEADER, _report_orders(acct, p, "tk"))
        if path == "/report/getTbkThirdPaymentDetails.json":
            return _xls_reply("TaokeIsvDetail", ORDER_HEADER, _report_orders(acct, p, "tk3"))
        if path == "/report/getNewTbkRefundPaymentDetails.json":
            return _xls_reply("TaokeRefundDetailReport", REFUND_HEADER, _report_refunds(acct, p))
        return _text("not found", status=404)
    routes = {
        "/common/getUnionPubContextInfo.json": lambda: _ali_context(acct),
        "/common/adzone/adzoneManage.json": lambda: _ali_adzones(acct, p),
        "/items/search.json": lambda: _ali_search(p),
        "/items/channel/qqhd.json": lambda: _ali_qqhd(p),
        "/pubauc/getCommonCampaignByItemId.json": lambda: _ali_campaigns(acct, p),
        "/pubauc/applyForCommonCampaign.json": lambda: _ali_apply(acct, p),
        "/campaign/joinedSpecialCampaigns.json": lambda: _ali_joined(acct, p),
        "/campaign/exitCampaign.json": lambda: _ali_exit(acct, p),
        "/common/code/getAuctionCode.json": lambda: _ali_auction_code(acct, p),
    }
    if path not in routes:
        return _text("not found", status=404)
    if not acct:
        return _nologin()
    return routes[path]()


# ---------------------------------------------------------------- taoKL (203.0.113.10:8080)

def _inside_json(g, coupon):
    c = coupon or {}
    return _reply({
        "goodsId": str(g["item_id"]), "goodsPic": g["image"], "goodsTitle": g["title"], "goodsShortTitle": g["title"][:10],
        "goodsCat": 0, "goodsPrice": _num(g["price"]), "goodsSales": g.get("sales30", 0), "goodsIntroduce": g["title"],
        "isTmall": 1 if g.get("tmall") else 0, "commission": _num(g.get("commission_rate", 0)), "commissionType": 1,
        "commissionLink": "", "couponIsCheck": "1", "couponType": "1", "sellerId": str(g["seller_id"]),
        "couponId": c.get("activity_id", ""), "couponPrice": _num(c.get("amount", 0)), "couponNumber": 1000,
        "couponLimit": 1, "couponOver": 0, "couponCondition": _num(g["price"]),
        "couponStartTime": c.get("start", ""), "couponEndTime": c.get("end", ""),
        "isJu": 0, "isTqg": 0, "isAli": 1, "terraceType": "1"})


def handle_taokl(req):
    p = _params(req)
    path = req.path.rstrip("/")
    if path == "/taoKL/a/goodsInfo/getRobotPassword":
        code = (p.get("RobotPassword") or "").strip().strip("€")
        for g in _tb_goods():
            if code and (g.get("robot_password") or "").strip("€") == code:
                return _inside_json(g, g.get("inside_coupon"))
        return _text("")
    if path == "/taoKL/a/goodsInfo/getGoodsInfo":
        g = _tb_item(_int(p.get("goodsId"), None))
        if g and g.get("inside_coupon"):
            return _inside_json(g, g["inside_coupon"])
        return _text("")
    if path == "/taoKL/a/goodsInfo/getGoodsCount":
        title = (p.get("title") or "").strip()
        n = sum(1 for g in _tb_goods() if title and title in g["title"])
        return _text(str(n))
    return _text("not found", status=404)


# ---------------------------------------------------------------- dataoke, qingtaoke

def handle_dataoke(req):
    p = _params(req)
    g = _tb_item(_int(p.get("id"), None))
    c = g.get("coupon") if g else None
    if not g or not _coupon_ok(c):
        return _reply({"data": {"api_type": "goods_info", "result": None}, "msg": "商品不存在"})
    return _reply({"data": {"api_type": "goods_info", "result": {
        "GoodsID": str(g["item_id"]), "Title": g["title"], "Pic": "http:" + g["image"],
        "Org_Price": "%.2f" % g["price"], "Price": "%.2f" % (g["price"] - c["amount"]),
        "Quan_id": c["activity_id"], "Quan_price": "%.2f" % c["amount"], "Quan_condition": "满%s元可用" % _num(c["start_fee"]),
        "Quan_time": c["end"] + " 23:59:59", "Commission": "%.2f" % g.get("commission_rate", 0)}}})


def handle_qingtaoke(req):
    p = _params(req)
    if req.path.rstrip("/") != "/search":
        return _text("not found", status=404)
    g = _tb_item(_item_id(p.get("key_word")))
    c = g.get("coupon") if g else None
    items = []
    if g and _coupon_ok(c):
        items.append({"goods_id": str(g["item_id"]), "goods_title": g["title"], "goods_pic": "http:" + g["image"],
                      "goods_price": "%.2f" % g["price"], "coupon_id": c["activity_id"],
                      "coupon_price": "%.2f" % c["amount"], "coupon_condition": "%.2f" % c["start_fee"],
                      "coupon_end_time": c["end"], "commission": "%.2f" % g.get("commission_rate", 0)})
    return _reply({"er_code": 10000, "er_msg": "请求成功", "data": {"total": len(items), "list": items}})


# ---------------------------------------------------------------- vipvideo.duapp.com

def handle_vipvideo(req):
    # the caller appends the video URL unencoded, so take everything after the first url=
    raw = req.raw_query or ""
    i = raw.find("url=")
    url = urllib.parse.unquote(raw[i + 4:]) if i >= 0 else (req.query or {}).get("url", "")
    if not re.match(r"^https?://", url):
        return _text("<html><body><p>请提供视频地址</p></body></html>", "text/html;charset=UTF-8", 400)
    esc = url.replace("&", "&amp;").replace('"', "&quot;").replace("<", "&lt;")
    return _text("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>VIP视频解析</title></head><body>"
                 "<h1>VIP视频解析</h1><p>%s</p><iframe src=\"%s\" width=\"100%%\" height=\"480\"></iframe>"
                 "</body></html>" % (esc, esc), "text/html;charset=UTF-8")


# ---------------------------------------------------------------- union.jd.com

def _jd_goods(sku):
    for g in _load("goods.json")["jd"]:
        if sku is not None and int(g["sku"]) == int(sku):
            return g
    return None


def _jd_login(req):
    return bool((req.cookies or {}).get("thor"))


def _jd_user(a):
    return _reply({"code": 200, "msg": "success", "content": {
        "jrUser": {"auth": True, "bankList": [], "name": a["name"], "pin": a["pin"], "mobile": a.get("mobile", "")},
        "unionBankInfo": {"pin": a["pin"], "ownerName": a["name"], "bankName": "", "cardNo": ""},
        "user": {"pin": a["pin"], "pk": a["union_id"], "factName": a["name"], "type": "1", "level": "1",
                 "status": 1, "qualificationStatus": 1, "isThirdParty": 0, "bill": False, "isBill": False,
                 "auditMsg": "", "address": ""}}})


def _jd_sites(a):
    return _reply({"code": 200, "msg": "success", "promotionSite": [
        {"id": s["id"], "unionId": a["union_id"], "siteId": s.get("site_id", 0), "spaceName": s["name"], "status": 1,
         "update": 0, "promotionType": 3, "type": 4, "unionType": 1, "isDefault": s.get("default", 0),
         "pid": "%s_%s_%s" % (a["union_id"], s.get("site_id", 0), s["id"])} for s in a.get("sites", [])]})


def _jd_goods_info(p):
    skus = [s for s in re.split(r"[,\s]+", str(p.get("skuIds") or p.get("skuId") or "")) if s.isdigit()]
    data = []
    for s in skus:
        g = _jd_goods(s)
        if not g:
            continue
        c = g.get("coupon") or {}
        data.append({"skuId": g["sku"], "skuName": g["title"], "price": _num(g["price"]), "imgUrl": g["image"],
                     "shopName": g["shop"], "materialUrl": "https://item.jd.com/%s.html" % g["sku"],
                     "commissionRate": _num(g["commission_rate"]),
                     "commission": _num(round(g["price"] * g["commission_rate"] / 100, 2)),
                     "couponAmount": _num(c.get("amount", 0)), "couponQuota": _num(c.get("quota", 0)),
                     "couponLink": c.get("link", ""), "inPromotion": True})
    return _reply({"code": 200, "msg": "success", "data": data})


def _jd_custom_code(a, p):
    g = _jd_goods(_int(p.get("skuId"), None))
    sites = a.get("sites", [])
    pos = p.get("positionId")
    site = next((s for s in sites if str(s["id"]) == str(pos)), None) if pos else \
        next((s for s in sites if s.get("default")), sites[0] if sites else None)
    if not site:
        return _reply({"rspCode": "500", "showMsg": "推广位不存在", "data": None})
    if not g:
        return _reply({"rspCode": "500", "showMsg": "该商品不在推广中", "data": None})
    enc = hashlib.md5(("%s_%s_%s" % (a["union_id"], site["id"], g["sku"])).encode()).hexdigest()[:16]
    long_url = "https://union-click.jd.com/jdc?e=%s&p=%s&d=%s" % (a["union_id"], enc, g["sku"])
    coupon = p.get("couponLink") or (g.get("coupon") or {}).get("link", "")
    long_coupon = (long_url + "&to=" + urllib.parse.quote(coupon, safe="")) if coupon else ""
    short = lambda u: ("https://u.jd.com/" + _code_for(u)[:7]) if u else ""
    return _reply({"rspCode": "200", "showMsg": "success", "data": {
        "shotUrl": short(long_url), "longUrl": long_url, "shotCouponUrl": short(long_coupon),
        "longCouponUrl": long_coupon, "qRcode": "https://qrcode.jd.com/qr?text=" + urllib.parse.quote(short(long_url), safe="")}})


JD_VALID = {15: "待付款", 16: "已付款", 17: "已完成", 18: "已结算", 2: "无效-拆单", 3: "无效-取消", 4: "无效-京东帮帮主订单",
            5: "无效-账号异常", 6: "无效-赠品类目不返佣", 7: "无效-校园订单", 8: "无效-企业订单", 9: "无效-团购订单",
            11: "无效-乡村推广员下单", 13: "无效-违规订单", 14: "无效-来源与备案网址不符"}


def _jd_orders(a, p):
    start, end = _date_range(p.get("startDate") or p.get("startTime"), p.get("endDate") or p.get("endTime"))
    by_finish = str(p.get("timeType") or "1") == "2"
    page = max(1, _int(p.get("pageNum"), 1))
    size = max(1, _int(p.get("pageSize"), 20))
    sites = {str(s["id"]): s for s in a.get("sites", [])}
    rows = []
    for o in _load("orders.json").get("jd_orders", []):
        ot, ft, pm = _when(o.get("order_time")), _when(o.get("finish_time")), _when(o.get("pay_month"))
        t = ft if by_finish else ot
        if not t or not (start <= t <= end):
            continue
        code = int(o.get("valid_code", 16))
        valid, done = code >= 15, code in (17, 18)
        site = sites.get(str(o.get("position_id")), {})
        skus, pay_sum, est_sum, act_sum, act_cos = [], 0.0, 0.0, 0.0, 0.0
        for s in o.get("skus", []):
            g = _jd_goods(s["sku"]) or {}
            num = int(s.get("num", 1))
            rate = float(s.get("commission_rate", g.get("commission_rate", 0)))
            final = float(s.get("final_rate", 90))
            cos = round(float(s.get("pay_price", g.get("price", 0))) * num, 2) if valid else 0.0
            fee = round(cos * rate / 100 * final / 100, 2)
            pay_sum += cos
            est_sum += fee
            act_cos += cos if done else 0
            act_sum += fee if done else 0
            skus.append({"skuId": s["sku"], "skuName": s.get("title", g.get("title", "")), "skuNum": num, "skuReturnNum": 0,
                         "frozenSkuNum": 0, "price": _num(s.get("price", g.get("price", 0))),
                         "payPrice": _num(s.get("pay_price", g.get("price", 0))), "commissionRate": _num(rate),
                         "subSideRate": _num(final), "subsidyRate": 0, "finalRate": _num(final),
                         "estimateCosPrice": _num(cos), "estimateCommission": _num(round(cos * rate / 100, 2)),
                         "estimateFee": _num(fee), "actualCosPrice": _num(cos if done else 0),
                         "actualCommission": _num(round(cos * rate / 100, 2) if done else 0),
                         "actualFee": _num(fee if done else 0), "validCode": code, "validCodeStr": JD_VALID.get(code, "无效"),
                         "traceType": 2, "traceTypeStr": "同店", "spId": _int(o.get("position_id"), 0),
                         "spIdStr": site.get("name"), "siteId": site.get("site_id", 0), "siteIdStr": None,
                         "unionAlias": a["name"], "pid": "%s_%s_%s" % (a["union_id"], site.get("site_id", 0), o.get("position_id")),
                         "subsidyParty": "", "orderId": o["order_id"], "plus": 0, "plusStr": "非plus会员",
                         "imgUrl": g.get("image", ""), "orderTimeStr": _fmt(ot), "finishTimeStr": _fmt(ft),
                         "payMonthStr": pm.strftime("%Y%m%d") if pm else "", "validCodeUrl": ""})
        rate_str = ",".join("%s%%" % x["commissionRate"] for x in skus)
        rows.append({"orderId": o["order_id"], "parentId": o.get("parent_id", 0),
                     "orderTime": int(time.mktime(ot.timetuple())), "orderTimeStr": _fmt(ot),
                     "finishTime": int(time.mktime(ft.timetuple())) if ft else 0, "finishTimeStr": _fmt(ft),
                     "payMonth": int(pm.strftime("%Y%m%d")) if pm else 0, "payMonthStr": pm.strftime("%Y%m%d") if pm else "",
                     "validCode": code, "validCodeStr": JD_VALID.get(code, "无效"), "validCodeUrl": "",
                     "orderEmt": 2, "orderEmtStr": "无线", "plus": 0, "plusStr": "非plus会员", "unionId": a["union_id"],
                     "isAfterSale": 0, "afterSaleStr": None, "unionOrderMegerDetailReportSkuVos": skus,
                     "imgUrlS": [x["imgUrl"] for x in skus], "skuLists": [],
                     "payPriceSum": _num(round(pay_sum, 2)), "commissionRateOrder": None,
                     "commissionRateOrderStr": rate_str, "finalRateOrder": None,
                     "finalRateOrderStr": ",".join("%s%%" % x["finalRate"] for x in skus),
                     "estimateFeeOrder": _num(round(est_sum, 2)), "actualFeeOrder": _num(round(act_sum, 2)),
                     "actualCosPriceOrder": _num(round(act_cos, 2))})
    rows.sort(key=lambda r: r["orderTime"], reverse=True)
    pages = max(1, (len(rows) + size - 1) // size)
    return _reply({"data": rows[(page - 1) * size: page * size], "order": [],
                   "pagination": {"pageNum": page, "size": size, "total": len(rows), "pageTotal": pages,
                                  "next": page + 1 if page < pages else 0},
                   "search": [{"name": "startDate", "value": start.strftime("%Y-%m-%d")},
                              {"name": "endDate", "value": end.strftime("%Y-%m-%d")}],
                   "flag": None})


def handle_jd_union(req):
    """union.jd.com. Logged in = a cookie named thor."""
    p = _params(req)
    path = req.path.rstrip("/")
    routes = {
        "/api/user/getUserInfo": lambda a: _jd_user(a),
        "/api/promotion/siteList": lambda a: _jd_sites(a),
        "/api/goods/info": lambda a: _jd_goods_info(p),
        "/api/promotion/customCode": lambda a: _jd_custom_code(a, p),
        "/api/report/queryOrderDetail": lambda a: _jd_orders(a, p),
    }
    if path not in routes:
        return _text("not found", status=404)
    if not _jd_login(req):
        if path == "/api/promotion/customCode":
            return _reply({"rspCode": "401", "showMsg": "未登录", "data": None})
        return _reply({"code": 401, "msg": "未登录", "content": None, "data": None, "promotionSite": None})
    return routes[path](_load("orders.json")["jd_account"])


HOSTS = {
    "pub.alimama.com": handle_alimama,
    "gw.api.taobao.com": handle_top,
    "kl.00o.cn": handle_kl00o,
    "api.00o.cn": handle_api00o,
    "00o.cn": handle_00o,
    "highapi.example": handle_highapi,
    "203.0.113.10:8080": handle_taokl,
    "api.dataoke.com": handle_dataoke,
    "openapi.qingtaoke.com": handle_qingtaoke,
    "vipvideo.duapp.com": handle_vipvideo,
    "union.jd.com": handle_jd_union,
}
