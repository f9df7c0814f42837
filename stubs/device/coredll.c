/* Stand-in for the Windows Mobile device's coredll.dll, for running the installer on Linux/Mono.
 * Device paths ("\..."), are served from the folder named by $DEVICE_ROOT. */
#define _GNU_SOURCE
#include <errno.h>
#include <fcntl.h>
#include <pthread.h>
#include <signal.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <sys/statvfs.h>
#include <sys/syscall.h>
#include <sys/types.h>
#include <sys/wait.h>
#include <time.h>
#include <unistd.h>

#define PATH_SIZE 4096
#define CALLER_BUF 255          /* bytes a StringBuilder(255) gets from Mono, NUL included */

#define WAIT_OBJECT_0 0
#define WAIT_TIMEOUT 0x102
#define CSIDL_PROGRAMS 2
#define CSIDL_STARTUP 7
#define CSIDL_WINDOWS 36
#define IOCTL_HAL_GET_DEVICEID ((0x101 << 16) | (21 << 2))
#define SPI_GETPLATFORMTYPE 0x101

typedef struct { int32_t Process, Thread, ProcessID, ThreadID; } ProcessInfo;

/* Device path ("\Windows\x") -> $DEVICE_ROOT/Windows/x; any other path stays the host's.
 * Backslashes read as slashes either way. Returns 0 when it doesn't fit. */
static int map_path(const char *in, char *out, size_t size)
{
    const char *root = "";
    size_t n, i;
    if (!in) return 0;
    if (in[0] == '\\') {
        root = getenv("DEVICE_ROOT");
        if (!root) root = "";
    }
    n = strlen(root);
    while (n > 0 && root[n - 1] == '/') n--;   /* the device path brings its own separator */
    if (n + strlen(in) + 1 > size) return 0;
    memcpy(out, root, n);
    for (i = 0; in[i]; i++) out[n + i] = in[i] == '\\' ? '/' : in[i];
    out[n + i] = 0;
    return 1;
}

static int mkdirs(const char *path)
{
    char tmp[PATH_SIZE];
    char *p;
    if (strlen(path) >= sizeof tmp) return -1;
    strcpy(tmp, path);
    for (p = tmp + 1; *p; p++) {
        if (*p != '/') continue;
        *p = 0;
        if (mkdir(tmp, 0755) != 0 && errno != EEXIST) return -1;
        *p = '/';
    }
    if (mkdir(tmp, 0755) != 0 && errno != EEXIST) return -1;
    return 0;
}

/* The device leaves no dead processes behind: a thread reaps each program when it ends. */
static void *reap(void *pid)
{
    waitpid((pid_t)(intptr_t)pid, NULL, 0);
    return NULL;
}

/* The device lists a process under its program's name: a program runs in a copy of this Mono
 * runtime named as its image ($TMPDIR/coredll-runtime/<name>), made on first use. */
static int runtime_for(const char *path, char *out, size_t size)
{
    const char *name = strrchr(path, '/'), *tmp = getenv("TMPDIR");
    char part[PATH_SIZE], buf[65536];
    int in, copy;
    ssize_t n;
    if (!tmp || !tmp[0]) tmp = "/tmp";
    if (snprintf(out, size, "%s/coredll-runtime", tmp) >= (int)size || mkdirs(out) != 0) return 0;
    if (snprintf(out, size, "%s/coredll-runtime/%s", tmp, name ? name + 1 : path) >= (int)size) return 0;
    if (access(out, X_OK) == 0) return 1;
    if (snprintf(part, sizeof part, "%s.%d", out, (int)getpid()) >= (int)sizeof part) return 0;
    in = open("/proc/self/exe", O_RDONLY);
    copy = open(part, O_WRONLY | O_CREAT | O_TRUNC, 0755);
    while (in >= 0 && copy >= 0 && (n = read(in, buf, sizeof buf)) > 0)
        if (write(copy, buf, n) != n) break;
    if (in >= 0) close(in);
    if (copy >= 0) close(copy);
    return rename(part, out) == 0;
}

