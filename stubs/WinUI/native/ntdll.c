/* Stand-in for ntdll.dll's RtlGetVersion: the host stands in for Windows 10 (22H2), so that is the version it
   reports. Only the numbers of the OSVERSIONINFOEX that the app reads are filled in. */
typedef struct
{
    int size, major, minor, build, platform;
    char servicePack[128];
} OsVersionInfo;

int RtlGetVersion(OsVersionInfo *info)
{
    info->major = 10;
    info->minor = 0;
    info->build = 19045;
    info->platform = 2;
    return 0;
}
