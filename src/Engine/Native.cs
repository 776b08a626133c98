/*
 * Extracts the engine DLL from an embedded resource into a folder, loads it, and binds six exports
 * by ordinal to delegates held in static fields. Load must run before any other member, because
 * each wrapper calls its delegate directly. The wrappers clamp sizes to at least 1 and pass the
 * engine id through. Create also hands the native side the event callback and a zero context,
 * which comes back as the callback's first argument.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace LiteView2Showcase.Engine
{
    // The showcase's own engine: a small native DLL shipped inside this application as the
    // LV2ShowcaseCore resource. It is written to a folder, loaded, and its exports are bound by ordinal.
    internal static class Native
    {
        /// <summary>
        /// The signature the native side calls for every event: a context, the engine id, an event
        /// number and a UTF-16 string that EngineView parses as JSON.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate void EventCallback(IntPtr context, int engine, int eventId, [MarshalAs(UnmanagedType.LPWStr)] string data);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate int CreateExFn(IntPtr parent, int width, int height, int profile, EventCallback cb, IntPtr context, out int engine);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate int DestroyFn(int engine);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate int ResizeFn(int engine, int width, int height);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate int LoadDemoFn(int engine, int demo);
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)] private delegate int DemoActionFn(int engine, int action, [MarshalAs(UnmanagedType.LPWStr)] string data);
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)] private delegate int GetInfoFn(int id, System.Text.StringBuilder buffer, int chars);

        private static DestroyFn destroy;
        private static ResizeFn resize;
        private static LoadDemoFn loadDemo;
        private static DemoActionFn demoAction;
        private static GetInfoFn getInfo;
        private static CreateExFn createEx;

        public static string LoadedFrom { get; private set; }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibraryExW(string path, IntPtr file, uint flags);
        [DllImport("kernel32.dll")]
        private static extern IntPtr GetProcAddress(IntPtr module, IntPtr ordinal);

        public static void Load(string folder)
        {
            // The DLL is written fresh on each call, because File.Create overwrites any earlier
            // copy in the folder.
            Directory.CreateDirectory(folder);
            string dll = Path.Combine(folder, "LV2ShowcaseCore.dll");
            using (var src = Assembly.GetExecutingAssembly().GetManifestResourceStream("engine/LV2ShowcaseCore.dll"))
                using (var dst = File.Create(dll)) src.CopyTo(dst);
            // With this flag, Windows looks for the DLL's own dependencies starting in the DLL's
            // folder rather than the application's folder.
            IntPtr lib = LoadLibraryExW(dll, IntPtr.Zero, 0x0008 /* LOAD_WITH_ALTERED_SEARCH_PATH */);
            // GetLastWin32Error returns the failure code here because the import declares
            // SetLastError.
            if (lib == IntPtr.Zero) throw new InvalidOperationException("The showcase engine could not be loaded (error " + Marshal.GetLastWin32Error() + ").");
            // Binds ordinals 2 to 7. If any export is missing, Bind throws and LoadedFrom stays
            // unset.
            destroy = Bind<DestroyFn>(lib, 2);
            resize = Bind<ResizeFn>(lib, 3);
            loadDemo = Bind<LoadDemoFn>(lib, 4);
            demoAction = Bind<DemoActionFn>(lib, 5);
            getInfo = Bind<GetInfoFn>(lib, 6);
            createEx = Bind<CreateExFn>(lib, 7);
            LoadedFrom = dll;
        }

        /// <summary>
        /// GetProcAddress accepts an ordinal in place of a name when the pointer value fits in the
        /// low 16 bits, which is how a plain int ordinal is passed here.
        /// </summary>
        private static T Bind<T>(IntPtr module, int ordinal) where T : class
        {
            IntPtr p = GetProcAddress(module, new IntPtr(ordinal));
            if (p == IntPtr.Zero) throw new InvalidOperationException("The showcase engine has no export #" + ordinal + ".");
            return Marshal.GetDelegateForFunctionPointer(p, typeof(T)) as T;
        }

        public static int Create(IntPtr parent, int w, int h, int profile, EventCallback cb, out int engine)
        {
            // Zero or negative sizes become 1; for example, a 0×300 request is passed on as 1×300.
            return createEx(parent, Math.Max(1, w), Math.Max(1, h), profile, cb, IntPtr.Zero, out engine);
        }
        public static int Destroy(int engine) { return destroy(engine); }
        public static int Resize(int engine, int w, int h) { return resize(engine, Math.Max(1, w), Math.Max(1, h)); }
        public static int LoadDemo(int engine, int demo) { return loadDemo(engine, demo); }
        public static int Action(int engine, int action, string data) { return demoAction(engine, action, data); }
        /// <summary>
        /// Fills a buffer of 2048 characters. Any nonzero return gives an empty string instead of
        /// the buffer's contents.
        /// </summary>
        public static string Info(int id)
        {
            var sb = new System.Text.StringBuilder(2048);
            return getInfo(id, sb, sb.Capacity) == 0 ? sb.ToString() : "";
        }
    }
}
