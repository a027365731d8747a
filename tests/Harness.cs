using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using DeviceStandIn;
using hdhomerun;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Base of every test class: the stand-in runs before the first test.
    /// </summary>
    public abstract class StandInTests
    {
        protected StandInTests()
        {
            Assert.NotNull(Harness.Devices);
        }
    }

    /// <summary>
    /// The device stand-in, started once in this process from its own devices.txt, with discovery
    /// pointed at it as the README's start command does.
    /// </summary>
    public static unsafe class Harness
    {
        public static readonly StandIn Devices;

        static Harness()
        {
            Environment.SetEnvironmentVariable("HDHOMERUN_DISCOVER_ADDRESS", "127.0.0.1");
            Devices = new StandIn(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices.txt"));
            Devices.Start(IPAddress.Loopback, 80);
            Module1.dbg = Module1.hdhomerun_debug_create();
        }

        public static Device Device(uint Id)
        {
            return Devices.Find(Id);
        }

        /// <summary>
        /// The main window, shown as the program shows it, once its first rescan has run.
        /// </summary>
        public static MainForm ShowMainForm()
        {
            MainForm form = new MainForm();
            form.Show();
            Application.DoEvents();
            return form;
        }

        public static object Call(object Target, string Name, params object[] Args)
        {
            MethodInfo method = Target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .First(m => m.Name == Name && m.GetParameters().Length == Args.Length);
            try
            {
                return method.Invoke(Target, Args);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        public static T Field<T>(object Target, string Name)
        {
            for (Type type = Target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(Name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                {
                    return (T)field.GetValue(Target);
                }
            }
            throw new MissingFieldException(Name);
        }

        public static void SetField(object Target, string Name, object Value)
        {
            Target.GetType().GetField(Name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(Target, Value);
        }

        /// <summary>
        /// Selects the tree node with this key (a device or tuner name).
        /// </summary>
        public static void Select(MainForm Form, string Name)
        {
            TreeView tree = Field<TreeView>(Form, "DeviceTreeView");
            tree.SelectedNode = tree.Nodes.Find(Name, true)[0];
            Application.DoEvents();
        }

        /// <summary>
        /// Runs Action, answering each dialog it opens with Answer; gives the dialogs' texts.
        /// </summary>
        public static System.Collections.Generic.List<string> Answering(DialogResult Answer, Action Action)
        {
            System.Collections.Generic.List<string> texts = new System.Collections.Generic.List<string>();
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += (sender, e) =>
            {
                foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    texts.Add(string.Join(" ", dialog.Controls.Cast<Control>().Select(c => c.Text).Concat(new[] { dialog.Text })));
                    dialog.DialogResult = Answer;
                }
            };
            timer.Start();
            try
            {
                Action();
            }
            finally
            {
                timer.Dispose();
            }
            return texts;
        }

        /// <summary>
        /// Waits up to five seconds for Condition.
        /// </summary>
        public static bool WaitFor(Func<bool> Condition)
        {
            for (int i = 0; i < 50 && !Condition(); i++)
            {
                System.Threading.Thread.Sleep(100);
            }
            return Condition();
        }

        public static void Refresh(MainForm Form)
        {
            Call(Form, "UpdateStatus", false);
        }
    }
}
