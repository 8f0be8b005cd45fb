/*
 * Stand-in for JaldeVik.dll, the native library that reaches the licence dongle (a device that is not here).
 * It answers as the library does on a machine where NO licence key is present: the search for a key finds
 * none (key status Failed, error code 7 "License key not found."), counts are 0, strings are empty and every
 * feature check says no. Nothing in it grants a licence, and no setting or file changes that.
 * It keeps the state its callers rely on: handles from a1/e1/d1 live until a2/e2/d2 free them, a value set
 * through an e-series setter reads back through its getter, e4 says the handle is ready, b2 is the clock.
 *
 * The real entry names are stdcall-decorated ("__ent_a4@56"); '@' cannot stand in a C name, so each one is
 * written here with 'Q' in its place, and build.sh patches the built library's dynamic names back to '@'.
 * Strings are UTF-16 (the callers marshal them as LPWStr), bool is a 4-byte int, string results are owned here.
 */
#include <stdint.h>
#include <stdlib.h>
#include <time.h>

typedef uint16_t wchar16;
typedef int32_t BOOL32;

#define KEY_STATUS_UNKNOWN 0
#define KEY_STATUS_FAILED 1
#define ERROR_KEY_NOT_FOUND 7
#define TEXT_LENGTH 256

static const wchar16 empty_text[1] = { 0 };

static void copy_text(wchar16 *target, int32_t capacity, const wchar16 *source)
{
	int32_t i = 0;
	if (target == NULL || capacity <= 0)
		return;
	while (source != NULL && source[i] != 0 && i < capacity - 1)
	{
		target[i] = source[i];
		i++;
	}
	target[i] = 0;
}

/* a-series: the key client (LicenseInteropClient, legacy/src/CSharpTkHasp/LicenseInteropClient.cs) */

typedef struct
{
	BOOL32 searched;   /* a5 or a33 has looked for a key (and found none) */
	BOOL32 prohibit;   /* a31 */
} KeyClient;

void *__ent_a1Q0(void) { return calloc(1, sizeof(KeyClient)); }
void __ent_a2Q4(KeyClient *client) { free(client); }
BOOL32 __ent_a3Q0(void) { return 1; }
void __ent_a4Q56(KeyClient *client, const wchar16 *path, const wchar16 *name, const wchar16 *prefix, BOOL32 enabled, int32_t level,
	int16_t option1, int16_t option2, int16_t option3, int16_t option4, int32_t size, int32_t count, BOOL32 append, void *context) { }
BOOL32 __ent_a5Q8(KeyClient *client, BOOL32 force) { client->searched = 1; return 0; }
BOOL32 __ent_a6Q4(KeyClient *client) { return 0; }
int32_t __ent_a7Q4(KeyClient *client) { return client->searched ? KEY_STATUS_FAILED : KEY_STATUS_UNKNOWN; }
const wchar16 *__ent_a8Q4(KeyClient *client) { return empty_text; }
const wchar16 *__ent_a9Q4(KeyClient *client) { return empty_text; }
int32_t __ent_a10Q4(KeyClient *client) { return 0; }
/* the key's error code (LicenseClientBase.GetErrorCode) */
int32_t __ent_a11Q4(KeyClient *client) { return client->searched ? ERROR_KEY_NOT_FOUND : 0; }
int32_t __ent_a12Q4(KeyClient *client) { return 0; }
int32_t __ent_a13Q4(KeyClient *client) { return 0; }
int32_t __ent_a14Q8(KeyClient *client, int32_t index) { return 0; }
int32_t __ent_a15Q4(KeyClient *client) { return 0; }
const wchar16 *__ent_a16Q4(KeyClient *client) { return empty_text; }
const wchar16 *__ent_a17Q4(KeyClient *client) { return empty_text; }
int32_t __ent_a18Q4(KeyClient *client) { return 0; }
const wchar16 *__ent_a19Q4(KeyClient *client) { return empty_text; }
BOOL32 __ent_a20Q4(KeyClient *client) { return 0; }
BOOL32 __ent_a21Q4(KeyClient *client) { return 0; }
BOOL32 __ent_a22Q4(KeyClient *client) { return 0; }
int32_t __ent_a23Q4(KeyClient *client) { return 0; }
int32_t __ent_a24Q4(KeyClient *client) { return 0; }
BOOL32 __ent_a25Q4(KeyClient *client) { return 0; }
int32_t __ent_a26Q4(KeyClient *client) { return 0; }
int32_t __ent_a27Q4(KeyClient *client) { return 0; }
int32_t __ent_a28Q4(KeyClient *client) { return 0; }
const wchar16 *__ent_a29Q4(KeyClient *client) { return empty_text; }
BOOL32 __ent_a30Q16(KeyClient *client, uint32_t value, uint16_t flags, BOOL32 enabled) { return 0; }
void __ent_a31Q8(KeyClient *client, BOOL32 prohibit) { client->prohibit = prohibit; }
int16_t __ent_a32Q4(KeyClient *client) { return 0; }
void __ent_a33Q4(KeyClient *client) { client->searched = 1; }
int32_t __ent_a34Q4(KeyClient *client) { return 0; }
BOOL32 __ent_a35Q12(const wchar16 *name, const wchar16 *key, int32_t code) { return 0; }
BOOL32 __ent_a36Q12(const wchar16 *name, const wchar16 *key, int32_t code) { return 0; }

