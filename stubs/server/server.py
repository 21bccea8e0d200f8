#!/usr/bin/env python3
"""Stand-in for the outside servers the program talks to: the Twitter REST API v1 (XML, OAuth 1.0a) on api.twitter.com,
xAuth on twitter.com/oauth/access_token, the TwitPic upload (OAuth Echo) on api.twitpic.com, the is.gd URL shortener
and the avatar images on a0.twimg.com.

It is an HTTP proxy on 127.0.0.1: point http_proxy/https_proxy at it and the program's own absolute URLs reach it
unchanged. https goes through CONNECT and is answered with a self-signed certificate for twitter.com and
api.twitter.com, made with openssl at first start.

    python3 server.py [PORT]        PORT also from STUB_SERVER_PORT, default 8099
    STUB_SERVER_CERTS=DIR           folder for cert.pem/key.pem, default the folder of this script
    STUB_SERVER_DATA=FILE           seed data, default data.json beside this script

State is kept in memory, seeded from the data file; one line per request goes to standard error.
"""
import base64, calendar, hashlib, hmac, json, os, re, ssl, struct, subprocess, sys, threading, time, zlib
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qsl, unquote, urlsplit
from xml.sax.saxutils import escape

HERE = os.path.dirname(os.path.abspath(__file__))
AVATAR_HOST = 'a0.twimg.com'
LOCK = threading.RLock()

# --- OAuth 1.0a, encoded as Twaddle.Common.Utilities.Url.UrlEncode does it ---

UNRESERVED = set(b'ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789!\'()*-._')


def enc(s):
    return ''.join(chr(b) if b in UNRESERVED else '%%%02X' % b for b in s.encode('utf-8'))


def signature(consumer_secret, token_secret, method, url, params):
    """The signature of a request whose parameters are sorted by plain name and value, as OAuthParameterComparer does."""
    key = (enc(consumer_secret) + '&' + (enc(token_secret) if token_secret else '')).encode('ascii')
    base = '&'.join((method.upper(), enc(url), enc('&'.join(enc(k) + '=' + enc(v) for k, v in sorted(params)))))
    return base64.b64encode(hmac.new(key, base.encode('ascii'), hashlib.sha1).digest()).decode()


def oauth_header(value):
    if not value or not value.strip().startswith('OAuth '):
        return None
    return {k: unquote(v) for k, v in re.findall(r'([\w-]+)\s*=\s*"([^"]*)"', value)}


def authorise(header, method, url, params, token_needed=True):
    """Returns the user the request's token belongs to (or {} for a good request without token), None when refused."""
    o = oauth_header(header)
    if not o or o.get('oauth_consumer_key') != DATA['consumer_key'] or o.get('oauth_signature_method') != 'HMAC-SHA1':
        return None
    user = TOKENS.get(o.get('oauth_token', ''))
    if token_needed and not user:
        return None
    signed = [(k, v) for k, v in o.items() if k not in ('oauth_signature', 'realm')] + params
    if o.get('oauth_signature') != signature(DATA['consumer_secret'], user['secret'] if user else '', method, url, signed):
        return None
    return user or {}


def normalised(url):
    u = urlsplit(url)
    host = u.hostname or ''
    if u.port and u.port != {'http': 80, 'https': 443}.get(u.scheme):
        host += ':%d' % u.port
    return '%s://%s%s' % (u.scheme.lower(), host.lower(), u.path or '/')


# --- state ---

DATA, USERS, BY_NAME, TOKENS = {}, {}, {}, {}
FOLLOWS, BLOCKS, STATUSES, DMS, PICTURES, SHORT = set(), set(), {}, {}, {}, {}


