/* Stand-in for the Win32 private-profile functions of kernel32 (not Windows): INIHandler calls them through
   DllImport("kernel32"); Mono finds this libkernel32.so next to the assemblies. Reads and writes real INI files. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

#define MAXLINES 4096
#define LINELEN 1024

static char lines[MAXLINES][LINELEN];

static int load(const char *path)
{
    FILE *f = fopen(path, "r");
    int n = 0;
    if (!f) return 0;
    while (n < MAXLINES && fgets(lines[n], LINELEN, f)) {
        lines[n][strcspn(lines[n], "\r\n")] = 0;
        n++;
    }
    fclose(f);
    return n;
}

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s)) s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

/* Is line a section header [name]? Fills name when it is. */
static int header(const char *line, char *name)
{
    char buf[LINELEN], *s, *end;
    strcpy(buf, line);
    s = trim(buf);
    if (*s != '[' || !(end = strchr(s, ']'))) return 0;
    *end = 0;
    strcpy(name, trim(s + 1));
    return 1;
}

/* Is line "key=value" with this key? Points value at the value when it is. */
static int keyline(const char *line, const char *key, char *value)
{
    char buf[LINELEN], *eq;
    strcpy(buf, line);
    if (!(eq = strchr(buf, '='))) return 0;
    *eq = 0;
    if (strcasecmp(trim(buf), key) != 0) return 0;
    if (value) strcpy(value, trim(eq + 1));
    return 1;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *ret, int size, const char *path)
{
    char name[LINELEN], value[LINELEN];
    const char *result = def ? def : "";
    int n = load(path), in = 0, i;
    for (i = 0; i < n; i++) {
        if (header(lines[i], name)) in = strcasecmp(name, section) == 0;
        else if (in && keyline(lines[i], key, value)) { result = value; break; }
    }
    if (size <= 0) return 0;
    strncpy(ret, result, size - 1);
    ret[size - 1] = 0;
    return (int)strlen(ret);
}

long WritePrivateProfileString(const char *section, const char *key, const char *val, const char *path)
{
    char name[LINELEN];
    int n = load(path), in = 0, found = 0, end = -1, i, j;
    FILE *f;
    for (i = 0; i < n; i++) {
        if (header(lines[i], name)) {
            if (in) break;
            in = strcasecmp(name, section) == 0;
            if (in) { found = 1; end = i + 1; }
            if (in && !key) lines[i][0] = 1; /* a null key removes the whole section */
            continue;
        }
        if (!in) continue;
        if (!key) { lines[i][0] = 1; continue; }
        if (lines[i][0]) end = i + 1;
        if (keyline(lines[i], key, NULL)) {
            if (val) snprintf(lines[i], LINELEN, "%s=%s", key, val);
            else lines[i][0] = 1; /* a null value removes the key */
            found = 2; break;
        }
    }
    if (!(f = fopen(path, "w"))) return 0;
    for (j = 0; j < n; j++) {
        if (lines[j][0] != 1) fprintf(f, "%s\n", lines[j]);
        if (j + 1 == end && found == 1 && key && val) fprintf(f, "%s=%s\n", key, val);
    }
    if (!found && key && val) fprintf(f, "[%s]\n%s=%s\n", section, key, val);
    fclose(f);
    return 1;
}