/* f-series: the library's environment (no error, no edition, version 0.0.0) */

int32_t __ent_f1Q0(void) { return 0; }
int32_t __ent_f2Q0(void) { return 0; }
int32_t __ent_f3Q0(void) { return 0; }
int32_t __ent_f4Q0(void) { return 0; }

/* b-series: library-wide values (LicenseNative, conf/interop/LicenseNative.cs); b2 is the clock in Unix seconds */

int32_t _ent_b1Q0(void) { return 0; }
int32_t __ent_b2Q0(void) { return (int32_t)time(NULL); }
const wchar16 *__ent_b3Q0(void) { return empty_text; }
int32_t __ent_b4Q0(void) { return 0; }

/* c1: key registration (NativeRegistration, conf/interop/NativeRegistration.cs): nothing to register without a key */

void __ent_c1Q16(const wchar16 *first, const wchar16 *second, const wchar16 *third, int32_t code) { }

/* d-series: key file session (LicenseSession, conf/interop/LicenseSession.cs); d2 frees, d7 resets */

typedef struct
{
	int32_t range[5];
} KeySession;

void *__ent_d1Q0(void) { return calloc(1, sizeof(KeySession)); }
void __ent_d2Q4(KeySession *session) { free(session); }
int32_t __ent_d3Q8(KeySession *session, const wchar16 *path) { return ERROR_KEY_NOT_FOUND; }
void __ent_d4Q24(KeySession *session, int32_t first, int32_t second, int32_t third, int32_t fourth, int32_t fifth)
{
	session->range[0] = first;
	session->range[1] = second;
	session->range[2] = third;
	session->range[3] = fourth;
	session->range[4] = fifth;
}
int32_t __ent_d5Q4(KeySession *session) { return ERROR_KEY_NOT_FOUND; }
int32_t __ent_d6Q4(KeySession *session) { return 0; }
void __ent_d7Q4(KeySession *session)
{
	KeySession cleared = { { 0 } };
	*session = cleared;
}

/* e-series: licence handle (LicenseHandle, conf/interop/LicenseHandle.cs; NativeLicenseSession in the monitor).
   Each getter reads what the setter after it wrote: e5/e6, e7/e8, e10/e11, e12/e13, e14/e15, e16/e17,
   e18/e19, e20/e21, e29/e30. */

typedef struct
{
	wchar16 input[TEXT_LENGTH];
	wchar16 name[TEXT_LENGTH];
	wchar16 key[TEXT_LENGTH];
	int32_t count;
	int32_t key_type;
	wchar16 description[TEXT_LENGTH];
	wchar16 customer[TEXT_LENGTH];
	int32_t days;
	BOOL32 enabled;
	int64_t ticks;
	int32_t error_code;
} LicenseHandle;

