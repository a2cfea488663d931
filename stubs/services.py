"""Stand-ins for the outside services the site calls, on 127.0.0.1:8081 (Web.config points at them):
- SMS gateways (/send.aspx with numbers=, /pushsms.php with to=): each message is appended, with its
  number, to the outbox file (first argument) as one line "number<TAB>message".
- IFSC lookup (/ifsc/<IFSC>) and PIN code lookup (/pincode/<PIN>): answer from the small tables below.
- Payment gateway: initiateTransaction hands out a transaction token for a signed request; the payment
  page always answers that the payment is not made (no payment can be made here)."""
import json, sys, uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlparse, parse_qs

OUTBOX = sys.argv[1]
BRANCHES = {"SBIN0000691": {"BANK": "State Bank of India", "BRANCH": "Moradabad", "CITY": "Moradabad", "STATE": "Uttar Pradesh"},
            "PUNB0123400": {"BANK": "Punjab National Bank", "BRANCH": "Civil Lines", "CITY": "Budaun", "STATE": "Uttar Pradesh"}}
POST_OFFICES = {"244001": [{"Name": "Moradabad H.O", "District": "Moradabad", "State": "Uttar Pradesh"}],
                "243601": [{"Name": "Budaun H.O", "District": "Budaun", "State": "Uttar Pradesh"}]}


class Handler(BaseHTTPRequestHandler):
    def answer(self, status, body, kind="application/json"):
        data = (body if isinstance(body, str) else json.dumps(body)).encode()
        self.send_response(status)
        self.send_header("Content-Type", kind)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        url = urlparse(self.path)
        query = parse_qs(url.query)
        parts = url.path.strip("/").split("/")
        if parts[0] in ("send.aspx", "pushsms.php"):
            number = query.get("numbers" if parts[0] == "send.aspx" else "to", [""])[0]
            message = query.get("message", [""])[0].replace("\n", " ")
            with open(OUTBOX, "a") as outbox:
                outbox.write(number + "\t" + message + "\n")
            self.answer(200, "sent", "text/plain")
        elif parts[0] == "ifsc" and len(parts) == 2 and parts[1].upper() in BRANCHES:
            self.answer(200, dict(BRANCHES[parts[1].upper()], IFSC=parts[1].upper()))
        elif parts[0] == "ifsc":
            self.answer(404, "Not Found")
        elif parts[0] == "pincode" and len(parts) == 2 and parts[1] in POST_OFFICES:
            self.answer(200, [{"Message": "Found", "Status": "Success", "PostOffice": POST_OFFICES[parts[1]]}])
        elif parts[0] == "pincode":
            self.answer(200, [{"Message": "No records found", "Status": "Error", "PostOffice": None}])
        else:
            self.answer(404, "Not Found")

    def do_POST(self):
        request = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        if self.path.startswith("/theia/api/v1/initiateTransaction"):
            body = json.loads(request)
            if body.get("head", {}).get("signature") and body["body"].get("mid") and body["body"].get("orderId"):
                result = {"resultStatus": "S", "resultCode": "0000", "resultMsg": "Success"}
                reply = {"resultInfo": result, "txnToken": uuid.uuid4().hex}
            else:
                reply = {"resultInfo": {"resultStatus": "F", "resultCode": "2005", "resultMsg": "Checksum provided is invalid"}}
            self.answer(200, {"head": {"version": "v1"}, "body": reply})
        elif self.path.startswith("/theia/api/v1/showPaymentPage"):
            self.answer(200, "<html><body><h2>Payment not made</h2><p>This payment gateway stand-in takes no payments.</p></body></html>", "text/html")
        else:
            self.answer(404, "Not Found")


ThreadingHTTPServer(("127.0.0.1", 8081), Handler).serve_forever()
