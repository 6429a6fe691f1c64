/* Stand-in for the Windows DLL kernel32 (not on Linux): the calls of Lannetra.Components.GlobalHelper
   (activation contexts, ProcessIdToSessionId), built into libkernel32.so; that assembly's .dll.config
   maps kernel32.dll to it (Mono maps kernel32 itself otherwise). An activation context is created from
   an assembly manifest file: XML whose root is <assembly xmlns="urn:schemas-microsoft-com:asm.v1"
   manifestVersion="1.0"> holding an <assemblyIdentity>. A manifest embedded as a resource in a module
   can't be read here. */
#include <iconv.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

#define INVALID_HANDLE_VALUE ((void *)-1)
#define ACTCTX_FLAG_RESOURCE_NAME_VALID 0x008

/* ACTCTX as GlobalHelper marshals it (lpSource UTF-16, lpResourceName a number). */
struct actctx_init {
	int cbSize;
	unsigned int dwFlags;
	const unsigned short *lpSource;
	unsigned short wProcessorArchitecture, wLangId;
	const unsigned short *lpAssemblyDirectory;
	unsigned int lpResourceName;
	const unsigned short *lpApplicationName;
	void *hModule;
};

/* The contexts created and not yet released; the handle is the context's address. */
struct actctx { struct actctx *next; };
static struct actctx *contexts;

/* The depth of each thread's stack of activated contexts; a cookie is the depth after its activation. */
static __thread long depth;

static struct actctx **find(void *handle)
{
	struct actctx **p = &contexts;
	while (*p != 0 && *p != handle)
		p = &(*p)->next;
	return p;
}

/* The file's name from UTF-16 to UTF-8. */
static char *file_name(const unsigned short *source)
{
	size_t n = 0;
	while (source[n])
		n++;
	char *in = (char *)source, *name = malloc(4 * n + 1), *out = name;
	size_t in_left = 2 * n, out_left = 4 * n;
	iconv_t cd = iconv_open("UTF-8", "UTF-16LE");
	iconv(cd, &in, &in_left, &out, &out_left);
	iconv_close(cd);
	*out = 0;
	return name;
}

/* Whether the start tag holds the attribute name="value" (or 'value'). */
static int has_attribute(const char *tag, const char *name, const char *value)
{
	const char *p = strstr(tag, name);
	if (p == 0)
		return 0;
	p += strlen(name) + strspn(p + strlen(name), " \t\r\n");
	if (*p++ != '=')
		return 0;
	p += strspn(p, " \t\r\n");
	char quote = *p++;
	return (quote == '"' || quote == '\'') && strncmp(p, value, strlen(value)) == 0 && p[strlen(value)] == quote;
}

/* Whether the file is an assembly manifest (UTF-8, with or without BOM). */
static int is_manifest(const char *path)
{
	struct stat st;
	FILE *f;
	if (stat(path, &st) != 0 || !S_ISREG(st.st_mode) || (f = fopen(path, "rb")) == 0)
		return 0;
	char *text = malloc(st.st_size + 1);
	text[fread(text, 1, st.st_size, f)] = 0;
	fclose(f);

	char *p = strncmp(text, "\xEF\xBB\xBF", 3) == 0 ? text + 3 : text, *end;
	for (;;)   /* XML declaration and comments before the root */
	{
		p += strspn(p, " \t\r\n");
		if (strncmp(p, "<?", 2) == 0 && (end = strstr(p, "?>")) != 0)
			p = end + 2;
		else if (strncmp(p, "<!--", 4) == 0 && (end = strstr(p, "-->")) != 0)
			p = end + 3;
		else
			break;
	}
	int ok = 0;
	if (strncmp(p, "<assembly", 9) == 0 && p[9] != 0 && strchr(" \t\r\n", p[9]) != 0 && (end = strchr(p, '>')) != 0)
	{
		*end = 0;
		ok = has_attribute(p, "xmlns", "urn:schemas-microsoft-com:asm.v1") && has_attribute(p, "manifestVersion", "1.0")
			&& strstr(end + 1, "<assemblyIdentity") != 0 && strstr(end + 1, "</assembly>") != 0;
	}
	free(text);
	return ok;
}

/* CreateActCtx (Mono looks up the Unicode name first): a new context when lpSource names an assembly
   manifest file, else INVALID_HANDLE_VALUE (also for a manifest resource of a module). */
void *CreateActCtxW(struct actctx_init *init)
{
	if (init == 0 || init->lpSource == 0 || (init->dwFlags & ACTCTX_FLAG_RESOURCE_NAME_VALID))
		return INVALID_HANDLE_VALUE;
	char *path = file_name(init->lpSource);
	int ok = is_manifest(path);
	free(path);
	if (!ok)
		return INVALID_HANDLE_VALUE;
	struct actctx *c = malloc(sizeof *c);
	c->next = contexts;
	contexts = c;
	return c;
}

/* ActivateActCtx: puts a created context on the thread's stack and gives its cookie. */
int ActivateActCtx(void *handle, void **cookie)
{
	if (*find(handle) == 0)
		return 0;
	*cookie = (void *)++depth;
	return 1;
}

/* DeactivateActCtx: takes the context of the cookie off the stack; it must be the last activated. */
int DeactivateActCtx(unsigned int flags, void *cookie)
{
	if (depth == 0 || cookie != (void *)depth)
		return 0;
	depth--;
	return 1;
}

/* ReleaseActCtx: the handle is no longer valid. */
void ReleaseActCtx(void *handle)
{
	struct actctx **p = find(handle);
	if (*p != 0)
	{
		*p = (*p)->next;
		free(handle);
	}
}

/* ProcessIdToSessionId: the session (getsid) of the process. */
int ProcessIdToSessionId(unsigned int processId, unsigned int *sessionId)
{
	pid_t session = getsid((pid_t)processId);
	if (session < 0)
		return 0;
	*sessionId = (unsigned int)session;
	return 1;
}
