/* Stand-in for the native capture and media engine (PrineraAVS.dll) behind Prinera.Utilities.PInvoke.PrineraAVSPInvoke:
   one camera and one microphone, recordings written as a one-line text file, progress reported at once. */
#include <stdio.h>
#include <string.h>
#include <time.h>

typedef int (*callback_t)(int *value);
typedef struct { int left, top, right, bottom; } rect_t;
typedef struct { char *text; unsigned stream, index; int h264; } resolution_t;
typedef struct { unsigned selected, resolutionSelection; int count; char *names[1024]; resolution_t res[1024]; } video_param_t;
typedef struct { unsigned selected; int count; char *names[1024]; resolution_t res[1024]; } audio_param_t;
typedef struct { char file[1024]; unsigned w, h; double start; } rec_t;

static callback_t callback;
static rec_t screen[3], webcam[16][2], voice[2];
static const unsigned modes[2][2] = { { 640, 480 }, { 1280, 720 } };

static double now(void) { struct timespec t; clock_gettime(CLOCK_MONOTONIC, &t); return t.tv_sec + t.tv_nsec / 1e9; }
static int report(int value) { if (callback) callback(&value); return 0; }

static void write_rec(rec_t *r, double seconds)
{
    FILE *f = r->file[0] ? fopen(r->file, "w") : NULL;
    if (f) { fprintf(f, "PrineraAVS %u %u %.3f\n", r->w, r->h, seconds); fclose(f); }
}
static void start_rec(rec_t *r, const char *file, unsigned w, unsigned h)
{
    snprintf(r->file, sizeof r->file, "%s", file ? file : "");
    r->w = w; r->h = h; r->start = now();
    write_rec(r, 0);
}
static void file_stem(char *stem, size_t size, const char *file)
{
    snprintf(stem, size, "%s", file);
    char *dot = strrchr(stem, '.');
    if (dot && !strchr(dot, '/')) *dot = 0;
}
static void write_jpeg(const char *path, unsigned w, unsigned h);
/* A stopped video recording leaves its thumbnail <stem>.jpg and web thumbnail <stem>web.jpg beside it. */
static void stop_rec(rec_t *r)
{
    char stem[1024], path[1100];
    write_rec(r, now() - r->start);
    if (r->file[0] && r->w)
    {
        file_stem(stem, sizeof stem, r->file);
        snprintf(path, sizeof path, "%s.jpg", stem); write_jpeg(path, r->w, r->h);
        snprintf(path, sizeof path, "%sweb.jpg", stem); write_jpeg(path, r->w, r->h);
    }
    r->file[0] = 0;
}
static int read_rec(const char *file, unsigned *w, unsigned *h, double *seconds)
{
    FILE *f = file ? fopen(file, "r") : NULL;
    int n = f ? fscanf(f, "PrineraAVS %u %u %lf", w, h, seconds) : 0;
    if (f) fclose(f);
    return n == 3;
}
static int copy_file(const char *from, const char *to)
{
    char buf[8192]; size_t n;
    if (!to || !*to) return 0;
    FILE *in = from ? fopen(from, "rb") : NULL, *out = in ? fopen(to, "wb") : NULL;
    if (!out) { if (in) fclose(in); return 1; }
    while ((n = fread(buf, 1, sizeof buf, in)) > 0) fwrite(buf, 1, n, out);
    fclose(in); fclose(out);
    return 0;
}
/* A blank grey baseline JPEG: every 8x8 block is DC difference 0 then end-of-block, two bits. */
static void write_jpeg(const char *path, unsigned w, unsigned h)
{
    unsigned char sof[] = { 0xFF, 0xC0, 0, 11, 8, h >> 8, h, w >> 8, w, 1, 1, 0x11, 0 };
    unsigned char dht[22] = { 0xFF, 0xC4, 0, 20, 0x00, 1 };
    static const unsigned char sos[] = { 0xFF, 0xDA, 0, 8, 1, 1, 0, 0, 63, 0 };
    unsigned long bits = 2UL * ((w + 7) / 8) * ((h + 7) / 8), i;
    FILE *f = fopen(path, "wb");
    if (!f) return;
    fwrite("\xFF\xD8\xFF\xDB\0\x43\0", 1, 7, f);
    for (i = 0; i < 64; i++) fputc(1, f);
    fwrite(sof, 1, sizeof sof, f);
    fwrite(dht, 1, sizeof dht, f);
    dht[4] = 0x10;
    fwrite(dht, 1, sizeof dht, f);
    fwrite(sos, 1, sizeof sos, f);
    for (i = 0; i < bits / 8; i++) fputc(0, f);
    if (bits % 8) fputc(0xFF >> (bits % 8), f);
    fwrite("\xFF\xD9", 1, 2, f);
    fclose(f);
}

