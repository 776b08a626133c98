/* Stand-in for LV2ShowcaseCore.dll, the showcase engine (the LiteView2 engine hosting WebView2 and the
   demo pages). It renders no page: it answers the program's calls from the data they carry, following the
   protocol that src/Engine/EngineView.cs and the demos use, and plays a person's clicks in a page
   from the file named by LV2_PAGE_CLICKS (one a line: <demo>[/<profile>] <seconds> <name> <argument>). */
#define _GNU_SOURCE
#include <ctype.h>
#include <dlfcn.h>
#include <errno.h>
#include <libgen.h>
#include <pthread.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))
#define E_NOTIMPL 0x80004001
#define E_INVALIDARG 0x80070057

typedef void (*EventCallback)(void *context, int engine, int eventId, const uint16_t *data);

/* ---- text: a growing buffer, UTF-8 <-> UTF-16, JSON out ---- */

typedef struct { char *s; size_t n, cap; } Buf;

static void put(Buf *b, const char *s, size_t n)
{
    if (b->n + n + 1 > b->cap) { b->cap = (b->n + n + 1) * 2; b->s = realloc(b->s, b->cap); }
    memcpy(b->s + b->n, s, n);
    b->n += n;
    b->s[b->n] = 0;
}

static void pf(Buf *b, const char *fmt, ...)
{
    char *t;
    va_list a;
    va_start(a, fmt);
    int n = vasprintf(&t, fmt, a);
    va_end(a);
    if (n >= 0) { put(b, t, n); free(t); }
}

static void pq(Buf *b, const char *s) /* a JSON string */
{
    put(b, "\"", 1);
    for (; *s; s++)
    {
        unsigned char c = *s;
        if (c == '"' || c == '\\') { put(b, "\\", 1); put(b, (char *)&c, 1); }
        else if (c == '\n') put(b, "\\n", 2);
        else if (c < 0x20) pf(b, "\\u%04x", c);
        else put(b, (char *)&c, 1);
    }
    put(b, "\"", 1);
}

static void utf8_put(Buf *b, uint32_t c)
{
    char o[4];
    int n;
    if (c < 0x80) { o[0] = c; n = 1; }
    else if (c < 0x800) { o[0] = 0xC0 | c >> 6; o[1] = 0x80 | (c & 63); n = 2; }
    else if (c < 0x10000) { o[0] = 0xE0 | c >> 12; o[1] = 0x80 | (c >> 6 & 63); o[2] = 0x80 | (c & 63); n = 3; }
    else { o[0] = 0xF0 | c >> 18; o[1] = 0x80 | (c >> 12 & 63); o[2] = 0x80 | (c >> 6 & 63); o[3] = 0x80 | (c & 63); n = 4; }
    put(b, o, n);
}

static char *from16(const uint16_t *w)
{
    Buf b = {0};
    put(&b, "", 0);
    for (; w && *w; w++)
    {
        uint32_t c = *w;
        if (c >= 0xD800 && c < 0xDC00 && w[1] >= 0xDC00 && w[1] < 0xE000) { c = 0x10000 + ((c - 0xD800) << 10) + (w[1] - 0xDC00); w++; }
        utf8_put(&b, c);
    }
    return b.s;
}

static uint32_t next_char(const unsigned char **p)
{
    const unsigned char *s = *p;
    uint32_t c = *s++;
    int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
    if (more) c &= 0x3F >> more;
    while (more-- > 0 && (*s & 0xC0) == 0x80) c = c << 6 | (*s++ & 63);
    *p = s;
    return c;
}

static uint16_t *to16(const char *s)
{
    uint16_t *w = malloc((strlen(s) + 1) * 2), *o = w;
    const unsigned char *p = (const unsigned char *)s;
    while (*p)
    {
        uint32_t c = next_char(&p);
        if (c >= 0x10000) { c -= 0x10000; *o++ = 0xD800 + (c >> 10); *o++ = 0xDC00 + (c & 0x3FF); }
        else *o++ = c;
    }
    *o = 0;
    return w;
}

/* ---- JSON in: enough to read the fields the program sends ---- */

static const char *ws(const char *p) { while (p && isspace((unsigned char)*p)) p++; return p; }

static const char *skip(const char *p) /* past one value */
{
    p = ws(p);
    if (*p == '"')
    {
        for (p++; *p && *p != '"'; p++) if (*p == '\\' && p[1]) p++;
        return *p ? p + 1 : p;
    }
    if (*p == '{' || *p == '[')
    {
        int depth = 0;
        for (; *p; p++)
        {
            if (*p == '"') { p = skip(p) - 1; continue; }
            if (*p == '{' || *p == '[') depth++;
            else if ((*p == '}' || *p == ']') && --depth == 0) return p + 1;
        }
        return p;
    }
    while (*p && *p != ',' && *p != '}' && *p != ']' && !isspace((unsigned char)*p)) p++;
    return p;
}

static const char *get(const char *o, const char *key) /* the value of key in object o, or NULL */
{
    o = ws(o);
    if (!o || *o != '{') return NULL;
    const char *p = ws(o + 1);
    size_t kl = strlen(key);
    while (*p == '"')
    {
        const char *k = p + 1, *e = skip(p);
        int match = (size_t)(e - 1 - k) == kl && !strncmp(k, key, kl);
        p = ws(e);
        if (*p != ':') return NULL;
        p = ws(p + 1);
        if (match) return p;
        p = ws(skip(p));
        if (*p != ',') break;
        p = ws(p + 1);
    }
    return NULL;
}

static const char *next_item(const char *a, const char *prev) /* the element after prev (NULL: the first) */
{
    const char *p;
    if (!prev) { a = ws(a); if (!a || *a != '[') return NULL; p = ws(a + 1); return *p == ']' ? NULL : p; }
    p = ws(skip(prev));
    return *p == ',' ? ws(p + 1) : NULL;
}

static int count(const char *a)
{
    int n = 0;
    for (const char *i = next_item(a, NULL); i; i = next_item(a, i)) n++;
    return n;
}

