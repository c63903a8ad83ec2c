/*
 * Stand-in for the native record-encryption library TranFinalDll (TranFinalDll.dll /
 * TranFinalDll64.dll) that EmvTran calls through BindingDll / BindingDll64.
 * It is a keyed, reversible cipher: an RC4 key stream made from val1 is XORed over a
 * 4-byte check value followed by the data. OpenT refuses data whose check value does not
 * match, so a record opened with another key does not decrypt. IV is not used.
 * EmvTran/EmvTran.csproj builds it with gcc into files named TranFinalDll64.dll and
 * TranFinalDll.dll, which Mono loads by those names.
 */
#include <string.h>

typedef struct { unsigned char s[256]; int i, j; } rc4;

static void rc4_init(rc4 *r, const unsigned char *key, int keyLen)
{
    int i, j = 0;
    unsigned char t;
    for (i = 0; i < 256; i++) r->s[i] = (unsigned char)i;
    for (i = 0; i < 256; i++) {
        j = (j + r->s[i] + key[i % keyLen]) & 0xFF;
        t = r->s[i]; r->s[i] = r->s[j]; r->s[j] = t;
    }
    r->i = r->j = 0;
}

static void rc4_xor(rc4 *r, unsigned char *data, int len)
{
    int k;
    unsigned char t;
    for (k = 0; k < len; k++) {
        r->i = (r->i + 1) & 0xFF;
        r->j = (r->j + r->s[r->i]) & 0xFF;
        t = r->s[r->i]; r->s[r->i] = r->s[r->j]; r->s[r->j] = t;
        data[k] ^= r->s[(r->s[r->i] + r->s[r->j]) & 0xFF];
    }
}

/* FNV-1a over the key, then the data */
static unsigned int check(const unsigned char *key, int keyLen, const unsigned char *data, int len)
{
    unsigned int h = 2166136261u;
    int i;
    for (i = 0; i < keyLen; i++) h = (h ^ key[i]) * 16777619u;
    for (i = 0; i < len; i++) h = (h ^ data[i]) * 16777619u;
    return h;
}

/* Encrypts buff into outBuf (buffLen + 4 bytes). Returns 0, or -1 on bad arguments. */
int KeepT(const unsigned char *buff, int buffLen, unsigned char *outBuf, int *outBufLen,
          const unsigned char *val1, int lenVal1, const unsigned char *IV)
{
    rc4 r;
    unsigned int c;
    (void)IV;
    *outBufLen = 0;
    if (!buff || !outBuf || !val1 || buffLen < 0 || lenVal1 <= 0) return -1;
    c = check(val1, lenVal1, buff, buffLen);
    outBuf[0] = (unsigned char)(c >> 24); outBuf[1] = (unsigned char)(c >> 16);
    outBuf[2] = (unsigned char)(c >> 8);  outBuf[3] = (unsigned char)c;
    memcpy(outBuf + 4, buff, (size_t)buffLen);
    rc4_init(&r, val1, lenVal1);
    rc4_xor(&r, outBuf, buffLen + 4);
    *outBufLen = buffLen + 4;
    return 0;
}

/* Decrypts buff into outBuf (buffLen - 4 bytes). Returns 0, -1 on bad arguments, or -2 when
 * the key does not match; on failure outBufLen is 0. */
int OpenT(const unsigned char *buff, int buffLen, unsigned char *outBuf, int *outBufLen,
          const unsigned char *val1, int lenVal1, const unsigned char *IV)
{
    rc4 r;
    unsigned char head[4];
    unsigned int c;
    int n = buffLen - 4;
    (void)IV;
    *outBufLen = 0;
    if (!buff || !outBuf || !val1 || n < 0 || lenVal1 <= 0) return -1;
    memcpy(head, buff, 4);
    memcpy(outBuf, buff + 4, (size_t)n);
    rc4_init(&r, val1, lenVal1);
    rc4_xor(&r, head, 4);
    rc4_xor(&r, outBuf, n);
    c = ((unsigned int)head[0] << 24) | ((unsigned int)head[1] << 16) | ((unsigned int)head[2] << 8) | head[3];
    if (c != check(val1, lenVal1, outBuf, n)) {
        memset(outBuf, 0, (size_t)n);
        return -2;
    }
    *outBufLen = n;
    return 0;
}
