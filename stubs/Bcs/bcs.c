/*
 * STAND-IN for the scanner maker's native SDK, Bcs.dll, and for the scanners it drives; neither is
 * here. Built as libBcs.so, which Mono loads for "Bcs.dll". It holds the entry points that
 * Fenmezo's Scanner.cs declares, each returning its status directly (0 is success).
 *
 * The scanners in range are the files in the folder named by the environment variable
 * BCS_SCANNERS, one a scanner, named by its friendly name. "Name=Value" lines are its properties
 * as it left the factory: Port=COMn wires it to that serial port, otherwise it is a Bluetooth
 * scanner with Address=<twelve hex digits>. Every other line is a bar code stored in the scanner:
 * symbology, time stamp, time type and bar code, separated by tabs. A line appended while the
 * scanner is connected is a scan. Property values set through the SDK, and which Bluetooth
 * scanners are remembered, last until the program ends.
 */
#include <dirent.h>
#include <iconv.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>
#include <unistd.h>

#define S_OK			0u
#define E_FAIL			0x80004005u
#define E_NOTIMPL		0x80004001u
#define E_HANDLE		0x80070006u
#define E_INVALIDARG	0x80070057u

#define COD_SERIAL_PORT		0xffffffffu
#define COD_BLUETOOTH_DOOR	0x00000500u
#define ENUM_SERIAL			0x01
#define ENUM_BLUETOOTH		0x02
#define ENUM_SELECT			0x08
#define ENUM_APPEND_BDA		0x10
#define ENUM_FRIENDLYNAME	0x20
#define BC_NO_PACKET_ID		(-1)
#define BC_GET_ALL			(-1)
#define BC_AUTO_DELETE		0x01
#define BAR_CODE_DATA_RECEIVED	2

enum { VT_EMPTY = 0, VT_I4 = 3, VT_BSTR = 8, VT_BOOL = 11 };

typedef struct { uint16_t wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds; } SystemTime;

typedef struct {
	uint32_t dwSize;
	uint64_t address;
	uint32_t classofDevice;
	int32_t connected, remembered, authenticated;
	SystemTime lastSeen, lastUsed;
	uint16_t name[128], portName[8], instanceId[112];
} ConnectionInfo;

/* The caller's VARIANT: its type, then the value at byte 8. A BSTR points past its byte length. */
typedef struct {
	uint16_t vt, reserved[3];
	union { int32_t lVal; int16_t boolVal; uint16_t *bstrVal; } v;
} Variant;

typedef uint32_t (*ConnectionCallback)(void *pvParam, ConnectionInfo *connectionInfo);
typedef uint32_t (*BarCodeCallback)(void *pvParam, const char *symbology, const char *timeStamp,
	const char *timeType, const char *barCode, int32_t cchBarCode, int32_t downloadInfo);
typedef uint32_t (*EventCallback)(void *pvParam, int32_t eventType, void *pEvent);

/* What the SDK keeps of a scanner (its file): the values set since the factory settings, and the
   pairing. */
typedef struct { char name[64], value[256]; uint16_t vt; } Setting;
typedef struct {
	char path[4096], *name;
	int remembered;
	time_t lastUsed;
	Setting set[32];
	int nset;
} Device;

typedef struct {
	int open;
	unsigned generation;
	Device *device;
	EventCallback events;
	void *pvParam;
	int seen;					/* stored codes the event thread has accounted for */
	int packet, packetCodes, nextPacket;
	char *handed;				/* the codes handed to the last bar code callback */
} Connection;

/* A scanner's file, cut into lines. */
typedef struct { char *data; char **line; long size; int nlines, ncodes; } File;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static Device devices[64];
static int ndevices;
static Connection connections[16];

static const char *folder(void)
{
	return getenv("BCS_SCANNERS") ? getenv("BCS_SCANNERS") : "";
}

static int is_code(const char *line)
{
	const char *eq = strchr(line, '=');
	return *line && !(eq && strcspn(line, "\t") > (size_t)(eq - line));
}

