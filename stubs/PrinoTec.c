/*
 * Stand-in for the native discovery DLL PrinoTec.dll, not the vendor's library: small tables of
 * video, control and configuration interfaces, simulated cameras and the optional functions of
 * each interface, so that PrinoTec.Discovery runs without hardware. Strings are UTF-16; an output
 * string is allocated with malloc (the old one is freed) and .NET frees it.
 * Built with gcc as PrinoTec.dll; see stubs/Stubs.targets.
 */
#include <stdlib.h>
#include <uchar.h>

#define EXPORT __attribute__((visibility("default")))

/* The values of BRARETIATypes.braretia_Error. */
enum { SUCCESS = 0, INDEX_OUT_OF_RANGE = 1, NO_DEVICE = 2, NOT_AVAILABLE = 3, UNKNOWN_INTERFACE = 4 };

static const char *video[] = { "vid_cl,Camera Link video", "vid_gige,GigE video", NULL };
static const char *control[] = { "ctl_serial,Serial control", "ctl_eth,Ethernet control", NULL };
static const char *config[] = { "cfg_file,Configuration file", NULL };

/* Each camera: its name, then the inames it supports. */
static const char *cameras[][4] = {
	{ "CAM-0", "vid_cl", "ctl_serial", "cfg_file" },
	{ "CAM-1", "vid_gige", "ctl_eth", "cfg_file" },
	{ "CAM-2", "vid_cl", "ctl_eth", NULL },
};

/* Each interface: its iname, then its optional functions. */
static const char *functions[][4] = {
	{ "vid_cl", "SetFrameRate", "GetFrameRate", NULL },
	{ "vid_gige", "SetFrameRate", "GetFrameRate", "SetPacketSize" },
	{ "ctl_serial", "SetBaudRate", NULL, NULL },
	{ "ctl_eth", "SetAddress", NULL, NULL },
	{ "cfg_file", "LoadConfig", "SaveConfig", NULL },
};

#define COUNT(a) (int)(sizeof(a) / sizeof(a[0]))

static int lower(int c) { return c >= 'A' && c <= 'Z' ? c + 32 : c; }

/* A UTF-16 string against an ASCII one, without case. */
static int same(const char16_t *s, const char *a)
{
	if (!s)
		return 0;
	for (; *s && *a; s++, a++)
		if (lower(*s) != lower((unsigned char)*a))
			return 0;
	return *s == 0 && *a == 0;
}

static void put(char16_t **out, const char *a)
{
	int n = 0, i;
	char16_t *s;
	while (a[n])
		n++;
	s = malloc((n + 1) * sizeof(char16_t));
	for (i = 0; i <= n; i++)
		s[i] = (unsigned char)a[i];
	free(*out);
	*out = s;
}

static int entry(const char **table, char16_t **name, int index)
{
	int i;
	for (i = 0; table[i]; i++)
		if (i == index) {
			put(name, table[i]);
			return SUCCESS;
		}
	return INDEX_OUT_OF_RANGE;
}

EXPORT int GetVideoIF(char16_t **name, int index) { return entry(video, name, index); }
EXPORT int GetControlIF(char16_t **name, int index) { return entry(control, name, index); }
EXPORT int GetConfigIF(char16_t **name, int index) { return entry(config, name, index); }

EXPORT int GetIFDevice(const char16_t *iname, char16_t **device, int index)
{
	int c, i;
	for (c = 0; c < COUNT(cameras); c++)
		for (i = 1; i < 4 && cameras[c][i]; i++)
			if (same(iname, cameras[c][i]) && index-- == 0) {
				put(device, cameras[c][0]);
				return SUCCESS;
			}
	return NO_DEVICE;
}

static int known(const char16_t *iname)
{
	int f;
	for (f = 0; f < COUNT(functions); f++)
		if (same(iname, functions[f][0]))
			return f;
	return -1;
}

EXPORT int IsAvailable(const char16_t *iname, const char16_t *fxn)
{
	int f = known(iname), i;
	if (f < 0)
		return UNKNOWN_INTERFACE;
	for (i = 1; i < 4 && functions[f][i]; i++)
		if (same(fxn, functions[f][i]))
			return SUCCESS;
	return NOT_AVAILABLE;
}

EXPORT int RefreshDeviceList(const char16_t *iname)
{
	return known(iname) < 0 ? UNKNOWN_INTERFACE : SUCCESS;
}
