#!/usr/bin/env python3
"""Stand-in for VelreLor's servers (legal.example, app-backend.example, firmware-api.example).

Not the real services: one process on 127.0.0.1 that the app reaches as its HTTPS proxy. It answers
each CONNECT itself, opens TLS with the stand-in's own certificate for the app's hosts, and serves:
- legal.example: GET /legal/privacy.html and /legal/eula.html from the files in legal/;
- app-backend.example: POST /api/check, /api/register, /api/verify/send, /api/verify, with accounts
  kept in STATE/accounts.json (read at the start, written on each change) and each activation code
  mailed as a file into STATE/outbox/<address>.txt;
- firmware-api.example: POST /api/upload, each report appended to STATE/uploads.jsonl.
Any other path answers 404; an API call without a Bearer authorization answers 401.

Usage: standin_server.py CERT.pem KEY.pem STATE_DIR   (prints the port it listens on)
"""
import http.server
import json
import os
import secrets
import socketserver
import ssl
import sys
import threading
import urllib.parse

CERT, KEY, STATE = sys.argv[1:4]
HERE = os.path.dirname(os.path.abspath(__file__))
OUTBOX = os.path.join(STATE, "outbox")
ACCOUNTS = os.path.join(STATE, "accounts.json")
TLS = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
TLS.load_cert_chain(CERT, KEY)
accounts = {}  # address -> {"name", "lang", "verified", "code"}
lock = threading.Lock()


def save():
    with open(ACCOUNTS, "w", encoding="utf-8") as stored:
        json.dump(accounts, stored)


def mail_code(email, account):
    account["code"] = f"{secrets.randbelow(1000000):06d}"
    save()
    with open(os.path.join(OUTBOX, email + ".txt"), "w", encoding="utf-8") as mail:
        mail.write(f"To: {email}\nSubject: VelreLor activation code\n\n"
                   f"Hello {account['name']},\nyour activation code is {account['code']}\n")


class Api(http.server.BaseHTTPRequestHandler):
    def host(self):
        return (self.headers.get("Host") or "").split(":")[0]

    def reply(self, status, body=b"", kind="application/json"):
        self.send_response(status)
        self.send_header("Content-Type", kind)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        url = urllib.parse.urlsplit(self.path)
        name = {"/legal/privacy.html": "privacy.html", "/legal/eula.html": "eula.html"}.get(url.path)
        if self.host() != "legal.example" or name is None:
            return self.reply(404)
        with open(os.path.join(HERE, "legal", name), "rb") as document:
            self.reply(200, document.read(), "text/html; charset=utf-8")

    def do_POST(self):
        route = (self.host(), urllib.parse.urlsplit(self.path).path)
        handler = ROUTES.get(route)
        if handler is None:
            return self.reply(404)
        if not (self.headers.get("Authorization") or "").startswith("Bearer "):
            return self.reply(401)
        data = json.loads(self.rfile.read(int(self.headers.get("Content-Length") or 0)) or b"{}")
        with lock:
            status, answer = handler(data)
        self.reply(status, json.dumps(answer).encode())

    def log_message(self, format, *args):
        pass


def check(data):
    account = accounts.get(data.get("email"))
    return 200, {"exists": account is not None, "verified": bool(account and account["verified"])}


def register(data):
    email = data.get("email")
    if not email or email in accounts:
        return 409, {"error": "account exists"}
    accounts[email] = {"name": data.get("name"), "lang": data.get("lang"), "verified": False}
    mail_code(email, accounts[email])
    return 200, {"success": True}


def send_code(data):
    account = accounts.get(data.get("email"))
    if account is None or account["verified"]:
        return 409, {"error": "no unverified account"}
    mail_code(data["email"], account)
    return 200, {"success": True}


def verify(data):
    account = accounts.get(data.get("email"))
    if account is None or account.get("code") is None or data.get("code") != account["code"]:
        return 400, {"error": "wrong or expired code"}
    account["verified"], account["code"] = True, None
    save()
    return 200, {"success": True}


def upload(data):
    report = {key: data.get(key) for key in ("Email", "MacAddress", "FirmwareFileName")}
    with open(os.path.join(STATE, "uploads.jsonl"), "a", encoding="utf-8") as reports:
        reports.write(json.dumps(report) + "\n")
    return 200, {"success": True}


ROUTES = {
    ("app-backend.example", "/api/check"): check,
    ("app-backend.example", "/api/register"): register,
    ("app-backend.example", "/api/verify/send"): send_code,
    ("app-backend.example", "/api/verify"): verify,
    ("firmware-api.example", "/api/upload"): upload,
}


class Tunnel(socketserver.StreamRequestHandler):
    rbufsize = 0

    def handle(self):
        request = self.rfile.readline().split()
        while self.rfile.readline() not in (b"\r\n", b"\n", b""):
            pass
        if len(request) < 2 or request[0] != b"CONNECT":
            self.wfile.write(b"HTTP/1.1 405 Method Not Allowed\r\nContent-Length: 0\r\n\r\n")
            return
        self.wfile.write(b"HTTP/1.1 200 Connection established\r\n\r\n")
        try:
            connection = TLS.wrap_socket(self.connection, server_side=True)
        except (ssl.SSLError, OSError):
            return
        Api(connection, self.client_address, self.server)
        connection.close()


class Server(socketserver.ThreadingTCPServer):
    daemon_threads = True
    allow_reuse_address = True


if __name__ == "__main__":
    os.makedirs(OUTBOX, exist_ok=True)
    if os.path.exists(ACCOUNTS):
        with open(ACCOUNTS, encoding="utf-8") as stored:
            accounts.update(json.load(stored))
    server = Server(("127.0.0.1", 0), Tunnel)
    print(server.server_address[1], flush=True)
    server.serve_forever()
