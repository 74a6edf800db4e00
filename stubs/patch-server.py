# A stand-in for the patch server at downloads.example, for running and testing here: serves the files under FOLDER.
import functools, http.server, sys, urllib.parse


class Handler(http.server.SimpleHTTPRequestHandler):
	# Requests through a proxy name the whole URL; serve its path part.
	def translate_path(self, path):
		return super().translate_path(urllib.parse.urlsplit(path).path)


http.server.HTTPServer(("127.0.0.1", int(sys.argv[2])), functools.partial(Handler, directory=sys.argv[1])).serve_forever()