static int load(const char *path, File *f)
{
	FILE *in;
	char *p, *end, *next;

	memset(f, 0, sizeof *f);
	if (!(in = fopen(path, "rb")))
		return -1;
	fseek(in, 0, SEEK_END);
	f->size = ftell(in);
	rewind(in);
	f->data = malloc(f->size + 1);
	f->data[fread(f->data, 1, f->size, in)] = 0;
	fclose(in);
	f->line = malloc((f->size + 1) * sizeof *f->line);
	for (p = f->data; *p; p = next) {
		end = p + strcspn(p, "\n");
		next = *end ? end + 1 : end;
		*end = 0;
		if (end > p && end[-1] == '\r')
			end[-1] = 0;
		f->line[f->nlines++] = p;
		f->ncodes += is_code(p);
	}
	return 0;
}

static void unload(File *f)
{
	free(f->data);
	free(f->line);
}

static const char *file_prop(const File *f, const char *name)
{
	int i;
	size_t n = strlen(name);

	for (i = 0; i < f->nlines; i++)
		if (!is_code(f->line[i]) && !strncasecmp(f->line[i], name, n) && f->line[i][n] == '=')
			return f->line[i] + n + 1;
	return NULL;
}

/* The scanner whose file the folder's entry is, or NULL; its file is loaded into f. */
static Device *device(const struct dirent *entry, File *f)
{
	char path[4096];
	int i;

	snprintf(path, sizeof path, "%s/%s", folder(), entry->d_name);
	if (entry->d_name[0] == '.' || load(path, f))
		return NULL;
	for (i = 0; i < ndevices; i++)
		if (!strcmp(devices[i].path, path))
			return &devices[i];
	if (ndevices == 64) {
		unload(f);
		return NULL;
	}
	strcpy(devices[ndevices].path, path);
	devices[ndevices].name = strrchr(devices[ndevices].path, '/') + 1;
	return &devices[ndevices++];
}

/* A property's value now: the one set since the factory settings, else the file's (a BSTR). */
static const char *prop(Device *d, const File *f, const char *name, uint16_t *vt)
{
	int i;

	for (i = 0; i < d->nset; i++)
		if (!strcasecmp(d->set[i].name, name)) {
			*vt = d->set[i].vt;
			return d->set[i].value;
		}
	*vt = VT_BSTR;
	return file_prop(f, name);
}

static int is_true(const char *value)
{
	return value && (!strcasecmp(value, "true") || atoi(value) != 0);
}

/* Converts between UTF-8 and UTF-16LE; the output ends with a zero character. */
static size_t convert(const char *to, const char *from, const void *in, size_t inBytes, void *out, size_t outBytes)
{
	iconv_t cd = iconv_open(to, from);
	char *ip = (char *)in, *op = out;
	size_t left = outBytes - 2;

	iconv(cd, &ip, &inBytes, &op, &left);
	iconv_close(cd);
	memset(op, 0, 2);
	return op - (char *)out;
}

static void to_utf16(const char *text, uint16_t *out, size_t chars)
{
	convert("UTF-16LE", "UTF-8", text, strlen(text), out, chars * 2);
}

static void from_utf16(const uint16_t *text, size_t chars, char *out, size_t outBytes)
{
	size_t n = 0;

	while (n < chars && text[n])
		n++;
	convert("UTF-8", "UTF-16LE", text, n * 2, out, outBytes);
}

/* Removes the first count stored codes from the scanner; the lock is held. */
static void delete_codes(Device *d, int count)
{
	File f;
	FILE *out;
	int i, deleted = 0;

	if (count <= 0 || load(d->path, &f))
		return;
	if ((out = fopen(d->path, "w"))) {
		for (i = 0; i < f.nlines; i++)
			if (is_code(f.line[i]) && deleted < count)
				deleted++;
			else
				fprintf(out, "%s\n", f.line[i]);
		fclose(out);
	}
	unload(&f);
	for (i = 0; i < 16; i++)
		if (connections[i].open && connections[i].device == d) {
			connections[i].seen = connections[i].seen > deleted ? connections[i].seen - deleted : 0;
			connections[i].packet = BC_NO_PACKET_ID;
		}
}

