/*
 * Stand-in for the camera's native GALTARIA.dll, not the camera's own library: one simulated
 * camera (id 0) with an in-memory file store shared by the file system and legacy calls, a small
 * memory, eight DACs, the power board, the built-in test and the system status, so that
 * ApacheSDK runs without the hardware. Built with gcc as GALTARIA.dll; see stubs/Stubs.targets.
 */
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define EXPORT __attribute__((visibility("default")))

enum { OK = 0, E_ID = 1, E_NOT_FOUND = 2, E_EXISTS = 3, E_RANGE = 4, E_STATE = 5, E_FULL = 6 };

#define CAMERA(id) if ((id) != 0) return E_ID

/* ---------- file store ---------- */

#define MAX_NODES 256
#define PATH_LEN 256
#define NAME_LEN 512
#define SECTOR 512
#define SECTORS 4096
#define BLOCK 128

typedef struct {
	int used, dir;
	char path[PATH_LEN];
	unsigned char *data;
	unsigned size, mtime, atime;
} node_t;

static node_t nodes[MAX_NODES];
static const char *drives[4] = { "ram", "pgm", "nuc", "rsv" };
static unsigned wear[4];

/* Backslash separators, no trailing backslash: "ram\dir\" and "ram\dir" name the same node. */
static void norm(char *out, const char *in)
{
	size_t n;
	char *p;
	strncpy(out, in, PATH_LEN - 1);
	out[PATH_LEN - 1] = 0;
	for (p = out; *p; p++)
		if (*p == '/')
			*p = '\\';
	n = strlen(out);
	while (n && out[n - 1] == '\\')
		out[--n] = 0;
}

static int drive_of(const char *p)
{
	size_t n = strcspn(p, "\\");
	int i;
	for (i = 0; i < 4; i++)
		if (strlen(drives[i]) == n && !strncmp(p, drives[i], n))
			return i;
	return -1;
}

static node_t *find(const char *p)
{
	int i;
	for (i = 0; i < MAX_NODES; i++)
		if (nodes[i].used && !strcmp(nodes[i].path, p))
			return &nodes[i];
	return NULL;
}

static int is_dir(const char *p)
{
	node_t *n;
	if (drive_of(p) >= 0 && !strchr(p, '\\'))
		return 1;
	n = find(p);
	return n && n->dir;
}

static int parent_ok(const char *p)
{
	char q[PATH_LEN];
	char *s;
	strcpy(q, p);
	s = strrchr(q, '\\');
	if (!s)
		return 0;
	*s = 0;
	return is_dir(q);
}

/* p is dir itself or lies below it */
static int under(const char *p, const char *dir)
{
	size_t n = strlen(dir);
	return !strncmp(p, dir, n) && (p[n] == 0 || p[n] == '\\');
}

/* The name of node i when it lies directly in dir, else NULL. */
static const char *child_name(int i, const char *dir)
{
	size_t n = strlen(dir);
	const char *p = nodes[i].path;
	return nodes[i].used && under(p, dir) && p[n] && !strchr(p + n + 1, '\\') ? p + n + 1 : NULL;
}

static node_t *add(const char *p, int dir)
{
	int i;
	for (i = 0; i < MAX_NODES; i++)
		if (!nodes[i].used) {
			memset(&nodes[i], 0, sizeof nodes[i]);
			nodes[i].used = 1;
			nodes[i].dir = dir;
			strcpy(nodes[i].path, p);
			nodes[i].mtime = nodes[i].atime = (unsigned)time(NULL);
			return &nodes[i];
		}
	return NULL;
}

static void drop(node_t *n)
{
	free(n->data);
	memset(n, 0, sizeof *n);
}

static unsigned free_sectors(int d)
{
	unsigned used = 0;
	int i;
	for (i = 0; i < MAX_NODES; i++)
		if (nodes[i].used && drive_of(nodes[i].path) == d)
			used += (nodes[i].size + SECTOR - 1) / SECTOR;
	return used > SECTORS ? 0 : SECTORS - used;
}

static node_t *file_node(const char *name)
{
	char p[PATH_LEN];
	node_t *n;
	norm(p, name);
	n = find(p);
	return n && !n->dir ? n : NULL;
}

