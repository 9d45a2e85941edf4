/*
 * Stand-in for the native library lanreto: the platform side of the app (device, OS, the game's
 * server, ads, billing, Facebook, analytics), which is not rebuilt here. It keeps what it is given,
 * reads what the device would tell from LANRETO_* environment variables, answers from the
 * key=value lines of the props given to DDApp_initialize, and writes one line for each request
 * through the registered log function.
 *
 * Codes it answers with:
 *   purchase action: 1 pay, 2 restore; purchase result: 0 not paid (it never pays)
 *   share type: 1 the app (DDApp_shareApp), 2 Facebook; share result: 0 not shared
 */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef void (*VoidFunc)(void);
typedef void (*LogFunc)(const char *message);

static int serviceId, serviceVersion, channelId, state;
static char *props;
static LogFunc logFunc;
static VoidFunc pauseFunc, resumeFunc;
static char *(*stringCallback)(const char *src);

static void say(const char *format, ...)
{
    char line[1024];
    va_list args;
    if (logFunc == NULL)
    {
        return;
    }
    va_start(args, format);
    vsnprintf(line, sizeof line, format, args);
    va_end(args);
    logFunc(line);
}

static const char *env(const char *name, const char *unset)
{
    const char *v = getenv(name);
    return v != NULL ? v : unset;
}

/* The value of the last props line "key=value", as a new string, or NULL. */
static char *prop(const char *key)
{
    const char *line = props, *found = NULL;
    size_t n = strlen(key), length = 0;
    while (line != NULL && *line != '\0')
    {
        const char *end = strchr(line, '\n');
        size_t lineLength = end != NULL ? (size_t)(end - line) : strlen(line);
        if (lineLength > n && strncmp(line, key, n) == 0 && line[n] == '=')
        {
            found = line + n + 1;
            length = lineLength - n - 1;
            if (length > 0 && found[length - 1] == '\r')
            {
                length--;
            }
        }
        line = end != NULL ? end + 1 : NULL;
    }
    return found != NULL ? strndup(found, length) : NULL;
}

/* The bridge */
const char *lanretoVersion(void) { return "lanreto stand-in 1.0"; }
int DDPlatform(void) { return atoi(env("LANRETO_PLATFORM", "0")); }
int AddTwoIntegers(int a, int b) { return a + b; }
float AddTwoFloats(float a, float b) { return a + b; }
void Free(void *p) { free(p); }

void TestFunc(void (*callback)(void *param))
{
    int parameter[2] = { 1, 2 };
    callback(parameter);
}

void RegisterStringCallback(char *(*callback)(const char *src)) { stringCallback = callback; }

void wrapString(const char *src, char **ret)
{
    free(*ret);
    *ret = stringCallback != NULL ? stringCallback(src) : strdup(src);
}

/* Log */
void DDLog_RegisterFunc(LogFunc log) { logFunc = log; }
int DDLog_level(void) { return atoi(env("LANRETO_LOG_LEVEL", "0")); }

/* App and app info */
void DDApp_initialize(int sid, int sversion, int cid, const char *p)
{
    serviceId = sid;
    serviceVersion = sversion;
    channelId = cid;
    free(props);
    props = strdup(p != NULL ? p : "");
}

void DDApp_RegisterPauseAndResumeFunc(VoidFunc pause, VoidFunc resume)
{
    pauseFunc = pause;
    resumeFunc = resume;
}

void DDApp_onStageEnter(void) { say("lanreto: DDApp_onStageEnter"); }
void DDApp_destroy(void) { say("lanreto: DDApp_destroy"); }
int DDApp_getAppVersion(void) { return atoi(env("LANRETO_APP_VERSION", "0")); }
char *DDApp_getAppPackageName(void) { return strdup(env("LANRETO_PACKAGE", "")); }

void DDAppInfo_synchronize(void (*callback)(int, int, int, const char *))
{
    callback(serviceId, serviceVersion, channelId, props != NULL ? props : "");
}

