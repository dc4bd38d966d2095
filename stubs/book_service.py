# Stands in for the online book service that MelneVik/OnlineGet.cs talks to, which cannot
# be reached here. Python 3 standard library only.
#
# Usage: python3 stubs/book_service.py [port] [catalogue.json]
#   port       defaults to 8090; 0 lets the system pick a free one. The port in use is printed
#              on the first line of standard output: "listening on 127.0.0.1:PORT".
#   catalogue  defaults to catalogue.json beside this file. It is read again on every request,
#              so chapters added to it are served as updates.
#   --verbose  anywhere on the command line logs each request to standard error.
#
# The client reaches it as an HTTP proxy (http_proxy=http://127.0.0.1:PORT): the request line
# holds the absolute URL, and only its path and query are used (the host is ignored). Plain paths
# are answered the same way.
#
# Routes (every reply is computed from the request and the catalogue):
#   /api/app/search (keyword, p)               JSON page of books whose title or author contains
#                                              the keyword, 2 a page, p 1-based
#   /api/app/menu (md)                         JSON {update:"all", status, type, chapter, book}
#   /api/app/menu (md, c4..c6 .title/.cmd)     chapters after c6, update "append"; an unknown c6
#                                              answers as without anchors
#   /api/app/chapter (md, url)                 one chapter
#   /api/app/chapter (md, c4..c6, count)       the count chapters just before c4
#   /api/app/chapter (md, c1..c3, count)       the count chapters just after c3
#   /novel/ajax/similarChapter (md, cmd)       JSON [{md, urlExt}]: the same chapter (same cmd)
#                                              in the book's other sources, [] if none
#   /cover/<md>.png                            the book's cover, a small PNG; a book's picurl
#                                              names the host the request named (the client's
#                                              service host when proxied), so it comes back here
# Chapter replies are GBK text: one line {"detail":[{name,cmd,url},...]} ending in "\n", then the
# chapter texts (HTML, paragraphs joined by <br/>, no newlines) joined by the separator token.
# An unknown md or path answers 404.

import hashlib
import json
import os
import struct
import sys
import zlib
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qsl, urlsplit

# The separator the client splits chapter replies on: the hidden string table's token for offset
# 940 (see YouBook/YouBook/LookupTable.cs).
SEPARATOR = "#940"
PAGE_SIZE = 2
DEFAULT_PORT = 8090
HOST = "127.0.0.1"
COVER_WIDTH = 60
COVER_HEIGHT = 80

HERE = os.path.dirname(os.path.abspath(__file__))
CATALOGUE_PATH = os.path.join(HERE, "catalogue.json")
VERBOSE = False


class NotFound(Exception):
    pass


class BadRequest(Exception):
    pass


# ---------------------------------------------------------------- catalogue

class Entry:
    """One md of the catalogue: a listed book or one of its sources."""

    def __init__(self, md, info, chapters, group, listed):
        self.md = md
        self.info = info          # the book's fields (book, author, type, status, date, desc)
        self.chapters = chapters  # [{name, cmd, url, text}]
        self.group = group        # every Entry of the same book, the primary first
        self.listed = listed      # shown by search

    def index_by_cmd(self, cmd):
        for i, c in enumerate(self.chapters):
            if c.get("cmd") == cmd:
                return i
        return -1

    def index_by_title(self, title):
        for i, c in enumerate(self.chapters):
            if c.get("name") == title:
                return i
        return -1

    def book_json(self, base):
        latest = self.chapters[-1]["name"] if self.chapters else ""
        return {
            "md": self.md,
            "book": self.info.get("book", ""),
            "author": self.info.get("author", ""),
            "type": self.info.get("type", ""),
            "desc": self.info.get("desc", ""),
            "chapter": latest,
            "chapterNum": len(self.chapters),
            "date": self.info.get("date", ""),
            "status": self.info.get("status", ""),
            "picurl": "%s/cover/%s.png?v=1" % (base, self.md),
        }


def load_catalogue():
    """Reads the catalogue file; returns (entries by md, listed entries in file order)."""
    with open(CATALOGUE_PATH, "r", encoding="utf-8") as f:
        data = json.load(f)
    by_md = {}
    listed = []
    for b in data.get("books", []):
        info = {k: b.get(k, "") for k in ("book", "author", "type", "status", "date", "desc")}
        group = []
        primary = Entry(b["md"], info, list(b.get("chapters", [])), group, True)
        group.append(primary)
        for s in b.get("sources", []):
            sinfo = dict(info)
            for k in ("book", "author", "type", "status", "date", "desc"):
                if k in s:
                    sinfo[k] = s[k]
            group.append(Entry(s["md"], sinfo, list(s.get("chapters", [])), group, False))
        for e in group:
            by_md[e.md] = e
        listed.append(primary)
    return by_md, listed


def chapter_basic(c):
    return {"name": c.get("name", ""), "cmd": c.get("cmd", ""), "url": c.get("url", "")}


