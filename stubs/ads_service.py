# A plain stand-in for the ads web service, reached as an HTTP proxy on 127.0.0.1.
# /API/softwareapi/Ads?ProgramId=N answers the AdRotator entries of FOLDER/ads.xml for program N;
# any other path answers the file of that name in FOLDER.
# Usage: python3 stubs/ads_service.py [port] [folder]
import mimetypes, os, sys
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs, urlsplit

PORT = int(sys.argv[1]) if len(sys.argv) > 1 else 8731
FOLDER = sys.argv[2] if len(sys.argv) > 2 else os.path.join(os.path.dirname(os.path.abspath(__file__)), "ads")


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        if url.path == "/API/softwareapi/Ads":
            program = parse_qs(url.query).get("ProgramId", [""])[0]
            ads = ET.Element("ArrayOfAdRotator")
            ads.extend(ad for ad in ET.parse(os.path.join(FOLDER, "ads.xml")).getroot() if ad.findtext("ProgramId") == program)
            return self.answer(ET.tostring(ads, "utf-8"), "application/xml; charset=utf-8")
        path = os.path.join(FOLDER, os.path.basename(url.path))
        if not os.path.isfile(path):
            return self.send_error(404)
        with open(path, "rb") as file:
            self.answer(file.read(), mimetypes.guess_type(path)[0] or "application/octet-stream")

    def answer(self, body, content_type):
        self.send_response(200)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


HTTPServer(("127.0.0.1", PORT), Handler).serve_forever()