/* Starts the device program (a .NET exe) as `mono <hostpath> <cmdLine>`, the runtime named as the program. */
int CreateProcess(const char *image, const char *cmdLine, void *pa, void *ta, int inherit,
                  int flags, void *env, void *cwd, unsigned char *bArray, ProcessInfo *pi)
{
    char path[PATH_SIZE], runtime[PATH_SIZE];
    char *argv[4];
    struct stat st;
    int fds[2], err = 0;
    ssize_t r;
    pid_t pid;
    pthread_t reaper;
    (void)pa; (void)ta; (void)inherit; (void)flags; (void)env; (void)cwd; (void)bArray;

    if (!map_path(image, path, sizeof path)) { errno = ENAMETOOLONG; return 0; }
    if (stat(path, &st) != 0 || !S_ISREG(st.st_mode)) { errno = ENOENT; return 0; }

    if (!runtime_for(path, runtime, sizeof runtime)) return 0;
    argv[0] = runtime;
    argv[1] = path;
    argv[2] = (cmdLine && cmdLine[0]) ? (char *)cmdLine : NULL;   /* one argument, as on the device */
    argv[3] = NULL;

    /* The pipe closes on exec; anything read from it is the child's exec errno. */
    if (pipe2(fds, O_CLOEXEC) != 0) return 0;
    pid = fork();
    if (pid < 0) { close(fds[0]); close(fds[1]); return 0; }
    if (pid == 0) {
        sigset_t all;
        struct sigaction dfl;
        int s;
        setsid();                                   /* outlives the installer */
        memset(&dfl, 0, sizeof dfl);
        dfl.sa_handler = SIG_DFL;
        for (s = 1; s < NSIG; s++) sigaction(s, &dfl, NULL);   /* drop Mono's handlers/ignores */
        sigemptyset(&all);
        sigprocmask(SIG_SETMASK, &all, NULL);
#ifdef SYS_close_range
        if (fds[1] > 3) dup2(fds[1], 3), fds[1] = 3;
        syscall(SYS_close_range, 4, ~0U, 0);        /* only stdio and the exec pipe go along */
        fcntl(3, F_SETFD, FD_CLOEXEC);
#endif
        execv(runtime, argv);
        err = errno;
        if (write(fds[1], &err, sizeof err) < 0) { /* nothing to do */ }
        _exit(127);
    }
    close(fds[1]);
    do r = read(fds[0], &err, sizeof err); while (r < 0 && errno == EINTR);
    close(fds[0]);
    if (r == (ssize_t)sizeof err) {                 /* exec failed: reap and report */
        waitpid(pid, NULL, 0);
        errno = err;
        return 0;
    }
    if (pthread_create(&reaper, NULL, reap, (void *)(intptr_t)pid) == 0) pthread_detach(reaper);
    if (pi) {
        pi->Process = pid;
        pi->Thread = pid;
        pi->ProcessID = pid;
        pi->ThreadID = pid;
    }
    return 1;
}

/* handle is a pid from CreateProcess: 0 once it has ended, 0x102 when the time is up first. */
int WaitForSingleObject(intptr_t handle, int milliseconds)
{
    pid_t pid = (pid_t)handle;
    struct timespec start, now, nap = { 0, 50 * 1000000L };
    if (pid <= 0) return WAIT_OBJECT_0;             /* no such process: nothing to wait for */
    clock_gettime(CLOCK_MONOTONIC, &start);
    for (;;) {
        pid_t r = waitpid(pid, NULL, WNOHANG);
        if (r == pid) return WAIT_OBJECT_0;
        if (r < 0 && errno == ECHILD && kill(pid, 0) != 0 && errno == ESRCH)
            return WAIT_OBJECT_0;                   /* reaped elsewhere, or not ours and gone */
        if (milliseconds >= 0) {                    /* negative = INFINITE */
            long ms;
            clock_gettime(CLOCK_MONOTONIC, &now);
            ms = (now.tv_sec - start.tv_sec) * 1000L + (now.tv_nsec - start.tv_nsec) / 1000000L;
            if (ms >= milliseconds) return WAIT_TIMEOUT;
        }
        nanosleep(&nap, NULL);
    }
}

/* handle is a pid from CreateProcess: the reaper thread collects the process, so no handle is held for it. */
int CloseHandle(intptr_t handle)
{
    return handle > 0;
}

/* Host folder standing for the device's special folder, created when missing. */
int SHGetSpecialFolderPath(void *hwnd, char *path, int csidl, int create)
{
    const char *dev;
    char host[PATH_SIZE];
    (void)hwnd; (void)create;
    switch (csidl) {
    case CSIDL_PROGRAMS: dev = "\\Windows\\Start Menu\\Programs"; break;
    case CSIDL_STARTUP:  dev = "\\Windows\\StartUp"; break;
    case CSIDL_WINDOWS:  dev = "\\Windows"; break;
    default: return 0;
    }
    if (!path || !map_path(dev, host, sizeof host) || strlen(host) >= CALLER_BUF) return 0;
    if (mkdirs(host) != 0) return 0;
    strcpy(path, host);
    return 1;
}