def load(path, start):
    DATA.update(json.load(open(path, encoding='utf-8')))
    for u in DATA['users']:
        u = dict(u, created=calendar.timegm(time.strptime(u['created_at'], '%Y-%m-%d %H:%M:%S')))
        seed = ('%s:%s' % (u['screen_name'], u['password'])).encode()
        u['token'] = '%d-%s' % (u['id'], hmac.new(DATA['consumer_secret'].encode(), b'token:' + seed, hashlib.sha1).hexdigest()[:32])
        u['secret'] = hmac.new(DATA['consumer_secret'].encode(), b'secret:' + seed, hashlib.sha1).hexdigest()
        USERS[u['id']] = BY_NAME[u['screen_name'].lower()] = TOKENS[u['token']] = u
    for relation, pairs in ((FOLLOWS, DATA['follows']), (BLOCKS, DATA['blocks'])):
        relation.update((BY_NAME[a]['id'], BY_NAME[b]['id']) for a, names in pairs.items() for b in names)
    for s in DATA['statuses']:
        add_status(s['id'], BY_NAME[s['user']]['id'], s.get('text', ''), start - 60 * s['ago'], s.get('source', 'web'),
                   s.get('in_reply_to'), s.get('retweet_of'))
    for d in DATA['direct_messages']:
        DMS[d['id']] = dict(id=d['id'], sender=BY_NAME[d['from']]['id'], recipient=BY_NAME[d['to']]['id'], text=d['text'],
                            created=start - 60 * d['ago'])


def new_id(existing):
    """Ids grow with time, so ids made after a restart stay above the ones a client has already seen."""
    return max(max(existing, default=0) + 1, int(time.time() * 1000))


def add_status(sid, uid, text, created, source='web', reply_to=None, retweet_of=None, geo=None):
    s = dict(id=sid, user=uid, text=text, created=created, source=source, reply_to=None, rt=None, geo=geo)
    if retweet_of in STATUSES:
        orig = STATUSES[retweet_of]
        s.update(rt=retweet_of, text='RT @%s: %s' % (USERS[orig['user']]['screen_name'], orig['text']))
    if reply_to in STATUSES:
        s['reply_to'] = reply_to
    STATUSES[sid] = s
    return s


def find_user(q, key=None):
    if key is None:
        if q.get('user_id'):
            return USERS.get(int(q['user_id']))
        if q.get('screen_name'):
            return BY_NAME.get(q['screen_name'].lower())
        key = q.get('id') or q.get('user') or ''
    return USERS.get(int(key)) if key.isdigit() else BY_NAME.get(key.lower())


def unfollow_both(a, b):
    FOLLOWS.discard((a, b))
    FOLLOWS.discard((b, a))


# --- XML in the form of Twitter's API v1 ---

DAYS = 'Mon Tue Wed Thu Fri Sat Sun'.split()
MONTHS = 'Jan Feb Mar Apr May Jun Jul Aug Sep Oct Nov Dec'.split()


def date(t):
    g = time.gmtime(t)
    return '%s %s %02d %02d:%02d:%02d +0000 %d' % (DAYS[g.tm_wday], MONTHS[g.tm_mon - 1], g.tm_mday, g.tm_hour, g.tm_min,
                                                    g.tm_sec, g.tm_year)


def el(name, value):
    if value is True or value is False:
        value = 'true' if value else 'false'
    return '<%s>%s</%s>' % (name, escape(str(value)), name) if value not in (None, '') else '<%s/>' % name


def doc(body):
    return '<?xml version="1.0" encoding="UTF-8"?>\n' + body + '\n'


def latest_status(uid):
    own = [s for s in STATUSES.values() if s['user'] == uid]
    return max(own, key=lambda s: s['id']) if own else None


def user_xml(u, me, with_status=False, tag='user'):
    uid = u['id']
    parts = [el('id', uid), el('name', u['name']), el('screen_name', u['screen_name']), el('location', u['location']),
             el('description', u['description']), el('profile_image_url', avatar_url(u)), el('url', u['url']),
             el('protected', False), el('followers_count', sum(1 for a, b in FOLLOWS if b == uid)),
             el('profile_background_color', '9ae4e8'), el('profile_text_color', '000000'),
             el('profile_link_color', '0000ff'), el('profile_sidebar_fill_color', 'e0ff92'),
             el('profile_sidebar_border_color', '87bc44'), el('friends_count', sum(1 for a, b in FOLLOWS if a == uid)),
             el('created_at', date(u['created'])), el('favourites_count', 0), el('utc_offset', u['utc_offset']),
             el('time_zone', u['time_zone']), el('profile_background_image_url', ''), el('profile_background_tile', False),
             el('notifications', False), el('geo_enabled', False), el('verified', False),
             el('following', (me['id'], uid) in FOLLOWS), el('statuses_count', sum(1 for s in STATUSES.values() if s['user'] == uid)),
             el('lang', 'en'), el('contributors_enabled', False)]
    last = latest_status(uid) if with_status else None
    if last:
        parts.append(status_xml(last, me, with_user=False))
    return '<%s>\n%s\n</%s>' % (tag, '\n'.join(parts), tag)


