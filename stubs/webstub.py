#!/usr/bin/env python3
"""Web stand-in (stub) for the five image-search services and their image hosts.

The real services (Flickr, Google image search, Hatena Fotolife, Photozou, Yahoo! JAPAN image
search) cannot be reached here. This one small server answers for all of them as a plain-HTTP
proxy on 127.0.0.1: the program reaches it through its own proxy setting (AppWork.SetProxy,
設定 → 接続). It picks the service by host and path, and computes every answer from the request
and from a catalogue of images that it builds in code at start; image URLs point back through
the proxy and return a real PNG or BMP picture of that image's size.

    python3 stubs/webstub.py PORT
"""
import html
import random
import re
import struct
import sys
import zlib
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, unquote, urlsplit

IMAGE_HOST = 'img.stub.test'
FORMATS = ['bmp', 'jpeg', 'gif', 'png']
SIZES = [(160, 120), (320, 240), (640, 480), (800, 600), (1024, 768)]
PLACES = ['sky', 'sea', 'mountain', 'city', 'night', 'river', 'snow', 'forest']
THINGS = ['cat', 'dog', 'tree', 'bird', 'house', 'bridge', 'train', 'boat']
EXTRA_TAGS = ['photo', 'travel', 'macro', 'nature', 'street']
# 0: all rights reserved, 1..6: CC by, by-sa, by-nd, by-nc, by-nc-sa, by-nc-nd
FLICKR_LICENSE = {0: 0, 4: 1, 5: 2, 6: 3, 2: 4, 1: 5, 3: 6}
CC_KIND = {('yes', 'yes'): 1, ('yes', 'share'): 2, ('yes', 'no'): 3,
           ('no', 'yes'): 4, ('no', 'share'): 5, ('no', 'no'): 6}


class Image:
	def __init__(self, ident):
		rnd = random.Random(ident)
		self.id = ident
		words = [rnd.choice(PLACES), rnd.choice(THINGS)]
		if ident % 2 == 0:
			words.insert(0, 'flower')          # 150 images
		if ident % 70 == 7:
			words.append('tiger')              # 5 images: 7, 77, 147, 217, 287
		if ident % 30 == 3:
			words.append('桜')                 # 10 images
		self.words = words
		self.title = ' '.join(words)
		# the tags hold every title word, and one or two more that never stand in a title
		self.tags = words + rnd.sample(EXTRA_TAGS, rnd.randint(1, 2))
		self.w, self.h = rnd.choice(SIZES)
		self.format = rnd.choice(FORMATS)
		self.color = rnd.random() < 0.75
		self.license = rnd.randint(0, 6)
		self.adult = ident % 23 == 0
		self.date = rnd.randint(0, 3650)
		self.favorites = rnd.randint(0, 500)
		# a few images answer 404, among them the first tiger
		self.broken = ident % 43 == 0 or ident == 7
		self.has_original = ident % 7 != 0
		self.rgb = (rnd.randint(0, 255), rnd.randint(0, 255), rnd.randint(0, 255))
		if not self.color:
			grey = sum(self.rgb) // 3
			self.rgb = (grey, grey, grey)

	def url(self, w=None, h=None):
		ext = 'jpg' if self.format == 'jpeg' else self.format
		return 'http://%s/img/%d/%dx%d.%s' % (IMAGE_HOST, self.id, w or self.w, h or self.h, ext)


CATALOGUE = [Image(i) for i in range(1, 301)]
BY_ID = dict((image.id, image) for image in CATALOGUE)


def split_words(text):
	return [w.lower() for w in (text or '').split()]


def matches(image, words, mode='all', fields='both'):
	"""mode: all, any, phrase or none; fields: title, tags or both."""
	have = set(image.words) if fields == 'title' else set(image.tags)
	if mode == 'phrase':
		return ' '.join(words) in image.title
	if mode == 'none':
		return not any(w in have for w in words)
	if mode == 'any':
		return any(w in have for w in words)
	return bool(words) and all(w in have for w in words)


def search(words, mode='all', fields='both', order=None, keep=lambda image: True):
	found = [image for image in CATALOGUE if matches(image, words, mode, fields) and keep(image)]
	if order == 'date':
		found.sort(key=lambda image: (-image.date, image.id))
	elif order == 'favorite':
		found.sort(key=lambda image: (-image.favorites, image.id))
	return found


def q(text):
	return html.escape(text, quote=True)


# ---- the services -------------------------------------------------------------------------