static void fill(ConnectionInfo *ci, Device *d, const File *f, uint32_t flags)
{
	const char *port = file_prop(f, "Port"), *address = file_prop(f, "Address");
	char name[300];
	struct tm t;
	int i;

	memset(ci, 0, sizeof *ci);
	ci->dwSize = sizeof *ci;
	ci->classofDevice = port ? COD_SERIAL_PORT : COD_BLUETOOTH_DOOR;
	ci->address = (port || !address) ? 0 : strtoull(address, NULL, 16);
	ci->remembered = d->remembered;
	for (i = 0; i < 16; i++)
		ci->connected |= connections[i].open && connections[i].device == d;
	if (d->lastUsed && localtime_r(&d->lastUsed, &t)) {
		ci->lastUsed.wYear = t.tm_year + 1900;
		ci->lastUsed.wMonth = t.tm_mon + 1;
		ci->lastUsed.wDayOfWeek = t.tm_wday;
		ci->lastUsed.wDay = t.tm_mday;
		ci->lastUsed.wHour = t.tm_hour;
		ci->lastUsed.wMinute = t.tm_min;
		ci->lastUsed.wSecond = t.tm_sec;
	}
	if (flags & ENUM_FRIENDLYNAME)
		snprintf(name, sizeof name, "%s", d->name);
	else
		snprintf(name, sizeof name, "%s", port ? port : address ? address : "");
	if ((flags & ENUM_APPEND_BDA) && !port)
		snprintf(name + strlen(name), sizeof name - strlen(name), " (%012llX)", (unsigned long long)ci->address);
	to_utf16(name, ci->name, 128);
	if (port)
		to_utf16(port, ci->portName, 8);
}

/* Finds the scanner in range that a connection names: its port, or its Bluetooth address. */
static Device *find(const ConnectionInfo *ci, const char *portName)
{
	struct dirent **entry;
	char port[32] = "";
	Device *d, *found = NULL;
	File f;
	int i, n;

	if (ci)
		from_utf16(ci->portName, 8, port, sizeof port);
	else
		snprintf(port, sizeof port, "%s", portName);
	n = scandir(folder(), &entry, NULL, alphasort);
	for (i = 0; i < n; i++) {
		if (!found && (d = device(entry[i], &f))) {
			const char *p = file_prop(&f, "Port"), *a = file_prop(&f, "Address");
			if (p ? !strcasecmp(p, port) : (ci && ci->classofDevice != COD_SERIAL_PORT && a && strtoull(a, NULL, 16) == ci->address))
				found = d;
			unload(&f);
		}
		free(entry[i]);
	}
	if (n >= 0)
		free(entry);
	return found;
}

static Connection *connection(void *hBcs)
{
	intptr_t slot = (intptr_t)hBcs - 1;
	return (slot >= 0 && slot < 16 && connections[slot].open) ? &connections[slot] : NULL;
}

typedef struct { EventCallback events; void *pvParam; int scans; } Report;

/* Reports scans from a thread that ends with them: Mono waits at exit for a thread that has
   called into it and still runs. */
static void *report(void *arg)
{
	Report *r = arg;

	for (; r->scans > 0; r->scans--)
		r->events(r->pvParam, BAR_CODE_DATA_RECEIVED, NULL);
	free(r);
	return NULL;
}

/* Watches an open connection's scanner for scans and reports them while AutoDownload is on. */
static void *watch(void *arg)
{
	Connection *c = &connections[(intptr_t)arg >> 16];
	unsigned generation = (intptr_t)arg & 0xffff;
	uint16_t vt;
	pthread_t thread;
	Report *r;
	File f;

	for (;;) {
		int scans = 0, autoDownload = 0;

		usleep(100000);
		pthread_mutex_lock(&lock);
		if (!c->open || (c->generation & 0xffff) != generation) {
			pthread_mutex_unlock(&lock);
			return NULL;
		}
		if (!load(c->device->path, &f)) {
			scans = f.ncodes - c->seen;
			c->seen = f.ncodes;
			autoDownload = is_true(prop(c->device, &f, "AutoDownload", &vt));
			unload(&f);
		}
		if (autoDownload && scans > 0 && (r = malloc(sizeof *r))) {
			*r = (Report) { c->events, c->pvParam, scans };
			if (pthread_create(&thread, NULL, report, r))
				free(r);
			else
				pthread_detach(thread);
		}
		pthread_mutex_unlock(&lock);
	}
}