int DDAppInfo_serviceId(void) { return serviceId; }
int DDAppInfo_channelId(void) { return channelId; }
int DDAppInfo_getState(void) { return state; }
void DDAppInfo_setState(int s) { state = s; }

/* Files, device, locale */
char *DDFile_getRoot(void)
{
    char cwd[4096];
    const char *root = getenv("LANRETO_ROOT");
    return strdup(root != NULL ? root : getcwd(cwd, sizeof cwd));
}

void DDDeviceScreen_getDeviceScreenSize(float *size)
{
    size[0] = size[1] = 0;
    sscanf(env("LANRETO_SCREEN", ""), "%f,%f", &size[0], &size[1]);
}

void DDDeviceScreen_getSafeAreaInNDC(float *rect)
{
    rect[0] = rect[1] = 0;
    rect[2] = rect[3] = 1;
    sscanf(env("LANRETO_SAFE_AREA", ""), "%f,%f,%f,%f", &rect[0], &rect[1], &rect[2], &rect[3]);
}

int DDDevice_isAppleIPad(void) { return strcmp(env("LANRETO_DEVICE", ""), "ipad") == 0; }
int DDDevice_isAppleIPhoneX(void) { return strcmp(env("LANRETO_DEVICE", ""), "iphonex") == 0; }

char *DDLocale_getPlainMessage(const char *key)
{
    char *v = prop(key);
    return v != NULL ? v : strdup(key);
}

/* The game's server */
void DDAnt_setServerAddress(const char *address) { say("lanreto: DDAnt_setServerAddress %s", address); }

long long DDAnt_getUserId(void)
{
    char *v = prop("userId");
    long long id = v != NULL ? atoll(v) : 0;
    free(v);
    return id;
}

char *DDAntServiceSetting_getSetting(const char *key, const char *defaultValue, int cacheTimes)
{
    char *v = prop(key);
    return v != NULL ? v : strdup(defaultValue);
}

void DDAntInPromotion_setStyle(int style) { say("lanreto: DDAntInPromotion_setStyle %d", style); }
void DDAntInPromotion_click(const char *icon) { say("lanreto: DDAntInPromotion_click %s", icon); }

void DDAntInPromotion_synchronize(void (*callback)(const char *))
{
    char *v = prop("inpromotions");
    callback(v != NULL ? v : "");
    free(v);
}

/* Ads: event codes as DDAds.Event; types 2, 3 and 4 (interstitial, video, splash) fill the screen */
static void (*adsCallback)(int type, int event);

void DDAds_initialize(void (*callback)(int, int))
{
    say("lanreto: DDAds_initialize");
    adsCallback = callback;
    for (int type = 1; type <= 5; type++)
    {
        adsCallback(type, 1);
    }
}

int DDAds_isReady(int type) { return adsCallback != NULL; }

void DDAds_showAd(int type, int style, const char *parm)
{
    int fullScreen = type >= 2 && type <= 4;
    say("lanreto: DDAds_showAd %d %d %s", type, style, parm);
    if (adsCallback == NULL)
    {
        return;
    }
    if (fullScreen)
    {
        pauseFunc();
    }
    adsCallback(type, 21);
    adsCallback(type, 22);
    if (fullScreen)
    {
        adsCallback(type, 31);
        resumeFunc();
        adsCallback(type, type == 3 ? 52 : 50);
    }
}

void DDAds_hideAd(int type)
{
    say("lanreto: DDAds_hideAd %d", type);
    if (adsCallback != NULL)
    {
        adsCallback(type, 31);
    }
}

/* Purchases and subscriptions: never paid, never subscribed */
static void (*payCallback)(int actionId, int goodsId, int locationId, const char *order, int result);
static void (*subscriptionListener)(int goodsId, long long expiredTime);
static int subscriptionGoods[64], subscriptionCount;

void DDPurchase_initialize(const char *p, void (*callback)(int, int, int, const char *, int))
{
    say("lanreto: DDPurchase_initialize %s", p);
    payCallback = callback;
}

void DDPurchase_setFree(int v) { say("lanreto: DDPurchase_setFree %d", v); }
int DDPurchase_getPayLevel(void) { return 0; }