/* Creates or replaces the file p with a copy of size bytes of data. */
static int put_file(const char *p, const unsigned char *data, unsigned size)
{
	node_t *n = find(p);
	if (n && n->dir)
		return E_EXISTS;
	if (!n) {
		if (drive_of(p) < 0 || !parent_ok(p))
			return E_NOT_FOUND;
		if (!(n = add(p, 0)))
			return E_FULL;
	}
	free(n->data);
	n->data = malloc(size ? size : 1);
	if (size)
		memcpy(n->data, data, size);
	n->size = size;
	n->mtime = n->atime = (unsigned)time(NULL);
	return OK;
}

static int create_dir(const char *name)
{
	char p[PATH_LEN];
	norm(p, name);
	if (is_dir(p) || find(p))
		return E_EXISTS;
	if (drive_of(p) < 0 || !parent_ok(p))
		return E_NOT_FOUND;
	return add(p, 1) ? OK : E_FULL;
}

/* Copies or moves the node src, with everything below it, to dst. */
static int copy_tree(const char *src_name, const char *dst_name, int move)
{
	char src[PATH_LEN], dst[PATH_LEN], to[PATH_LEN];
	size_t n;
	int i;
	norm(src, src_name);
	norm(dst, dst_name);
	n = strlen(src);
	if (!find(src))
		return E_NOT_FOUND;
	if (is_dir(dst) || find(dst))
		return E_EXISTS;
	if (drive_of(dst) < 0 || !parent_ok(dst) || under(dst, src))
		return E_NOT_FOUND;
	for (i = 0; i < MAX_NODES; i++) {
		node_t *c;
		if (!nodes[i].used || !under(nodes[i].path, src))
			continue;
		if (strlen(dst) + strlen(nodes[i].path + n) >= PATH_LEN)
			return E_RANGE;
		strcpy(to, dst);
		strcat(to, nodes[i].path + n);
		if (move) {
			strcpy(nodes[i].path, to);
			continue;
		}
		if (!(c = add(to, nodes[i].dir)))
			return E_FULL;
		if (!c->dir && put_file(to, nodes[i].data, nodes[i].size) != OK)
			return E_FULL;
	}
	return OK;
}

static int delete_tree(const char *name)
{
	char p[PATH_LEN];
	int i;
	norm(p, name);
	if (!find(p))
		return E_NOT_FOUND;
	for (i = 0; i < MAX_NODES; i++)
		if (nodes[i].used && under(nodes[i].path, p))
			drop(&nodes[i]);
	return OK;
}

/* ---------- file system (fenmefen...) ---------- */

static int active_drive;
static char active_dir[NAME_LEN], active_file[NAME_LEN], source[NAME_LEN], dest[NAME_LEN], pwr_file[NAME_LEN];
static int busy;

EXPORT int fenmefenPingIFS(int id)
{
	CAMERA(id);
	return OK;
}

EXPORT int fenmefenGetIFSActiveDrive(int id, int *drive)
{
	CAMERA(id);
	*drive = active_drive;
	return OK;
}

EXPORT int fenmefenSetIFSActiveDrive(int id, int drive)
{
	CAMERA(id);
	if (drive < 0 || drive > 3)
		return E_RANGE;
	active_drive = drive;
	return OK;
}

#define STRING_PROPERTY(name, var) \
	EXPORT int fenmefenGetIFS##name(int id, char *s) { CAMERA(id); strcpy(s, var); return OK; } \
	EXPORT int fenmefenSetIFS##name(int id, const char *s) { CAMERA(id); strncpy(var, s, NAME_LEN - 1); return OK; }

STRING_PROPERTY(ActiveDirectory, active_dir)
STRING_PROPERTY(ActiveFile, active_file)
STRING_PROPERTY(SourceName, source)
STRING_PROPERTY(DestinationName, dest)
STRING_PROPERTY(PowerBoardSwFilename, pwr_file)

EXPORT int fenmefenGetIFSDriveNames(int id, char *ram, char *program, char *data, char *reserved)
{
	CAMERA(id);
	strcpy(ram, drives[0]);
	strcpy(program, drives[1]);
	strcpy(data, drives[2]);
	strcpy(reserved, drives[3]);
	return OK;
}

