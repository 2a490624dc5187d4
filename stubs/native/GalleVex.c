/* Stand-in for GalleVex (libGalleVex), the Android camera and media library that NativeAndroidPlugin
 * and VideoPlayerForAndroid import. Plain state: a camera that opens and previews, and one media
 * player with a data source, a prepare the Java side answers (the host polls
 * gallevexStubTakePreparePending and then sends onMediaPlayerPrepared; a source is prepared when
 * its file exists), start/pause/stop, looping, a 10 s clip whose position moves 33 ms on each frame
 * render event while playing, and the bound texture id. bool is the 4-byte int of the default marshaling. */
#include <string.h>
#include <stdio.h>
#include <sys/stat.h>

#define DURATION_MS 10000
#define FRAME_MS 33

static int cameraCreated, cameraOpen, cameraDirection = -1, previewing, previewMode;
static int carboardCreated, carboardRunning, carboardDirection;
static int playerCreated, textureID = -1, prepared, preparePending, playing, looping, position;
static char source[1024];

void CreateCamera(void) { cameraCreated = 1; }
int openCamera(int direction) { cameraOpen = 1; cameraDirection = direction; return 1; }
void startPreview(int sizeMode) { if (cameraOpen) { previewing = 1; previewMode = sizeMode; } }
void stopPreview(void) { previewing = 0; }
void closeCamera(void) { previewing = cameraOpen = 0; cameraDirection = -1; }

void CreateCarboard(void) { carboardCreated = 1; }
void StartCarboard(int direction) { carboardRunning = 1; carboardDirection = direction; }
void PauseCarboard(void) { carboardRunning = 0; }
void ResumeCarboard(void) { carboardRunning = carboardCreated; }

int CreateMediaPlayer(void) { playerCreated = 1; return 1; }
int BindMediaPlayerWithTextureID(int id) { if (!playerCreated) return 0; textureID = id; return 1; }
int GetCurrTextureID(void) { return textureID; }
void ReleaseSurfaceTexture(void) { textureID = -1; }

static void reset(void) { source[0] = 0; prepared = preparePending = playing = position = 0; }

void ReleaseMediaPlayer(void) { reset(); playerCreated = 0; textureID = -1; }
void setDataSource(const char *path) { reset(); snprintf(source, sizeof source, "%s", path ? path : ""); }
void setLooping(int on) { looping = on; }
int isPlaying(void) { return playing; }

void seekTo(int msec)
{
    if (!prepared) return;
    position = msec < 0 ? 0 : msec > DURATION_MS ? DURATION_MS : msec;
}

/* Host's export: 1 once for each prepare of a source, so the Java side can send onMediaPlayerPrepared. */
int gallevexStubTakePreparePending(void)
{
    if (!preparePending) return 0;
    preparePending = 0;
    return 1;
}

void VideoVoidMethod(const char *name)
{
    struct stat st;
    if (!strcmp(name, "prepare") || !strcmp(name, "prepareAsync")) { if (playerCreated && stat(source, &st) == 0 && S_ISREG(st.st_mode)) prepared = preparePending = 1; }
    else if (!strcmp(name, "start")) { if (prepared) playing = 1; }
    else if (!strcmp(name, "pause")) playing = 0;
    else if (!strcmp(name, "stopVideo")) playing = position = 0;
    else if (!strcmp(name, "reset")) reset();
}

int VideoIntMethod(const char *name)
{
    if (!strcmp(name, "getCurrentPosition")) return position;
    if (!strcmp(name, "getDuration")) return prepared ? DURATION_MS : 0;
    return 0;
}

/* Render events from GL.IssuePluginEvent: 0 sets up rendering, 5 draws the next frame into the
 * bound texture, which moves the position while playing. */
static void OnRenderEvent(int eventID)
{
    if (eventID != 5 || !playing) return;
    position += FRAME_MS;
    if (position >= DURATION_MS) {
        if (looping) position %= DURATION_MS;
        else { position = DURATION_MS; playing = 0; }
    }
}

typedef void (*RenderEventFunc)(int eventID);
RenderEventFunc GetRenderEventFunc(void) { return OnRenderEvent; }