/* Opens the scanner in range that a connection or a port names; the handle stays 0 if none does. */
static uint32_t open_device(const ConnectionInfo *ci, const char *port, void **phBcs, uint32_t *pdwBaudRate,
	EventCallback events, void *pvParam)
{
	const char *baudRate;
	uint16_t vt;
	pthread_t thread;
	Device *d;
	File f;
	int slot;

	*phBcs = NULL;
	*pdwBaudRate = 0;
	pthread_mutex_lock(&lock);
	for (slot = 0; slot < 16 && connections[slot].open; slot++)
		;
	if (!(d = find(ci, port)) || slot == 16 || load(d->path, &f)) {
		pthread_mutex_unlock(&lock);
		return E_FAIL;
	}
	free(connections[slot].handed);
	connections[slot] = (Connection) { 1, connections[slot].generation + 1, d, events, pvParam,
		f.ncodes, BC_NO_PACKET_ID, 0, 1, NULL };
	baudRate = prop(d, &f, "BaudRate", &vt);
	*pdwBaudRate = baudRate ? atoi(baudRate) : 0;
	unload(&f);
	d->lastUsed = time(NULL);
	*phBcs = (void *)(intptr_t)(slot + 1);
	if (events && !pthread_create(&thread, NULL, watch,
			(void *)(((intptr_t)slot << 16) | (connections[slot].generation & 0xffff))))
		pthread_detach(thread);
	pthread_mutex_unlock(&lock);
	return S_OK;
}

uint32_t BcsEnumConnections(int32_t guid, void *hwndParent, ConnectionCallback pfnConnectionCallback,
	void *pvParam, uint32_t dwFlags)
{
	struct dirent **entry;
	ConnectionInfo ci;
	Device *d;
	File f;
	int i, n, listed;

	n = scandir(folder(), &entry, NULL, alphasort);
	for (i = 0; i < n; i++) {
		listed = 0;
		pthread_mutex_lock(&lock);
		if ((d = device(entry[i], &f))) {
			if (file_prop(&f, "Port"))
				listed = dwFlags & ENUM_SERIAL;
			else {
				/* The discovery dialog: every Bluetooth scanner in range is picked. */
				listed = ((dwFlags & ENUM_SELECT) && !d->remembered) || ((dwFlags & ENUM_BLUETOOTH) && d->remembered);
				d->remembered |= dwFlags & ENUM_SELECT;
			}
			if (listed)
				fill(&ci, d, &f, dwFlags);
			unload(&f);
		}
		pthread_mutex_unlock(&lock);
		free(entry[i]);
		if (listed && pfnConnectionCallback)
			pfnConnectionCallback(pvParam, &ci);
	}
	if (n >= 0)
		free(entry);
	return S_OK;
}

uint32_t BcsDisplayConnectionProperties(void *hwndParent, ConnectionInfo *pConnectionInfo, uint32_t dwFlags)
{
	char name[400], port[32];

	from_utf16(pConnectionInfo->name, 128, name, sizeof name);
	from_utf16(pConnectionInfo->portName, 8, port, sizeof port);
	printf("Connection properties\n  Name: %s\n  Address: %012llX\n  Class of device: 0x%08X\n"
		"  Port: %s\n  Connected: %s\n  Remembered: %s\n", name,
		(unsigned long long)pConnectionInfo->address, pConnectionInfo->classofDevice, port,
		pConnectionInfo->connected ? "yes" : "no", pConnectionInfo->remembered ? "yes" : "no");
	fflush(stdout);
	return S_OK;
}

uint32_t BcsRemoveConnection(ConnectionInfo *pConnectionInfo, uint32_t dwFlags)
{
	uint32_t status = E_FAIL;
	Device *d;

	pthread_mutex_lock(&lock);
	d = find(pConnectionInfo, NULL);
	if (d && d->remembered) {
		d->remembered = 0;
		status = S_OK;
	}
	pthread_mutex_unlock(&lock);
	return status;
}

uint32_t BcsOpenConnection(void **hBcs, ConnectionInfo *pConnectionInfo, uint32_t dwBaudRate, uint32_t *pdwBaudRate,
	EventCallback pfnEventCallback, void *pvParam, uint32_t dwFlags)
{
	return open_device(pConnectionInfo, NULL, hBcs, pdwBaudRate, pfnEventCallback, pvParam);
}