EXPORT int fenmefenGetIFSDriveInfo(int id, char *volName, unsigned *volType, unsigned *sectorSize,
	unsigned *numberOfSectors, unsigned *availableSectors, unsigned *usedSectors,
	unsigned *sectorToRecycle, unsigned *flashType, unsigned *wearCount)
{
	CAMERA(id);
	strcpy(volName, drives[active_drive]);
	*volType = (unsigned)active_drive;
	*sectorSize = SECTOR;
	*numberOfSectors = SECTORS;
	*availableSectors = free_sectors(active_drive);
	*usedSectors = SECTORS - *availableSectors;
	*sectorToRecycle = 0;
	*flashType = active_drive == 0 ? 0 : 1;
	*wearCount = wear[active_drive];
	return OK;
}

EXPORT int fenmefenGetIFSDirectoryInfo(int id, unsigned *numFiles, unsigned *numBytes, unsigned *mtime, unsigned *atime)
{
	char p[PATH_LEN];
	node_t *d;
	int i;
	CAMERA(id);
	norm(p, active_dir);
	if (!is_dir(p))
		return E_NOT_FOUND;
	*numFiles = *numBytes = 0;
	for (i = 0; i < MAX_NODES; i++)
		if (child_name(i, p)) {
			++*numFiles;
			*numBytes += nodes[i].size;
		}
	d = find(p);
	*mtime = d ? d->mtime : 0;
	*atime = d ? d->atime : 0;
	return OK;
}

EXPORT int fenmefenGetIFSFileInfo(int id, unsigned *size, unsigned *mtime, unsigned *atime)
{
	node_t *n;
	CAMERA(id);
	if (!(n = file_node(active_file)))
		return E_NOT_FOUND;
	*size = n->size;
	*mtime = n->mtime;
	*atime = n->atime;
	return OK;
}

EXPORT int fenmefenGetIFSMaxBlockSize(int id, unsigned short *size)
{
	CAMERA(id);
	*size = BLOCK;
	return OK;
}

/* File transfer: flag 1 sends a camera file to the host, flag 0 receives one from it. */
static struct {
	int on, flag;
	char name[PATH_LEN];
	unsigned size, bs, blocks, block, bytes, count;
	unsigned char *buf;
} fx;

EXPORT int fenmefenSetIFSFileHostTransferProlog(int id, unsigned size, unsigned maxBlock, unsigned numBlocks, int flag, const char *name)
{
	char p[PATH_LEN];
	node_t *n;
	CAMERA(id);
	norm(p, name);
	if (flag == 1) {
		if (!(n = find(p)) || n->dir)
			return E_NOT_FOUND;
		size = n->size;
		n->atime = (unsigned)time(NULL);
	} else if (flag == 0) {
		if (drive_of(p) < 0 || !parent_ok(p) || is_dir(p))
			return E_NOT_FOUND;
	} else
		return E_RANGE;
	free(fx.buf);
	memset(&fx, 0, sizeof fx);
	fx.buf = calloc(size ? size : 1, 1);
	if (flag == 1 && size)
		memcpy(fx.buf, n->data, size);
	fx.on = 1;
	fx.flag = flag;
	strcpy(fx.name, p);
	fx.size = size;
	fx.bs = maxBlock == 0 || maxBlock > BLOCK ? BLOCK : maxBlock;
	fx.blocks = flag == 1 ? (size + fx.bs - 1) / fx.bs : numBlocks;
	return OK;
}

EXPORT int fenmefenGetIFSFileHostTransferProlog(int id, unsigned *size, unsigned *maxBlock, unsigned *numBlocks, int *flag, char *name)
{
	CAMERA(id);
	if (!fx.on)
		return E_STATE;
	*size = fx.size;
	*maxBlock = fx.bs;
	*numBlocks = fx.blocks;
	*flag = fx.flag;
	strcpy(name, fx.name);
	return OK;
}

EXPORT int fenmefenSetIFSFileHostTransferDataBlock(int id, unsigned blockSize, unsigned blockNumber, const unsigned char *data)
{
	unsigned off;
	CAMERA(id);
	if (!fx.on)
		return E_STATE;
	if (blockNumber >= fx.blocks)
		return E_RANGE;
	if (fx.flag == 1) {
		fx.block = blockNumber;
		return OK;
	}
	off = blockNumber * fx.bs;
	if (blockSize > fx.bs || off + blockSize > fx.size)
		return E_RANGE;
	memcpy(fx.buf + off, data, blockSize);
	fx.bytes += blockSize;
	fx.count++;
	return OK;
}

