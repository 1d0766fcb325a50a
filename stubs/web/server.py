#!/usr/bin/env python3
"""Stand-in for the IP directory (bravito.com/ip/index.php) and the upgrade server
(jaltafen.com/upgrader.php), reached as an HTTP proxy (http_proxy=http://127.0.0.1:PORT/).
Usage: server.py PORT FOLDER, where FOLDER holds the stand-in programs P.exe that the upgrade
server hands out."""
import base64, datetime, os, sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs

port, folder = int(sys.argv[1]), sys.argv[2]
addresses = {}  # (email, side) -> (address, port)


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        query = {k: v[0] for k, v in parse_qs(url.query).items()}
        if url.path.endswith("/ip/index.php"):
            email = query.get("email", "")
            addresses[(email, query.get("side", ""))] = (self.client_address[0], query.get("port", ""))
            address, listening = addresses.get((email, "server"), addresses[(email, query.get("side", ""))])
            self.answer(f"ip : {address}<br>port : {listening}<br>")
        elif url.path.endswith("/upgrader.php"):
            file = os.path.join(folder, os.path.basename(query.get("program", "")) + ".exe")
            if not os.path.isfile(file):
                return self.send_error(404)
            if query.get("upgrade") == "upgradenow":
                with open(file, "rb") as f:
                    data = f.read()
            else:
                data = datetime.date.fromtimestamp(os.path.getmtime(file)).strftime("%Y%m%d").encode()
            self.answer(base64.b64encode(data).decode())
        else:
            self.send_error(404)

    def answer(self, text):
        body = text.encode()
        self.send_response(200)
        self.send_header("Content-Type", "text/html")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
