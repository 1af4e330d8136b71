// Stand-in for Mono.Android (Xamarin.Android), which is not served here: just the members that the app and the
// other stand-ins call, plus the host's part (Host: launching the app, the screen in front, taps and the Back key).
// Views are built from the app's layout files (embedded in its assembly), found by name through its Resource class.
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Application : Context
    {
    }

    public class Activity : Context
    {
        static readonly Application application = new Application();
        View content;

        public Application Application => application;
        public Window Window { get; } = new Window();

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnDestroy() { }
        protected virtual void OnUserLeaveHint() { }

        public void SetContentView(int layoutResID)
        {
            content = LayoutInflater.FromContext(this).Inflate(layoutResID, null);
            Host.Show(content, null);
        }

        public T FindViewById<T>(int id) where T : View => content.FindViewById<T>(id);

        /// <summary>
        /// Only prints the intent's action and data, where Android would start the activity it
        /// names.
        /// </summary>
        public void StartActivity(Intent intent) => Console.WriteLine($"Intent: {intent.Action} {intent.Data}");

        /// <summary>
        /// Runs the action at once on the calling thread, unlike Android, which posts it to the UI
        /// thread's queue when called from another thread.
        /// </summary>
        public void RunOnUiThread(Action action) => action();
    }

    // The host's part: what the phone's system and its user do to the app.
    public static class Host
    {
        static readonly List<(View View, Action Back)> screens = new();

        static View Front { get { lock (screens) return screens.Count > 0 ? screens[^1].View : null; } }

        // Starts the app's activity marked MainLauncher, as the launcher does.
        public static Activity Launch(Assembly app)
        {
            var type = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var activity = (Activity)Activator.CreateInstance(type);
            activity.OnCreate(null);
            return activity;
        }

        // Puts a screen in front; back runs when the Back key closes it.
        public static void Show(View view, Action back)
        {
            lock (screens) screens.Add((view, back));
        }

        public static void Hide(View view)
        {
            lock (screens) screens.RemoveAll(s => s.View == view);
        }

        public static void Back()
        {
            (View View, Action Back) front;
            lock (screens)
            {
                if (screens.Count == 0) return;
                front = screens[^1];
                screens.RemoveAt(screens.Count - 1);
            }
            front.Back?.Invoke();
        }

        public static void Tap(string idName) => (Front?.All().FirstOrDefault(v => v.IdName == idName && v.Enabled) as Button)?.PerformClick();

        public static void Print()
        {
            Console.WriteLine("[screen]");
            foreach (var view in Front?.All().Where(v => v.IdName != null) ?? [])
                Console.WriteLine("  " + view);
        }
    }
}

namespace Android.Content
{
    public class Context
    {
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; }
        public Android.Net.Uri Data { get; }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        KeyboardHidden = 0x20,
        Orientation = 0x80,
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string text;

        Uri(string text) => this.text = text;

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => text;
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        // Xamarin sets the library ids here (Resource.UpdateIdValues); no stand-in reads them.
        public static void UpdateIdValues() { }
    }
}

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags
    {
        Fullscreen = 0x400,
    }

    public class Window
    {
        // No window is drawn here, so no flag changes anything.
        public void AddFlags(WindowManagerFlags flags) { }
    }

    public class View
    {
        public int Id { get; internal set; }
        public string IdName { get; internal set; }
        public bool Enabled { get; set; } = true;

        public T FindViewById<T>(int id) where T : View => (T)All().FirstOrDefault(v => v.Id == id);

        internal virtual IEnumerable<View> All() => [this];

        public override string ToString() => IdName;
    }

    public class ViewGroup : View
    {
        internal readonly List<View> Children = new();

        internal override IEnumerable<View> All() => Children.SelectMany(c => c.All()).Prepend(this);
    }

    public class LayoutInflater
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        readonly Context context;

        LayoutInflater(Context context) => this.context = context;

        public static LayoutInflater FromContext(Context context) => new LayoutInflater(context);

        /// <summary>
        /// Ignores root, so the view is never added to it, unlike Android, which attaches the
        /// inflated view to a non-null root.
        /// </summary>
        public View Inflate(int resource, ViewGroup root)
        {
            var app = context.GetType().Assembly;
            var names = app.GetTypes().First(t => t.Name == "Resource" && !t.IsNested);
            var layout = names.GetNestedType("Layout").GetFields().First(f => (int)f.GetValue(null) == resource).Name;
            using var stream = app.GetManifestResourceStream(layout);
            return Build(XElement.Load(stream), names.GetNestedType("Id"));
        }

        static View Build(XElement element, Type ids)
        {
            // Any tag other than these three becomes a plain ViewGroup, where Android would build
            // the class the tag names.
            View view = element.Name.LocalName switch
            {
                "Button" => new Button(),
                "CheckBox" => new CheckBox(),
                "TextView" => new TextView(),
                _ => new ViewGroup(),
            };
            var id = (string)element.Attribute(android + "id");
            if (id != null)
            {
                view.IdName = id.Split('/')[1];
                view.Id = (int)ids.GetField(view.IdName).GetValue(null);
            }
            if (view is TextView text)
                text.Text = (string)element.Attribute(android + "text");
            if (view is ViewGroup group)
                group.Children.AddRange(element.Elements().Select(e => Build(e, ids)));
            return view;
        }
    }
}

namespace Android.Widget
{
    public class TextView : View
    {
        public string Text { get; set; }

        public override string ToString() => $"{IdName}: {Text}";
    }

    public class Button : TextView
    {
        public event EventHandler Click;

        public virtual void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
    }

    public class CheckBox : Button
    {
        public bool Checked { get; set; }

        public override void PerformClick()
        {
            Checked = !Checked;
            base.PerformClick();
        }

        public override string ToString() => base.ToString() + (Checked ? " [x]" : " [ ]");
    }

    public enum ToastLength
    {
        Short,
    }

    public class Toast
    {
        readonly string text;

        Toast(string text) => this.text = text;

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        /// <summary>
        /// Prints the text instead of showing it on screen.
        /// </summary>
        public void Show() => Console.WriteLine("Toast: " + text);
    }
}
