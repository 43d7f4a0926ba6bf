#!/usr/bin/env python3
"""Stand-in for the two feed sites that the console program names, which can't be reached here.

An HTTP proxy on 127.0.0.1 (the program reaches it through HTTP_PROXY): a GET for any URL is
answered with the RSS file in this folder named after the URL's last path segment, else 404.
Usage: python3 stubs/feeds/server.py [port]   (default 8765)
"""
import os
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit

FOLDER = os.path.dirname(os.path.abspath(__file__))


class FeedHandler(BaseHTTPRequestHandler):
    def do_GET(self):
        name = urlsplit(self.path).path.rstrip("/").rsplit("/", 1)[-1]
        path = os.path.join(FOLDER, name + ".xml")
        if not name or not os.path.isfile(path):
            self.send_error(404)
            return
        with open(path, "rb") as f:
            body = f.read()
        self.send_response(200)
        self.send_header("Content-Type", "application/rss+xml")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8765
    ThreadingHTTPServer(("127.0.0.1", port), FeedHandler).serve_forever()
