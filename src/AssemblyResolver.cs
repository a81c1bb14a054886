/*
 * Resolves assemblies the runtime cannot find, after Register has hooked OnAssemblyResolve to
 * AppDomain.AssemblyResolve. OnAssemblyResolve first checks a cache of names that failed before.
 * It then looks for an already loaded assembly with the same simple name and culture. Next it
 * loads the assembly's bytes from this assembly's manifest resources, inflating them when the
 * resource name ends in a fixed suffix and adding symbols when a symbol resource is mapped. Names
 * that still fail are cached so later requests get null at once, and retargetable names are also
 * tried once with a plain load by name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading;

internal static class AssemblyResolver
{
    /// <summary>
    /// Every read and write of nullCache in OnAssemblyResolve takes this lock, because the event
    /// handler may run on more than one thread.
    /// </summary>
    static object nullCacheLock = new object();

    /// <summary>
    /// Holds full requested names that resolved to nothing; only a key's presence matters, since
    /// the value written is always true.
    /// </summary>
    static Dictionary<string, bool> nullCache = new System.Collections.Generic.Dictionary<string, bool>();

    /// <summary>
    /// Maps the lookup key built in ReadFromEmbeddedResources to the manifest resource name that
    /// holds the assembly bytes.
    /// </summary>
    static Dictionary<string, string> assemblyNames = new Dictionary<string, string>();

    /// <summary>
    /// Keyed like assemblyNames but pointing at symbol resources; a missing entry only means the
    /// assembly is loaded without symbols.
    /// </summary>
    static Dictionary<string, string> symbolNames = new Dictionary<string, string>();

    /// <summary>
    /// Stays 0 until Register first runs, then 1; exchanging it atomically attaches the handler a
    /// single time even when Register is called concurrently.
    /// </summary>
    static int attached;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    static AssemblyResolver()
    {
        // Each entry pairs a key and a resource name, both produced by Module calls; a duplicate
        // key would make Add throw and fail the type initializer.
        assemblyNames = new Dictionary<string, string>();
        assemblyNames.Add(Module.eq("qizcj4"), Module.eo("7eywp4"));
        assemblyNames.Add(Module.er("d8vfap"), Module.er("7wh2ku"));
        assemblyNames.Add(Module.eq("shukc8"), Module.eq("hh17up"));
        assemblyNames.Add(Module.eq("mtslin"), Module.ep("hxmjjs"));
        assemblyNames.Add(Module.ep("q3hyag"), Module.eo("7nzi6g"));
        assemblyNames.Add(Module.en("xr3uh5"), Module.eq("6pn1j5"));
        assemblyNames.Add(Module.er("380kg5"), Module.eo("h0oq35"));
        assemblyNames.Add(Module.er("t0g5qh"), Module.ep("32r4ch"));
        assemblyNames.Add(Module.ep("q3ljnr"), Module.en("5ysjir"));
        symbolNames = new Dictionary<string, string>();
        symbolNames.Add(Module.eo("bxftns"), Module.er("d82mns"));
        symbolNames.Add(Module.eq("3woyd3"), Module.er("sybvc3"));
        assemblyNames.Add(Module.ep("jb9ryx"), Module.er("grsdax"));
        nullCache = new Dictionary<string, bool>();
    }

    static string CultureToString(System.Globalization.CultureInfo culture)
    {
        // A null culture becomes the empty string, which is also the Name of the invariant
        // culture, so a missing culture and a neutral culture compare as equal.
        if (culture == null)
        {
            return "";
        }

        return ReadCultureName(culture);
    }

    /// <summary>
    /// Returns the first assembly in the current AppDomain whose simple name and culture name
    /// match, ignoring case. Version and public key token are not compared, so a request for
    /// version 2.0 is met by a loaded 1.0 with the same name.
    /// </summary>
    static System.Reflection.Assembly ReadExistingAssembly(System.Reflection.AssemblyName requestedName)
    {
        System.Reflection.Assembly[] loaded;
        int index;
        System.Reflection.Assembly candidate;
        System.Reflection.AssemblyName candidateName;
        loaded = GetAssemblies(GetCurrentDomain());
        for (index = 0; index < loaded.Length; index++)
        {
            candidate = loaded[index];
            candidateName = GetAssemblyName(candidate);
            if (NamesEqual(GetSimpleName(candidateName), GetSimpleName(requestedName), System.StringComparison.InvariantCultureIgnoreCase)
                && NamesEqual(CultureToString(GetCultureInfo(candidateName)), CultureToString(GetCultureInfo(requestedName)), System.StringComparison.InvariantCultureIgnoreCase))
            {
                return candidate;
            }
        }

        return null;
    }

    /// <summary>
    /// Copies in 81920-byte chunks until Read returns 0, which works for sources such as
    /// DeflateStream whose length is not known in advance.
    /// </summary>
    static void CopyTo(Stream src, Stream dst)
    {
        int read;
        byte[] buf = new byte[81920];
        while ((read = ReadBytes(src, buf, 0, buf.Length)) != 0)
        {
            WriteBytes(dst, buf, 0, read);
        }
    }

    /// <summary>
    /// Names without the suffix return the raw manifest stream, which is null when absent. Names
    /// with the suffix are inflated completely into a MemoryStream, and both source streams are
    /// disposed, so the caller owns only the returned stream.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    static Stream LoadStream(string fullName)
    {
        Stream rawStream;
        DeflateStream decompressStream;
        MemoryStream originStream;
        if (!EndsWithText(fullName, Module.ep("wf24qq")))
        {
            return GetManifestStream(GetExecutingAssembly(), fullName);
        }

        rawStream = GetManifestStream(GetExecutingAssembly(), fullName);
        try
        {
            decompressStream = CreateDeflateStream(rawStream, CompressionMode.Decompress);
            try
            {
                originStream = CreateMemoryStream();
                CopyTo(decompressStream, originStream);
                // After CopyTo the position is at the end, and ReadStream reads from the current
                // position, so without this rewind it would read nothing.
                SetPosition(originStream, 0);
                return originStream;
            }
            finally
            {
                if (decompressStream != null)
                {
                    DisposeObject(decompressStream);
                }
            }
        }
        finally
        {
            if (rawStream != null)
            {
                DisposeObject(rawStream);
            }
        }
    }

    /// <summary>
    /// An unmapped key yields null, which the caller treats as "no such resource" rather than as an
    /// error.
    /// </summary>
    static Stream LoadStream(Dictionary<string, string> dic, string name)
    {
        string fullName;
        if (dic.TryGetValue(name, out fullName))
        {
            return LoadStream(fullName);
        }

        return null;
    }

    static byte[] ReadStream(Stream stream)
    {
        byte[] buf;
        // The buffer is sized from the stream's Length and filled from the current position.
        buf = new byte[GetStreamLength(stream)];
        ReadBytes(stream, buf, 0, buf.Length);
        return buf;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    static System.Reflection.Assembly ReadFromEmbeddedResources(Dictionary<string, string> assemblyNameMap, Dictionary<string, string> symbolNameMap, System.Reflection.AssemblyName requestedName)
    {
        string name;
        byte[] data;
        byte[] pdb;
        Stream dataStream;
        Stream pdbStream;
        // The key is the lowercased simple name. For a non-empty culture, the culture name (case
        // kept), a separator from Module and the name are joined, so culture "de-DE" and name
        // "Foo" give "de-DE" + separator + "foo".
        name = ToLowerInvariant(GetSimpleName(requestedName));
        if (GetCultureInfo(requestedName) != null && !IsNullOrEmpty(ReadCultureName(GetCultureInfo(requestedName))))
        {
            name = Concatenate(ReadCultureName(GetCultureInfo(requestedName)), Module.ep("p16379"), name);
        }

        dataStream = LoadStream(assemblyNameMap, name);
        try
        {
            // With no mapped resource the method returns null, letting OnAssemblyResolve record
            // the failure; the finally disposes the stream only when one was opened.
            if (dataStream == null)
            {
                return null;
            }

            data = ReadStream(dataStream);
        }
        finally
        {
            if (dataStream != null)
            {
                DisposeObject(dataStream);
            }
        }

        // Symbols are optional: with a symbol resource the assembly is loaded together with it,
        // otherwise from its bytes alone. The finally disposes the symbol stream even after the
        // early return.
        pdbStream = LoadStream(symbolNameMap, name);
        try
        {
            if (pdbStream != null)
            {
                pdb = ReadStream(pdbStream);
                return LoadAssemblyWithSymbols(data, pdb);
            }
        }
        finally
        {
            if (pdbStream != null)
            {
                DisposeObject(pdbStream);
            }
        }

        return LoadAssemblyFromBytes(data);
    }

    public static System.Reflection.Assembly OnAssemblyResolve(object sender, ResolveEventArgs e)
    {
        System.Reflection.Assembly result;
        object lockCopy;
        bool lockTaken = false;
        System.Reflection.AssemblyName req;
        lockCopy = nullCacheLock;
        try
        {
            EnterMonitor(lockCopy, ref lockTaken);
            // The lock is held only for this lookup and for the later insert, not while assemblies
            // are searched or loaded.
            if (nullCache.ContainsKey(GetRequestedName(e)))
            {
                return null;
            }
        }
        finally
        {
            if (lockTaken)
            {
                ExitMonitor(lockCopy);
            }
        }

        req = CreateAssemblyName(GetRequestedName(e));
        // An assembly already in the domain is returned first, so a matching loaded copy is reused
        // instead of a second one being loaded from resources.
        result = ReadExistingAssembly(req);
        if (result != null)
        {
            return result;
        }

        result = ReadFromEmbeddedResources(assemblyNames, symbolNames, req);
        if (result != null)
        {
            return result;
        }

        lockCopy = nullCacheLock;
        lockTaken = false;
        try
        {
            EnterMonitor(lockCopy, ref lockTaken);
            // Keyed by the full requested string, so the same simple name requested with a
            // different version string is not covered by this entry and is tried again.
            nullCache[GetRequestedName(e)] = true;
        }
        finally
        {
            if (lockTaken)
            {
                ExitMonitor(lockCopy);
            }
        }

        // This load by name runs after the failure is cached, so it happens only for the first
        // failed request; later ones hit the cache and get null.
        if ((GetFlags(req) & System.Reflection.AssemblyNameFlags.Retargetable) != 0)
        {
            return LoadByName(req);
        }

        return null;
    }

    public static void Register()
    {
        System.AppDomain domain;
        // Exchange returns the prior value: the first caller sees 0 and attaches the handler, and
        // every later caller sees 1 and returns.
        if (ExchangeInt(ref attached, 1) == 1)
        {
            return;
        }

        domain = GetCurrentDomain();
        AddAssemblyResolve(domain, new ResolveEventHandler(OnAssemblyResolve));
    }

    /// <summary>
    /// Each helper from here on wraps a single framework call or property with no extra logic.
    /// </summary>
    internal static string ReadCultureName(System.Globalization.CultureInfo culture)
    {
        return culture.Name;
    }

    internal static AppDomain GetCurrentDomain()
    {
        return AppDomain.CurrentDomain;
    }

    internal static System.Reflection.Assembly[] GetAssemblies(AppDomain domain)
    {
        return domain.GetAssemblies();
    }

    internal static System.Reflection.AssemblyName GetAssemblyName(System.Reflection.Assembly assembly)
    {
        return assembly.GetName();
    }

    internal static string GetSimpleName(System.Reflection.AssemblyName assemblyName)
    {
        return assemblyName.Name;
    }

    internal static bool NamesEqual(string left, string right, StringComparison comparison)
    {
        return string.Equals(left, right, comparison);
    }

    internal static System.Globalization.CultureInfo GetCultureInfo(System.Reflection.AssemblyName assemblyName)
    {
        return assemblyName.CultureInfo;
    }

    internal static void WriteBytes(Stream stream, byte[] buffer, int offset, int count)
    {
        stream.Write(buffer, offset, count);
    }

    internal static int ReadBytes(Stream stream, byte[] buffer, int offset, int count)
    {
        return stream.Read(buffer, offset, count);
    }

    internal static System.Reflection.Assembly GetExecutingAssembly()
    {
        return System.Reflection.Assembly.GetExecutingAssembly();
    }

    /// <summary>
    /// EndsWith without a comparison argument compares using the current culture.
    /// </summary>
    internal static bool EndsWithText(string text, string suffix)
    {
        return text.EndsWith(suffix);
    }

    internal static Stream GetManifestStream(System.Reflection.Assembly assembly, string name)
    {
        return assembly.GetManifestResourceStream(name);
    }

    internal static DeflateStream CreateDeflateStream(Stream stream, CompressionMode mode)
    {
        return new DeflateStream(stream, mode);
    }

    internal static MemoryStream CreateMemoryStream()
    {
        return new MemoryStream();
    }

    internal static void SetPosition(Stream stream, long position)
    {
        stream.Position = position;
    }

    internal static void DisposeObject(IDisposable disposable)
    {
        disposable.Dispose();
    }

    internal static long GetStreamLength(Stream stream)
    {
        return stream.Length;
    }

    internal static string ToLowerInvariant(string text)
    {
        return text.ToLowerInvariant();
    }

    internal static bool IsNullOrEmpty(string text)
    {
        return string.IsNullOrEmpty(text);
    }

    internal static string Concatenate(string first, string second, string third)
    {
        return first + second + third;
    }

    internal static System.Reflection.Assembly LoadAssemblyWithSymbols(byte[] rawAssembly, byte[] rawSymbols)
    {
        return System.Reflection.Assembly.Load(rawAssembly, rawSymbols);
    }

    internal static System.Reflection.Assembly LoadAssemblyFromBytes(byte[] rawAssembly)
    {
        return System.Reflection.Assembly.Load(rawAssembly);
    }

    internal static void EnterMonitor(object lockObject, ref bool lockTaken)
    {
        Monitor.Enter(lockObject, ref lockTaken);
    }

    internal static string GetRequestedName(ResolveEventArgs args)
    {
        return args.Name;
    }

    internal static void ExitMonitor(object lockObject)
    {
        Monitor.Exit(lockObject);
    }

    internal static System.Reflection.AssemblyName CreateAssemblyName(string name)
    {
        return new System.Reflection.AssemblyName(name);
    }

    internal static System.Reflection.AssemblyNameFlags GetFlags(System.Reflection.AssemblyName assemblyName)
    {
        return assemblyName.Flags;
    }

    internal static System.Reflection.Assembly LoadByName(System.Reflection.AssemblyName assemblyName)
    {
        return System.Reflection.Assembly.Load(assemblyName);
    }

    internal static int ExchangeInt(ref int location, int value)
    {
        return Interlocked.Exchange(ref location, value);
    }

    internal static void AddAssemblyResolve(AppDomain domain, ResolveEventHandler handler)
    {
        domain.AssemblyResolve += handler;
    }
}
