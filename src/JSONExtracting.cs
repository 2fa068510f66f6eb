/*
 * Reads typed values from a JSONObject by key through asCustom. When the field exists, asCustom
 * applies the reader; otherwise it calls the default function, so a default is computed only when
 * needed. The typed helpers differ only in which part of the JSON value they read.
 */
using System;
using Big;

/// <summary>
/// Reads a value from a JSON object by key; when the key is absent the default is asked for.
/// </summary>
public static class JSONExtracting {
    public static T asCustom<T>(JSONObject j, string key, Func<JSONObject, T> read, Func<T> defaultValue) {
        JSONObject field = j.GetField(key);
        return field != null ? read(field) : defaultValue();
    }

    public static bool asBool(JSONObject j, string key, Func<bool> defaultValue) {
        return asCustom(j, key, field => field.b, defaultValue);
    }

    public static int asInt(JSONObject j, string key, Func<int> defaultValue) {
        // The long value is cast to int, so values past the int range wrap.
        return asCustom(j, key, field => (int)field.i, defaultValue);
    }

    public static long asLong(JSONObject j, string key, Func<long> defaultValue) {
        return asCustom(j, key, field => field.i, defaultValue);
    }

    public static float asFloat(JSONObject j, string key, Func<float> defaultValue) {
        return asCustom(j, key, field => field.f, defaultValue);
    }

    public static string asString(JSONObject j, string key, Func<string> defaultValue) {
        return asCustom(j, key, field => field.str, defaultValue);
    }

    public static BigDouble asBigDouble(JSONObject j, string key, Func<BigDouble> defaultValue) {
        return asCustom(j, key, field => new BigDouble(field.n), defaultValue);
    }
}