/* Writes a device shortcut "<length of target>#<target>"; an existing one is left alone (0). */
int SHCreateShortcut(const char *shortcut, const char *target)
{
    char path[PATH_SIZE];
    char head[32];
    int fd, ok;
    size_t i, len = 0;
    if (!shortcut || !target || !map_path(shortcut, path, sizeof path)) return 0;
    for (i = 0; target[i]; i++) {                   /* length in UTF-16 chars, as the device counts */
        unsigned char c = (unsigned char)target[i];
        if ((c & 0xC0) != 0x80) len += c >= 0xF0 ? 2 : 1;
    }
    fd = open(path, O_WRONLY | O_CREAT | O_EXCL, 0644);
    if (fd < 0) return 0;
    snprintf(head, sizeof head, "%zu#", len);
    ok = write(fd, head, strlen(head)) == (ssize_t)strlen(head)
      && write(fd, target, strlen(target)) == (ssize_t)strlen(target);
    close(fd);
    return ok;
}

static uint64_t fnv64(const char *s, uint64_t seed)
{
    uint64_t h = 1469598103934665603ULL ^ seed;
    for (; *s; s++) { h ^= (unsigned char)*s; h *= 1099511628211ULL; }
    return h;
}

/* IOCTL_HAL_GET_DEVICEID: a DEVICE_ID built from /etc/machine-id (or the host name). */
int KernelIoControl(int code, void *in, int inSize, unsigned char *out, int outSize, int *bytesReturned)
{
    char src[256] = "";
    unsigned char preset[16], platform[8];
    int32_t head[5];
    uint64_t h;
    int i, total;
    FILE *f;
    (void)in; (void)inSize;
    if (code != IOCTL_HAL_GET_DEVICEID) return 0;

    if ((f = fopen("/etc/machine-id", "r")) != NULL) {
        if (!fgets(src, sizeof src, f)) src[0] = 0;
        fclose(f);
        src[strcspn(src, "\r\n")] = 0;
    }
    if (!src[0] && gethostname(src, sizeof src - 1) != 0) strcpy(src, "linux-device");
    src[sizeof src - 1] = 0;

    if (strlen(src) == 32 && strspn(src, "0123456789abcdefABCDEF") == 32) {
        for (i = 0; i < 16; i++) { unsigned v; sscanf(src + 2 * i, "%2x", &v); preset[i] = (unsigned char)v; }
    } else {
        h = fnv64(src, 1); memcpy(preset, &h, 8);
        h = fnv64(src, 2); memcpy(preset + 8, &h, 8);
    }
    h = fnv64(src, 3); memcpy(platform, &h, 8);

    total = (int)(sizeof head + sizeof preset + sizeof platform);
    if (bytesReturned) *bytesReturned = total;
    if (!out || outSize < total) { errno = ENOBUFS; return 0; }
    head[0] = total;                                  /* dwSize */
    head[1] = sizeof head;                            /* dwPresetIDOffset */
    head[2] = sizeof preset;                          /* dwPresetIDBytes */
    head[3] = sizeof head + sizeof preset;            /* dwPlatformIDOffset */
    head[4] = sizeof platform;                        /* dwPlatformIDBytes */
    memcpy(out, head, sizeof head);
    memcpy(out + head[1], preset, sizeof preset);
    memcpy(out + head[3], platform, sizeof platform);
    return 1;
}

/* SPI_GETPLATFORMTYPE: this device is a Pocket PC. */
int SystemParametersInfo(unsigned int action, unsigned int param, char *buf, unsigned int winIni)
{
    static const char kind[] = "PocketPC";
    (void)winIni;
    if (action != SPI_GETPLATFORMTYPE || !buf) return 0;
    if (param != 0 && param < sizeof kind) return 0;
    strcpy(buf, kind);
    return 1;
}

/* Free and total bytes of the file system holding the (mapped) folder. */
int GetDiskFreeSpaceEx(const char *directory, uint64_t *freeBytesAvailable, uint64_t *totalBytes,
                       uint64_t *totalFreeBytes)
{
    char path[PATH_SIZE];
    struct statvfs sv;
    struct stat st;
    if (!map_path(directory ? directory : "\\", path, sizeof path)) return 0;
    if (stat(path, &st) != 0 || !S_ISDIR(st.st_mode) || statvfs(path, &sv) != 0) return 0;
    if (freeBytesAvailable) *freeBytesAvailable = (uint64_t)sv.f_bavail * sv.f_frsize;
    if (totalBytes) *totalBytes = (uint64_t)sv.f_blocks * sv.f_frsize;
    if (totalFreeBytes) *totalFreeBytes = (uint64_t)sv.f_bfree * sv.f_frsize;
    return 1;
}
