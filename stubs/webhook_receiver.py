#!/usr/bin/env python3
# Stand-in for a Discord, Teams or Slack webhook endpoint. Listens on 127.0.0.1 at the port given
# on the command line, prints each POSTed JSON body and answers 204, so that
# BackupEngine.SendWebhookMessage gets its success response.
# Usage: python3 stubs/webhook_receiver.py 8099   then type http://127.0.0.1:8099/ as the URL.
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer


class Receiver(BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        print(body.decode("utf-8", "replace"), flush=True)
        self.send_response(204)
        self.end_headers()


HTTPServer(("127.0.0.1", int(sys.argv[1])), Receiver).serve_forever()
