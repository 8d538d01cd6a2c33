/* Stand-in for the TheAbyss SDK's native library (libtheabyss64): no launcher or licence service is reachable,
   so init refuses with -400 (licence issues) and every other call answers -300 (not initialised). Only the
   library version is told. */
#include <stdint.h>
#include <string.h>

#define NOT_INITIALIZED -300
#define LICENSE_ISSUES -400

int64_t theabyss_getLibraryVersion(uint8_t *buffer, uint32_t size)
{
    static const char version[] = "0.0.0-standin";
    uint32_t n = sizeof version - 1 < size ? sizeof version - 1 : size;
    memcpy(buffer, version, n);
    return n;
}
int64_t theabyss_init(int32_t isDevelopment) { (void)isDevelopment; return LICENSE_ISSUES; }
int64_t theabyss_shutdown(void) { return NOT_INITIALIZED; }
int64_t theabyss_getReconnectToken(uint8_t *b, uint32_t n) { (void)b; (void)n; return NOT_INITIALIZED; }
int64_t theabyss_getOpenIdConnectToken(uint8_t *b, uint32_t n) { (void)b; (void)n; return NOT_INITIALIZED; }
void theabyss_notifyListeners(void) { }
int64_t theabyss_beginGameSession(uint8_t *b, uint32_t n) { (void)b; (void)n; return NOT_INITIALIZED; }
int64_t theabyss_endGameSession(void) { return NOT_INITIALIZED; }
int64_t theabyss_getAppId(uint64_t *id) { *id = 0; return NOT_INITIALIZED; }
int64_t theabyss_getUserId(uint64_t *id) { *id = 0; return NOT_INITIALIZED; }
int64_t theabyss_getUserNickname(uint8_t *b, uint32_t n) { (void)b; (void)n; return NOT_INITIALIZED; }
void theabyss_closeContext(void) { }
int64_t theabyss_openOverlay(const uint8_t *url) { (void)url; return NOT_INITIALIZED; }
int64_t theabyss_removeListener(void *callback) { (void)callback; return NOT_INITIALIZED; }
int64_t theabyss_addListener(int32_t eventType, void *callback) { (void)eventType; (void)callback; return NOT_INITIALIZED; }
