using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using cctv7;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace cctv7.Tests
{
    /// <summary>
    /// Runs the forms on one UI thread with its own message loop, as the program does, and reaches
    /// their private members the way the designer and handlers do.
    /// </summary>
    public static class Ui
    {
        private static readonly Control marshal;

        public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
        public static readonly string Log = Environment.GetEnvironmentVariable("CCTV_STUB_LOG");

        static Ui()
        {
            var ready = new ManualResetEvent(false);
            Control created = null;
            var thread = new Thread(() =>
            {
                created = new Control();
                created.CreateControl();
                ready.Set();
                Application.Run();
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            marshal = created;
        }

        public static T Run<T>(Func<T> func) => (T)marshal.Invoke(func);

        public static void Run(Action action) => marshal.Invoke(action);

        public static void Post(Action action) => marshal.BeginInvoke(action);

        public static bool WaitFor(Func<bool> condition, int seconds = 15)
        {
            for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(50))
            {
                if (Run(condition))
                    return true;
            }
            return false;
        }

        public static object Get(object target, string name)
        {
            Type type = target.GetType();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            FieldInfo field = type.GetField(name, flags);
            return field != null ? field.GetValue(target) : type.GetProperty(name, flags).GetValue(target);
        }

        public static T Get<T>(object target, string name) => (T)Get(target, name);

        public static void Set(object target, string name, object value)
        {
            Type type = target.GetType();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            FieldInfo field = type.GetField(name, flags);
            if (field != null)
                field.SetValue(target, value);
            else
                type.GetProperty(name, flags).SetValue(target, value);
        }

        public static object Call(object target, string name, params object[] args) =>
            target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);

        /// <summary>Runs a handler on the UI thread as a click or other event would.</summary>
        public static void Raise(object target, string handler, EventArgs e = null) =>
            Run(() => Call(target, handler, target, e ?? EventArgs.Empty));

        /// <summary>Removes the settings files the program keeps beside itself.</summary>
        public static void Clean()
        {
            foreach (string file in new[] { "config001", "cctvset001", "autofix001", "configcontv.txt", "cctvviewer.exe", "registset.exe", "cctvautologin.exe" })
                File.Delete(Path.Combine(Folder, file));
            if (Log != null)
                File.WriteAllText(Log, "");
        }

        public static string LogText() => File.Exists(Log) ? File.ReadAllText(Log) : "";

        /// <summary>Form1 started as Program.Main starts it, and the Form2 its button opens.</summary>
        public static (Form1, Form2) Start()
        {
            Form1 form1 = Run(() => { var form = new Form1(); form.Show(); return form; });
            Raise(form1, "button1_Click");
            Form2 form2 = Run(() => Application.OpenForms.OfType<Form2>().Last());
            Assert.True(WaitFor(() => Text(form2).Contains("auto cctv list not saved.") || Text(form2).Contains("saved cctv Count")));
            return (form1, form2);
        }

        /// <summary>Adds a camera as the user does: the device in comboBox1, then its resolution.</summary>
        public static object AddCamera(Form2 form2, int device, int resolution)
        {
            int count = Run(() => Get<System.Collections.IList>(form2, "customStateList").Count);
            Run(() => Call(form2, "CamGetList", Get<ComboBox>(form2, "comboBox1")));
            Run(() => Get<ComboBox>(form2, "comboBox1").SelectedIndex = device);
            Run(() => Get<ComboBox>(form2, "comboBox2").SelectedIndex = resolution);
            Assert.True(WaitFor(() => Get<System.Collections.IList>(form2, "customStateList").Count == count + 1));
            return Run(() => Get<System.Collections.IList>(form2, "customStateList")[count]);
        }

        public static string Text(Form2 form2) => Get<RichTextBox>(form2, "richTextBox1").Text;

        /// <summary>Closes the forms without the two-second HorizonForm wait.</summary>
        public static void Stop(Form1 form1, Form2 form2)
        {
            Run(() => Call(form2, "disposeVideoSources", -1));
            Thread.Sleep(300);
            Run(() =>
            {
                Set(form2, "allowClose", true);
                form2.Close();
                form1.Close();
            });
        }

        /// <summary>Answers the next message box or dialog that opens with the given button.</summary>
        public static void Answer(string buttonText, Action<Form> fill = null)
        {
            Assert.True(WaitFor(() => Dialog() != null));
            Run(() =>
            {
                Form dialog = Dialog();
                fill?.Invoke(dialog);
                Controls(dialog).OfType<Button>().First(b => b.Text == buttonText).PerformClick();
            });
        }

        private static Form Dialog() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);

        public static System.Collections.Generic.IEnumerable<Control> Controls(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controls(c)));
    }

    /// <summary>A test that runs against Form2 opened from Form1, with no settings files.</summary>
    public abstract class FormTest : IDisposable
    {
        protected readonly Form1 form1;
        protected readonly Form2 form2;

        protected FormTest()
        {
            Ui.Clean();
            (form1, form2) = Ui.Start();
        }

        public virtual void Dispose() => Ui.Stop(form1, form2);

        protected T Control<T>(string name) => Ui.Get<T>(form2, name);

        protected void Check(string name, bool value) => Ui.Run(() => Control<CheckBox>(name).Checked = value);

        // For a check box whose handler opens a dialog: the test thread stays free to answer it.
        protected void CheckLater(string name, bool value) => Ui.Post(() => Control<CheckBox>(name).Checked = value);

        protected void Type(string name, string text) => Ui.Run(() => Control<Control>(name).Text = text);

        /// <summary>Waits for the given number of timer2 ticks, which come once a second.</summary>
        protected void Ticks(int count)
        {
            int ticks = 0;
            EventHandler tick = (sender, e) => ticks++;
            Ui.Run(() => Control<System.Windows.Forms.Timer>("timer2").Tick += tick);
            Assert.True(Ui.WaitFor(() => ticks >= count, count + 5));
            Ui.Run(() => Control<System.Windows.Forms.Timer>("timer2").Tick -= tick);
        }
    }
}