static char *str(const char *v) /* a decoded string, or the raw token */
{
    Buf b = {0};
    put(&b, "", 0);
    v = ws(v);
    if (!v || !*v) return b.s;
    if (*v != '"') { put(&b, v, skip(v) - v); return b.s; }
    for (v++; *v && *v != '"'; v++)
    {
        if (*v != '\\') { put(&b, v, 1); continue; }
        char c = *++v;
        if (c == 'n') put(&b, "\n", 1);
        else if (c == 't') put(&b, "\t", 1);
        else if (c == 'r') put(&b, "\r", 1);
        else if (c == 'u')
        {
            uint32_t u = strtoul((char[]){ v[1], v[2], v[3], v[4], 0 }, NULL, 16);
            v += 4;
            if (u >= 0xD800 && u < 0xDC00 && v[1] == '\\' && v[2] == 'u')
            {
                uint32_t lo = strtoul((char[]){ v[3], v[4], v[5], v[6], 0 }, NULL, 16);
                u = 0x10000 + ((u - 0xD800) << 10) + (lo - 0xDC00);
                v += 6;
            }
            utf8_put(&b, u);
        }
        else if (c) put(&b, &c, 1);
        else break;
    }
    return b.s;
}

static char *field(const char *o, const char *key) { return str(get(o, key)); }
static double num(const char *v) { v = ws(v); if (v && *v == '"') v++; return v ? strtod(v, NULL) : 0; }
static int truth(const char *v) { return v && !strncmp(v, "true", 4); }

/* ---- engines and the event queue ---- */

typedef struct { char name[32], value[96]; } Cookie;
typedef struct { Cookie c[8]; int n; } Jar;

typedef struct Engine
{
    int id, profile, demo, width, height;
    EventCallback cb;
    void *ctx;
    /* Supplier Portal: one session per page load */
    char user[64], pass[64], company[96], po[64], contact[96], country[64], amount[32], delivery[32], ref[32];
    int signedIn, terms, pricesOpen;
    /* Navigation Policy */
    int allowPartner, blocked, at, hist;
    char popups[8], *history[32];
    /* Invoice, notes, catalogue, guest cookies */
    char *invoice, *notes;
    double price[8];
    int cart[8];
    Jar guest;
    struct Engine *next;
} Engine;

typedef struct Ev { long long due; int engine, id; char *data, *click; struct Ev *next; } Ev;

static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t cv = PTHREAD_COND_INITIALIZER;
static Ev *queue;
static Engine *engines;
static int lastId;
static int working;
static Jar jars[5];

static long long now_ms(void)
{
    struct timespec t;
    clock_gettime(CLOCK_REALTIME, &t);
    return t.tv_sec * 1000LL + t.tv_nsec / 1000000;
}

static Engine *find(int id)
{
    for (Engine *e = engines; e; e = e->next) if (e->id == id) return e;
    return NULL;
}

static void enqueue(int engine, int id, char *data, char *click, long long delay)
{
    Ev *ev = calloc(1, sizeof *ev), **p = &queue;
    ev->due = now_ms() + delay; ev->engine = engine; ev->id = id; ev->data = data; ev->click = click;
    while (*p && (*p)->due <= ev->due) p = &(*p)->next;
    ev->next = *p;
    *p = ev;
    pthread_cond_signal(&cv);
}

/* An event leaves a moment after the call that caused it, as a message loop would hand it on: by then
   the caller has taken in what the call returned (CreateEx's engine id, say). */
static void post(Engine *e, int id, Buf *data) { enqueue(e->id, id, data->s, NULL, 30); memset(data, 0, sizeof *data); }

static void postf(Engine *e, int id, const char *fmt, ...)
{
    Buf b = {0};
    va_list a;
    va_start(a, fmt);
    char *t;
    if (vasprintf(&t, fmt, a) >= 0) { put(&b, t, strlen(t)); free(t); }
    va_end(a);
    post(e, id, &b);
}

static void product(Engine *e, const char *name, const char *fields) /* event 3 */
{
    postf(e, 3, "{\"event\":\"%s\"%s%s}", name, *fields ? "," : "", fields);
}

static void product_url(Engine *e, const char *name, const char *url) /* event 3 with its url */
{
    Buf f = {0};
    put(&f, "\"url\":", 6); pq(&f, url);
    product(e, name, f.s);
    free(f.s);
}

static void product_file(Engine *e, const char *name, const char *path, int ok) /* event 3 {path, success} */
{
    Buf f = {0};
    put(&f, "\"path\":", 7); pq(&f, path);
    pf(&f, ",\"success\":%s", ok ? "true" : "false");
    product(e, name, f.s);
    free(f.s);
}

static void web(Engine *e, const char *name, const char *payload) /* event 2, as the page's lv.send */
{
    Buf in = {0}, out = {0};
    pf(&in, "{\"__lv\":\"send\",\"event\":\"%s\",\"payload\":%s}", name, payload && *payload ? payload : "{}");
    put(&out, "{\"message\":", 11);
    pq(&out, in.s);
    put(&out, "}", 1);
    free(in.s);
    post(e, 2, &out);
}

static void push(Engine *e, const char *member, const char *fmt, ...) /* event 4: App -> Web */
{
    char *detail;
    va_list a;
    va_start(a, fmt);
    if (vasprintf(&detail, fmt, a) < 0) detail = NULL;
    va_end(a);
    Buf b = {0};
    put(&b, "{\"member\":", 10);
    pq(&b, member);
    put(&b, ",\"detail\":", 10);
    pq(&b, detail ? detail : "");
    put(&b, "}", 1);
    free(detail);
    post(e, 4, &b);
}

/* ---- folders ---- */

static char *output_folder(void) /* <temp>/LiteView2Showcase/run-<pid>, from this file's own folder */
{
    Dl_info info;
    static char out[1024];
    if (!*out && dladdr((void *)output_folder, &info) && info.dli_fname)
    {
        char copy[1024];
        snprintf(copy, sizeof copy, "%s", info.dli_fname);
        char *dir = dirname(dirname(copy));
        snprintf(out, sizeof out, "%s/run-%d", dir, (int)getpid());
    }
    return out;
}