def status_xml(s, me, with_user=True, tag='status'):
    reply = STATUSES.get(s['reply_to']) if s['reply_to'] else None
    reply_user = USERS[reply['user']] if reply else None
    parts = [el('created_at', date(s['created'])), el('id', s['id']), el('text', s['text']), el('source', s['source']),
             el('truncated', False), el('favorited', False), el('in_reply_to_status_id', s['reply_to'] if reply else ''),
             el('in_reply_to_user_id', reply_user['id'] if reply else ''),
             el('in_reply_to_screen_name', reply_user['screen_name'] if reply else ''),
             el('retweet_count', sum(1 for r in STATUSES.values() if r['rt'] == s['id'])), el('retweeted', False),
             el('geo', '%s %s' % s['geo'] if s['geo'] else ''), el('coordinates', ''), el('place', ''), el('contributors', '')]
    if with_user:
        parts.append(user_xml(USERS[s['user']], me))
    if s['rt'] in STATUSES:
        parts.append(status_xml(STATUSES[s['rt']], me, tag='retweeted_status'))
    return '<%s>\n%s\n</%s>' % (tag, '\n'.join(parts), tag)


def dm_xml(d, me):
    sender, recipient = USERS[d['sender']], USERS[d['recipient']]
    return '<direct_message>\n%s\n</direct_message>' % '\n'.join([
        el('id', d['id']), el('sender_id', sender['id']), el('text', d['text']), el('recipient_id', recipient['id']),
        el('created_at', date(d['created'])), el('sender_screen_name', sender['screen_name']),
        el('recipient_screen_name', recipient['screen_name']), user_xml(sender, me, tag='sender'),
        user_xml(recipient, me, tag='recipient')])


def array(tag, items):
    return '<%s type="array">\n%s\n</%s>' % (tag, '\n'.join(items), tag) if items else '<%s type="array"/>' % tag


def page(items, q):
    count = min(int(q.get('count') or 20), 200)
    count = count if count > 0 else 20
    since, max_id, number = int(q.get('since_id') or 0), int(q.get('max_id') or 0), max(int(q.get('page') or 1), 1)
    chosen = sorted((i for i in items if i['id'] > since and (max_id <= 0 or i['id'] <= max_id)), key=lambda i: -i['id'])
    return chosen[(number - 1) * count:number * count]


# --- API handlers: fn(me, q, match) -> XML text; errors raise Failure ---

class Failure(Exception):
    def __init__(self, code, message):
        Exception.__init__(self, message)
        self.code = code


def need_user(q, key=None, me=None):
    if me and not (key or q.get('id') or q.get('user_id') or q.get('screen_name')):
        return me
    u = find_user(q, key)
    if not u:
        raise Failure(404, 'Not found')
    return u


def verify_credentials(me, q, m):
    return user_xml(me, me, True)


def timeline(me, q, m):
    name, uid = m.group(1), me['id']
    friends = {b for a, b in FOLLOWS if a == uid} | {uid}
    mention = re.compile(r'@%s\b' % re.escape(me['screen_name']), re.I)
    chosen = {
        'home_timeline': lambda s: s['user'] in friends,
        'mentions': lambda s: not s['rt'] and mention.search(s['text']),
        'retweeted_to_me': lambda s: s['rt'] and s['user'] in friends - {uid},
    }[name]
    shown = [s for s in STATUSES.values() if chosen(s) and (uid, s['user']) not in BLOCKS]
    return array('statuses', [status_xml(s, me) for s in page(shown, q)])