EXPORT int fenmefenGetIFSFileHostTransferDataBlock(int id, unsigned *blockSize, unsigned *blockNumber, unsigned char *data)
{
	unsigned off, len;
	CAMERA(id);
	if (!fx.on || fx.flag != 1)
		return E_STATE;
	off = fx.block * fx.bs;
	len = fx.size - off < fx.bs ? fx.size - off : fx.bs;
	memcpy(data, fx.buf + off, len);
	*blockSize = len;
	*blockNumber = fx.block;
	fx.bytes += len;
	fx.count++;
	return OK;
}

EXPORT int fenmefenGetIFSFileHostTransferEpilog(int id, unsigned *bytes, unsigned *blocks)
{
	int rv = OK;
	CAMERA(id);
	if (!fx.on)
		return E_STATE;
	fx.on = 0;
	if (fx.flag == 0)
		rv = put_file(fx.name, fx.buf, fx.size);
	*bytes = fx.bytes;
	*blocks = fx.count;
	return rv;
}

/* Directory listing: the names directly in a directory, each followed by a zero byte. */
static struct {
	int on;
	char name[NAME_LEN];
	unsigned bs, blocks, block, len;
	unsigned char buf[MAX_NODES * PATH_LEN + BLOCK];
} dx;

EXPORT int fenmefenSetIFSDirListHostTransferProlog(int id, unsigned blockSize, unsigned numBlocks, const char *name)
{
	char p[PATH_LEN];
	const char *child;
	int i;
	CAMERA(id);
	norm(p, name);
	if (!is_dir(p))
		return E_NOT_FOUND;
	memset(&dx, 0, sizeof dx);
	for (i = 0; i < MAX_NODES; i++)
		if ((child = child_name(i, p))) {
			strcpy((char *)dx.buf + dx.len, child);
			dx.len += strlen(child) + 1;
		}
	strncpy(dx.name, name, NAME_LEN - 1);
	dx.bs = blockSize == 0 || blockSize > BLOCK ? BLOCK : blockSize;
	dx.blocks = (dx.len + dx.bs - 1) / dx.bs;
	dx.on = 1;
	return OK;
}

EXPORT int fenmefenGetIFSDirListHostTransferProlog(int id, unsigned *blockSize, unsigned *numBlocks, char *name)
{
	CAMERA(id);
	if (!dx.on)
		return E_STATE;
	*blockSize = dx.bs;
	*numBlocks = dx.blocks;
	strncpy(name, dx.name, 255);
	return OK;
}

EXPORT int fenmefenSetIFSDirListHostTransferDataBlock(int id, unsigned blockSize, unsigned blockNumber, const unsigned char *data)
{
	CAMERA(id);
	if (!dx.on)
		return E_STATE;
	if (blockNumber >= dx.blocks)
		return E_RANGE;
	dx.block = blockNumber;
	return OK;
}

EXPORT int fenmefenGetIFSDirListHostTransferDataBlock(int id, unsigned *blockSize, unsigned *blockNumber, unsigned char *data)
{
	unsigned off;
	CAMERA(id);
	if (!dx.on)
		return E_STATE;
	off = dx.block * dx.bs;
	memcpy(data, dx.buf + off, dx.bs);
	*blockSize = dx.len - off < dx.bs ? dx.len - off : dx.bs;
	*blockNumber = dx.block;
	return OK;
}

EXPORT int fenmefenGetIFSDirListHostTransferEpilog(int id, unsigned *bytes, unsigned *blocks)
{
	CAMERA(id);
	if (!dx.on)
		return E_STATE;
	dx.on = 0;
	*bytes = dx.len;
	*blocks = dx.blocks;
	return OK;
}

/* Commands act on the active drive, directory or file, or on the source and destination names. */
static int clear_drive(int id)
{
	int i;
	CAMERA(id);
	for (i = 0; i < MAX_NODES; i++)
		if (nodes[i].used && drive_of(nodes[i].path) == active_drive)
			drop(&nodes[i]);
	wear[active_drive]++;
	return OK;
}

static int start_busy(int id)
{
	CAMERA(id);
	busy = 1;
	return OK;
}

