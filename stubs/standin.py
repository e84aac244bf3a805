#!/usr/bin/env python3
"""Stand-in for the web hosts that the library reads and these machines can't reach: the auction
site's search-result and item pages, the seller-rating pages, the market-price API and the notice
page on home.example. Clients reach it as their HTTP proxy (http_proxy=http://127.0.0.1:PORT), so
the library's addresses stay as written. Every page is computed from data.json (items, sellers,
closed auctions) and the clock; the notice is the file Zalbenex_yori.htm, or the one named.
Usage: standin.py PORT [NOTICE_FILE]"""
import datetime, json, os, sys, time, urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

HERE = os.path.dirname(os.path.abspath(__file__))
with open(os.path.join(HERE, "data.json"), encoding="utf-8") as f:
    DATA = json.load(f)
NOTICE = sys.argv[2] if len(sys.argv) > 2 else os.path.join(HERE, "Zalbenex_yori.htm")
PER_PAGE = 2      # items on a search-result page
API_PER_PAGE = 3  # closed auctions in one answer of the market-price API


def end_of(item, now):
    """The item's end ("MM-DD HH:MM", no year, as the site shows it): its next moment after now."""
    for year in (now.year, now.year + 1):
        end = datetime.datetime.strptime(f"{year}-{item['end']}", "%Y-%m-%d %H:%M")
        if end > now:
            return end


def time_left(end, now):
    s = int((end - now).total_seconds())
    if s >= 86400:
        return f"{s // 86400}日"
    if s >= 3600:
        return f"{s // 3600}時間"
    return f"<FONT COLOR=RED><B>{max(s // 60, 1)}分</B></FONT>"


def row(item, now):
    page = f"http://page.auctions.yahoo.co.jp/jp/auction/{item['id']}"
    bids = f'<b><A href="{page}#bids">{item["bids"]}</A></b>' if item["bids"] else "-"
    image = ' <img src="http://img.example/camera.gif" alt="画像あり">' if item["image"] else ""
    cells = (f'<td><a href="{page}">{item["title"]}</a>{image}<br><small>出品者：'
             f'<a href="http://openuser.auctions.yahoo.co.jp/jp/user/{item["seller"]}">{item["seller"]}</a></small></td>'
             f'<td align=right nowrap>{item["price"]:,} 円</td><td align=center>{bids}</td>'
             f'<td align=center nowrap>{time_left(end_of(item, now), now)}')
    # GET_kensaku takes a row as at most 700 characters up to the farthest "</td></tr>": an item
    # padded to 400 ends within reach while the next item does not.
    return f'<tr BGCOLOR="#ffffff">{cells.ljust(400)}</td></tr>\n'