def user_timeline(me, q, m):
    u = need_user(q, m.group(1), me)
    rts = q.get('include_rts', '').lower() in ('1', 'true', 't')
    shown = [s for s in STATUSES.values() if s['user'] == u['id'] and (rts or not s['rt'])]
    return array('statuses', [status_xml(s, me) for s in page(shown, q)])


def status_show(me, q, m):
    s = STATUSES.get(int(m.group(1) or q.get('id') or 0))
    if not s:
        raise Failure(404, 'No status found with that ID.')
    return status_xml(s, me)


def status_update(me, q, m):
    text = q.get('status', '')
    if not text:
        raise Failure(403, 'Status is missing.')
    reply = int(q.get('in_reply_to_status_id') or 0)
    geo = (q['lat'], q['long']) if q.get('lat') and q.get('long') else None
    s = add_status(new_id(STATUSES), me['id'], text, time.time(), q.get('source', 'Twaddle'), reply, geo=geo)
    return status_xml(s, me)


def status_destroy(me, q, m):
    s = STATUSES.get(int(m.group(1) or q.get('id') or 0))
    if not s:
        raise Failure(404, 'No status found with that ID.')
    if s['user'] != me['id']:
        raise Failure(403, "You may not delete another user's status.")
    for r in [r for r in STATUSES.values() if r['rt'] == s['id']]:
        del STATUSES[r['id']]
    del STATUSES[s['id']]
    return status_xml(s, me)


def friends(me, q, m):
    u = need_user(q, m.group(1), me)
    ids = [b for a, b in sorted(FOLLOWS) if a == u['id']]
    return array('users', [user_xml(USERS[i], me, True) for i in ids])


def users_show(me, q, m):
    return user_xml(need_user(q, m.group(1)), me, True)


def friendship_create(me, q, m):
    u = need_user(q, m.group(1))
    if u['id'] == me['id']:
        raise Failure(403, 'Could not follow user: You can\'t follow yourself.')
    if (u['id'], me['id']) in BLOCKS:
        raise Failure(403, 'Could not follow user: You have been blocked from following this account at the request of the user.')
    if (me['id'], u['id']) in FOLLOWS:
        raise Failure(403, 'Could not follow user: %s is already on your list.' % u['screen_name'])
    FOLLOWS.add((me['id'], u['id']))
    return user_xml(u, me, True)


def friendship_destroy(me, q, m):
    u = need_user(q, m.group(1))
    if (me['id'], u['id']) not in FOLLOWS:
        raise Failure(403, 'You are not friends with the specified user.')
    FOLLOWS.discard((me['id'], u['id']))
    return user_xml(u, me, True)


def friendship_show(me, q, m):
    source = find_user({'user_id': q.get('source_id'), 'screen_name': q.get('source_screen_name')}) or me
    target = find_user({'user_id': q.get('target_id'), 'screen_name': q.get('target_screen_name')})
    if not target:
        raise Failure(403, 'You must specify a target.')

    def side(tag, a, b):
        return '<%s>\n%s\n</%s>' % (tag, '\n'.join([
            el('id', a['id']), el('screen_name', a['screen_name']), el('following', (a['id'], b['id']) in FOLLOWS),
            el('followed_by', (b['id'], a['id']) in FOLLOWS), el('notifications_enabled', False),
            el('blocking', (a['id'], b['id']) in BLOCKS)]), tag)
    return '<relationship>\n%s\n%s\n</relationship>' % (side('source', source, target), side('target', target, source))


def block_exists(me, q, m):
    u = need_user(q, m.group(1))
    if (me['id'], u['id']) not in BLOCKS:
        raise Failure(404, 'You are not blocking this user.')
    return user_xml(u, me)


def block_create(me, q, m):
    u = need_user(q, m and m.group(1))
    BLOCKS.add((me['id'], u['id']))
    unfollow_both(me['id'], u['id'])
    return user_xml(u, me, True)


def block_destroy(me, q, m):
    u = need_user(q, m.group(1))
    BLOCKS.discard((me['id'], u['id']))
    return user_xml(u, me, True)


