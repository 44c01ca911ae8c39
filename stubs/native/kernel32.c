/* Stand-in for the two Windows kernel32 functions the program P/Invokes (frm_Main.cs), built as
 * libkernel32.so so Mono finds DllImport("kernel32") / ("kernel32.dll") through LD_LIBRARY_PATH:
 *   GetSystemPowerStatus  from /sys/class/power_supply (no battery: percent 255, flag 128, AC 1)
 *   MoveFileEx            declared CharSet.Unicode, so the paths arrive as UTF-16; a rename(2),
 *                         with '\' mapped to '/'. */
#include <dirent.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

typedef struct {
    uint8_t ACLineStatus, BatteryFlag, BatteryLifePercent, SystemStatusFlag;
    int32_t BatteryLifeTime, BatteryFullLifeTime;
} SYSTEM_POWER_STATUS;

static int read_line(const char *dir, const char *name, char *buf, size_t size)
{
    char path[512];
    snprintf(path, sizeof path, "/sys/class/power_supply/%s/%s", dir, name);
    FILE *f = fopen(path, "r");
    if (!f) return 0;
    int ok = fgets(buf, (int)size, f) != NULL;
    fclose(f);
    if (ok) buf[strcspn(buf, "\n")] = 0;
    return ok;
}

int GetSystemPowerStatus(SYSTEM_POWER_STATUS *s)
{
    int ac = -1, percent = -1, charging = 0, discharging = 0;
    char type[64], val[64];
    DIR *d = opendir("/sys/class/power_supply");
    struct dirent *e;
    while (d && (e = readdir(d))) {
        if (e->d_name[0] == '.' || !read_line(e->d_name, "type", type, sizeof type)) continue;
        if (!strcmp(type, "Battery")) {
            if (read_line(e->d_name, "present", val, sizeof val) && atoi(val) == 0) continue;
            if (read_line(e->d_name, "capacity", val, sizeof val) && percent < 0) percent = atoi(val);
            if (read_line(e->d_name, "status", val, sizeof val)) {
                charging |= !strcmp(val, "Charging");
                discharging |= !strcmp(val, "Discharging");
            }
        } else if (read_line(e->d_name, "online", val, sizeof val)) {  /* Mains, USB, ... */
            if (ac < 1) ac = atoi(val) ? 1 : 0;
        }
    }
    if (d) closedir(d);

    memset(s, 0, sizeof *s);
    s->BatteryLifeTime = s->BatteryFullLifeTime = -1;  /* unknown */
    if (percent < 0) {                                  /* no battery */
        s->ACLineStatus = 1;
        s->BatteryFlag = 128;
        s->BatteryLifePercent = 255;
    } else {
        if (percent > 100) percent = 100;
        s->ACLineStatus = ac >= 0 ? ac : !discharging;
        s->BatteryLifePercent = (uint8_t)percent;
        s->BatteryFlag = (percent > 66 ? 1 : percent < 5 ? 4 : percent < 33 ? 2 : 0) | (charging ? 8 : 0);
    }
    return 1;
}

/* UTF-16 -> UTF-8 with '\' -> '/'. */
static char *path_from_utf16(const uint16_t *w)
{
    size_t n = 0;
    while (w[n]) n++;
    char *out = malloc(n * 3 + 1), *p = out;
    if (!out) return NULL;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = w[i];
        if (c >= 0xD800 && c < 0xDC00 && w[i + 1] >= 0xDC00 && w[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (w[++i] - 0xDC00);
        if (c == '\\') c = '/';
        if (c < 0x80) *p++ = (char)c;
        else if (c < 0x800) { *p++ = (char)(0xC0 | c >> 6); *p++ = (char)(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) { *p++ = (char)(0xE0 | c >> 12); *p++ = (char)(0x80 | (c >> 6 & 0x3F)); *p++ = (char)(0x80 | (c & 0x3F)); }
        else { *p++ = (char)(0xF0 | c >> 18); *p++ = (char)(0x80 | (c >> 12 & 0x3F)); *p++ = (char)(0x80 | (c >> 6 & 0x3F)); *p++ = (char)(0x80 | (c & 0x3F)); }
    }
    *p = 0;
    return out;
}

/* Windows file names ignore case ("MySql.Data.DLL" for MySql.Data.dll): when the source does not
 * exist as spelled, use the entry of its folder whose name differs only in case. */
static void match_case(char **path)
{
    if (access(*path, F_OK) == 0) return;
    char *slash = strrchr(*path, '/');
    const char *name = slash ? slash + 1 : *path;
    size_t dirlen = slash ? (size_t)(slash - *path) : 0;
    char dir[4096];
    snprintf(dir, sizeof dir, "%.*s", (int)dirlen, *path);
    DIR *d = opendir(slash ? (dirlen ? dir : "/") : ".");
    struct dirent *e;
    while (d && (e = readdir(d))) {
        if (strcasecmp(e->d_name, name) != 0) continue;
        char *found = malloc(dirlen + strlen(e->d_name) + 2);
        if (found) {
            if (slash) sprintf(found, "%s/%s", dir, e->d_name);
            else strcpy(found, e->d_name);
            free(*path);
            *path = found;
        }
        break;
    }
    if (d) closedir(d);
}

#define MOVEFILE_REPLACE_EXISTING 1

int MoveFileExW(const uint16_t *existing, const uint16_t *new_name, uint32_t flags)
{
    char *src = existing ? path_from_utf16(existing) : NULL;
    char *dst = new_name ? path_from_utf16(new_name) : NULL;
    int ok = 0;
    if (src && dst) {
        match_case(&src);
        if (!(flags & MOVEFILE_REPLACE_EXISTING) && access(dst, F_OK) == 0) errno = EEXIST;
        else ok = rename(src, dst) == 0;
    } else {
        errno = EINVAL;  /* a NULL destination (delete on reboot) is not used by the program */
    }
    free(src);
    free(dst);
    return ok;
}

int MoveFileEx(const uint16_t *existing, const uint16_t *new_name, uint32_t flags)
{
    return MoveFileExW(existing, new_name, flags);
}