EXPORT int fenmefenIfsCmdEraseDrive(int id) { return clear_drive(id); }
EXPORT int fenmefenIfsCmdFormatDrive(int id) { return clear_drive(id); }
EXPORT int fenmefenIfsCmdMountDrive(int id) { return start_busy(id); }
EXPORT int fenmefenIfsCmdUnmountDrive(int id) { return start_busy(id); }
EXPORT int fenmefenIfsCmdCreateDirectory(int id) { CAMERA(id); return create_dir(active_dir); }
EXPORT int fenmefenIfsCmdCopyDirectory(int id) { CAMERA(id); return copy_tree(source, dest, 0); }
EXPORT int fenmefenIfsCmdRenameDirectory(int id) { CAMERA(id); return copy_tree(source, dest, 1); }
EXPORT int fenmefenIfsCmdDeleteDirectory(int id) { CAMERA(id); return delete_tree(active_dir); }
EXPORT int fenmefenIfsCmdCopyFile(int id) { CAMERA(id); return copy_tree(source, dest, 0); }
EXPORT int fenmefenIfsCmdRenameFile(int id) { CAMERA(id); return copy_tree(source, dest, 1); }
EXPORT int fenmefenIfsCmdDeleteFile(int id) { CAMERA(id); return delete_tree(active_file); }

EXPORT int fenmefenIfsCmdUpdatePwrbrdSw(int id)
{
	CAMERA(id);
	return file_node(pwr_file) ? OK : E_NOT_FOUND;
}

/* ---------- system status: Busy once after a mount or unmount, then Idle ---------- */

EXPORT int iacfGetSystemStatus(int id, int *status)
{
	CAMERA(id);
	*status = busy;
	busy = 0;
	return OK;
}

/* ---------- legacy file calls (iacf...), on the same store ---------- */

static struct {
	unsigned char *buf;
	unsigned size;
} lrecv;
static char lsend[PATH_LEN];

EXPORT int iacfGetNodeInfo(int id, const char *name, unsigned *size, unsigned *freeSectors, unsigned *driveFree, unsigned char *isDirectory)
{
	char p[PATH_LEN];
	node_t *n;
	int d;
	CAMERA(id);
	norm(p, name);
	if ((d = drive_of(p)) < 0 || (!(n = find(p)) && !is_dir(p)))
		return E_NOT_FOUND;
	*size = n ? n->size : 0;
	*freeSectors = free_sectors(d);
	*driveFree = free_sectors(d) * SECTOR;
	*isDirectory = (unsigned char)is_dir(p);
	return OK;
}

EXPORT int iacfRecvFileMem(int id, const char *name, unsigned char *data, unsigned *size)
{
	node_t *n;
	CAMERA(id);
	if (!(n = file_node(name)))
		return E_NOT_FOUND;
	if (*size > n->size)
		*size = n->size;
	memcpy(data, n->data, *size);
	return OK;
}

EXPORT int iacfRecvFileStart(int id, const char *name)
{
	node_t *n;
	CAMERA(id);
	if (!(n = file_node(name)))
		return E_NOT_FOUND;
	free(lrecv.buf);
	lrecv.buf = malloc(n->size ? n->size : 1);
	memcpy(lrecv.buf, n->data, n->size);
	lrecv.size = n->size;
	return OK;
}

/* Block N of the requested length, shortened at the end of the file. */
EXPORT int iacfRecvFileBlock(int id, unsigned blockNumber, unsigned char *data, unsigned short *len)
{
	unsigned off;
	CAMERA(id);
	if (!lrecv.buf)
		return E_STATE;
	off = blockNumber * *len;
	if (off > lrecv.size)
		return E_RANGE;
	if (*len > lrecv.size - off)
		*len = (unsigned short)(lrecv.size - off);
	memcpy(data, lrecv.buf + off, *len);
	return OK;
}

EXPORT int iacfRecvFileFinish(int id)
{
	CAMERA(id);
	free(lrecv.buf);
	lrecv.buf = NULL;
	return OK;
}

/* No finish call follows: the file is created empty and each block is appended as it arrives. */
EXPORT int iacfSendFileStart(int id, const char *name, unsigned size)
{
	char p[PATH_LEN];
	int rv;
	CAMERA(id);
	norm(p, name);
	if ((rv = put_file(p, NULL, 0)) != OK)
		return rv;
	strcpy(lsend, p);
	return OK;
}