def report_spam(me, q, m):
    return block_create(me, q, None)


def dm_list(me, q, m):
    who = 'sender' if m.group(1) else 'recipient'
    shown = [d for d in DMS.values() if d[who] == me['id']]
    return array('direct-messages', [dm_xml(d, me) for d in page(shown, q)])


def dm_new(me, q, m):
    u = need_user(q)
    if not q.get('text'):
        raise Failure(403, 'Message is missing.')
    if (u['id'], me['id']) not in FOLLOWS:
        raise Failure(403, 'You cannot send messages to users who are not following you.')
    did = new_id(DMS)
    d = DMS[did] = dict(id=did, sender=me['id'], recipient=u['id'], text=q['text'], created=time.time())
    return dm_xml(d, me)


def dm_destroy(me, q, m):
    d = DMS.get(int(m.group(1) or q.get('id') or 0))
    if not d or me['id'] not in (d['sender'], d['recipient']):
        raise Failure(404, 'No direct message with that ID found.')
    del DMS[d['id']]
    return dm_xml(d, me)


ID = r'(?:/(\w+))?'
ROUTES = [
    ('GET', r'/account/verify_credentials\.xml', verify_credentials),
    ('GET', r'/statuses/(home_timeline|mentions|retweeted_to_me)\.xml', timeline),
    ('GET', r'/statuses/user_timeline%s\.xml' % ID, user_timeline),
    ('GET', r'/statuses/show%s\.xml' % ID, status_show),
    ('POST', r'/statuses/update\.xml', status_update),
    ('POST', r'/statuses/destroy%s\.xml' % ID, status_destroy),
    ('GET', r'/statuses/friends%s\.xml' % ID, friends),
    ('GET', r'/users/show%s\.xml' % ID, users_show),
    ('POST', r'/friendships/create%s\.xml' % ID, friendship_create),
    ('POST', r'/friendships/destroy%s\.xml' % ID, friendship_destroy),
    ('GET', r'/friendships/show\.xml', friendship_show),
    ('GET', r'/blocks/exists%s\.xml' % ID, block_exists),
    ('POST', r'/blocks/create%s\.xml' % ID, block_create),
    ('POST', r'/blocks/destroy%s\.xml' % ID, block_destroy),
    ('POST', r'/report_spam\.xml', report_spam),
    ('GET', r'/direct_messages(/sent)?\.xml', dm_list),
    ('POST', r'/direct_messages/new\.xml', dm_new),
    ('POST', r'/direct_messages/destroy%s\.xml' % ID, dm_destroy),
]

# --- the other services ---


def avatar_url(u):
    return 'http://%s/profile_images/%d/%s_normal.png' % (AVATAR_HOST, u['id'], u['screen_name'])


def png(colour, size=48):
    rgb = bytes.fromhex(colour)
    raw = b''.join(b'\0' + rgb * size for _ in range(size))

    def chunk(kind, data):
        return struct.pack('>I', len(data)) + kind + data + struct.pack('>I', zlib.crc32(kind + data))
    return (b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', size, size, 8, 2, 0, 0, 0)) +
            chunk(b'IDAT', zlib.compress(raw)) + chunk(b'IEND', b''))


def base36(n):
    digits = ''
    while n:
        n, r = divmod(n, 36)
        digits = '0123456789abcdefghijklmnopqrstuvwxyz'[r] + digits
    return digits


def multipart(content_type, body):
    """Form fields of a multipart/form-data body: name -> (value bytes, file name, content type)."""
    boundary = re.search(r'boundary="?([^";]+)"?', content_type)
    fields = {}
    for part in body.split(b'--' + boundary.group(1).encode())[1:] if boundary else []:
        head, _, value = part.partition(b'\r\n\r\n')
        head = head.decode('utf-8', 'replace')
        name = re.search(r'\bname="([^"]*)"', head)
        if name:
            filename = re.search(r'filename="([^"]*)"', head)
            ctype = re.search(r'Content-Type:\s*([^\r\n]+)', head, re.I)
            fields[name.group(1)] = (value[:-2] if value.endswith(b'\r\n') else value,
                                     filename and filename.group(1), ctype and ctype.group(1).strip())
    return fields