int CC_InitSettings(void *param) { return 0; }
int CC_EnumerateVideoDevices(video_param_t *p) { snprintf(p->names[0], 512, "PrineraAVS Stand-in Camera"); p->count = 1; return 0; }
int CC_EnumerateAudioDevices(audio_param_t *p) { snprintf(p->names[0], 512, "PrineraAVS Stand-in Microphone"); p->count = 1; return 0; }
int CC_EnumerateVideoResolutions(video_param_t *p)
{
    for (int i = 0; i < 2; i++)
    {
        snprintf(p->res[i].text, 512, "%u;%u;30;%s", modes[i][0], modes[i][1], i ? "NV12" : "YUY2");
        p->res[i].stream = 0; p->res[i].index = i; p->res[i].h264 = 0;
    }
    p->count = 2;
    return 0;
}
int CC_RearrangeMoovMDat(const char *file) { return 0; }
int CL_InitWebcamObjects(void) { return 0; }
int CL_ReleaseFileHandles(void) { return 0; }
int CL_SetCallback(callback_t cb) { callback = cb; return 0; }

int CL_ScreenStartRecording(void *webcamHandle, const char *file, int lowQuality, int baselineMode, const char *audio, int monitor, rect_t *rect,
                            int webcam, int microphone, int webcamResolution, int multiStreamSync, int recordSystemAudio, const char *systemAudioFile)
{
    start_rec(&screen[0], file, rect ? rect->right - rect->left : 1280, rect ? rect->bottom - rect->top : 720);
    start_rec(&screen[1], audio, 0, 0);
    start_rec(&screen[2], recordSystemAudio ? systemAudioFile : NULL, 0, 0);
    return 0;
}
int CL_ScreenGetScreenStartStatusStart(void) { return report(1); }
int CL_ScreenGetScreenStartStatusStop(void) { return 0; }
int CL_GetScreenStartStatus(void) { return 1; }
int CL_ScreenSetMultiStreamSync(int sync) { return 0; }
int CL_ScreenStopRecording(void) { for (int i = 0; i < 3; i++) stop_rec(&screen[i]); return 0; }
int CL_ScreenPauseRecording(void) { return 0; }
int CL_ScreenResumeRecording(void) { return 0; }
int CL_ResizeScreenVideo(void) { return 0; }
int CL_ScreenCheckVideoDeviceLost(void *deviceInterface, int *lost) { *lost = 0; return 0; }
int CL_ScreenCheckAudioDeviceLost(int *lost) { *lost = 0; return 0; }

