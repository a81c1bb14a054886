// Stand-in for the obfuscator's string table that the sources call as Module.en/eo/ep/eq/er.
// The table is not in the sources and is not decoded here: every call returns the project's own
// marker for hidden text, "[unreadable string KEY]", so that code handling the value runs.
internal static class Module
{
    private static string Hidden(object key)
    {
        return "[unreadable string " + key + "]";
    }

    internal static T en<T>(int key) { return (T)(object)Hidden(key); }
    internal static T eo<T>(int key) { return (T)(object)Hidden(key); }
    internal static T ep<T>(int key) { return (T)(object)Hidden(key); }
    internal static T eq<T>(int key) { return (T)(object)Hidden(key); }
    internal static T er<T>(int key) { return (T)(object)Hidden(key); }

    internal static string en(string key) { return Hidden(key); }
    internal static string eo(string key) { return Hidden(key); }
    internal static string ep(string key) { return Hidden(key); }
    internal static string eq(string key) { return Hidden(key); }
    internal static string er(string key) { return Hidden(key); }
}
