/* Stand-in for the ZalraVik native tracking and camera library (libZalraVik), which NativePluginAW
 * imports. Plain state, no vision: a 640x480 camera that opens when camera parameter data is given,
 * a fixed perspective projection, NFT targets added from "nft;<path>" when a data file of the target
 * exists there, a fixed pose for a target while the camera "sees" it (the host says which through
 * zalravikStubSetSeen), flat grey frames, enough features, and a plain digest as the signature.
 * bool is the 4-byte int of the default marshaling. */
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <sys/stat.h>

#define CAM_W 640
#define CAM_H 480
#define TARGET_W 200.0f
#define TARGET_H 150.0f
#define MAX_TARGETS 64
#define MAX_SEEN 32
#define NAME_LEN 256

typedef void (*LogCallback)(const char *msg);

static LogCallback logCallback;
static int inited, running, errorType, nftMultiMode, frameDebug, frameThreshold = 100, frameThresholdMode;
static int labelingMode, matrixCodeType, imageProcMode, maxTargetNum = 1, renderTextureID;
static float nearPlane = 10.0f, farPlane = 1000.0f;
static struct { int used; char name[NAME_LEN], set[NAME_LEN]; float scale; } targets[MAX_TARGETS];
static char seen[MAX_SEEN][NAME_LEN];

static void logMsg(const char *msg) { if (logCallback) logCallback(msg); }

static int fileExists(const char *path) { struct stat st; return stat(path, &st) == 0; }

static int validTarget(int id) { return id >= 0 && id < MAX_TARGETS && targets[id].used; }

static int isSeen(int id)
{
    for (int i = 0; i < MAX_SEEN; i++)
        if (seen[i][0] && (!strcmp(seen[i], targets[id].name) || !strcmp(seen[i], targets[id].set)))
            return 1;
    return 0;
}

/* Host's export: the camera starts (on != 0) or stops seeing the target with this name, the last
 * segment of its nft path (the target's data name) or the folder above it (its data-set name).
 * A NULL name with on == 0 makes the camera see nothing. */
void zalravikStubSetSeen(const char *name, int on)
{
    int freeSlot = -1;
    if (!name) { memset(seen, 0, sizeof seen); return; }
    for (int i = 0; i < MAX_SEEN; i++) {
        if (seen[i][0] && !strcmp(seen[i], name)) { if (!on) seen[i][0] = 0; return; }
        if (!seen[i][0] && freeSlot < 0) freeSlot = i;
    }
    if (on && freeSlot >= 0) snprintf(seen[freeSlot], NAME_LEN, "%s", name);
}

int zalravikInit(void) { inited = 1; logMsg("ZalraVik stand-in initialised"); return 1; }
void zalravikRegisterLogCallback(LogCallback cb) { logCallback = cb; }
int zalravikGetAlgorithmVersion(char *buffer, int length) { snprintf(buffer, length, "1.0.0"); return 1; }
int zalravikGetErrorType(void) { return errorType; }
int zalravikIsOpen(void) { return running; }

int zalravikClose(void)
{
    running = inited = 0;
    memset(targets, 0, sizeof targets);
    return 1;
}

int zalravikStartBackgroundCamera(float nearP, float farP, const char *vconf, const unsigned char *cpara, int cparaLen,
                                  int option1, int option2, int option3)
{
    if (!inited) { errorType = -1; return 0; }
    if (!cpara || cparaLen <= 0) { errorType = -4; return 0; }
    nearPlane = nearP;
    farPlane = farP;
    running = 1;
    errorType = 0;
    return 1;
}

int zalravikStop(void) { int was = running; running = 0; return was; }

/* An OpenGL perspective for a 640x480 camera with a 600 pixel focal length, centred, in column order. */
int zalravikGetProjectMatrix(int option1, int option2, float *m)
{
    memset(m, 0, 16 * sizeof(float));
    m[0] = 2.0f * 600.0f / CAM_W;
    m[5] = 2.0f * 600.0f / CAM_H;
    m[10] = -(farPlane + nearPlane) / (farPlane - nearPlane);
    m[11] = -1.0f;
    m[14] = -2.0f * farPlane * nearPlane / (farPlane - nearPlane);
    return 1;
}