EXPORT int iacfSendFileBlock(int id, unsigned blockNumber, const unsigned char *data, unsigned short len)
{
	node_t *n;
	CAMERA(id);
	if (!(n = file_node(lsend)))
		return E_STATE;
	n->data = realloc(n->data, n->size + len + 1);
	memcpy(n->data + n->size, data, len);
	n->size += len;
	n->mtime = (unsigned)time(NULL);
	return OK;
}

EXPORT int iacfRemoveNode(int id, const char *name) { CAMERA(id); return delete_tree(name); }
EXPORT int iacfCreateDirectory(int id, const char *name) { CAMERA(id); return create_dir(name); }
EXPORT int iacfRenameNode(int id, const char *oldName, const char *newName) { CAMERA(id); return copy_tree(oldName, newName, 1); }

/* ---------- legacy memory and DACs ---------- */

#define MEMORY 4096
static unsigned char memory[MEMORY];

static int memory_range(int id, unsigned address, unsigned len)
{
	CAMERA(id);
	return (unsigned long long)address + len > MEMORY ? E_RANGE : OK;
}

EXPORT int iacfReadMemory(int id, unsigned address, unsigned char *data, unsigned *len)
{
	int rv = memory_range(id, address, *len);
	if (rv == OK)
		memcpy(data, memory + address, *len);
	return rv;
}

EXPORT int iacfWriteMemory(int id, unsigned address, const unsigned char *data, unsigned *len)
{
	int rv = memory_range(id, address, *len);
	if (rv == OK)
		memcpy(memory + address, data, *len);
	return rv;
}

#define DACS 8
#define DAC_SCALE (5.0f / 4096)
static unsigned short dac_count[DACS];

EXPORT int iacfGetDACVoltage(int id, unsigned char dac, float *voltage, float *scale)
{
	CAMERA(id);
	if (dac >= DACS)
		return E_RANGE;
	*voltage = dac_count[dac] * DAC_SCALE;
	*scale = DAC_SCALE;
	return OK;
}

EXPORT int iacfSetDACVoltage(int id, unsigned char dac, unsigned short count)
{
	CAMERA(id);
	if (dac >= DACS)
		return E_RANGE;
	dac_count[dac] = count;
	return OK;
}

/* ---------- power board ---------- */

#define PWR_DACS 10

typedef struct {
	char name[32];
	int maxLimit, minLimit, readBack, actual, gainSF, offsetSF, biasOffset;
	unsigned short numBits;
	unsigned char powerOn, powerOff;
	unsigned biasDelay;
	int readBackSF;
} dac_t;

static dac_t pwr_dac[PWR_DACS] = { { "DAC0" }, { "DAC1" }, { "DAC2" }, { "DAC3" }, { "DAC4" },
	{ "DAC5" }, { "DAC6" }, { "DAC7" }, { "DAC8" }, { "DAC9" } };
static int fpa_switch;
static unsigned max_dacs = PWR_DACS, avail_map = (1u << PWR_DACS) - 1;
static unsigned short config_dac;

EXPORT int iacfPingPWR(int id) { CAMERA(id); return OK; }
EXPORT int iacfGetPWRFpaPowerSwitch(int id, int *v) { CAMERA(id); *v = fpa_switch; return OK; }
EXPORT int iacfSetPWRFpaPowerSwitch(int id, int v) { CAMERA(id); fpa_switch = v; return OK; }
EXPORT int iacfGetPWRMaxVoltageDacs(int id, unsigned *v) { CAMERA(id); *v = max_dacs; return OK; }
EXPORT int iacfSetPWRMaxVoltageDacs(int id, unsigned v) { CAMERA(id); max_dacs = v; return OK; }
EXPORT int iacfGetPWRAvailPwrMap(int id, unsigned *v) { CAMERA(id); *v = avail_map; return OK; }
EXPORT int iacfSetPWRAvailPwrMap(int id, unsigned v) { CAMERA(id); avail_map = v; return OK; }
EXPORT int iacfGetPWRConfigDac(int id, unsigned *v) { CAMERA(id); *v = config_dac; return OK; }