def twitpic_error(code, message):
    return code, doc('<errors>\n<error><code>%d</code><message>%s</message></error>\n</errors>' % (code, escape(message)))


def twitpic_upload(headers, body):
    provider = headers.get('X-Auth-Service-Provider', '')
    if not provider.startswith('https://api.twitter.com/1/account/verify_credentials.'):
        return twitpic_error(401, 'Could not authenticate you (header rejected by twitter).')
    u = urlsplit(provider)
    me = authorise(headers.get('X-Verify-Credentials-Authorization'), 'GET', normalised(provider), parse_qsl(u.query, True))
    if not me:
        return twitpic_error(401, 'Could not authenticate you (header rejected by twitter).')
    fields = multipart(headers.get('Content-Type', ''), body)
    if not fields.get('key', (b'',))[0]:
        return twitpic_error(400, 'Missing API key.')
    if 'media' not in fields or not fields['media'][0]:
        return twitpic_error(400, 'No media uploaded.')
    pid = base36(1700000 + len(PICTURES))
    message = fields.get('message', (b'',))[0].decode('utf-8', 'replace')
    PICTURES[pid] = (fields['media'][0], fields['media'][2] or 'image/jpeg')
    return 200, doc('<image>\n%s\n</image>' % '\n'.join([
        el('id', pid), el('text', message), el('url', 'http://twitpic.com/' + pid),
        el('size', len(fields['media'][0])), el('type', (fields['media'][2] or 'image/jpeg').split('/')[-1]),
        el('timestamp', time.strftime('%a, %d %b %Y %H:%M:%S +0000', time.gmtime())),
        '<user>%s%s</user>' % (el('id', me['id']), el('screen_name', me['screen_name']))]))


def xauth(headers, url, params):
    q = dict(params)
    if authorise(headers.get('Authorization'), 'POST', url, params, token_needed=False) is None:
        return 401, 'Failed to validate oauth signature and token'
    u = BY_NAME.get(q.get('x_auth_username', '').lower())
    if q.get('x_auth_mode') != 'client_auth' or not u or u['password'] != q.get('x_auth_password'):
        return 401, 'Invalid user name or password'
    return 200, 'oauth_token=%s&oauth_token_secret=%s&user_id=%d&screen_name=%s&x_auth_expires=0' % (
        u['token'], u['secret'], u['id'], enc(u['screen_name']))


# --- the proxy ---