def flickr(query):
	method = query.get('method', '')
	if method == 'flickr.photos.getSizes':
		image = BY_ID.get(int(query.get('photo_id', '0') or 0))
		if image is None:
			return 'text/xml', '<?xml version="1.0" encoding="utf-8" ?>\n<rsp stat="fail"><err code="1" msg="Photo not found" /></rsp>'
		sizes = [('Square', 75, 75)]
		for label, width in (('Thumbnail', 100), ('Small', 240), ('Medium', 500), ('Large', 1024)):
			if width < image.w:
				sizes.append((label, width, image.h * width // image.w))
		if image.has_original:
			# most list Original last; every third lists it second, so Original is not always the last size
			sizes.insert(1 if image.id % 3 == 0 else len(sizes), ('Original', image.w, image.h))
		rows = ''.join('<size label="%s" width="%d" height="%d" source="%s" url="http://www.flickr.com/photos/stub/%d/sizes/%s/" media="photo" />\n'
			% (label, w, h, q(image.url(w, h)), image.id, label[0].lower()) for label, w, h in sizes)
		return 'text/xml', '<?xml version="1.0" encoding="utf-8" ?>\n<rsp stat="ok">\n<sizes canblog="0" canprint="0" candownload="1">\n%s</sizes>\n</rsp>' % rows
	if method != 'flickr.photos.search':
		return 'text/xml', '<?xml version="1.0" encoding="utf-8" ?>\n<rsp stat="fail"><err code="112" msg="Method not found" /></rsp>'
	keep = lambda image: True
	if 'license' in query:
		wanted = set(FLICKR_LICENSE[int(n)] for n in query['license'].split(','))
		keep = lambda image: image.license in wanted
	order = 'favorite' if query.get('sort') == 'interestingness-desc' else 'date'
	if 'tags' in query:
		words = [t.strip().lower() for t in query['tags'].split(',') if t.strip()]
		found = search(words, 'any', 'tags', order, keep)
	else:
		found = search(split_words(query.get('text')), 'all', 'both', order, keep)
	per_page = int(query.get('per_page', '100'))
	page = int(query.get('page', '1'))
	rows = ''.join('<photo id="%d" owner="stub@N00" secret="%08x" server="%d" farm="1" title="%s" ispublic="1" isfriend="0" isfamily="0" />\n'
		% (image.id, image.id * 2654435761 % 2 ** 32, image.id % 9 + 1, q(image.title)) for image in found[(page - 1) * per_page:page * per_page])
	pages = (len(found) + per_page - 1) // per_page
	return 'text/xml', '<?xml version="1.0" encoding="utf-8" ?>\n<rsp stat="ok">\n<photos page="%d" pages="%d" perpage="%d" total="%d">\n%s</photos>\n</rsp>' % (page, pages, per_page, len(found), rows)


def google(query):
	words, mode = [], 'all'
	for key, key_mode in (('as_oq', 'any'), ('as_q', 'all'), ('as_epq', 'phrase')):
		if split_words(query.get(key)):
			words, mode = split_words(query.get(key)), key_mode
	excluded = split_words(query.get('as_eq'))
	filetype = query.get('as_filetype', '')
	colour = query.get('imgc', '')
	safe = query.get('safe', 'on') != 'off'

	def keep(image):
		return ((not filetype or image.format == filetype)
			and (colour != 'color' or image.color) and (colour != 'mono' or not image.color)
			and not (safe and image.adult) and not any(w in image.words for w in excluded))
	if words:
		found = search(words, mode, 'title', None, keep)
	else:
		found = [image for image in CATALOGUE if excluded and keep(image)]
	start = int(query.get('start', '0') or 0)
	hits = found[start:start + 20]
	label = ' '.join(words) or ' '.join('-' + w for w in excluded)
	body = ['<html><head><meta http-equiv="content-type" content="text/html; charset=UTF-8"><title>Google イメージ検索</title></head><body>']
	if not hits:
		body.append('<p>「%s」に一致する画像は見つかりませんでした。</p>' % q(label))
	else:
		body.append('<table width=100%%><tr><td nowrap>「%s」の検索結果 <b>%s</b> 件中 <b>%d</b> - <b>%d</b> 件目</td></tr></table>'
			% (q(label), '{:,}'.format(len(found)), start + 1, start + len(hits)))
		body.append('<table align=center border=0 cellpadding=5 cellspacing=0 width=100%>')
		for row in range(0, len(hits), 4):
			cells = hits[row:row + 4]
			body.append('<tr>' + ''.join('<td align=center valign=bottom width=25%%><a href=/imgres?imgurl=%s&imgrefurl=http://www.stub.test/page/%d.html&h=%d&w=%d&sz=40><img src=/images?q=tbn:%d width=100 height=75></a></td>'
				% (image.url(), image.id, image.h, image.w, image.id) for image in cells) + '</tr>')
			body.append('<tr>' + ''.join('<td align=center valign=top><font face=arial,sans-serif size=-1>%s<br>%d x %d ピクセル - %dk - %s<br><font color=#008000>www.stub.test</font></font></td>'
				% (q(image.title), image.w, image.h, image.w * image.h // 4000, image.format) for image in cells) + '</tr>')
		body.append('</table>')
	body.append('</body></html>')
	return 'text/html; charset=UTF-8', '\n'.join(body)


def hatena_search(query):
	words = split_words(query.get('word'))
	body = ['<html><head><meta charset="utf-8"><title>はてなフォトライフ - 検索</title></head><body>']
	for heading, fields in (('タグ名', 'tags'), ('キーワード名', 'title')):
		count = len(search(words, 'all', fields))
		if count > 0:
			body.append('<h2>%sからの検索結果</h2>\n<ul class="list"><li><a href="/t/%s">%s</a> (%s)</li></ul>'
				% (heading, q(' '.join(words)), q(' '.join(words)), '{:,}'.format(count)))
	body.append('</body></html>')
	return 'text/html; charset=utf-8', '\n'.join(body)


def hatena_rss(keyword, query):
	words = split_words(keyword)
	found = search(words, 'all', 'tags', 'date')
	offset = int(query.get('of', '0') or 0)
	items = ''.join('<item>\n<title>%s</title>\n<link>http://f.hatena.ne.jp/stub/%d</link>\n<description>%s</description>\n<hatena:imageurl>%s</hatena:imageurl>\n</item>\n'
		% (q(image.title), image.id, q(image.title), q(image.url())) for image in found[offset:offset + 50])
	return 'application/rss+xml; charset=utf-8', ('<?xml version="1.0" encoding="UTF-8"?>\n<rss version="2.0" xmlns:hatena="http://www.hatena.ne.jp/info/xmlns#">\n'
		'<channel>\n<title>%s - はてなフォトライフ</title>\n<link>http://f.hatena.ne.jp/keyword/%s</link>\n<description>stub</description>\n%s</channel>\n</rss>'
		% (q(keyword), q(keyword), items))


def photozou(query):
	order = 'favorite' if query.get('order_type') == 'favorite' else 'date'
	keep = lambda image: True
	if query.get('copyright') == 'creativecommons':
		kind = (query.get('copyright_commercial'), query.get('copyright_modifications'))
		keep = lambda image: image.license == CC_KIND[kind] if kind in CC_KIND else image.license > 0
	found = search(split_words(query.get('keyword')), 'all', 'both', order, keep)
	offset = int(query.get('offset', '0') or 0)
	limit = int(query.get('limit', '100') or 100)
	hits = found[offset:offset + limit]
	rows = ''.join('<photo>\n<photo_id>%d</photo_id>\n<photo_title>%s</photo_title>\n<favorite_num>%d</favorite_num>\n<original_image_url>%s</original_image_url>\n<original_width>%d</original_width>\n<original_height>%d</original_height>\n</photo>\n'
		% (image.id, q(image.title), image.favorites, q(image.url()), image.w, image.h) for image in hits)
	return 'text/xml; charset=utf-8', '<?xml version="1.0" encoding="UTF-8"?>\n<rsp stat="ok">\n<info>\n<photo_num>%d</photo_num>\n%s</info>\n</rsp>' % (len(hits), rows)


def yahoo(query):
	mode = {'any': 'any', 'phrase': 'phrase'}.get(query.get('type'), 'all')
	fmt = query.get('format', 'any')
	colour = query.get('coloration', 'any')
	adult = query.get('adult_ok', '0') == '1'

	def keep(image):
		return ((fmt == 'any' or image.format == fmt)
			and (colour != 'color' or image.color) and (colour != 'bw' or not image.color)
			and (adult or not image.adult))
	found = search(split_words(query.get('query')), mode, 'both', None, keep)
	results = int(query.get('results', '10') or 10)
	start = int(query.get('start', '1') or 1)
	hits = found[start - 1:start - 1 + results]
	rows = ''.join('<Result><Title>%s</Title><Summary>%s</Summary><Url>%s</Url><ClickUrl>%s</ClickUrl><RefererUrl>http://www.stub.test/page/%d.html</RefererUrl>'
		'<FileSize>%d</FileSize><FileFormat>%s</FileFormat><Height>%d</Height><Width>%d</Width>'
		'<Thumbnail><Url>%s</Url><Height>%d</Height><Width>%d</Width></Thumbnail></Result>\n'
		% (q(image.title), q(image.title), q(image.url()), q(image.url()), image.id, image.w * image.h // 4, image.format,
		   image.h, image.w, q(image.url(80, 60)), 60, 80) for image in hits)
	return 'text/xml; charset=utf-8', ('<?xml version="1.0" encoding="UTF-8"?>\n<ResultSet xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" xmlns="urn:yahoo:jp:srchmi" '
		'totalResultsAvailable="%d" totalResultsReturned="%d" firstResultPosition="%d">\n%s</ResultSet>' % (len(found), len(hits), start, rows))


# ---- the pictures -------------------------------------------------------------------------

def png(w, h, rgb):
	def chunk(kind, data):
		return struct.pack('>I', len(data)) + kind + data + struct.pack('>I', zlib.crc32(kind + data) & 0xffffffff)
	row = b'\x00' + bytes(rgb) * w
	return (b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', w, h, 8, 2, 0, 0, 0))
		+ chunk(b'IDAT', zlib.compress(row * h)) + chunk(b'IEND', b''))


def bmp(w, h, rgb):
	stride = (w * 3 + 3) // 4 * 4
	row = bytes((rgb[2], rgb[1], rgb[0])) * w + b'\x00' * (stride - w * 3)
	size = 54 + stride * h
	return (b'BM' + struct.pack('<IHHI', size, 0, 0, 54)
		+ struct.pack('<IiiHHIIiiII', 40, w, h, 1, 24, 0, stride * h, 2835, 2835, 0, 0) + row * h)


def picture(path):
	m = re.match(r'^/img/(\d+)/(\d+)x(\d+)\.(\w+)$', path)
	image = BY_ID.get(int(m.group(1))) if m else None
	if image is None or image.broken:
		return None
	w, h = min(int(m.group(2)), image.w), min(int(m.group(3)), image.h)
	if m.group(4) == 'bmp':
		return 'image/bmp', bmp(w, h, image.rgb)
	return 'image/png', png(w, h, image.rgb)


def answer(url):
	parts = urlsplit(url)
	host = parts.hostname or ''
	path = parts.path
	query = dict((k, v[0]) for k, v in parse_qs(parts.query, keep_blank_values=True).items())
	if host == IMAGE_HOST:
		return picture(path)
	if host == 'www.flickr.com' and path == '/services/rest/':
		return flickr(query)
	if host == 'images.google.com' and path == '/images':
		return google(query)
	if host == 'f.hatena.ne.jp' and path == '/search':
		return hatena_search(query)
	if host == 'f.hatena.ne.jp' and path.startswith('/keyword/') and query.get('mode') == 'rss':
		return hatena_rss(unquote(path[len('/keyword/'):]), query)
	if host == 'api.photozou.jp' and path == '/rest/search_public':
		return photozou(query)
	if host == 'api.search.yahoo.co.jp' and path == '/ImageSearchService/V1/imageSearch':
		return yahoo(query)
	return None


class Proxy(BaseHTTPRequestHandler):
	protocol_version = 'HTTP/1.1'

	def do_GET(self):
		url = self.path if '://' in self.path else 'http://%s%s' % (self.headers.get('Host', ''), self.path)
		try:
			result = answer(url)
		except (ValueError, KeyError) as e:
			result = None
			self.log_message('bad request %s: %r', url, e)
		if result is None:
			content_type, body, status = 'text/html; charset=utf-8', b'<html><body>404 Not Found</body></html>', 404
		else:
			content_type, body = result
			body = body.encode('utf-8') if isinstance(body, str) else body
			status = 200
		self.send_response(status)
		self.send_header('Content-Type', content_type)
		self.send_header('Content-Length', str(len(body)))
		self.end_headers()
		self.wfile.write(body)

	def log_message(self, fmt, *args):
		sys.stderr.write('webstub: %s\n' % (fmt % args))


def main():
	port = int(sys.argv[1]) if len(sys.argv) > 1 else 8080
	server = ThreadingHTTPServer(('127.0.0.1', port), Proxy)
	server.daemon_threads = True
	print('webstub: listening on 127.0.0.1:%d' % port, flush=True)
	server.serve_forever()


if __name__ == '__main__':
	main()