def chapter_html(c):
    """The chapter's text as one line of HTML: paragraphs joined by <br/>."""
    text = c.get("text", "")
    paras = text if isinstance(text, list) else [text]
    lines = []
    for p in paras:
        for line in str(p).replace("\r\n", "\n").replace("\r", "\n").split("\n"):
            line = line.strip()
            if line:
                lines.append("\u3000\u3000" + line)
    html = "<br/>".join(lines)
    # The reply must hold the separator only between chapters.
    return html.replace(SEPARATOR, "# 940")


# ---------------------------------------------------------------- replies

def get_entry(params):
    md = params.get("md", "")
    by_md, _ = load_catalogue()
    entry = by_md.get(md)
    if entry is None:
        raise NotFound("unknown md")
    return entry


def anchor_index(entry, params, name):
    """Position of the anchor chapter cN: by its cmd, else by its title; -1 when unknown."""
    cmd = params.get(name + ".cmd", "")
    title = params.get(name + ".title", "")
    i = entry.index_by_cmd(cmd) if cmd else -1
    if i < 0 and title:
        i = entry.index_by_title(title)
    return i


def parse_count(params):
    raw = params.get("count", "1").strip() or "1"
    try:
        count = int(raw)
    except ValueError:
        raise BadRequest("count is not a number")
    if count < 1:
        raise BadRequest("count must be at least 1")
    return count


def reply_search(params, base):
    keyword = params.get("keyword", "").strip()
    try:
        page = int(params.get("p", "1"))
    except ValueError:
        page = 1
    if page < 1:
        page = 1
    _, listed = load_catalogue()
    hits = []
    if keyword:
        k = keyword.casefold()
        hits = [e for e in listed
                if k in e.info.get("book", "").casefold() or k in e.info.get("author", "").casefold()]
    total = len(hits)
    pages = (total + PAGE_SIZE - 1) // PAGE_SIZE
    start = (page - 1) * PAGE_SIZE
    return {
        "pagetotal": pages,
        "pagesize": PAGE_SIZE,
        "pagenum": page,
        "totalnum": total,
        "list": [e.book_json(base) for e in hits[start:start + PAGE_SIZE]],
    }


def reply_menu(params, base):
    entry = get_entry(params)
    chapters = entry.chapters
    update = "all"
    if any(k in params for k in ("c6.cmd", "c6.title")):
        i = anchor_index(entry, params, "c6")
        if i >= 0:
            update = "append"
            chapters = entry.chapters[i + 1:]
    return {
        "update": update,
        "status": entry.info.get("status", ""),
        "type": entry.info.get("type", ""),
        "chapter": [chapter_basic(c) for c in chapters],
        "book": entry.book_json(base),
    }


def reply_chapter(params):
    """Returns the chapters asked for, in book order."""
    entry = get_entry(params)
    chs = entry.chapters
    if "url" in params:
        for c in chs:
            if c.get("url") == params["url"]:
                return [c]
        raise NotFound("unknown chapter url")
    has = lambda n: (n + ".cmd") in params or (n + ".title") in params
    if has("c4") or has("c5") or has("c6"):
        count = parse_count(params)
        # The range ends just before c4; c5 or c6 stand in for it when c4 is unknown.
        end = -1
        for offset, name in enumerate(("c4", "c5", "c6")):
            i = anchor_index(entry, params, name)
            if i >= 0:
                end = i - offset
                break
        if end < 0:
            raise NotFound("unknown anchor chapters")
        return chs[max(0, end - count):end]
    if has("c1") or has("c2") or has("c3"):
        count = parse_count(params)
        # The range starts just after c3; c2 or c1 stand in for it when c3 is unknown.
        begin = -1
        for offset, name in enumerate(("c3", "c2", "c1")):
            i = anchor_index(entry, params, name)
            if i >= 0:
                begin = i + offset + 1
                break
        if begin < 0:
            raise NotFound("unknown anchor chapters")
        return chs[begin:begin + count]
    raise BadRequest("give url, or c4..c6 or c1..c3 anchors with count")


def chapter_body(chapters):
    head = json.dumps({"detail": [chapter_basic(c) for c in chapters]},
                      ensure_ascii=False, separators=(",", ":"))
    body = head + "\n" + SEPARATOR.join(chapter_html(c) for c in chapters)
    return body.encode("gbk", errors="replace")


def reply_similar(params):
    entry = get_entry(params)
    cmd = params.get("cmd", "")
    result = []
    if entry.index_by_cmd(cmd) >= 0:
        for other in entry.group:
            if other is entry:
                continue
            i = other.index_by_cmd(cmd)
            if i >= 0:
                result.append({"md": other.md, "urlExt": other.chapters[i].get("url", "")})
    return result


