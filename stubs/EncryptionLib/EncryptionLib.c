/*
 * Replacement of the native plugin EncryptionLib, whose library can't be had: the two calls that
 * NativePluginTest makes, with a cipher of its own. Each byte is shifted by a non-zero key stream
 * byte (so no cipher byte equals its plain byte); decrypt shifts it back under the same key.
 * Each call writes exactly len bytes of output.
 */
#include <stdint.h>

static uint32_t seed_of(const char *key)
{
    uint32_t h = 2166136261u; /* FNV-1a */
    for (; key && *key; key++)
        h = (h ^ (uint8_t)*key) * 16777619u;
    return h ? h : 1u;
}

static uint8_t next_shift(uint32_t *s)
{
    *s ^= *s << 13; /* xorshift32 */
    *s ^= *s >> 17;
    *s ^= *s << 5;
    return (uint8_t)(*s % 255u + 1u); /* 1..255 */
}

void encryptHexData(const uint8_t *input, uint8_t *output, int len, const char *key)
{
    uint32_t s = seed_of(key);
    for (int i = 0; i < len; i++)
        output[i] = (uint8_t)(input[i] + next_shift(&s));
}

void decryptHexData(const uint8_t *input, uint8_t *output, int len, const char *key)
{
    uint32_t s = seed_of(key);
    for (int i = 0; i < len; i++)
        output[i] = (uint8_t)(input[i] - next_shift(&s));
}