uint32_t BcsOpenPort(void **phBcs, const char *pszPort, uint32_t ulClassofDevice, uint32_t dwBaudRate,
	uint32_t *pdwBaudRate, EventCallback pfnEventCallback, void *pvParam, uint32_t dwFlags)
{
	return open_device(NULL, pszPort ? pszPort : "", phBcs, pdwBaudRate, pfnEventCallback, pvParam);
}

uint32_t BcsIsConnected(void *hBcs, uint32_t dwFlags)
{
	uint32_t status;

	pthread_mutex_lock(&lock);
	status = connection(hBcs) ? S_OK : E_HANDLE;
	pthread_mutex_unlock(&lock);
	return status;
}

uint32_t BcsCloseConnection(void *hBcs)
{
	Connection *c;

	pthread_mutex_lock(&lock);
	if ((c = connection(hBcs)))
		c->open = 0;
	pthread_mutex_unlock(&lock);
	return c ? S_OK : E_HANDLE;
}

uint32_t BcsGetBarCodeCount(void *hBcs, int32_t *nCount)
{
	uint32_t status = E_HANDLE;
	Connection *c;
	File f;

	*nCount = 0;
	pthread_mutex_lock(&lock);
	if ((c = connection(hBcs)) && !(status = load(c->device->path, &f) ? E_FAIL : S_OK)) {
		*nCount = f.ncodes;
		unload(&f);
	}
	pthread_mutex_unlock(&lock);
	return status;
}

uint32_t BcsGetBarCodes(void *hBcs, int32_t nDelPacketId, int32_t nMaxBarCodes, BarCodeCallback pfnBarCodeCallback,
	void *pvParam, int32_t *pDelPacketId, int32_t *pRemainingBarCodes, uint32_t dwFlags)
{
	Connection *c;
	File f;
	int i, n = 0, packet;
	char *code, *field[4];

	*pDelPacketId = BC_NO_PACKET_ID;
	*pRemainingBarCodes = 0;
	pthread_mutex_lock(&lock);
	if (!(c = connection(hBcs))) {
		pthread_mutex_unlock(&lock);
		return E_HANDLE;
	}
	if (nDelPacketId != BC_NO_PACKET_ID && nDelPacketId == c->packet) {
		delete_codes(c->device, c->packetCodes);
		*pDelPacketId = nDelPacketId;
	}
	/* The codes to hand over are copied, so that no lock is held while the callback runs. */
	free(c->handed);
	c->handed = NULL;
	if (!load(c->device->path, &f)) {
		c->handed = malloc(f.size + 1);
		code = c->handed;
		for (i = 0; i < f.nlines && (nMaxBarCodes == BC_GET_ALL || n < nMaxBarCodes); i++)
			if (is_code(f.line[i])) {
				code = stpcpy(code, f.line[i]) + 1;
				n++;
			}
		unload(&f);
	}
	code = c->handed;
	packet = c->nextPacket++;
	pthread_mutex_unlock(&lock);

	for (i = 0; i < n; i++) {
		char *next = code + strlen(code) + 1;
		int k;
		for (k = 0; k < 4; k++) {
			field[k] = code;
			code += strcspn(code, "\t");
			if (*code && k < 3)
				*code++ = 0;
		}
		if (pfnBarCodeCallback)
			pfnBarCodeCallback(pvParam, field[0], field[1], field[2], field[3], (int32_t)strlen(field[3]), packet);
		code = next;
	}

	pthread_mutex_lock(&lock);
	if (dwFlags & BC_AUTO_DELETE)
		delete_codes(c->device, n);
	c->packet = ((dwFlags & BC_AUTO_DELETE) || !n) ? BC_NO_PACKET_ID : packet;
	c->packetCodes = n;
	if (!load(c->device->path, &f)) {
		*pRemainingBarCodes = f.ncodes;
		unload(&f);
	}
	pthread_mutex_unlock(&lock);
	return S_OK;
}