int zalravikGetCameraParams(int *width, int *height)
{
    *width = running ? CAM_W : 0;
    *height = running ? CAM_H : 0;
    return running;
}

int zalravikGetFrame(void) { return running; }
int zalravikProcessFrame(void) { return running; }

int zalravikUpdateFrame(float *colors)
{
    if (!running) return 0;
    for (int i = 0; i < CAM_W * CAM_H * 4; i++) colors[i] = (i % 4 == 3) ? 1.0f : 0.5f;
    return 1;
}

static void fillGrey32(unsigned char *p, int pixels)
{
    for (int i = 0; i < pixels; i++) { p[4 * i] = p[4 * i + 1] = p[4 * i + 2] = 128; p[4 * i + 3] = 255; }
}

int zalravikUpdateFrame32(unsigned char *colors32)
{
    if (!running) return 0;
    fillGrey32(colors32, CAM_W * CAM_H);
    return 1;
}

/* The frame scaled so its short edge is maxShortEdge (e.g. 240 gives 320x240); 0 when written. */
int zalravikUpdateSmallFrame32(int maxShortEdge, unsigned char *buffer)
{
    if (!running || maxShortEdge <= 0 || !buffer) return -1;
    int h = maxShortEdge, w = CAM_W * maxShortEdge / CAM_H;
    fillGrey32(buffer, w * h);
    return 0;
}

int zalravikUpdateFrameGL(int textureID) { return running; }
void zalravikSetUnityRenderTextureID(int textureID) { renderTextureID = textureID; }

int zalravikGetFrameDebugMode(void) { return frameDebug; }
void zalravikSetFrameDebugMode(int debug) { frameDebug = debug; }
void zalravikSetFrameThreshold(int threshold) { frameThreshold = threshold; }
int zalravikGetFrameThreshold(void) { return frameThreshold; }
void zalravikSetFrameThresholdMode(int mode) { frameThresholdMode = mode; }
int zalravikGetFrameThresholdMode(void) { return frameThresholdMode; }
int zalravikGetLabelingMode(void) { return labelingMode; }
void zalravikSetLabelingMode(int mode) { labelingMode = mode; }
void zalravikSetMatrixCodeType(int type) { matrixCodeType = type; }
int zalravikGetMatrixCodeType(void) { return matrixCodeType; }
void zalravikSetImageProcMode(int mode) { imageProcMode = mode; }
int zalravikGetImageProcMode(void) { return imageProcMode; }
void zalravikSetNFTMultiMode(int on) { nftMultiMode = on; }
int zalravikGetNFTMultiMode(void) { return nftMultiMode; }
int zalravikSetMaxTargetNum(int num, int type) { maxTargetNum = num; return 0; }
int zalravikSetFarRecogMode(int on) { return 1; }
int zalravikSetSideViewRecogMode(int on) { return 1; }
int zalravikSetTargetHorizontal(int on) { return 1; }
int zalravikSetSensorFusionMode(int on) { return 1; }
int zalravikResetMotionDetector(void) { return 0; }
int zalravikDetectMotion(void) { return 0; }
int zalravikGetFeaturesNumOfImage(int *keyNum) { *keyNum = running ? 200 : 0; return 0; }

/* "nft;<path>": a new id when <path> has one of the target's data files (the key file <path>.db or
 * the NFT set <path>.fset/.fset3/.iset/.bytes), else -1. */