class Handler(BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'
    server_version = 'StandIn/1.0'
    tls = False
    url = ''

    def log_request(self, code='-', size='-'):
        self.log_message('%s %s %s', self.command, self.url or self.path, code)

    def do_CONNECT(self):
        self.url = 'connect://' + self.path
        self.wfile.write(b'HTTP/1.1 200 Connection established\r\n\r\n')
        self.wfile.flush()
        self.log_request(200)
        try:
            self.connection = self.server.tls.wrap_socket(self.connection, server_side=True)
        except (ssl.SSLError, OSError) as e:
            self.log_message('TLS handshake failed: %s', e)
            self.close_connection = True
            return
        self.rfile = self.connection.makefile('rb')
        self.wfile = self.connection.makefile('wb')
        self.tls, self.close_connection = True, False

    def do_GET(self):
        u = urlsplit(self.path)
        scheme = u.scheme or ('https' if self.tls else 'http')
        url = normalised('%s://%s%s' % (scheme, u.netloc or self.headers.get('Host', ''), u.path))
        self.url = url + ('?' + u.query if u.query else '')
        host = urlsplit(url).hostname or ''
        body = self.rfile.read(int(self.headers.get('Content-Length') or 0))
        params = parse_qsl(u.query, keep_blank_values=True)
        if self.headers.get('Content-Type', '').startswith('application/x-www-form-urlencoded'):
            params += parse_qsl(body.decode('utf-8', 'replace'), keep_blank_values=True)
        with LOCK:
            try:
                reply = self.answer(host, u.path, url, params, body)
            except ValueError:
                reply = (400, doc('<hash>\n%s\n%s\n</hash>' % (el('request', u.path), el('error', 'Invalid parameter'))))
            except Exception as e:
                self.log_message('failed: %r', e)
                reply = (500, 'Internal error', 'text/plain')
        self.send(*reply)

    do_POST = do_DELETE = do_PUT = do_HEAD = do_GET

    def answer(self, host, path, url, params, body):
        if host in ('api.twitter.com', 'twitter.com'):
            if path == '/oauth/access_token' and self.command == 'POST':
                return xauth(self.headers, url, params) + ('text/plain; charset=utf-8',)
            return self.api(re.sub(r'^/1/', '/', path), path, url, params)
        if host == 'api.twitpic.com' and path == '/2/upload.xml' and self.command == 'POST':
            return twitpic_upload(self.headers, body)
        m = re.fullmatch(r'/(?:show/\w+/)?(\w+)', path)
        if host == 'twitpic.com' and m and m.group(1) in PICTURES:
            return (200,) + PICTURES[m.group(1)]
        q = dict(params)
        if host == 'is.gd' and path == '/api.php':
            longurl = q.get('longurl') or q.get('url', '')
            if not re.match(r'(?i)(https?|ftp)://[^\s/]+\.', longurl):
                return 400, 'Error: Please enter a valid URL to shorten', 'text/plain'
            if longurl not in SHORT:
                SHORT[longurl] = base36(60000 + len(SHORT))
            return 200, 'http://is.gd/' + SHORT[longurl], 'text/plain; charset=utf-8'
        m = re.fullmatch(r'/profile_images/(\d+)/[^/]*', path)
        if host == AVATAR_HOST and m and int(m.group(1)) in USERS:
            return 200, png(USERS[int(m.group(1))]['colour']), 'image/png'
        return 404, 'Not found', 'text/plain'

    def api(self, route, path, url, params):
        def error(code, message):
            return code, doc('<hash>\n%s\n%s\n</hash>' % (el('request', path), el('error', message)))
        for verb, pattern, fn in ROUTES:
            m = re.fullmatch(pattern, route)
            if m:
                if self.command != verb:
                    return error(400, 'This method requires a %s.' % verb)
                me = authorise(self.headers.get('Authorization'), self.command, url, params)
                if not me:
                    return error(401, 'Could not authenticate you.')
                try:
                    return 200, doc(fn(me, dict(params), m))
                except Failure as e:
                    return error(e.code, str(e))
        return error(404, 'Not found')

    def send(self, code, body, ctype='application/xml; charset=utf-8'):
        data = body.encode('utf-8') if isinstance(body, str) else body
        self.send_response(code)
        self.send_header('Content-Type', ctype)
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        if self.command != 'HEAD':
            self.wfile.write(data)


def certificate(folder):
    cert, key = os.path.join(folder, 'cert.pem'), os.path.join(folder, 'key.pem')
    if not (os.path.exists(cert) and os.path.exists(key)):
        os.makedirs(folder, exist_ok=True)
        subprocess.run(['openssl', 'req', '-x509', '-newkey', 'rsa:2048', '-nodes', '-sha256', '-days', '3650',
                        '-keyout', key, '-out', cert, '-subj', '/CN=api.twitter.com',
                        '-addext', 'subjectAltName=DNS:api.twitter.com,DNS:twitter.com'],
                       check=True, stdout=subprocess.DEVNULL, stderr=subprocess.DEVNULL)
    return cert, key


def main():
    port = int(sys.argv[1] if len(sys.argv) > 1 else os.environ.get('STUB_SERVER_PORT') or 8099)
    cert, key = certificate(os.path.abspath(os.environ.get('STUB_SERVER_CERTS') or HERE))
    load(os.environ.get('STUB_SERVER_DATA') or os.path.join(HERE, 'data.json'), os.path.getmtime(cert))
    server = ThreadingHTTPServer(('127.0.0.1', port), Handler)
    server.daemon_threads = True
    server.tls = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    server.tls.load_cert_chain(cert, key)
    print('listening on 127.0.0.1:%d' % port)
    print('certificate: %s' % cert, flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == '__main__':
    main()