def search_page(host, q):
    word, cat, first = q.get("p", ""), int(q.get("auccat") or 0), int(q.get("b") or 1)
    hits = [i for i in DATA["items"] if word in i["title"] and cat in (0, i["cat"])]
    now = datetime.datetime.now()
    rows = "".join(row(i, now) for i in hits[first - 1:first - 1 + PER_PAGE])
    pages = max(1, -(-len(hits) // PER_PAGE))
    more = ""
    if first - 1 + PER_PAGE < len(hits):
        more = (f'<a href="http://{host}/jp/search/auc?p={urllib.parse.quote(word, encoding="euc_jp")}'
                f'&auccat={cat}&b={first + PER_PAGE}">次の{PER_PAGE}件</a>')
    return (f"<html><head><title>検索結果</title></head><body>\n"
            f"<b>{pages}</b>ページ中<b>{(first - 1) // PER_PAGE + 1}</b>ページ目を表示（合計：{len(hits)}点）\n"
            f"<table>\n{rows}</table>\n{more}\n</body></html>\n")


def item_page(auction_id):
    item = next((i for i in DATA["items"] if i["id"] == auction_id), None)
    if item is None:
        return None
    s = DATA["sellers"][item["seller"]]
    end = end_of(item, datetime.datetime.now())
    lines = [
        f"<HTML><HEAD><TITLE>Yahoo!オークション - {item['title']}</TITLE></HEAD><BODY><TABLE>",
        f'<TR><TD>出品者：</TD><TD><A href="http://openuser.auctions.yahoo.co.jp/jp/user/{item["seller"]}">{item["seller"]}</A>'
        f'（評価：<A href="http://rating.auctions.yahoo.co.jp/jp/show/rating?userID={item["seller"]}">{s["good"] or "新規"}</A>） </TD></TR>',
        f"<TR><TD>現在の価格：</TD><TD><B>{item['price']:,} 円</B></TD></TR>",
        f"<TR><TD><B>希望落札価格：</B></TD><TD bgColor=#ffffcc><B>{item['buyout']:,} 円</B></TD></TR>" if item["buyout"] else "",
        f"<TR><TD>開始価格：</TD><TD>{item['start']:,} 円</TD></TR>",
        f"<TR><TD>数量：</TD><TD>{item['qty']}</TD></TR><TR><TD>入札件数：</TD><TD>{item['bids']} <SMALL>（<A href=\"#bids\">履歴</A>）</SMALL></TD></TR>",
        f"<TR><TD>終了日時：</TD><TD>{end.month}月{end.day}日 {end.hour}時{end.minute:02}分</TD></TR>",
        f"<TR><TD>オークションID：</TD><TD>{item['id']}</TD></TR>",
        f"<TR><TD>出品地域：</TD><TD noWrap>{s['region'] or '公開されていません'}</TD></TR>",
        f"<TR><TD>自動延長：</TD><TD>{'あり' if item['extend'] else '自動延長はありません'}</TD></TR>",
        "<TR><TD>最低落札価格</TD><TD>あり</TD></TR>" if item["reserve"] else "",
        f"<TR><TD>送料：</TD><TD>{'落札者が送料を負担' if item['buyer_ships'] else '出品者が送料を負担'}</TD></TR>",
        f"<TR><TD>エスクロー：</TD><TD>{'利用できます' if item['escrow'] else '出品者はエスクローサービスの利用を選択していません'}</TD></TR>",
        f"<TR><TD>発送方法：</TD><TD>{item['ship']}</TD></TR><TR><TD>支払い方法：</TD><TD>{item['pay']}</TD></TR></TABLE>",
        f'<TABLE cellSpacing=0 cellPadding=4 width="100%" border=0><TR><TD>出品者情報：{s["note"]} '
        f'<A href="{s["page"]}">{s["page"]}</A> </TD></TR></TABLE>',
        "</BODY></HTML>"]
    return "\r\n".join(l for l in lines if l)


def rating_page(user):
    s = DATA["sellers"].get(user)
    if s is None:
        return None
    return (f"<html><head><title>{user}さんの評価</title></head><body><table>\n<tr><td>総合評価：{s['good'] - s['bad']}</td></tr>\n"
            f'<tr><td>悪い評価</td><td align=center><font size="+2">{s["bad"]}</font></td></tr>\n</table></body></html>\n')


def market_price(q):
    word, cat, page = q.get("q", ""), int(q.get("c") or 0), int(q.get("p") or 1)
    low, high = int(q.get("l") or 0), int(q.get("u") or 0)
    hits = [a for a in DATA["closed"] if word in a["title"] and cat in (0, a["cat"])
            and a["price"] >= low and (not high or a["price"] <= high)]
    part = hits[(page - 1) * API_PER_PAGE:page * API_PER_PAGE]
    paging = "next" if page * API_PER_PAGE < len(hits) else "last"
    body = "".join(f"{a['id']}\t{a['end']}\t{a['price']}\t{a['title']}\n" for a in part)
    return f"Status: 200\nCTime: {int(time.time())}\nInterval: 1\nPaging: {paging}\nHit: {len(hits)}\n\n{body}"


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urllib.parse.urlsplit(self.path)
        host, path = url.hostname or "", url.path
        charset = "EUC-JP"
        q = {k: v[0] for k, v in urllib.parse.parse_qs(url.query, keep_blank_values=True, encoding="euc_jp").items()}
        kind, body = "text/html", None
        if host.startswith("search") and host.endswith(".auctions.yahoo.co.jp"):
            body = search_page(host, q)
        elif host.startswith("page") and path.startswith("/jp/auction/"):
            body = item_page(path.rsplit("/", 1)[-1])
        elif host == "rating.auctions.yahoo.co.jp":
            body = rating_page(q.get("userID", ""))
        elif host == "www.aucfan.com" and path == "/search_api":
            kind, body = "text/plain", market_price(q)
        elif host == "home.example" and path == "/auct/Zalbenex_yori.htm":
            charset = "Shift_JIS"
            with open(NOTICE, encoding="utf-8") as f:
                body = f.read()
        if body is None:
            self.send_error(404)
            return
        data = body.encode(charset)
        self.send_response(200)
        self.send_header("Content-Type", f"{kind}; charset={charset}")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, *args):
        pass


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