int zalravikAddTarget(const char *cfg)
{
    static const char *exts[] = { ".db", ".fset", ".fset3", ".iset", ".bytes" };
    char file[1024];
    if (!inited || !cfg || strncmp(cfg, "nft;", 4) != 0) return -1;
    const char *path = cfg + 4;
    int found = 0;
    for (int i = 0; i < 5 && !found; i++) {
        snprintf(file, sizeof file, "%s%s", path, exts[i]);
        found = fileExists(file);
    }
    if (!found) return -1;
    for (int id = 0; id < MAX_TARGETS; id++) {
        if (targets[id].used) continue;
        const char *last = strrchr(path, '/');
        snprintf(targets[id].name, NAME_LEN, "%s", last ? last + 1 : path);
        targets[id].set[0] = 0;
        if (last) {
            const char *p = last;
            while (p > path && p[-1] != '/') p--;
            snprintf(targets[id].set, NAME_LEN, "%.*s", (int)(last - p), p);
        }
        targets[id].used = 1;
        targets[id].scale = 1.0f;
        return id;
    }
    return -1;
}

int zalravikRemoveTarget(int targetID)
{
    if (!validTarget(targetID)) return 0;
    targets[targetID].used = 0;
    return 1;
}

/* A fixed pose: the 200x150 target facing the camera 400 units ahead (right-handed, -z ahead), its
 * origin at the lower left corner so that its centre is on the optical axis. */
int zalravikGetTargetTransformation(int targetID, float *m)
{
    if (!running || !validTarget(targetID) || !isSeen(targetID)) return 0;
    memset(m, 0, 16 * sizeof(float));
    m[0] = m[5] = m[10] = m[15] = 1.0f;
    m[12] = -TARGET_W / 2;
    m[13] = -TARGET_H / 2;
    m[14] = -400.0f;
    return 1;
}

/* The target is TARGET_W x TARGET_H, its image 640x480 pixels. */
int zalravikGetTargetPatternInfo(int targetID, float *matrix, float *width, float *height, int *imageSizeX, int *imageSizeY)
{
    if (!validTarget(targetID)) return 0;
    if (matrix) { memset(matrix, 0, 16 * sizeof(float)); matrix[0] = matrix[5] = matrix[10] = matrix[15] = 1.0f; }
    *width = TARGET_W;
    *height = TARGET_H;
    *imageSizeX = CAM_W;
    *imageSizeY = CAM_H;
    return 1;
}

int zalravikGetTargetOptionBool(int targetID, int option) { return 0; }
void zalravikSetTargetOptionFloat(int targetID, int option, float value) { if (validTarget(targetID)) targets[targetID].scale = value; }
void zalravikSetTargetOptionBool(int targetID, int option, int value) { }

/* FNV-1a over the inputs (with a separator), as 16 hex digits: a plain digest, no secret. */
static uint64_t digest(uint64_t h, const char *s)
{
    for (; s && *s; s++) h = (h ^ (unsigned char)*s) * 1099511628211ULL;
    return (h ^ '&') * 1099511628211ULL;
}

static int writeDigest(uint64_t h, char *result, int length)
{
    if (!result || length < 17) return -1;
    snprintf(result, length, "%016llx", (unsigned long long)h);
    return 0;
}

int zalravikAuthEncryption(const char *s1, const char *s2, const char *s3, const char *s4, const char *s5,
                           const char *s6, const char *s7, const char *s8, char *result, int length)
{
    const char *in[] = { s1, s2, s3, s4, s5, s6, s7, s8 };
    uint64_t h = 14695981039346656037ULL;
    for (int i = 0; i < 8; i++) h = digest(h, in[i]);
    return writeDigest(h, result, length);
}

int zalravikRequestEncryption(const char *s1, const char *s2, const char *s3, const char *s4, const char *s5,
                              const char *s6, const char *s7, const char *s8, const char *s9, int n,
                              const char *s11, char *result, int length)
{
    const char *in[] = { s1, s2, s3, s4, s5, s6, s7, s8, s9 };
    char num[16];
    uint64_t h = 14695981039346656037ULL;
    for (int i = 0; i < 9; i++) h = digest(h, in[i]);
    snprintf(num, sizeof num, "%d", n);
    h = digest(digest(h, num), s11);
    return writeDigest(h, result, length);
}