static void mkdirs(const char *path)
{
    char p[1100];
    snprintf(p, sizeof p, "%s", path);
    for (char *s = p + 1; *s; s++) if (*s == '/') { *s = 0; mkdir(p, 0755); *s = '/'; }
    mkdir(p, 0755);
}

static char *out_file(const char *sub, const char *name)
{
    char dir[1100], *path;
    snprintf(dir, sizeof dir, "%s/%s", output_folder(), sub);
    mkdirs(dir);
    if (asprintf(&path, "%s/%s", dir, name) < 0) return NULL;
    return path;
}

/* ---- a one-page PDF (Helvetica, WinAnsi) ---- */

static void pdf_text(Buf *b, const char *s)
{
    put(b, "(", 1);
    const unsigned char *p = (const unsigned char *)s;
    while (*p)
    {
        uint32_t c = next_char(&p);
        if (c == 0x20AC) c = 0x80;
        else if (c == 0x2014 || c == 0x2013) c = '-';
        else if (c == 0x2192) { put(b, "->", 2); continue; }
        else if (c > 0xFF) c = '?';
        if (c == '(' || c == ')' || c == '\\') pf(b, "\\%c", (int)c);
        else if (c < 0x20 || c > 0x7E) pf(b, "\\%03o", c);
        else pf(b, "%c", (int)c);
    }
    put(b, ")", 1);
}

static int write_pdf(const char *path, int landscape, double margin, const char *title, char **lines, int n)
{
    double w = landscape ? 842 : 595, h = landscape ? 595 : 842;
    Buf c = {0}, f = {0};
    pf(&c, "BT /F2 16 Tf %.0f %.0f Td ", margin, h - margin - 16);
    pdf_text(&c, title);
    pf(&c, " Tj ET\nBT /F1 10 Tf 14 TL %.0f %.0f Td\n", margin, h - margin - 44);
    for (int i = 0; i < n; i++) { pdf_text(&c, lines[i]); put(&c, " Tj T*\n", 7); }
    put(&c, "ET\n", 3);
    long off[7];
    put(&f, "%PDF-1.4\n", 9);
    const char *objs[5] = {
        "<< /Type /Catalog /Pages 2 0 R >>",
        "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
        NULL,
        "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
        "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica-Bold /Encoding /WinAnsiEncoding >>" };
    for (int i = 0; i < 5; i++)
    {
        off[i + 1] = f.n;
        if (i == 2) pf(&f, "3 0 obj\n<< /Type /Page /Parent 2 0 R /MediaBox [0 0 %.0f %.0f] /Resources << /Font << /F1 4 0 R /F2 5 0 R >> >> /Contents 6 0 R >>\nendobj\n", w, h);
        else pf(&f, "%d 0 obj\n%s\nendobj\n", i + 1, objs[i]);
    }
    off[6] = f.n;
    pf(&f, "6 0 obj\n<< /Length %zu >>\nstream\n", c.n);
    put(&f, c.s, c.n);
    put(&f, "endstream\nendobj\n", 17);
    long xref = f.n;
    pf(&f, "xref\n0 7\n0000000000 65535 f \n");
    for (int i = 1; i <= 6; i++) pf(&f, "%010ld 00000 n \n", off[i]);
    pf(&f, "trailer\n<< /Size 7 /Root 1 0 R >>\nstartxref\n%ld\n%%%%EOF\n", xref);
    FILE *o = fopen(path, "wb");
    int ok = o && fwrite(f.s, 1, f.n, o) == f.n;
    if (o) fclose(o);
    free(c.s); free(f.s);
    return ok;
}

/* ---- the pages' fixed content ---- */

static const char *const KbText =
    "Harbor Point Supply knowledge base. Returns: unused goods can be returned within 30 days. "
    "Delivery: orders ship from the Southampton warehouse within two working days. "
    "Warranty: deck hardware carries a two-year warranty. Ask the sales desk about returns, delivery and warranty.";
static const char *const KbOrigin = "https://lv2.example/";
static const char *const PartnerOrigin = "https://portal.northgate.example/";
static const char *const KbResources[] = { "https://lv2.example/kb/site.css", "https://tracker.example/pixel.gif", "https://fonts.cdn.example/kb.woff2" };

static const char *const PortalCountries[] = { "Germany", "France", "Netherlands", "United Kingdom", "Spain", "Italy", "Sweden", "Poland", "Belgium", "Denmark", "Ireland", "Portugal" };
static const char *const SupplierPrices =
    "[[\"SKU\",\"Description\",\"Unit\",\"Price\",\"Stock\"],"
    "[\"DC-316\",\"Deck cleat, stainless 316\",\"pc\",27.4,380],"
    "[\"RP-12\",\"Mooring rope 12 mm\",\"m\",7.45,5200],"
    "[\"SH-08\",\"Shackle, galvanised 8 mm\",\"pc\",3.3,1450],"
    "[\"FB-22\",\"Fender, cylindrical 22 cm\",\"pc\",19.2,240],"
    "[\"AN-10\",\"Anchor, galvanised 10 kg\",\"pc\",86.5,64],"
    "[\"CH-06\",\"Anchor chain 6 mm\",\"m\",5.95,900]]";

static const struct { const char *sku, *name, *category; double price; int stock; } Catalogue[8] = {
    { "SKU-100", "Deck cleat", "Deck hardware", 28.00, 120 }, { "SKU-101", "Mooring rope 12 mm", "Rope", 7.70, 900 },
    { "SKU-102", "Shackle 8 mm", "Deck hardware", 3.45, 640 }, { "SKU-103", "Fender 22 cm", "Fenders", 19.90, 85 },
    { "SKU-104", "Life jacket 150N", "Safety", 44.00, 210 }, { "SKU-105", "Anchor 10 kg", "Anchoring", 89.00, 40 },
    { "SKU-106", "Navigation light set", "Electrics", 64.00, 52 }, { "SKU-107", "Bilge pump 12 V", "Electrics", 58.50, 33 } };

