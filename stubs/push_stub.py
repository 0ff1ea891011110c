# STAND-IN for the push service (FCM's legacy HTTP send endpoint), which can't be reached from here.
# run.sh starts it on 127.0.0.1; Web.config's FcmSendUrl points at it. Each POST is appended to the log file
# as one JSON line (path, headers, body), and answered the way the push service answers a single send.
import http.server, json, sys

port, log_path = int(sys.argv[1]), sys.argv[2]
count = 0

class Handler(http.server.BaseHTTPRequestHandler):
    def do_POST(self):
        global count
        body = self.rfile.read(int(self.headers.get('Content-Length', 0)))
        try:
            message = json.loads(body)
        except ValueError:
            self.send_response(400)
            self.end_headers()
            return
        count += 1
        with open(log_path, 'a') as log:
            log.write(json.dumps({'path': self.path, 'headers': dict(self.headers), 'body': message}) + '\n')
        reply = json.dumps({'multicast_id': count, 'success': 1, 'failure': 0, 'canonical_ids': 0,
                            'results': [{'message_id': '0:%d' % count}]}).encode()
        self.send_response(200)
        self.send_header('Content-Type', 'application/json')
        self.send_header('Content-Length', str(len(reply)))
        self.end_headers()
        self.wfile.write(reply)

    def log_message(self, *args):
        pass

http.server.HTTPServer(('127.0.0.1', port), Handler).serve_forever()
