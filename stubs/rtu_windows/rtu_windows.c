/*
 * Stand-in for rtu_windows.dll, the native library of the license manager, which is a host program with devices
 * that can't be had here. It answers what rtu_win (src/rtu_win.cs) asks, and nothing more.
 * build.sh compiles it with gcc, gives its functions the export names "#1", "#2", "#3", "#4" and "#6" that rtu_win
 * imports by ordinal (objcopy --redefine-sym) and links librtu_windows.so, which Mono finds through LD_LIBRARY_PATH.
 *   #1 a fixed run-time version.
 *   #2 by the format asked: the license manager's version, the host fingerprint, the recipient ("location")
 *      document, the update info (C2V) of a key, and the key list of the HASP-SL scope.
 *   #3 frees what #2, #4 and #6 returned.
 *   #4 and #6 would change licences (apply an update, move a key), so they are always refused.
 * The keys are read from the XML file that the environment variable RTU_KEYS_FILE names, written as the key list
 * that #2 gives, the id first in each hasp element:
 *   <hasp_info><hasp id="123" rehost="true"><product id="1" name="Product"/></hasp></hasp_info>
 * Without it there are no keys.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

#define RTU_OK 0
#define RTU_REFUSED 1
#define RTU_NO_SUCH_KEY 2
#define RTU_UNKNOWN_REQUEST 3

#define LM_VERSION "9.12"
#define XML_HEADER "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>"

static char *dup_printf(const char *fmt, const char *a, const char *b, const char *c)
{
	int len = snprintf(NULL, 0, fmt, a, b, c);
	char *res = malloc(len + 1);
	snprintf(res, len + 1, fmt, a, b, c);
	return res;
}

/* The whole keys file, or NULL when there is none. */
static char *read_keys(void)
{
	const char *path = getenv("RTU_KEYS_FILE");
	FILE *f = path ? fopen(path, "rb") : NULL;
	if (!f)
		return NULL;
	fseek(f, 0, SEEK_END);
	long len = ftell(f);
	fseek(f, 0, SEEK_SET);
	char *data = malloc(len + 1);
	data[fread(data, 1, len, f)] = '\0';
	fclose(f);
	return data;
}

/* This machine's fingerprint: an FNV-1a hash of its host name, as hex. */
static void host_fingerprint(char *host, size_t host_len, char *fgp)
{
	unsigned long long hash = 14695981039346656037ULL;
	gethostname(host, host_len);
	host[host_len - 1] = '\0';
	for (const char *p = host; *p; p++)
		hash = (hash ^ (unsigned char)*p) * 1099511628211ULL;
	sprintf(fgp, "%016llx", hash);
}

/* The C2V of the key that the scope names, or NULL when the keys file doesn't hold it. */
static char *key_update_info(const char *scope)
{
	const char *idp = strstr(scope, "<hasp id=\"");
	if (!idp)
		return NULL;
	idp += strlen("<hasp id=\"");
	const char *end = strchr(idp, '"');
	if (!end || end == idp)
		return NULL;
	char *id = strndup(idp, end - idp);
	char *needle = dup_printf("<hasp id=\"%s\"", id, NULL, NULL);
	char *keys = read_keys();
	char *res = NULL;
	if (keys && strstr(keys, needle))
		res = dup_printf(XML_HEADER "<hasp_info><haspscope><vendor><hasp id=\"%s\"/></vendor></haspscope></hasp_info>", id, NULL, NULL);
	free(keys);
	free(needle);
	free(id);
	return res;
}

int rtu_get_version(unsigned *major, unsigned *minor, unsigned *server, unsigned *build)
{
	*major = 9;
	*minor = 12;
	*server = 0;
	*build = 1;
	return RTU_OK;
}

int rtu_get_info(const char *scope, const char *format, char **info)
{
	char host[256], fgp[17], stamp[32];
	*info = NULL;
	if (strstr(format, "format=\"updateinfo\"")) {
		*info = key_update_info(scope);
		return *info ? RTU_OK : RTU_NO_SUCH_KEY;
	}
	if (strstr(format, "format=\"host_fingerprint\"")) {
		host_fingerprint(host, sizeof(host), fgp);
		*info = dup_printf(XML_HEADER "<fingerprint>%s</fingerprint>", fgp, NULL, NULL);
		return RTU_OK;
	}
	if (strstr(format, "root=\"location\"")) {
		host_fingerprint(host, sizeof(host), fgp);
		sprintf(stamp, "%ld", (long)time(NULL));
		*info = dup_printf(XML_HEADER "<location><license_manager id=\"%3$s\" time=\"%2$s\"><version>" LM_VERSION
			"</version><hostname>%1$s</hostname><host_fingerprint>%3$s</host_fingerprint></license_manager></location>",
			host, stamp, fgp);
		return RTU_OK;
	}
	if (strstr(format, "root=\"hasp_info\"") && strstr(scope, "type=\"HASP-SL\"")) {
		*info = read_keys();
		if (!*info)
			*info = strdup(XML_HEADER "<hasp_info/>");
		return RTU_OK;
	}
	if (strstr(format, "<license_manager>") && strstr(format, "<element name=\"version\"/>")) {
		*info = strdup(XML_HEADER "<hasp_info><license_manager><version>" LM_VERSION "</version></license_manager></hasp_info>");
		return RTU_OK;
	}
	return RTU_UNKNOWN_REQUEST;
}

void rtu_free(void *ptr)
{
	free(ptr);
}

int rtu_update(const char *update_data, char **ack_data)
{
	*ack_data = NULL;
	return RTU_REFUSED;
}

int rtu_transfer(const char *action, const char *scope, const char *recipient, char **info)
{
	*info = NULL;
	return RTU_REFUSED;
}