int CL_WebCamStartPreview(void *handle, int stream, int resolution, int device) { return 0; }
int CL_WebCamStopPreview(int device) { return 0; }
int CL_WebCamStartRecording(void *handle, const char *file, int stream, int resolution, int device, int audioDevice, int recordSystemAudio,
                            int baselineMode, int multiStreamSync, const char *systemAudioFile)
{
    const unsigned *mode = modes[resolution == 1 || resolution == -1];
    start_rec(&webcam[device & 15][0], file, mode[0], mode[1]);
    start_rec(&webcam[device & 15][1], recordSystemAudio ? systemAudioFile : NULL, 0, 0);
    return 0;
}
int CL_WebCamStopRecording(int device, long long *time) { stop_rec(&webcam[device & 15][0]); stop_rec(&webcam[device & 15][1]); return 0; }
int CL_WebCamPauseRecording(int device) { return 0; }
int CL_WebCamResumeRecording(int device) { return 0; }
int CL_GetWebCamStartStatus(int device) { return 1; }
int CL_WebCamSetMultiStreamSync(int sync, int device) { return 0; }
int CL_GetWebCamSymbolicName(int device, char *buffer) { snprintf(buffer, 512, "PrineraAVS#camera%d", device); return 0; }
int CL_WebCamCheckAudioDeviceLost(int *lost, int device) { *lost = 0; return 0; }

int CL_VoiceStartRecording(const char *file, int device, int recordSystemAudio, const char *systemAudioFile)
{
    start_rec(&voice[0], file, 0, 0);
    start_rec(&voice[1], recordSystemAudio ? systemAudioFile : NULL, 0, 0);
    return 0;
}
int CL_VoiceStopRecording(void) { stop_rec(&voice[0]); stop_rec(&voice[1]); return 0; }
int CL_VoicePauseRecording(void) { return 0; }
int CL_VoiceResumeRecording(void) { return 0; }
int CL_VoiceGetVolumeLevel(void) { return report(0); }
int CL_VoiceCheckDeviceLost(int *lost) { *lost = 0; return 0; }
int CL_Mute(int mute, int device) { return 0; }

double CL_MediaGetDuration(const char *file) { unsigned w, h; double s; return read_rec(file, &w, &h, &s) ? s : 0; }
double CL_MediaGetAverageFrameRate(const char *file) { unsigned w, h; double s; return read_rec(file, &w, &h, &s) && w ? 30 : 0; }
int CL_MediaGetDimensions(const char *file, unsigned *w, unsigned *h) { double s; return read_rec(file, w, h, &s) ? 0 : 1; }
int CL_MediaGetKeyframeTimeStamp(const char *file, double *time, double *keyframe) { *keyframe = *time; return 0; }
int CL_MediaGenerateThumbNailSeries(const char *file, unsigned w, unsigned h, int count)
{
    char stem[1024], path[1100];
    file_stem(stem, sizeof stem, file);
    for (int i = 1; i <= count; i++) { snprintf(path, sizeof path, "%s_%d.jpg", stem, i); write_jpeg(path, w, h); }
    return 0;
}
int CL_MediaProcessCheckMP4file(const char *file) { return 0; }

int CL_MediaProcessTrimStart(const char *file, const char *outFile, int *timeStamps, int count) { return copy_file(file, outFile); }
int CL_MediaProcessGetTrimPercentage(void) { return report(100); }
int CL_MediaProcessTrimStop(const char *outFile) { return 0; }
int CL_MediaProcessAddSlidesStart(const char *file, const char *outFile, const char *s1, const char *s2, const char *s3, const char *s4) { return copy_file(file, outFile); }
int CL_MediaProcessGetAddSlidePercentage(void) { return report(100); }
int CL_MediaProcessAddSlidesStop(const char *outFile) { return 0; }
int CL_MediaProcessAddBackgroundMusicStart(const char *video, const char *music, const char *outFile, int start, int volume) { return copy_file(video, outFile); }
int CL_MediaProcessGetBackgroundMusicPercentage(void) { return report(100); }
int CL_MediaProcessAddBackgroundMusicStop(const char *outFile) { return 0; }
int CL_MediaProcessVoiceOverStart(const char *video, const char *audio, const char *outFile, int flags) { return copy_file(video, outFile); }
int CL_MediaProcessGetVoiceOverPercentage(void) { return report(100); }
int CL_MediaProcessVoiceOverStop(void) { return 0; }