static const struct { const char *name, *text; } AppFiles[4] = {
    { "index.html",
      "<!doctype html>\n<html>\n<head>\n  <meta charset=\"utf-8\">\n  <title>Harbor Point</title>\n"
      "  <link rel=\"stylesheet\" href=\"app.css\">\n</head>\n<body>\n  <nav>\n"
      "    <button data-tab=\"orders\">Orders</button>\n    <button data-tab=\"stock\">Stock</button>\n  </nav>\n"
      "  <main id=\"view\"></main>\n  <script src=\"app.js\"></script>\n</body>\n</html>\n" },
    { "app.css",
      "body { font-family: 'Segoe UI', sans-serif; margin: 0; }\nnav { display: flex; gap: 4px; padding: 8px; }\n"
      "body.dark { background: #1e1e1e; color: #eee; }\n" },
    { "app.js",
      "const data = fetch('data.json').then(r => r.json());\n"
      "function show(tab) { data.then(d => { document.getElementById('view').textContent = d[tab].join(', '); }); }\n"
      "document.querySelectorAll('nav button').forEach(b => b.onclick = () => show(b.dataset.tab));\n"
      "window.chrome.webview.addEventListener('message', e => document.body.classList.toggle('dark', e.data.theme === 'dark'));\n"
      "show('orders');\n" },
    { "data.json", "{ \"orders\": [\"5412\", \"5413\", \"5418\"], \"stock\": [\"DC-316\", \"RP-12\"] }\n" } };

static const char *const Attachments[3] = { "spec-sheet.pdf", "product-photo.png", "DN-20417.png" };
static const char *const Downloads[2][2] = { { "price-list.csv", "text/csv" }, { "delivery-note.pdf", "application/pdf" } };

/* ---- Navigation Policy ---- */

static void navigate(Engine *e, const char *url)
{
    if (e->at + 1 < 32)
    {
        for (int i = e->at + 1; i < e->hist; i++) free(e->history[i]);
        e->history[++e->at] = strdup(url);
        e->hist = e->at + 1;
    }
    product_url(e, "SourceChanged", url);
    product(e, "NavigationCompleted", "\"success\":true");
}

static const char *decide(Engine *e, const char *url, const char **reason)
{
    if (!strncmp(url, KbOrigin, strlen(KbOrigin))) { *reason = "the company's own site"; return "allowed"; }
    if (!strncmp(url, PartnerOrigin, strlen(PartnerOrigin)))
    {
        *reason = e->allowPartner ? "partner site, allowed by policy" : "partner site, not allowed now";
        return e->allowPartner ? "allowed" : "blocked";
    }
    *reason = "outside site: not on the company's list";
    return "blocked";
}

static void decided(Engine *e, const char *event, const char *url, const char *policy, const char *reason, const char *route)
{
    Buf f = {0};
    put(&f, "\"url\":", 6); pq(&f, url);
    pf(&f, ",\"policy\":\"%s\",\"reason\":", policy); pq(&f, reason);
    if (route) { put(&f, ",\"route\":", 9); pq(&f, route); }
    product(e, event, f.s);
    free(f.s);
}

static void link_click(Engine *e, const char *url, int popup)
{
    if (strncmp(url, "http://", 7) && strncmp(url, "https://", 8))
    {
        product_url(e, "LaunchingExternalUriScheme", url);
        return;
    }
    const char *reason, *policy = decide(e, url, &reason);
    if (!popup)
    {
        decided(e, "NavigationStarting", url, policy, reason, NULL);
        if (!strcmp(policy, "allowed")) navigate(e, url);
    }
    else if (!strcmp(policy, "blocked")) decided(e, "NewWindowRequested", url, policy, reason, NULL);
    else if (!strcmp(e->popups, "view")) { decided(e, "NewWindowRequested", url, "allowed", "pop-ups open in this view", NULL); navigate(e, url); }
    else if (!strcmp(e->popups, "tab")) decided(e, "NewWindowRequested", url, "newtab", "pop-ups open in a new host tab", url);
    else decided(e, "NewWindowRequested", url, "blocked", "pop-ups are blocked by policy", NULL);
}

/* ---- a person's clicks, from LV2_PAGE_CLICKS ---- */

typedef struct { int demo, profile; double seconds; char name[24]; char *arg; } Click;
static Click *clicks;
static int nclicks = -1;
static unsigned char firstReady[16][5];

static void load_clicks(void)
{
    nclicks = 0;
    const char *path = getenv("LV2_PAGE_CLICKS");
    FILE *f = path && *path ? fopen(path, "r") : NULL;
    char line[2048];
    while (f && fgets(line, sizeof line, f))
    {
        Click c = { 0, 0, 0, "", NULL };
        int used = 0;
        line[strcspn(line, "\r\n")] = 0;
        if (sscanf(line, "%d/%d %lf %23s %n", &c.demo, &c.profile, &c.seconds, c.name, &used) < 4 &&
            (c.profile = 0, sscanf(line, "%d %lf %23s %n", &c.demo, &c.seconds, c.name, &used) < 3)) continue;
        c.arg = strdup(line + used);
        clicks = realloc(clicks, (nclicks + 1) * sizeof *clicks);
        clicks[nclicks++] = c;
    }
    if (f) fclose(f);
}

static void schedule_clicks(Engine *e)
{
    if (nclicks < 0) load_clicks();
    if (e->demo < 0 || e->demo >= 16 || e->profile < 0 || e->profile >= 5 || firstReady[e->demo][e->profile]) return;
    firstReady[e->demo][e->profile] = 1;
    for (int i = 0; i < nclicks; i++)
        if (clicks[i].demo == e->demo && clicks[i].profile == e->profile)
        {
            char *line;
            if (asprintf(&line, "%s %s", clicks[i].name, clicks[i].arg) >= 0)
                enqueue(e->id, 0, NULL, line, (long long)(clicks[i].seconds * 1000));
        }
}

