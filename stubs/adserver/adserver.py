#!/usr/bin/env python3
"""Stand-in for the maker's ad server: listens on 127.0.0.1 only (port from the first argument,
8765 by default) and answers any path, asked directly or as the http_proxy that the game's
requests go through, with the ads list (ads.json) or, for a path ending in .png, a blank
placeholder image (blank.png)."""
import http.server
import os
import sys

HERE = os.path.dirname(os.path.abspath(__file__))


class Handler(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        name = "blank.png" if self.path.split("?")[0].endswith(".png") else "ads.json"
        with open(os.path.join(HERE, name), "rb") as f:
            body = f.read()
        self.send_response(200)
        self.send_header("Content-Type", "image/png" if name == "blank.png" else "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, *args):
        pass


port = int(sys.argv[1]) if len(sys.argv) > 1 else 8765
http.server.ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
