/* Stand-in for HiARDSVC, the Windows video library that ZalraVikVpManager imports (cdecl). Plain
 * state: players that open a clip of a fixed 320x240 size and 10 s when the file exists (the path
 * arrives as UTF-16, CharSet.Unicode), play/pause/stop, loop, mute, seek, and frames written as
 * RGBA into the caller's buffer; each frame taken while playing moves the position 33 ms.
 * bool parameters are the 4-byte int of the default marshaling; the two I1 returns are one byte. */
#include <stdint.h>
#include <string.h>
#include <sys/stat.h>

#define MAX_PLAYERS 16
#define CLIP_W 320
#define CLIP_H 240
#define DURATION_MS 10000
#define FRAME_MS 33

typedef void (*PreparedCallback)(int msg);

static struct {
    int used, opened, playing, loop, mute, position;
    PreparedCallback prepared;
} players[MAX_PLAYERS];

static int valid(int id) { return id >= 0 && id < MAX_PLAYERS && players[id].used; }

/* UTF-16 to UTF-8, surrogate pairs included. */
static void toUtf8(const uint16_t *in, char *out, int size)
{
    int n = 0;
    for (; in && *in && n < size - 4; in++) {
        uint32_t c = *in;
        if (c >= 0xD800 && c < 0xDC00 && in[1] >= 0xDC00 && in[1] < 0xE000) c = 0x10000 + ((c - 0xD800) << 10) + (*++in - 0xDC00);
        if (c < 0x80) out[n++] = (char)c;
        else if (c < 0x800) { out[n++] = (char)(0xC0 | c >> 6); out[n++] = (char)(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) { out[n++] = (char)(0xE0 | c >> 12); out[n++] = (char)(0x80 | (c >> 6 & 0x3F)); out[n++] = (char)(0x80 | (c & 0x3F)); }
        else { out[n++] = (char)(0xF0 | c >> 18); out[n++] = (char)(0x80 | (c >> 12 & 0x3F)); out[n++] = (char)(0x80 | (c >> 6 & 0x3F)); out[n++] = (char)(0x80 | (c & 0x3F)); }
    }
    out[n] = 0;
}

unsigned char InitEnviroment(void) { return 1; }
unsigned char ReleaseEnviroment(void) { memset(players, 0, sizeof players); return 1; }

int CreatePlayer(void)
{
    for (int id = 0; id < MAX_PLAYERS; id++)
        if (!players[id].used) { memset(&players[id], 0, sizeof players[id]); players[id].used = 1; return id; }
    return -1;
}

void ReleasePlayer(int id) { if (valid(id)) players[id].used = 0; }

void OpenClip(int id, const uint16_t *file)
{
    char path[4096];
    struct stat st;
    if (!valid(id)) return;
    toUtf8(file, path, sizeof path);
    players[id].opened = stat(path, &st) == 0 && S_ISREG(st.st_mode);
    players[id].playing = players[id].position = 0;
    if (players[id].opened && players[id].prepared) players[id].prepared(0);
}

void CloseClip(int id) { if (valid(id)) players[id].opened = players[id].playing = players[id].position = 0; }
int GetDuration(int id) { return valid(id) && players[id].opened ? DURATION_MS : 0; }
int GetCurrentPosition(int id) { return valid(id) ? players[id].position : 0; }
void PlayClip(int id) { if (valid(id) && players[id].opened) players[id].playing = 1; }
void PauseClip(int id) { if (valid(id)) players[id].playing = 0; }
void StopClip(int id) { if (valid(id)) players[id].playing = players[id].position = 0; }
void SetLoop(int id, int loop) { if (valid(id)) players[id].loop = loop; }
void SetMute(int id, int mute) { if (valid(id)) players[id].mute = mute; }

void SetPosition(int id, int pos)
{
    if (valid(id) && players[id].opened) players[id].position = pos < 0 ? 0 : pos > DURATION_MS ? DURATION_MS : pos;
}

/* Writes CLIP_W x CLIP_H RGBA pixels, a grey that brightens with the position; 0 when written. */
int GetCurrentImage(int id, unsigned char *pic)
{
    if (!valid(id) || !players[id].opened || !pic) return -1;
    if (players[id].playing) {
        players[id].position += FRAME_MS;
        if (players[id].position >= DURATION_MS) {
            if (players[id].loop) players[id].position %= DURATION_MS;
            else { players[id].position = DURATION_MS; players[id].playing = 0; }
        }
    }
    unsigned char grey = (unsigned char)(64 + 128 * players[id].position / DURATION_MS);
    for (int i = 0; i < CLIP_W * CLIP_H; i++) { pic[4 * i] = pic[4 * i + 1] = pic[4 * i + 2] = grey; pic[4 * i + 3] = 255; }
    return 0;
}

int GetVideoWidthHeight(int id, int *width, int *height)
{
    int ok = valid(id) && players[id].opened;
    *width = ok ? CLIP_W : 0;
    *height = ok ? CLIP_H : 0;
    return ok ? 0 : -1;
}

int SetPreparedNotifyCallBack(int id, PreparedCallback callback)
{
    if (!valid(id)) return -1;
    players[id].prepared = callback;
    return 0;
}