def png_bytes(width, height, rgb):
    """A solid-colour PNG with a darker frame and a lighter band, built with zlib and struct."""
    r, g, b = rgb
    dark = bytes((r * 3 // 5, g * 3 // 5, b * 3 // 5))
    light = bytes((min(255, r + 60), min(255, g + 60), min(255, b + 60)))
    fill = bytes((r, g, b))
    rows = []
    for y in range(height):
        row = bytearray(b"\x00")  # filter type none
        for x in range(width):
            if x < 3 or y < 3 or x >= width - 3 or y >= height - 3:
                row += dark
            elif height // 4 <= y < height // 4 + 10:
                row += light
            else:
                row += fill
        rows.append(bytes(row))
    raw = b"".join(rows)

    def chunk(kind, data):
        c = kind + data
        return struct.pack(">I", len(data)) + c + struct.pack(">I", zlib.crc32(c) & 0xFFFFFFFF)

    ihdr = struct.pack(">IIBBBBB", width, height, 8, 2, 0, 0, 0)
    return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", ihdr)
            + chunk(b"IDAT", zlib.compress(raw, 9)) + chunk(b"IEND", b""))


def reply_cover(md):
    by_md, _ = load_catalogue()
    if md not in by_md:
        raise NotFound("unknown md")
    h = hashlib.md5(md.encode("utf-8")).digest()
    # Keep the colour mid-toned so the frame and band stay visible.
    rgb = tuple(64 + h[i] % 128 for i in range(3))
    return png_bytes(COVER_WIDTH, COVER_HEIGHT, rgb)


# ---------------------------------------------------------------- HTTP

def parse_target(target, host_header):
    """Base URL (scheme://host the request named), path and query parameters of an absolute URL or a plain path. Query values are
    percent-encoded UTF-8 (GBK is tried when that fails); pieces with no '=' (the client's
    appended ticks) come out with an empty value and are not looked at."""
    # The request line was decoded as Latin-1; raw UTF-8 bytes in it are put back.
    try:
        target = target.encode("latin-1").decode("utf-8")
    except (UnicodeEncodeError, UnicodeDecodeError):
        pass
    parts = urlsplit(target)
    path = parts.path or "/"
    if not target.startswith("/") and not parts.scheme:
        path = "/" + path
    try:
        pairs = parse_qsl(parts.query, keep_blank_values=True, encoding="utf-8", errors="strict")
    except UnicodeDecodeError:
        pairs = parse_qsl(parts.query, keep_blank_values=True, encoding="gbk", errors="replace")
    params = {}
    for k, v in pairs:
        params.setdefault(k, v)
    if parts.scheme and parts.netloc:
        base = "%s://%s" % (parts.scheme, parts.netloc)
    else:
        base = "http://%s" % (host_header or HOST)
    return base, path, params


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"
    server_version = "BookService/1.0"

    def log_message(self, fmt, *args):
        if VERBOSE:
            sys.stderr.write("%s - %s\n" % (self.address_string(), fmt % args))

    def send_body(self, status, ctype, body):
        self.send_response(status)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        if self.command != "HEAD":
            self.wfile.write(body)

    def send_json(self, obj):
        body = json.dumps(obj, ensure_ascii=False).encode("utf-8")
        self.send_body(200, "application/json; charset=utf-8", body)

    def send_text(self, status, text):
        self.send_body(status, "text/plain; charset=utf-8", (text + "\n").encode("utf-8"))

    def do_GET(self):
        try:
            base, path, params = parse_target(self.path, self.headers.get("Host", ""))
            if path == "/api/app/search":
                self.send_json(reply_search(params, base))
            elif path == "/api/app/menu":
                self.send_json(reply_menu(params, base))
            elif path == "/api/app/chapter":
                self.send_body(200, "text/html; charset=gbk", chapter_body(reply_chapter(params)))
            elif path == "/novel/ajax/similarChapter":
                self.send_json(reply_similar(params))
            elif path.startswith("/cover/") and path.endswith(".png"):
                self.send_body(200, "image/png", reply_cover(path[len("/cover/"):-len(".png")]))
            else:
                raise NotFound("unknown path")
        except NotFound as e:
            self.send_text(404, "not found: %s" % e)
        except BadRequest as e:
            self.send_text(400, "bad request: %s" % e)
        except (OSError, ValueError, KeyError, TypeError) as e:
            # A catalogue being rewritten, or not valid: answer and keep serving.
            self.send_text(500, "catalogue error: %s" % e)

    do_HEAD = do_GET


def main(argv):
    global VERBOSE, CATALOGUE_PATH
    args = [a for a in argv if a != "--verbose"]
    VERBOSE = len(args) != len(argv)
    port = DEFAULT_PORT
    if args:
        try:
            port = int(args[0])
        except ValueError:
            sys.exit("usage: book_service.py [port] [catalogue.json] [--verbose]")
    if len(args) > 1:
        CATALOGUE_PATH = os.path.abspath(args[1])
    load_catalogue()  # fail at start, not on the first request, if the file is unreadable
    server = ThreadingHTTPServer((HOST, port), Handler)
    server.daemon_threads = True
    print("listening on %s:%d" % (HOST, server.server_address[1]), flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass
    finally:
        server.server_close()


if __name__ == "__main__":
    main(sys.argv[1:])
