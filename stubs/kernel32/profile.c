/*
 * Stand-in for the Windows profile API of kernel32 (WritePrivateProfileString and
 * GetPrivateProfileString), built as libkernel32.so so that Mono finds it for IniReadorWrite's
 * [DllImport("kernel32")]. It works on a real INI file: "[section]" lines and "key=value" lines,
 * names compared without case, strings in UTF-8 as Mono passes them.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* Where a key sits in an INI text; offsets into the text, -1 where not found. */
struct place {
    long section_end;   /* just after the last non-blank line of the section */
    long line_start, line_end, value_start, value_end;
};

static char *read_file(const char *path, long *len)
{
    FILE *f = fopen(path, "rb");
    if (!f)
        return NULL;
    fseek(f, 0, SEEK_END);
    *len = ftell(f);
    rewind(f);
    char *text = malloc(*len + 1);
    if (fread(text, 1, *len, f) != (size_t)*len)
        *len = 0;
    text[*len] = 0;
    fclose(f);
    return text;
}

static int is_blank(char c) { return c == ' ' || c == '\t' || c == '\r'; }

/* Trims [*s, *e) of blanks; returns 1 when it equals name, without case. */
static int trimmed_equals(const char *text, long *s, long *e, const char *name)
{
    while (*s < *e && is_blank(text[*s])) (*s)++;
    while (*e > *s && is_blank(text[*e - 1])) (*e)--;
    return (size_t)(*e - *s) == strlen(name) && strncasecmp(text + *s, name, *e - *s) == 0;
}

static void find(const char *text, long len, const char *section, const char *key, struct place *p)
{
    int in_section = 0;
    p->section_end = p->line_start = p->line_end = p->value_start = p->value_end = -1;
    for (long start = 0; start < len;) {
        long end = start;
        while (end < len && text[end] != '\n') end++;
        long next = end < len ? end + 1 : end;
        long s = start, e = end;
        trimmed_equals(text, &s, &e, "");
        if (s < e && text[s] == '[' && text[e - 1] == ']') {
            long ns = s + 1, ne = e - 1;
            int match = trimmed_equals(text, &ns, &ne, section);
            if (in_section && !match)
                break;
            in_section = match;
            if (in_section)
                p->section_end = next;
        } else if (in_section && s < e) {
            p->section_end = next;
            const char *eq = memchr(text + s, '=', e - s);
            long ks = s, ke = eq ? eq - text : s;
            if (eq && p->line_start < 0 && trimmed_equals(text, &ks, &ke, key)) {
                p->line_start = start;
                p->line_end = next;
                p->value_start = eq - text + 1;
                p->value_end = e;
                trimmed_equals(text, &p->value_start, &p->value_end, "");
            }
        }
        start = next;
    }
}

int64_t WritePrivateProfileString(const char *section, const char *key, const char *value, const char *file)
{
    if (!section || !key || !value || !file)
        return 0;
    long len = 0;
    char *text = read_file(file, &len);
    if (!text)
        text = calloc(1, 1);
    struct place p;
    find(text, len, section, key, &p);

    FILE *f = fopen(file, "wb");
    if (!f) {
        free(text);
        return 0;
    }
    if (p.line_start >= 0) {
        fwrite(text, 1, p.line_start, f);
        fprintf(f, "%s=%s\n", key, value);
        fwrite(text + p.line_end, 1, len - p.line_end, f);
    } else if (p.section_end >= 0) {
        fwrite(text, 1, p.section_end, f);
        if (text[p.section_end - 1] != '\n')
            fputc('\n', f);
        fprintf(f, "%s=%s\n", key, value);
        fwrite(text + p.section_end, 1, len - p.section_end, f);
    } else {
        fwrite(text, 1, len, f);
        if (len > 0 && text[len - 1] != '\n')
            fputc('\n', f);
        fprintf(f, "[%s]\n%s=%s\n", section, key, value);
    }
    free(text);
    return fclose(f) == 0;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *buf, int size, const char *file)
{
    if (!buf || size <= 0)
        return 0;
    long len = 0;
    char *text = section && key && file ? read_file(file, &len) : NULL;
    struct place p = { -1, -1, -1, -1, -1 };
    if (text)
        find(text, len, section, key, &p);
    const char *from = p.line_start >= 0 ? text + p.value_start : (def ? def : "");
    long n = p.line_start >= 0 ? p.value_end - p.value_start : (long)strlen(from);
    if (n > size - 1) {
        n = size - 1;
        while (n > 0 && ((unsigned char)from[n] & 0xC0) == 0x80)
            n--; /* do not cut inside a UTF-8 character */
    }
    memcpy(buf, from, n);
    buf[n] = 0;
    free(text);
    return (int)n;
}