static void download(Engine *e, const char *file)
{
    int k = !strcmp(file, Downloads[0][0]) ? 0 : !strcmp(file, Downloads[1][0]) ? 1 : -1;
    if (k < 0) return;
    char *path = out_file("inbox", file);
    Buf f = {0};
    put(&f, "\"resultFilePath\":", 17); pq(&f, path);
    pf(&f, ",\"mimeType\":\"%s\"", Downloads[k][1]);
    product(e, "DownloadStarting", f.s);
    int ok;
    if (k == 0)
    {
        FILE *o = fopen(path, "w");
        ok = o != NULL;
        if (o)
        {
            fprintf(o, "SKU,Name,Category,Price,Stock\n");
            for (int i = 0; i < 8; i++) fprintf(o, "%s,%s,%s,%.2f,%d\n", Catalogue[i].sku, Catalogue[i].name, Catalogue[i].category, Catalogue[i].price, Catalogue[i].stock);
            fclose(o);
        }
    }
    else
    {
        char *lines[] = { "Delivery note DN-20417", "Harbor Point Supply, Southampton", "4 parcels, 38 kg" };
        ok = write_pdf(path, 0, 72, "Delivery note", lines, 3);
    }
    product_file(e, "DownloadCompleted", path, ok);
    free(f.s); free(path);
}

static void play(Engine *e, char *line)
{
    char *arg = strchr(line, ' ');
    if (arg) *arg++ = 0; else arg = "";
    while (*arg == ' ') arg++;
    if (!strcmp(line, "link") || !strcmp(line, "popup")) { if (e->demo == 5) link_click(e, arg, line[0] == 'p'); }
    else if (!strcmp(line, "download")) { if (e->demo == 8) download(e, arg); }
    else web(e, line, arg);
}

/* ---- pages ---- */

static void load_page(Engine *e, int demo)
{
    e->demo = demo;
    e->signedIn = e->terms = e->pricesOpen = 0;
    e->user[0] = e->pass[0] = e->company[0] = e->po[0] = e->contact[0] = e->country[0] = e->amount[0] = e->delivery[0] = e->ref[0] = 0;
    for (int i = 0; i < e->hist; i++) free(e->history[i]);
    e->history[0] = strdup("https://lv2.example/kb/");
    e->at = 0; e->hist = 1;
    for (int i = 0; i < 8; i++) { e->price[i] = Catalogue[i].price; e->cart[i] = 0; }
    product(e, "NavigationStarting", "\"url\":\"(embedded demo page)\"");
    if (demo == 5)
        for (int i = 0; i < 3; i++)
            if (strncmp(KbResources[i], KbOrigin, strlen(KbOrigin)))
            {
                product_url(e, "WebResourceRequested", KbResources[i]);
                e->blocked++;
            }
    product(e, "DOMContentLoaded", "");
    product(e, "NavigationCompleted", "\"success\":true");
    web(e, "ready", "{}");
    schedule_clicks(e);
}

static int fail(Buf *r, const char *error)
{
    put(r, "{\"ok\":false,\"error\":", 20);
    pq(r, error);
    put(r, "}", 1);
    return 1;
}

static int okay(Buf *r) { put(r, "{\"ok\":true}", 11); return 1; }

static int fnv(const char *s) { uint32_t h = 2166136261u; while (*s) h = (h ^ (unsigned char)*s++) * 16777619u; return (int)(h % 90000) + 10000; }

static int portal_step(Engine *e, const char *step, const char *value, Buf *r)
{
    static const struct { const char *step, *member; } Members[] = {
        { "signin.submit", "ClickElementById" }, { "order.submit", "ClickElementById" }, { "prices.open", "ClickElementById" },
        { "order.country", "SelectOptionById" }, { "order.terms", "SetCheckboxById" }, { "wait.", "WaitForElement" },
        { "read.confirmation", "GetElementTextById" }, { "prices.read", "ExecuteScript" }, { "", "SetElementValueById" } };
    int m = 0;
    while (strncmp(step, Members[m].step, strlen(Members[m].step))) m++;
    push(e, Members[m].member, "%s%s%s", step, *value ? " = " : "", value);
    struct { const char *step; char *slot; size_t size; } Fields[] = {
        { "signin.user", e->user, sizeof e->user }, { "signin.password", e->pass, sizeof e->pass },
        { "order.company", e->company, sizeof e->company }, { "order.po", e->po, sizeof e->po },
        { "order.contact", e->contact, sizeof e->contact }, { "order.amount", e->amount, sizeof e->amount },
        { "order.delivery", e->delivery, sizeof e->delivery } };
    for (int i = 0; i < 7; i++)
        if (!strcmp(step, Fields[i].step))
        {
            if (i >= 2 && !e->signedIn) return fail(r, "#orderForm not found: not signed in");
            snprintf(Fields[i].slot, Fields[i].size, "%s", value);
            return okay(r);
        }
    if (!strcmp(step, "signin.submit"))
    {
        e->signedIn = !strcmp(e->user, "harborpoint") && !strcmp(e->pass, "demo");
        return e->signedIn ? okay(r) : fail(r, "Sign-in failed: unknown user or wrong password");
    }
    if (!e->signedIn) return fail(r, "#orderForm not found: not signed in");
    if (!strcmp(step, "wait.order")) return okay(r);
    if (!strcmp(step, "order.country"))
    {
        for (int i = 0; i < 12; i++)
            if (!strcmp(value, PortalCountries[i])) { snprintf(e->country, sizeof e->country, "%s", value); return okay(r); }
        return fail(r, "#country has no option with that text");
    }
    if (!strcmp(step, "order.terms")) { e->terms = 1; return okay(r); }
    if (!strcmp(step, "order.submit"))
    {
        const char *missing = !*e->company ? "company" : !*e->po ? "PO number" : !*e->contact ? "contact" : !*e->country ? "country"
            : strtod(e->amount, NULL) <= 0 ? "amount" : !*e->delivery ? "delivery date" : !e->terms ? "terms" : NULL;
        if (missing) { char t[80]; snprintf(t, sizeof t, "The portal refused the order: %s is required", missing); return fail(r, t); }
        char key[256];
        snprintf(key, sizeof key, "%s|%s|%s", e->po, e->amount, e->delivery);
        snprintf(e->ref, sizeof e->ref, "NG-%s-%05d", e->delivery[0] ? (char[]){ e->delivery[0], e->delivery[1], e->delivery[2], e->delivery[3], 0 } : "0000", fnv(key));
        return okay(r);
    }
    if (!strcmp(step, "read.confirmation"))
    {
        if (!*e->ref) return fail(r, "#confirmation did not appear");
        Buf q = {0};
        pq(&q, e->ref);
        put(r, "{\"ok\":true,\"text\":", 18); pq(r, q.s); put(r, "}", 1);
        free(q.s);
        return 1;
    }
    if (!strcmp(step, "prices.open")) { e->pricesOpen = 1; return okay(r); }
    if (!strcmp(step, "wait.prices")) return e->pricesOpen ? okay(r) : fail(r, "#prices did not appear");
    if (!strcmp(step, "prices.read"))
    {
        if (!e->pricesOpen) return fail(r, "getPriceRows is not defined on this page");
        pf(r, "{\"ok\":true,\"rows\":%s}", SupplierPrices);
        return 1;
    }
    return fail(r, "unknown step");
}

