#!/usr/bin/env python3
"""Stand-in for the vendor's download server and installation report web service.

Serves the files under content/ (paths matched without regard to case, `Range: bytes=N-`
honoured) and takes the SOAP 1.1 call Log(string message) at
/installationreportservice/service.asmx, appending each message as one line to the log file.
Listens on 127.0.0.1 only.

    python3 server.py [--port 8642] [--content DIR] [--log FILE]
"""

import argparse
import os
import re
import sys
import threading
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import unquote, urlsplit
from xml.sax.saxutils import escape

HERE = os.path.dirname(os.path.abspath(__file__))
SERVICE_PATH = "/installationreportservice/service.asmx"
SOAP_ENV = "http://schemas.xmlsoap.org/soap/envelope/"
TEMPURI = "http://tempuri.org/"
LOG_ACTION = TEMPURI + "Log"

CONTENT_TYPES = {".xml": "text/xml", ".cab": "application/vnd.ms-cab-compressed"}

SOAP_RESPONSE = (
    '<?xml version="1.0" encoding="utf-8"?>'
    '<soap:Envelope xmlns:soap="http://schemas.xmlsoap.org/soap/envelope/"'
    ' xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance"'
    ' xmlns:xsd="http://www.w3.org/2001/XMLSchema">'
    '<soap:Body>{}</soap:Body></soap:Envelope>')


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"   # keep-alive and `Expect: 100-continue`, as IIS would
    server_version = "ServerStandIn/1.0"
    timeout = 60
    content_dir = None
    log_file = None
    log_lock = threading.Lock()

    # ----- logging: one line per request on stderr
    def log_request(self, code="-", size="-"):
        sys.stderr.write("%s %s %s\n" % (self.command, self.path, code))

    def log_error(self, *args):
        pass

    # ----- GET: static files
    def do_GET(self):
        self.serve_file()

    def resolve(self, url_path):
        """Returns the file for url_path, matching each segment without regard to case,
        None when there is none, or False for a path that tries to leave the content folder."""
        path = self.content_dir
        for segment in unquote(url_path).replace("\\", "/").split("/"):
            if segment in ("", "."):
                continue
            if segment == ".." or "\0" in segment:
                return False
            if not os.path.isdir(path):
                return None
            names = os.listdir(path)
            if segment in names:
                path = os.path.join(path, segment)
                continue
            folded = segment.casefold()
            match = sorted(n for n in names if n.casefold() == folded)
            if not match:
                return None
            path = os.path.join(path, match[0])
        return path if os.path.isfile(path) else None

    def serve_file(self):
        path = self.resolve(urlsplit(self.path).path)
        if path is False:
            self.send_plain(403, "Forbidden")
            return
        if path is None:
            self.send_plain(404, "Not found")
            return
        size = os.path.getsize(path)
        start, status = 0, 200
        m = re.match(r"^\s*bytes\s*=\s*(\d+)\s*-\s*$", self.headers.get("Range", ""))
        if m:   # bytes=N-: the bytes from N on, as the installer's Downloader asks
            start = int(m.group(1))
            if start >= size:
                self.send_response(416)
                self.send_header("Content-Range", "bytes */%d" % size)
                self.send_header("Content-Length", "0")
                self.end_headers()
                return
            status = 206
        length = size - start
        ext = os.path.splitext(path)[1].lower()
        self.send_response(status)
        self.send_header("Content-Type", CONTENT_TYPES.get(ext, "application/octet-stream"))
        self.send_header("Content-Length", str(length))
        self.send_header("Accept-Ranges", "bytes")
        if status == 206:
            self.send_header("Content-Range", "bytes %d-%d/%d" % (start, size - 1, size))
        self.end_headers()
        with open(path, "rb") as f:
            f.seek(start)
            while length > 0:
                chunk = f.read(min(length, 65536))
                if not chunk:
                    break
                self.wfile.write(chunk)
                length -= len(chunk)

    def send_plain(self, code, text, content_type="text/plain; charset=utf-8"):
        body = text.encode("utf-8")
        self.send_response(code)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    # ----- POST: the installation report web service
    def read_body(self):
        return self.rfile.read(int(self.headers.get("Content-Length") or 0))

    def do_POST(self):
        if urlsplit(self.path).path.lower() != SERVICE_PATH:
            self.read_body()
            self.send_plain(404, "Not found")
            return
        try:
            body = self.read_body()
            action = self.headers.get("SOAPAction", "").strip().strip('"')
            if action not in ("", LOG_ACTION):
                raise ValueError("Unknown SOAPAction: " + action)
            envelope = ET.fromstring(body)
            if envelope.tag != "{%s}Envelope" % SOAP_ENV:
                raise ValueError("Not a SOAP 1.1 envelope")
            call = envelope.find("{%s}Body/{%s}Log" % (SOAP_ENV, TEMPURI))
            if call is None:
                raise ValueError("No Log call in the SOAP body")
            element = call.find("{%s}message" % TEMPURI)
            message = "" if element is None else (element.text or "")
        except Exception as e:   # bad request: SOAP fault
            self.send_soap(500, '<soap:Fault><faultcode>soap:Client</faultcode>'
                                '<faultstring>%s</faultstring><detail /></soap:Fault>' % escape(str(e)))
            return
        line = message.replace("\r\n", " ").replace("\r", " ").replace("\n", " ")
        with self.log_lock:
            with open(self.log_file, "a", encoding="utf-8") as f:
                f.write(line + "\n")
                f.flush()
        self.send_soap(200, '<LogResponse xmlns="http://tempuri.org/">'
                            '<LogResult>true</LogResult></LogResponse>')

    def send_soap(self, code, body_xml):
        self.send_plain(code, SOAP_RESPONSE.format(body_xml), "text/xml; charset=utf-8")


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--port", type=int, default=8642)
    parser.add_argument("--content", default=os.path.join(HERE, "content"))
    parser.add_argument("--log", default=os.path.join(HERE, "report.log"))
    args = parser.parse_args()

    Handler.content_dir = os.path.abspath(args.content)
    Handler.log_file = os.path.abspath(args.log)
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    server.daemon_threads = True
    sys.stderr.write("Serving %s on http://127.0.0.1:%d/ (report log: %s)\n"
                     % (Handler.content_dir, server.server_address[1], Handler.log_file))
    sys.stderr.flush()
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass
    finally:
        server.server_close()


if __name__ == "__main__":
    main()