uint32_t BcsCommand(void *hBcs, const char *pszCommand, int32_t lcid, Variant *pVarArg, Variant *pVarResult, uint32_t dwFlags)
{
	uint32_t status = S_OK;
	Connection *c;
	File f;

	pVarResult->vt = VT_EMPTY;
	pthread_mutex_lock(&lock);
	if (!(c = connection(hBcs)))
		status = E_HANDLE;
	else if (!strcasecmp(pszCommand, "ClearBarCodes")) {
		if (!load(c->device->path, &f)) {
			delete_codes(c->device, f.ncodes);
			unload(&f);
		}
	}
	else if (!strcasecmp(pszCommand, "RestoreFactorySettings"))
		c->device->nset = 0;
	else
		status = E_NOTIMPL;
	pthread_mutex_unlock(&lock);
	return status;
}

uint32_t BcsSetProp(void *hBcs, const char *pszPropName, int32_t lcid, Variant *pVarValue, uint32_t dwFlags)
{
	uint32_t status = E_INVALIDARG;
	Connection *c;
	Setting s;
	File f;
	int i;

	pthread_mutex_lock(&lock);
	if (!(c = connection(hBcs)))
		status = E_HANDLE;
	else if (!load(c->device->path, &f)) {
		s.vt = pVarValue->vt;
		snprintf(s.name, sizeof s.name, "%s", pszPropName);
		if (s.vt == VT_BSTR && pVarValue->v.bstrVal)
			convert("UTF-8", "UTF-16LE", pVarValue->v.bstrVal, ((uint32_t *)pVarValue->v.bstrVal)[-1], s.value, sizeof s.value);
		else if (s.vt == VT_BSTR)
			s.value[0] = 0;
		else if (s.vt == VT_BOOL)
			strcpy(s.value, pVarValue->v.boolVal ? "true" : "false");
		else if (s.vt == VT_I4)
			snprintf(s.value, sizeof s.value, "%d", pVarValue->v.lVal);
		else
			s.vt = VT_EMPTY;
		if (s.vt != VT_EMPTY && file_prop(&f, pszPropName)) {
			for (i = 0; i < c->device->nset && strcasecmp(c->device->set[i].name, pszPropName); i++)
				;
			if (i < 32) {
				c->device->set[i] = s;
				c->device->nset += i == c->device->nset;
				status = S_OK;
			}
		}
		unload(&f);
	}
	pthread_mutex_unlock(&lock);
	return status;
}

uint32_t BcsGetProp(void *hBcs, const char *pszPropName, int32_t lcid, Variant *pVarResult, uint32_t dwFlags)
{
	uint32_t status = E_INVALIDARG;
	const char *value;
	Connection *c;
	uint16_t vt;
	File f;
	char *bstr;
	size_t bytes;

	pVarResult->vt = VT_EMPTY;
	pthread_mutex_lock(&lock);
	if (!(c = connection(hBcs)))
		status = E_HANDLE;
	else if (!load(c->device->path, &f)) {
		if ((value = prop(c->device, &f, pszPropName, &vt))) {
			status = S_OK;
			pVarResult->vt = vt;
			if (vt == VT_BOOL)
				pVarResult->v.boolVal = is_true(value) ? -1 : 0;
			else if (vt == VT_I4)
				pVarResult->v.lVal = atoi(value);
			else {
				/* A BSTR the caller owns: its byte length, the UTF-16 text, a zero. */
				bstr = malloc(4 + strlen(value) * 4 + 2);
				bytes = convert("UTF-16LE", "UTF-8", value, strlen(value), bstr + 4, strlen(value) * 4 + 2);
				*(uint32_t *)bstr = (uint32_t)bytes;
				pVarResult->v.bstrVal = (uint16_t *)(bstr + 4);
			}
		}
		unload(&f);
	}
	pthread_mutex_unlock(&lock);
	return status;
}

uint32_t BcsSignal(void *hBcs, int32_t nParamSets, int32_t nFrequency, int32_t nDuration, int32_t bLed0, int32_t bLed1)
{
	Connection *c;

	pthread_mutex_lock(&lock);
	if ((c = connection(hBcs))) {
		printf("%s: beep %d Hz for %d ms, LED 0 %s, LED 1 %s\n", c->device->name, nFrequency, nDuration,
			bLed0 ? "on" : "off", bLed1 ? "on" : "off");
		fflush(stdout);
	}
	pthread_mutex_unlock(&lock);
	return c ? S_OK : E_HANDLE;
}