static Jar *jar(Engine *e) { return e->profile == 3 ? &e->guest : &jars[e->profile >= 0 && e->profile < 5 ? e->profile : 0]; }

static int cookies(Engine *e, Buf *r)
{
    Jar *j = jar(e);
    put(r, "{\"ok\":true,\"cookies\":[", 22);
    for (int i = 0; i < j->n; i++)
    {
        put(r, i ? ",{\"name\":" : "{\"name\":", i ? 9 : 8); pq(r, j->c[i].name);
        put(r, ",\"value\":", 9); pq(r, j->c[i].value); put(r, "}", 1);
    }
    put(r, "]}", 2);
    return 1;
}

static int invoice_pdf(Engine *e, const char *d, Buf *r)
{
    int order = (int)num(get(d, "orderId"));
    char *orientation = field(d, "orientation"), *margins = field(d, "margins");
    push(e, "PrintToPdfWithSettings", "order %d, %s, %s margins", order, orientation, margins);
    const char *first = e->invoice ? next_item(e->invoice, NULL) : NULL;
    if (!first || (int)num(get(first, "OrderID")) != order) { free(orientation); free(margins); return fail(r, "the invoice for that order is not rendered"); }
    char *lines[64], name[64], *no = field(first, "InvoiceNo");
    int n = 0;
    double total = 0;
    char *cust = field(first, "Customer"), *street = field(first, "Street"), *city = field(first, "City"), *country = field(first, "Country");
    char *date = field(first, "InvoiceDate"), *due = field(first, "DueDate");
    asprintf(&lines[n++], "%s, %s, %s, %s", cust, street, city, country);
    asprintf(&lines[n++], "Invoice date %s   Due %s   Order %d", date, due, order);
    asprintf(&lines[n++], " ");
    for (const char *it = first; it && n < 60; it = next_item(e->invoice, it))
    {
        char *sku = field(it, "Item"), *desc = field(it, "Description");
        double qty = num(get(it, "Qty")), price = num(get(it, "Price"));
        total += qty * price;
        asprintf(&lines[n++], "%-8s %-34s %6.0f x %9.2f = %10.2f", sku, desc, qty, price, qty * price);
        free(sku); free(desc);
    }
    asprintf(&lines[n++], " ");
    asprintf(&lines[n++], "Total  \xe2\x82\xac%.2f", total);
    char title[128];
    snprintf(title, sizeof title, "Harbor Point Supply \xe2\x80\x94 Invoice %s", no);
    snprintf(name, sizeof name, "invoice-%d.pdf", order);
    char *path = out_file("output", name);
    int landscape = !strcmp(orientation, "landscape");
    double margin = !strcmp(margins, "narrow") ? 36 : !strcmp(margins, "wide") ? 108 : 72;
    int ok = write_pdf(path, landscape, margin, title, lines, n);
    product_file(e, "PrintToPdfCompleted", path, ok);
    for (int i = 0; i < n; i++) free(lines[i]);
    free(path); free(no); free(cust); free(street); free(city); free(country); free(date); free(due); free(orientation); free(margins);
    return okay(r);
}

static int capture(Engine *e, const char *d, Buf *r)
{
    int order = (int)num(get(d, "orderId")), w = e->width > 0 ? e->width : 1, h = e->height > 0 ? e->height : 1;
    push(e, "CaptureScreenshot", "order %d, %dx%d", order, w, h);
    char name[64];
    snprintf(name, sizeof name, "capture-%d.bmp", order);
    char *path = out_file("output", name);
    int row = (w * 3 + 3) & ~3;
    uint32_t size = 54 + (uint32_t)row * h;
    unsigned char head[54] = { 'B', 'M' };
    memcpy(head + 2, &size, 4);
    uint32_t v[] = { 54, 40, (uint32_t)w, (uint32_t)h };
    memcpy(head + 10, v, 16);
    head[26] = 1; head[28] = 24;
    FILE *o = fopen(path, "wb");
    int ok = o != NULL;
    if (o)
    {
        unsigned char *line = malloc(row);
        memset(line, 0xFF, row); /* a blank placeholder: the page is not rendered */
        fwrite(head, 1, 54, o);
        for (int y = 0; y < h; y++) fwrite(line, 1, row, o);
        free(line);
        fclose(o);
    }
    product_file(e, "CaptureScreenshotCompleted", path, ok);
    free(path);
    return okay(r);
}

static int sku_index(const char *sku) { for (int i = 0; i < 8; i++) if (!strcmp(sku, Catalogue[i].sku)) return i; return -1; }

