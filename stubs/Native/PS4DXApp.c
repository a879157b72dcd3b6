/* Stand-in for the console USB-storage native plugin (PS4DXApp): the USB storage is the folder
   named by PS4DXAPP_USB; the selection dialog shows for one update and then submits. */
#include <errno.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <sys/statvfs.h>

#define NOT_FOUND (-11)

static char mapPath[4096];
static int dialogUpdates;

/* The storage folder, or NULL when it is not there. */
static const char* Storage(void)
{
    const char* usb = getenv("PS4DXAPP_USB");
    struct stat st;
    return usb != NULL && *usb != 0 && stat(usb, &st) == 0 && S_ISDIR(st.st_mode) ? usb : NULL;
}

int InitializeUSBStorage(void) { return 0; }
int SetUSBDevice(void) { return 0; }
int ConnectUSBDevice(void) { return Storage() != NULL ? 0 : NOT_FOUND; }
int TerminateUSBStorage(void) { return 0; }

/* Free bytes of the storage folder's file system. */
uint64_t GetStorageSpace(void)
{
    struct statvfs vfs;
    const char* usb = Storage();
    return usb != NULL && statvfs(usb, &vfs) == 0 ? (uint64_t)vfs.f_bavail * vfs.f_frsize : 0;
}

/* Maps <storage><exportDirectoryPath>, creating the folders that are missing. */
int RequestMap(const char* exportDirectoryPath)
{
    const char* usb = Storage();
    if (usb == NULL) return NOT_FOUND;
    char path[sizeof mapPath];
    if (strlen(usb) + strlen(exportDirectoryPath) >= sizeof path) return -1;
    strcpy(path, usb);
    strcat(path, exportDirectoryPath);
    for (char* p = path + strlen(usb); ; p++)
    {
        if (*p == '/' || *p == 0)
        {
            char c = *p;
            *p = 0;
            if (mkdir(path, 0777) != 0 && errno != EEXIST) return -1;
            *p = c;
            if (c == 0) break;
        }
    }
    strcpy(mapPath, path);
    return 0;
}

/* Writes the mapped folder path: 1 = written, 0 = not mapped or too long. */
int GetMapDirectoryPath(char* path, int bufsize)
{
    if (mapPath[0] == 0 || (int)strlen(mapPath) >= bufsize) return 0;
    strcpy(path, mapPath);
    return 1;
}

int RequestUnmap(const char* exportDirectoryPath)
{
    (void)exportDirectoryPath;
    if (mapPath[0] == 0) return -1;
    mapPath[0] = 0;
    return 0;
}

int InitializeUSBStorageDialog(void) { return 0; }
int OpenUSBStorageDialog(void) { dialogUpdates = 0; return 0; }
/* Showing (2) on the first update after open, then FinishSubmit (0). */
int UpdateUSBStorageDialog(void) { return dialogUpdates++ == 0 ? 2 : 0; }
int TerminateUSBStorageDialog(void) { return 0; }