void *__ent_e1Q0(void) { return calloc(1, sizeof(LicenseHandle)); }
void __ent_e2Q4(LicenseHandle *handle) { free(handle); }
void __ent_e3Q8(LicenseHandle *handle, const wchar16 *value) { copy_text(handle->input, TEXT_LENGTH, value); }
BOOL32 __ent_e4Q4(LicenseHandle *handle) { return 1; }
void __ent_e5Q12(LicenseHandle *handle, wchar16 *buffer, int32_t capacity) { copy_text(buffer, capacity, handle->name); }
void __ent_e6Q8(LicenseHandle *handle, const wchar16 *value) { copy_text(handle->name, TEXT_LENGTH, value); }
void __ent_e7Q12(LicenseHandle *handle, wchar16 *buffer, int32_t capacity) { copy_text(buffer, capacity, handle->key); }
void __ent_e8Q8(LicenseHandle *handle, const wchar16 *value) { copy_text(handle->key, TEXT_LENGTH, value); }
void __ent_e9Q8(LicenseHandle *handle, int32_t value) { handle->count = value; }
int32_t __ent_e10Q4(LicenseHandle *handle) { return handle->key_type; }
void __ent_e11Q8(LicenseHandle *handle, int32_t value) { handle->key_type = value; }
void __ent_e12Q12(LicenseHandle *handle, wchar16 *buffer, int32_t capacity) { copy_text(buffer, capacity, handle->description); }
void __ent_e13Q8(LicenseHandle *handle, const wchar16 *value) { copy_text(handle->description, TEXT_LENGTH, value); }
void __ent_e14Q12(LicenseHandle *handle, wchar16 *buffer, int32_t capacity) { copy_text(buffer, capacity, handle->customer); }
void __ent_e15Q8(LicenseHandle *handle, const wchar16 *value) { copy_text(handle->customer, TEXT_LENGTH, value); }
int32_t __ent_e16Q4(LicenseHandle *handle) { return handle->days; }
void __ent_e17Q8(LicenseHandle *handle, int32_t value) { handle->days = value; }
BOOL32 __ent_e18Q4(LicenseHandle *handle) { return handle->enabled; }
void __ent_e19Q8(LicenseHandle *handle, BOOL32 value) { handle->enabled = value; }
int64_t __ent_e20Q4(LicenseHandle *handle) { return handle->ticks; }
void __ent_e21Q12(LicenseHandle *handle, int64_t value) { handle->ticks = value; }
BOOL32 __ent_e22Q8(LicenseHandle *handle, int32_t feature) { return 0; }
void __ent_e23Q28(LicenseHandle *handle, int32_t feature, wchar16 *info, int32_t info_capacity, wchar16 *details, int32_t details_capacity, const wchar16 *context)
{
	copy_text(info, info_capacity, empty_text);
	copy_text(details, details_capacity, empty_text);
}
void __ent_e24Q20(LicenseHandle *handle, int32_t feature, wchar16 *buffer, int32_t capacity, const wchar16 *context) { copy_text(buffer, capacity, empty_text); }
int32_t __ent_e25Q8(LicenseHandle *handle, int32_t feature) { return 0; }
void __ent_e26Q24(LicenseHandle *handle, int32_t feature, int32_t limit, wchar16 *buffer, int32_t capacity, const wchar16 *context) { copy_text(buffer, capacity, empty_text); }
BOOL32 __ent_e27Q16(LicenseHandle *handle, int32_t feature, void *window, const wchar16 *context) { return 0; }
BOOL32 __ent_e28Q12(LicenseHandle *handle, int32_t feature, const wchar16 *context) { return 0; }
int32_t __ent_e29Q4(LicenseHandle *handle) { return handle->error_code; }
void __ent_e30Q8(LicenseHandle *handle, int32_t value) { handle->error_code = value; }