/* Runs one action: an app push first, then what the page does, then the answer in r. 0: not an action. */
static int act(Engine *e, int action, const char *d, Buf *r)
{
    switch (action)
    {
    case 110: case 120: case 132: case 133: case 134:
        push(e, "PushRecordset", "%d rows", count(d));
        return okay(r);
    case 121:
        push(e, "FireJsEvent", "orderUpdated  #%.0f", num(get(d, "OrderID")));
        return okay(r);
    case 130:
    {
        char *who = field(d, "customer");
        free(e->notes);
        e->notes = field(d, "html");
        push(e, "SetHtml", "%s, %zu characters", who, strlen(e->notes));
        free(who);
        return okay(r);
    }
    case 131:
    {
        push(e, "FireJsEvent", "saveNotes");
        Buf p = {0};
        put(&p, "{\"html\":", 8); pq(&p, e->notes ? e->notes : ""); put(&p, "}", 1);
        web(e, "notes", p.s);
        free(p.s);
        return okay(r);
    }
    case 140:
    {
        char *step = field(d, "step"), *value = field(d, "value");
        portal_step(e, step, value, r);
        free(step); free(value);
        return 1;
    }
    case 150:
    {
        char *popups = field(d, "popups");
        e->allowPartner = truth(get(d, "allowPartner"));
        snprintf(e->popups, sizeof e->popups, "%s", popups);
        push(e, "NavigationPolicy", "allowPartner=%s  popups=%s", e->allowPartner ? "True" : "False", popups);
        free(popups);
        return okay(r);
    }
    case 151: case 152:
    {
        int to = e->at + (action == 151 ? -1 : 1);
        push(e, action == 151 ? "GoBack" : "GoForward", "%s", to >= 0 && to < e->hist ? e->history[to] : "(no history)");
        if (to >= 0 && to < e->hist)
        {
            e->at = to;
            product_url(e, "NavigationStarting", e->history[to]);
            product(e, "HistoryChanged", "");
            product(e, "NavigationCompleted", "\"success\":true");
        }
        return okay(r);
    }
    case 153:
    {
        push(e, "Navigate", "%s", d);
        product_url(e, "NavigationStarting", d);
        navigate(e, d);
        return okay(r);
    }
    case 154:
        push(e, "BlockedRequestCount", "%d", e->blocked);
        pf(r, "{\"ok\":true,\"blockedRequestCount\":%d}", e->blocked);
        return 1;
    case 102:
    {
        int n = 0;
        size_t k = strlen(d);
        for (const char *p = KbText; k && *p; p++) if (!strncasecmp(p, d, k)) n++;
        push(e, "FindInPage", "%s", d);
        postf(e, 3, "{\"event\":\"FindMatchCountChanged\",\"count\":%d}", n);
        return okay(r);
    }
    case 160:
    {
        free(e->invoice);
        e->invoice = strdup(d);
        const char *first = next_item(d, NULL);
        char *no = field(first, "InvoiceNo");
        push(e, "PushRecordset", "%s, %d lines", no, count(d));
        Buf p = {0};
        put(&p, "{\"invoiceNo\":", 13); pq(&p, no); put(&p, "}", 1);
        web(e, "rendered", p.s);
        free(p.s); free(no);
        return okay(r);
    }
    case 161: return invoice_pdf(e, d, r);
    case 162: return capture(e, d, r);
    case 163:
        push(e, "ShowPrintDialog", "");
        return okay(r);
    case 165:
    {
        char name[64], *path;
        snprintf(name, sizeof name, "invoice-%d.pdf", (int)num(get(d, "orderId")));
        path = out_file("output", name);
        push(e, "NavigateToLocalFile", "%s", name);
        int found = access(path, R_OK) == 0;
        free(path);
        return found ? okay(r) : fail(r, "no PDF for that order");
    }
    case 170:
    {
        int i = atoi(d);
        push(e, "NavigateToLocalFile", "%s", i >= 0 && i < 3 ? Attachments[i] : d);
        if (i < 0 || i > 2 || !isdigit((unsigned char)*d)) return fail(r, "no such attachment");
        product(e, "NavigationCompleted", "\"success\":true");
        return okay(r);
    }
    case 171:
        push(e, "HiddenPdfToolbarItems", "%d", atoi(d));
        return okay(r);
    case 190:
    {
        Jar *j = jar(e);
        char value[96];
        int n = snprintf(value, sizeof value, "sess_");
        for (const char *p = d; *p && n < 80; p++) value[n++] = isalnum((unsigned char)*p) ? tolower((unsigned char)*p) : '-';
        snprintf(value + n, sizeof value - n, "_%d", fnv(d));
        push(e, "SetCookie", "session=%s", value);
        int i = 0;
        while (i < j->n && strcmp(j->c[i].name, "session")) i++;
        if (i == j->n && j->n < 8) j->n++;
        if (i < 8) { snprintf(j->c[i].name, sizeof j->c[i].name, "session"); snprintf(j->c[i].value, sizeof j->c[i].value, "%s", value); }
        return cookies(e, r);
    }
    case 191:
        push(e, "GetCookies", "%d cookies", jar(e)->n);
        return cookies(e, r);
    case 192:
        push(e, "ClearCookies", "");
        jar(e)->n = 0;
        return cookies(e, r);
    case 200:
        push(e, "PostWebMessageAsJson", "{\"theme\":\"%s\"}", d);
        return !strcmp(d, "light") || !strcmp(d, "dark") ? okay(r) : fail(r, "the theme is light or dark");
    case 201:
        push(e, "SetLocalContentRoot", "4 files");
        put(r, "{\"ok\":true,\"files\":[", 20);
        for (int i = 0; i < 4; i++) pf(r, "%s{\"name\":\"%s\",\"bytes\":%zu}", i ? "," : "", AppFiles[i].name, strlen(AppFiles[i].text));
        put(r, "],\"source\":", 11); pq(r, AppFiles[0].text); put(r, "}", 1);
        return 1;
    case 210:
        push(e, "ExecuteScript", "getRows(): 8 rows, JsonToRowArray");
        put(r, "{\"ok\":true,\"lowerBound\":1,\"rows\":[[\"Category\",\"Name\",\"Price\",\"SKU\",\"Stock\"]", 75);
        for (int i = 0; i < 8; i++) pf(r, ",[\"%s\",\"%s\",%g,\"%s\",%d]", Catalogue[i].category, Catalogue[i].name, e->price[i], Catalogue[i].sku, Catalogue[i].stock);
        put(r, "]}", 2);
        return 1;
    case 211: case 212:
    {
        char *sku = field(d, "sku");
        int i = sku_index(sku);
        if (action == 211) push(e, "FireJsEvent", "priceChanged  %s = %g", sku, num(get(d, "price")));
        else push(e, "CallScriptSync", "addToCart(%s, %g)", sku, num(get(d, "qty")));
        free(sku);
        if (i < 0) return fail(r, "no such SKU in the catalogue");
        if (action == 211) { e->price[i] = num(get(d, "price")); return okay(r); }
        e->cart[i] += (int)num(get(d, "qty"));
        double total = 0;
        for (int k = 0; k < 8; k++) total += e->cart[k] * e->price[k];
        pf(r, "{\"ok\":true,\"total\":%.2f}", total);
        return 1;
    }
    }
    return 0;
}

