/*
 * Hosts one native browser engine inside a WinForms panel and turns its callbacks into .NET
 * events. The engine is created lazily, once the panel has a handle, is visible and is at least
 * 20×20. One static callback receives every engine's events and routes them through the Views map
 * to the owning panel, where Dispatch handles them on the UI thread. Host actions wait in a FIFO
 * queue that Pump sends one at a time, only after the page has posted "ready". An EvResult
 * completes the running action's task and starts the next. Events worth showing become Crossing
 * records for the event strip.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using LiteView2Showcase.Data;

namespace LiteView2Showcase.Engine
{
    // One LiteView2 control hosted in the showcase, bound to a demo page.
    //
    // The host runs scripted actions on the page; the page answers with
    // window.chrome.webview.postMessage, which arrives as WebMessageReceived.
    // Every crossing is reported to the event strip through Crossed.
    internal sealed class EngineView : Panel
    {
        /// <summary>
        /// Held in a static field so the delegate stays reachable while the native side may still
        /// call it. Every engine gets this same delegate, which is why OnNative has to route by
        /// engine id.
        /// </summary>
        private static readonly Native.EventCallback Callback = OnNative;
        /// <summary>
        /// Maps engine id to panel and is shared by all instances. It is locked because OnNative
        /// reads it on whatever thread the native callback arrives on, while Create, the retry path
        /// and Dispose change it.
        /// </summary>
        private static readonly Dictionary<int, EngineView> Views = new Dictionary<int, EngineView>();

        /// <summary>
        /// Native engine id. 0 means there is no engine, which OnSizeChanged and Dispose test
        /// before calling into it.
        /// </summary>
        private int engine;
        /// <summary>
        /// created stops EnsureCreated from making a second engine, even after a failed start.
        /// retried allows one fallback to the isolated profile. disposed stops queued work,
        /// callbacks and Dispatch.
        /// </summary>
        private bool created, retried, disposed;
        public int Demo { get; private set; }
        public int Profile { get; private set; }
        public string ControlName { get; set; }

        public bool IsReady { get; private set; }
        public bool PageReady { get; private set; }
        public int EngineId { get { return engine; } }

        public event Action<EngineView> PageLoaded;
        public event Action<EngineView, string, IDictionary<string, object>> WebMessage;
        public event Action<EngineView, string, IDictionary<string, object>> ProductEvent;
        public event Action<EngineView, string> Failed;
        public static event Action<EngineView, Crossing> Crossed;

        /// <summary>
        /// A queued host action and the task its caller awaits. The task completes with the
        /// engine's result dictionary, or with ok=false on a failed send or on disposal.
        /// </summary>
        private sealed class Pending
        {
            public int Action;
            public string Data;
            public TaskCompletionSource<IDictionary<string, object>> Done = new TaskCompletionSource<IDictionary<string, object>>();
        }
        private readonly Queue<Pending> queue = new Queue<Pending>();
        /// <summary>
        /// The action sent to the engine and still waiting for EvResult. While it is set, Pump
        /// sends nothing else.
        /// </summary>
        private Pending running;

        public EngineView(int demo, int profile = Api.ProfileDefault, string controlName = "LiteView2Ctrl1")
        {
            Demo = demo; Profile = profile; ControlName = controlName;
            BackColor = Color.White;
        }

        protected override void OnHandleCreated(EventArgs e) { base.OnHandleCreated(e); EnsureCreated(); }
        protected override void OnVisibleChanged(EventArgs e) { base.OnVisibleChanged(e); EnsureCreated(); }
        /// <summary>
        /// Once the engine exists, its view follows the panel size. Before that, a resize may be
        /// what lifts the panel past the 20-pixel minimum, so creation is tried again here.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e) { base.OnSizeChanged(e); if (engine != 0) Native.Resize(engine, ClientSize.Width, ClientSize.Height); else EnsureCreated(); }

        private void EnsureCreated()
        {
            if (created || disposed || !IsHandleCreated || !Visible || ClientSize.Width < 20 || ClientSize.Height < 20) return;
            // Set before Create, so a failed start is reported once and is not retried by every
            // later resize.
            created = true;
            Create(Profile);
        }

        private void Create(int profile)
        {
            int id;
            // The engine is parented to this panel's handle and reports through the shared
            // callback. id is only used when hr is 0.
            int hr = Native.Create(Handle, ClientSize.Width, ClientSize.Height, profile, Callback, out id);
            if (hr == unchecked((int)0x80040A01 /* Policy lockdown */))
            {
                if (Failed != null) Failed(this, "A WebView2 policy on this PC (registry, SOFTWARE\\Policies\\Microsoft\\Edge\\WebView2) changes the browser; the showcase does not run with it.");
                return;
            }
            // Other failures show the HRESULT as eight hex digits; for example, -1 becomes
            // FFFFFFFF.
            if (hr != 0)
            {
                if (Failed != null) Failed(this, "The showcase engine could not start (0x" + hr.ToString("X8") + ").");
                return;
            }
            // The panel is registered only after a successful start, so callbacks for the new id
            // can be routed from here on.
            engine = id;
            lock (Views) Views[id] = this;
        }

        public void Load(int demo)
        {
            // Clearing PageReady holds queued actions until the new page posts "ready". If the
            // engine is not ready yet, the EvReady handler loads Demo instead.
            Demo = demo; PageReady = false;
            if (IsReady) Native.LoadDemo(engine, demo);
        }

        // Run a scripted host action. Actions are serialised: the engine runs one at a time and FIFO, so a
        // caller awaits the previous action instead of racing it.
        public Task<IDictionary<string, object>> Run(int action, string data = null)
        {
            var p = new Pending { Action = action, Data = data };
            queue.Enqueue(p);
            Pump();
            return p.Done.Task;
        }

        private void Pump()
        {
            // Any of these conditions leaves the queue untouched. EvResult, the "ready" message
            // and a failed send each call Pump again.
            if (running != null || disposed || !PageReady || queue.Count == 0) return;
            running = queue.Dequeue();
            // Native.Action only starts the action. Its result arrives later as EvResult, which
            // clears running.
            int hr = Native.Action(engine, running.Action, running.Data);
            if (hr != 0)
            {
                // A send that fails never produces EvResult, so the task is completed here with
                // ok=false and the hr text. The next action is then posted for a later
                // message-loop turn instead of being sent from inside this call.
                var p = running; running = null;
                p.Done.TrySetResult(new Dictionary<string, object> { { "ok", false }, { "hr", "0x" + hr.ToString("X8") } });
                BeginInvoke(new Action(Pump));
            }
        }

        // Marshal native events to the UI thread and route them by engine id, because this delegate is
        // static and shared - without the lookup one tab's events would land in another tab.
        private static void OnNative(IntPtr context, int engine, int eventId, string data)
        {
            EngineView view;
            lock (Views)
            {
                // Events for unknown, removed or disposed engines are dropped, and so are events
                // for a panel with no handle, because BeginInvoke needs one.
                if (!Views.TryGetValue(engine, out view) || view.disposed || !view.IsHandleCreated) return;
                // BeginInvoke queues Dispatch on the UI thread and returns without waiting, so the
                // native caller is not held up.
                view.BeginInvoke(new Action(delegate { view.Dispatch(eventId, data); }));
            }
        }

        private void Dispatch(int eventId, string data)
        {
            if (disposed) return;
            var j = Json.Parse(data);
            switch (eventId)
            {
                case Api.EvReady: // engine ready
                    IsReady = true;
                    // A Demo of 0 or less loads nothing. From now on, Load(demo) loads pages
                    // directly, because IsReady is true.
                    if (Demo > 0) Native.LoadDemo(engine, Demo);
                    break;

                case Api.EvWeb: // web message
                    // The message field holds the page's posted text as a string, so it is parsed
                    // a second time to reach __lv, event and payload.
                    var m = Json.Parse(Json.S(j, "message"));
                    // Only messages sent as {"__lv":"send",...} are reported; "ready" marks the page as
                    // able to take queued actions.
                    if (m != null && Json.S(m, "__lv") == "send")
                    {
                        var name = Json.S(m, "event") ?? "";
                        var payload = Json.D(m, "payload") ?? new Dictionary<string, object>();
                        // PageLoaded fires before the strip entry is raised, and Pump then sends
                        // any actions queued before the page was ready.
                        if (name == "ready") { PageReady = true; if (PageLoaded != null) PageLoaded(this); Pump(); }
                        Raise(false, "WebMessageReceived", "event=" + name + FirstPairs(payload, 2));
                        if (WebMessage != null) WebMessage(this, name, payload);
                    }
                    break;

                case Api.EvProduct: // product event
                    {
                        var name = Json.S(j, "event") ?? "";
                        // A null detail keeps the event off the strip, but ProductEvent still
                        // fires for every product event.
                        var detail = ProductDetail(name, j);
                        if (detail != null) Raise(false, name, detail);
                        if (ProductEvent != null) ProductEvent(this, name, j);
                    }
                    break;

                case Api.EvTrace: // app push
                    // Trace events run from host to page, so they are the only crossings raised
                    // with appToWeb set to true.
                    Raise(true, Json.S(j, "member"), Json.S(j, "detail"));
                    break;

                case Api.EvResult: // action done
                    // A result that arrives with no running action is ignored. Otherwise the task
                    // gets the parsed object, or an empty dictionary if parsing failed, and the
                    // next queued action starts.
                    if (running != null) { var p = running; running = null; p.Done.TrySetResult(j ?? new Dictionary<string, object>()); Pump(); }
                    break;

                case Api.EvFailed: // error
                    // The first CreateFailed tears the engine down and starts again on the
                    // isolated profile. Because retried is then set, a second CreateFailed falls
                    // through to Failed.
                    if (Json.S(j, "event") == "CreateFailed" && !retried)
                    {
                        retried = true;
                        // The old id is removed before Destroy, so no further callbacks for it
                        // reach this panel.
                        lock (Views) Views.Remove(engine);
                        Native.Destroy(engine);
                        engine = 0; IsReady = false;
                        // created stays true, so EnsureCreated does not start a second engine
                        // alongside this one. If this start also fails, Create raises Failed
                        // itself.
                        Create(Api.ProfileIsolated);
                        return;
                    }
                    if (Failed != null) Failed(this, Json.S(j, "event") + " " + Json.S(j, "message"));
                    break;
            }
        }

        private void Raise(bool appToWeb, string name, string detail)
        {
            if (Crossed != null) Crossed(this, new Crossing { AppToWeb = appToWeb, Name = name, Detail = detail ?? "", Control = ControlName });
        }
        /// <summary>
        /// Formats up to max pairs as key=value items separated by two spaces, in the dictionary's
        /// enumeration order. Nested objects and arrays show as …, and values over 40 characters
        /// are cut to 37 plus …. For example, {country:"France", rows:[…], total:12} with max 2
        /// gives "  country=France  rows=…", and an empty payload gives "".
        /// </summary>
        private static string FirstPairs(IDictionary<string, object> d, int max)
        {
            var parts = new List<string>();
            foreach (var kv in d)
            {
                if (parts.Count == max) break;
                string v = kv.Value is IDictionary<string, object> || kv.Value is object[] ? "…" : Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture);
                if (v != null && v.Length > 40) v = v.Substring(0, 37) + "…";
                parts.Add(kv.Key + "=" + v);
            }
            return parts.Count == 0 ? "" : "  " + string.Join("  ", parts);
        }

        // The strip text for a product event, or null when the event is not shown.
        private static string ProductDetail(string name, IDictionary<string, object> j)
        {
            switch (name)
            {
                case "NavigationStarting":
                    string url = Json.S(j, "url");
                    if (url == "(embedded demo page)") return null; // initial document load
                    string policy = Json.S(j, "policy");
                    // A policy value takes precedence. Without one, Cancel=True is appended only
                    // when the cancel flag is set; otherwise the URL is shown alone.
                    return Short(url) + (policy != null ? "  policy=" + policy : (Json.B(j, "cancel") ? "  Cancel=True" : ""));
                case "NewWindowRequested":
                    // A missing policy is reported as cancel.
                    return Short(Json.S(j, "url")) + "  policy=" + (Json.S(j, "policy") ?? "cancel");
                case "WebResourceRequested":
                    // Requests to the embedded site's own origin are not shown; anything else is reported as cancelled.
                    string resUrl = Json.S(j, "url") ?? "";
                    return resUrl.StartsWith("https://lv2.example/") ? null : Short(resUrl) + "  Cancel=True";
                case "DOMContentLoaded":
                    // This returns an empty string rather than null, so DOMContentLoaded still
                    // appears on the strip, just with no detail.
                    return "";
                case "SourceChanged":
                case "HistoryChanged":
                case "NavigationCompleted":
                    return null;
                case "PrintToPdfCompleted":
                    return Path.GetFileName(Json.S(j, "path") ?? "") + "  success=" + (Json.B(j, "success") ? "True" : "False");
                case "CaptureScreenshotCompleted":
                    return Path.GetFileName(Json.S(j, "path") ?? "") + "  success=" + (Json.B(j, "success") ? "True" : "False");
                case "DownloadStarting":
                    if (Json.B(j, "cancel")) return "Cancel=True";
                    return "resultFilePath=" + Path.GetFileName(Json.S(j, "resultFilePath") ?? "");
                case "DownloadCompleted":
                    return Path.GetFileName(Json.S(j, "path") ?? "") + "  success=" + (Json.B(j, "success") ? "True" : "False");
                case "FindMatchCountChanged":
                    return "matches=" + Json.S(j, "count");
                case "LaunchingExternalUriScheme":
                    return Short(Json.S(j, "url")) + "  Cancel=True";
                case "PermissionRequested":
                    return "state=Deny";
                default:
                    return null;
            }
        }
        /// <summary>
        /// A URL over 60 characters keeps its first 57 plus …, so a 100-character URL becomes 58
        /// characters. A null or empty URL gives "".
        /// </summary>
        private static string Short(string url)
        {
            if (string.IsNullOrEmpty(url)) return "";
            return url.Length <= 60 ? url : url.Substring(0, 57) + "…";
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // Set first, so Pump, OnNative and Dispatch stop touching the engine while it is
                // torn down.
                disposed = true;
                if (engine != 0)
                {
                    // The id is removed before Destroy, so late callbacks for it are dropped in
                    // OnNative.
                    lock (Views) Views.Remove(engine);
                    Native.Destroy(engine);
                    engine = 0;
                }
                while (queue.Count > 0) queue.Dequeue().Done.TrySetResult(new Dictionary<string, object> { { "ok", false } });
                if (running != null) { running.Done.TrySetResult(new Dictionary<string, object> { { "ok", false } }); running = null; }
            }
            base.Dispose(disposing);
        }
    }
}