void DDPurchase_pay(long long userId, int goodsId, const char *goodsName, int amount, int locationId, const char *parms)
{
    say("lanreto: DDPurchase_pay %lld %d %s %d %d %s", userId, goodsId, goodsName, amount, locationId, parms);
    payCallback(1, goodsId, locationId, "", 0);
}

void DDPurchase_restore(long long userId, int goodsId, const char *goodsName, int amount, int locationId, const char *parms)
{
    say("lanreto: DDPurchase_restore %lld %d %s %d %d %s", userId, goodsId, goodsName, amount, locationId, parms);
    payCallback(2, goodsId, locationId, "", 0);
}

void DDPurchase_setSubscriptionListener(void (*listener)(int, long long))
{
    say("lanreto: DDPurchase_setSubscriptionListener");
    subscriptionListener = listener;
}

void DDPurchase_addSubscriptionGoods(int goodsId, const char *parms)
{
    say("lanreto: DDPurchase_addSubscriptionGoods %d %s", goodsId, parms);
    if (subscriptionCount < 64)
    {
        subscriptionGoods[subscriptionCount++] = goodsId;
    }
}

void DDPurchase_checkSubscription(void)
{
    say("lanreto: DDPurchase_checkSubscription");
    for (int i = 0; i < subscriptionCount; i++)
    {
        subscriptionListener(subscriptionGoods[i], 0);
    }
}

/* Sharing: there is no share sheet and no Facebook here */
static void (*fbCallback)(int type, int result, const char *msg);
static void (*shareCallback)(int type, int result);

void DDSns_fbInitialize(void (*callback)(int, int, const char *))
{
    say("lanreto: DDSns_fbInitialize");
    fbCallback = callback;
}
int DDSns_fbIsEnabled(void) { return 0; }

void DDSns_fbShare(const char *title, const char *desc)
{
    say("lanreto: DDSns_fbShare %s %s", title, desc);
    fbCallback(2, 0, "Facebook is not available on this platform");
}

void DDApp_setShareAppCallback(void (*callback)(int, int))
{
    say("lanreto: DDApp_setShareAppCallback");
    shareCallback = callback;
}

void DDApp_shareApp(const char *title, const char *content)
{
    say("lanreto: DDApp_shareApp %s %s", title, content);
    shareCallback(1, 0);
}

/* Statistics */
void DDStatistics_logRegistration(const char *method) { say("lanreto: DDStatistics_logRegistration %s", method); }
void DDStatistics_logUserLevel(int level) { say("lanreto: DDStatistics_logUserLevel %d", level); }

void DDStatistics_logLevel(int level, int state, const char *parms)
{
    say("lanreto: DDStatistics_logLevel %d %d %s", level, state, parms);
}

void DDStatistics_logProperty(int action, int propId, const char *propName, int price, int number, const char *parms)
{
    say("lanreto: DDStatistics_logProperty %d %d %s %d %d %s", action, propId, propName, price, number, parms);
}

void DDStatistics_logEvent(const char *eventId, const char *parms) { say("lanreto: DDStatistics_logEvent %s %s", eventId, parms); }

/* The device's and the server's requests */
void DDApp_sendNotification(int id, const char *content, int delay)
{
    say("lanreto: DDApp_sendNotification %d %s %d", id, content, delay);
}

void DDApp_openWebBrowser(const char *url, int mode) { say("lanreto: DDApp_openWebBrowser %s %d", url, mode); }
void DDApp_evaluateApp(int intro) { say("lanreto: DDApp_evaluateApp %d", intro); }
void DDAnt_openCustomerSeviceWindow(void) { say("lanreto: DDAnt_openCustomerSeviceWindow"); }
void DDAnt_PushNotification_sendAll(void) { say("lanreto: DDAnt_PushNotification_sendAll"); }
void DDAnt_PushNotification_clearAll(void) { say("lanreto: DDAnt_PushNotification_clearAll"); }

void DDApp_exit(void)
{
    say("lanreto: DDApp_exit");
    exit(0);
}