/* ---- the worker: events leave in order, after the call that caused them has returned ---- */

static void *run(void *unused)
{
    pthread_mutex_lock(&mu);
    for (;;)
    {
        if (!queue && !engines) break; /* a thread the runtime has met must end for the program to end */
        if (!queue) { pthread_cond_wait(&cv, &mu); continue; }
        long long due = queue->due, now = now_ms();
        if (due > now)
        {
            struct timespec t = { due / 1000, (due % 1000) * 1000000 };
            pthread_cond_timedwait(&cv, &mu, &t);
            continue;
        }
        Ev *ev = queue;
        queue = ev->next;
        Engine *e = find(ev->engine);
        if (e && ev->click) play(e, ev->click);
        else if (e)
        {
            EventCallback cb = e->cb;
            void *ctx = e->ctx;
            uint16_t *w = to16(ev->data ? ev->data : "{}");
            pthread_mutex_unlock(&mu);
            cb(ctx, ev->engine, ev->id, w);
            pthread_mutex_lock(&mu);
            free(w);
        }
        free(ev->data); free(ev->click); free(ev);
    }
    working = 0;
    pthread_mutex_unlock(&mu);
    pthread_detach(pthread_self());
    (void)unused;
    return NULL;
}

/* ---- exports, bound by ordinal: 2 Destroy, 3 Resize, 4 LoadDemo, 5 DemoAction, 6 GetInfo, 7 CreateEx ---- */

EXPORT int CreateEx(void *parent, int width, int height, int profile, EventCallback cb, void *context, int *engine)
{
    pthread_mutex_lock(&mu);
    pthread_t worker;
    if (!working) working = pthread_create(&worker, NULL, run, NULL) == 0;
    Engine *e = calloc(1, sizeof *e);
    e->id = ++lastId; e->width = width; e->height = height; e->profile = profile; e->cb = cb; e->ctx = context;
    e->allowPartner = 1;
    snprintf(e->popups, sizeof e->popups, "tab");
    e->next = engines;
    engines = e;
    *engine = e->id;
    postf(e, 1, "{}");
    pthread_mutex_unlock(&mu);
    (void)parent;
    return 0;
}

EXPORT int Destroy(int engine)
{
    pthread_mutex_lock(&mu);
    Engine **p = &engines;
    while (*p && (*p)->id != engine) p = &(*p)->next;
    Engine *e = *p;
    if (e)
    {
        *p = e->next;
        for (int i = 0; i < e->hist; i++) free(e->history[i]);
        free(e->invoice); free(e->notes); free(e);
        for (Ev **q = &queue; *q;)
            if ((*q)->engine == engine) { Ev *ev = *q; *q = ev->next; free(ev->data); free(ev->click); free(ev); }
            else q = &(*q)->next;
        pthread_cond_signal(&cv);
    }
    pthread_mutex_unlock(&mu);
    return e ? 0 : (int)E_INVALIDARG;
}

EXPORT int Resize(int engine, int width, int height)
{
    pthread_mutex_lock(&mu);
    Engine *e = find(engine);
    if (e) { e->width = width; e->height = height; }
    pthread_mutex_unlock(&mu);
    return e ? 0 : (int)E_INVALIDARG;
}

EXPORT int LoadDemo(int engine, int demo)
{
    pthread_mutex_lock(&mu);
    Engine *e = find(engine);
    if (e) load_page(e, demo);
    pthread_mutex_unlock(&mu);
    return e ? 0 : (int)E_INVALIDARG;
}

EXPORT int DemoAction(int engine, int action, const uint16_t *data)
{
    pthread_mutex_lock(&mu);
    Engine *e = find(engine);
    char *d = from16(data);
    Buf r = {0};
    int known = e && act(e, action, d, &r);
    if (known) post(e, 5, &r);
    pthread_mutex_unlock(&mu);
    free(d);
    return !e ? (int)E_INVALIDARG : known ? 0 : (int)E_NOTIMPL;
}

EXPORT int GetInfo(int id, uint16_t *buffer, int chars)
{
    const char *runtime = getenv("LV2_WEBVIEW2_RUNTIME");
    char text[1200];
    switch (id)
    {
    case 1: snprintf(text, sizeof text, "LV2ShowcaseCore 1.0 (stand-in)"); break;
    case 2: snprintf(text, sizeof text, "5a17e0c9d2b84f3e6a1c7d90b3e25f48a6c1d7e2"); break;
    case 3: snprintf(text, sizeof text, "%s/userdata", output_folder()); break;
    case 4: snprintf(text, sizeof text, "2.0.0 (stand-in)"); break;
    case 5: snprintf(text, sizeof text, "%s", runtime && !*runtime ? "" : "131.0.2903.70 (stand-in)"); break;
    case 6: snprintf(text, sizeof text, "%s", output_folder()); break;
    default: return (int)E_INVALIDARG;
    }
    uint16_t *w = to16(text);
    int n = 0;
    while (w[n] && n < chars - 1) { buffer[n] = w[n]; n++; }
    if (chars > 0) buffer[n] = 0;
    free(w);
    return 0;
}
