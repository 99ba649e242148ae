#!/usr/bin/env python3
"""Stand-in for the express tracking service (kuaidi100's real-time query), which cannot be reached from here.

POST /poll/query.do on 127.0.0.1:8082 with the form customer, sign, param: checks customer and the sign
(upper-case MD5 of param + express_key + customer) and answers the track of param's com + num from kuaidi100.json.
"""
import hashlib, json, os, urllib.parse
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

HERE = os.path.dirname(os.path.abspath(__file__))
SETTINGS = {e.get('key'): e.get('value') for e in ET.parse(os.path.join(HERE, '..', 'src', 'Web.config')).iter('add') if e.get('key')}
with open(os.path.join(HERE, 'kuaidi100.json'), encoding='utf-8') as f:
    WAYBILLS = json.load(f)


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        length = int(self.headers.get('Content-Length') or 0)
        form = {k: v[0] for k, v in urllib.parse.parse_qs(self.rfile.read(length).decode()).items()}
        param = form.get('param', '')
        customer = SETTINGS['express_customer']
        expected = hashlib.md5((param + SETTINGS['express_key'] + customer).encode()).hexdigest().upper()
        if self.path != '/poll/query.do' or form.get('customer') != customer or form.get('sign') != expected:
            answer = {'result': False, 'returnCode': '400', 'message': 'bad customer or sign'}
        else:
            query = json.loads(param)
            track = WAYBILLS.get(query.get('com'), {}).get(query.get('num'))
            if track is None:
                answer = {'result': False, 'returnCode': '500', 'message': 'no track for this waybill'}
            else:
                answer = {'message': 'ok', 'status': '200', 'com': query['com'], 'nu': query['num'], 'data': track}
        data = json.dumps(answer, ensure_ascii=False).encode()
        self.send_response(200)
        self.send_header('Content-Type', 'application/json; charset=utf-8')
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)


ThreadingHTTPServer(('127.0.0.1', 8082), Handler).serve_forever()
