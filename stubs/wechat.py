#!/usr/bin/env python3
"""Stand-in for WeChat's API and WeChat Pay, which cannot be reached from here (127.0.0.1:8081).

GET  /sns/jscode2session  the openid of a login code, with a new session key
GET  /stub/phone          the WeChat client's part of getPhoneNumber: the phone encrypted with the session key
POST /pay/unifiedorder    a signed unified order gets a prepay_id
POST /stub/pay            the payer pays out_trade_no: sends the signed payment notice to its notify_url
"""
import base64, hashlib, json, os, subprocess, time, urllib.parse, urllib.request, uuid
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

CONFIG = os.path.join(os.path.dirname(os.path.abspath(__file__)), '..', 'src', 'Web.config')
SETTINGS = {e.get('key'): e.get('value') for e in ET.parse(CONFIG).iter('add') if e.get('key')}
sessions = {}  # openid -> session key (base64)
orders = {}    # out_trade_no -> the unified order's fields


def sign(fields):
    text = '&'.join(f'{k}={v}' for k, v in sorted(fields.items()) if k != 'sign' and v)
    return hashlib.md5((text + '&key=' + SETTINGS['wxpay_key']).encode()).hexdigest().upper()


def to_xml(fields):
    return '<xml>' + ''.join(f'<{k}><![CDATA[{v}]]></{k}>' for k, v in fields.items()) + '</xml>'


class Handler(BaseHTTPRequestHandler):
    def answer(self, body, status=200, kind='application/json'):
        data = body.encode()
        self.send_response(status)
        self.send_header('Content-Type', kind + '; charset=utf-8')
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        url = urllib.parse.urlparse(self.path)
        query = {k: v[0] for k, v in urllib.parse.parse_qs(url.query).items()}
        if url.path == '/sns/jscode2session':
            code = query.get('js_code', '')
            if not code:
                return self.answer(json.dumps({'errcode': 40029, 'errmsg': 'invalid code'}, separators=(',', ':')))
            openid = 'o' + hashlib.sha1(code.encode()).hexdigest()[:27]
            sessions[openid] = base64.b64encode(os.urandom(16)).decode()
            return self.answer(json.dumps({'session_key': sessions[openid], 'openid': openid}, separators=(',', ':')))
        if url.path == '/stub/phone':
            key = sessions.get(query.get('openid'))
            if key is None:
                return self.answer('{"errmsg":"no session for this openid"}', 404)
            iv = os.urandom(16)
            plain = json.dumps({'phoneNumber': query.get('phone', '')}).encode()
            encrypted = subprocess.run(['openssl', 'enc', '-aes-128-cbc', '-K', base64.b64decode(key).hex(), '-iv', iv.hex()],
                                       input=plain, capture_output=True, check=True).stdout
            return self.answer(json.dumps({'encryptedData': base64.b64encode(encrypted).decode(),
                                           'iv': base64.b64encode(iv).decode()}))
        self.answer('{}', 404)

    def do_POST(self):
        url = urllib.parse.urlparse(self.path)
        body = self.rfile.read(int(self.headers.get('Content-Length') or 0)).decode()
        if url.path == '/pay/unifiedorder':
            fields = {c.tag: c.text or '' for c in ET.fromstring(body)}
            required = ['appid', 'mch_id', 'nonce_str', 'body', 'out_trade_no', 'total_fee', 'spbill_create_ip',
                        'notify_url', 'trade_type', 'openid', 'sign']
            missing = [k for k in required if not fields.get(k)]
            if missing:
                return self.answer(to_xml({'return_code': 'FAIL', 'return_msg': 'missing ' + ','.join(missing)}), kind='text/xml')
            if fields['sign'] != sign(fields):
                return self.answer(to_xml({'return_code': 'FAIL', 'return_msg': 'sign error'}), kind='text/xml')
            orders[fields['out_trade_no']] = fields
            reply = {'return_code': 'SUCCESS', 'return_msg': 'OK', 'result_code': 'SUCCESS', 'appid': fields['appid'],
                     'mch_id': fields['mch_id'], 'nonce_str': uuid.uuid4().hex, 'trade_type': 'JSAPI',
                     'prepay_id': 'wx' + uuid.uuid4().hex}
            reply['sign'] = sign(reply)
            return self.answer(to_xml(reply), kind='text/xml')
        if url.path == '/stub/pay':
            order = orders.get(urllib.parse.parse_qs(url.query).get('out_trade_no', [''])[0])
            if order is None:
                return self.answer('no such order', 404, 'text/plain')
            notice = {'return_code': 'SUCCESS', 'result_code': 'SUCCESS', 'appid': order['appid'], 'mch_id': order['mch_id'],
                      'openid': order['openid'], 'out_trade_no': order['out_trade_no'], 'total_fee': order['total_fee'],
                      'transaction_id': uuid.uuid4().hex, 'time_end': time.strftime('%Y%m%d%H%M%S'),
                      'nonce_str': uuid.uuid4().hex}
            notice['sign'] = sign(notice)
            request = urllib.request.Request(order['notify_url'], to_xml(notice).encode(), {'Content-Type': 'text/xml'})
            with urllib.request.urlopen(request) as reply:
                return self.answer(reply.read().decode(), kind='text/xml')
        self.answer('{}', 404)


ThreadingHTTPServer(('127.0.0.1', 8081), Handler).serve_forever()
