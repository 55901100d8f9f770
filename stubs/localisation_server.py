# Stand-in for the spreadsheet service LiveUpdateManager asks: serves the localisation files of a folder.
import argparse
import os
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs, urlparse

COLUMNS = {"2": "EN", "3": "PT", "4": "FR"}


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlparse(self.path)
        if url.path != "/gdocs/getxmlparsed_locale_espt.php":
            self.send_error(404)
            return
        code = COLUMNS.get(parse_qs(url.query).get("localecolumn", [""])[0])
        path = os.path.join(self.server.folder, "Localisations_%s.txt" % code)
        if code and not os.path.isfile(path):
            self.send_error(404)
            return
        body = b""
        if code:
            with open(path, "rb") as f:
                body = f.read()
        self.send_response(200)
        self.send_header("Content-Type", "text/plain; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    repo = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=8080)
    parser.add_argument("--folder", default=os.path.join(repo, "src", "StreamingAssets", "Localisation"))
    args = parser.parse_args()
    server = HTTPServer(("", args.port), Handler)
    server.folder = args.folder
    server.serve_forever()