EXPORT int iacfSetPWRConfigDac(int id, unsigned short v)
{
	CAMERA(id);
	if (v >= PWR_DACS)
		return E_RANGE;
	config_dac = v;
	return OK;
}

/* *dacIndex holds the wanted DAC on entry and the answered one on return. */
EXPORT int iacfGetPWRDac(int id, unsigned short *dacIndex, char *name, int *maxLimit, int *minLimit,
	int *readBack, int *actual, int *gainSF, int *offsetSF, int *biasOffset, unsigned short *numBits,
	unsigned char *powerOn, unsigned char *powerOff, unsigned *biasDelay, int *readBackSF)
{
	dac_t *d;
	CAMERA(id);
	if (*dacIndex >= PWR_DACS)
		return E_RANGE;
	d = &pwr_dac[*dacIndex];
	memcpy(name, d->name, sizeof d->name);
	*maxLimit = d->maxLimit;
	*minLimit = d->minLimit;
	*readBack = d->readBack;
	*actual = d->actual;
	*gainSF = d->gainSF;
	*offsetSF = d->offsetSF;
	*biasOffset = d->biasOffset;
	*numBits = d->numBits;
	*powerOn = d->powerOn;
	*powerOff = d->powerOff;
	*biasDelay = d->biasDelay;
	*readBackSF = d->readBackSF;
	return OK;
}

EXPORT int iacfSetPWRDac(int id, unsigned short dacIndex, const char *name, int maxLimit, int minLimit,
	int readBack, int actual, int gainSF, int offsetSF, int biasOffset, unsigned short numBits,
	unsigned char powerOn, unsigned char powerOff, unsigned biasDelay, int readBackSF)
{
	dac_t *d;
	CAMERA(id);
	if (dacIndex >= PWR_DACS)
		return E_RANGE;
	d = &pwr_dac[dacIndex];
	memcpy(d->name, name, sizeof d->name);
	d->maxLimit = maxLimit;
	d->minLimit = minLimit;
	d->readBack = readBack;
	d->actual = actual;
	d->gainSF = gainSF;
	d->offsetSF = offsetSF;
	d->biasOffset = biasOffset;
	d->numBits = numBits;
	d->powerOn = powerOn;
	d->powerOff = powerOff;
	d->biasDelay = biasDelay;
	d->readBackSF = readBackSF;
	return OK;
}

/* ---------- built-in test ---------- */

/* Status words: 0 = state (0 never run, 1 completed, 2 aborted), 1 = runs started,
   2..23 = one word a test (1 passed in the last run, 0 not run). */
#define BIT_WORDS 24
static unsigned bit_status[BIT_WORDS];
static int hotlink_bist, hotlink_mode;
static unsigned char bit_index;

EXPORT int iacfPingBIT(int id) { CAMERA(id); return OK; }
EXPORT int iacfGetBITHotLinkBist(int id, int *v) { CAMERA(id); *v = hotlink_bist; return OK; }
EXPORT int iacfSetBITHotLinkBist(int id, int v) { CAMERA(id); hotlink_bist = v; return OK; }
EXPORT int iacfGetBITHotLinkMode(int id, int *v) { CAMERA(id); *v = hotlink_mode; return OK; }
EXPORT int iacfSetBITHotLinkMode(int id, int v) { CAMERA(id); hotlink_mode = v; return OK; }
EXPORT int iacfGetBITIndex(int id, unsigned char *v) { CAMERA(id); *v = bit_index; return OK; }
EXPORT int iacfSetBITIndex(int id, unsigned char v) { CAMERA(id); bit_index = v; return OK; }

EXPORT int iacfGetBITStatus(int id, unsigned char *status)
{
	CAMERA(id);
	memcpy(status, bit_status, sizeof bit_status);
	return OK;
}

static void bit_result(unsigned state, unsigned passed)
{
	int i;
	bit_status[0] = state;
	for (i = 2; i < BIT_WORDS; i++)
		bit_status[i] = passed;
}

EXPORT int iacfBitCmdInitiate(int id)
{
	CAMERA(id);
	bit_status[1]++;
	bit_result(1, 1);
	return OK;
}

EXPORT int iacfBitCmdAbort(int id)
{
	CAMERA(id);
	bit_result(2, 0);
	return OK;
}
