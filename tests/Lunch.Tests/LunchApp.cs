/*
 * Starts the lunch form on its own copy of the data file and drives it from tests through
 * reflection. Fields are read by name, and handlers are invoked as their events would invoke them.
 * The constructor sets the environment, culture and data file before it builds, loads and shows
 * the form. Dispose restores the culture and deletes the file. Every handler call runs under
 * CloseMessageBoxes, so a dialog the handler opens is closed and recorded rather than blocking the
 * test.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Fentevo.Application.Repositories;
using Lunch;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lunch.Tests
{
    /// <summary>
    /// The program as Program.Main starts it, on a copy of the shipped data file: the form with its
    /// settings, LoadData, shown. Handlers are called as the form's events call them; message boxes
    /// they open are closed and their captions kept in Messages.
    /// </summary>
    public sealed class LunchApp : IDisposable
    {
        public static readonly string ShippedData = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "LunchData.xml");

        public readonly LunchOverviewForm Form;
        public readonly string DataFile;
        /// <summary>
        /// One "caption: text" entry for each message box closed, in closing order. Tests assert it
        /// is empty or equals the expected warnings.
        /// </summary>
        public readonly List<string> Messages = new List<string>();
        private readonly CultureInfo culture;

        public LunchApp(bool isSuperHero = true, int supplierId = -1, string dataFile = null, string culture = "en-GB")
        {
            // The desktop shell: xdg-open does nothing visible here, and stubs/shell stands in for explorer.exe.
            Environment.SetEnvironmentVariable("BROWSER", "true");
            string stubs = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the output folder until a folder containing stubs/shell is found.
            // GetDirectoryName returns null at the root, which ends the loop with no stub path.
            while (stubs != null && !Directory.Exists(Path.Combine(stubs, "stubs", "shell")))
                stubs = Path.GetDirectoryName(stubs.TrimEnd(Path.DirectorySeparatorChar));
            // The stub folder is prepended only when PATH does not already contain it, so repeated
            // instances in one process do not keep growing PATH.
            if (stubs != null && !Environment.GetEnvironmentVariable("PATH").Contains(Path.Combine(stubs, "stubs", "shell")))
                Environment.SetEnvironmentVariable("PATH", Path.Combine(stubs, "stubs", "shell") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            this.culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            // A GUID in "N" form gives each instance its own temporary copy. A data file passed
            // in, as Restart does, is used as it is and not copied.
            DataFile = dataFile ?? Path.Combine(Path.GetTempPath(), "lunch-test-" + Guid.NewGuid().ToString("N") + ".xml");
            if (dataFile == null)
                File.Copy(ShippedData, DataFile);
            DataStore.Open(DataFile);

            Form = new LunchOverviewForm();
            // These settings must be set before LoadData. StartTests shows supplierId 2 narrowing
            // the supplier list and the menu grid that LoadData fills.
            Form.supplierid = supplierId;
            Form.isSuperHero = isSuperHero;
            Form.showPrices = true;
            Form.language = "en";
            if (!isSuperHero)
                Form.tbcMainForm.TabPages.RemoveByKey("Settings");
            Form.LoadData();
            Form.Show();
            Application.DoEvents();
        }

        /// <summary>Starts the program again on the same data file, as after a restart.</summary>
        public LunchApp Restart()
        {
            Form.Dispose();
            // The current culture is the one this instance set, so the restarted app runs in it
            // too. The new instance saves that culture as its own, so only this instance's Dispose
            // restores the culture from before the test.
            return new LunchApp(Form.isSuperHero, Form.supplierid, DataFile, Thread.CurrentThread.CurrentCulture.Name);
        }

        public T Get<T>(string field)
        {
            // Finds the instance field by exact name, public or not. An unknown name makes
            // GetField return null and the call throw, and a wrong T fails the cast.
            return (T)typeof(LunchOverviewForm).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Form);
        }

        public void Set(string field, object value)
        {
            typeof(LunchOverviewForm).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(Form, value);
        }

        public object Call(string method, params object[] args)
        {
            MethodInfo m = typeof(LunchOverviewForm).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            object result = null;
            CloseMessageBoxes(() => result = m.Invoke(Form, args));
            return result;
        }

        /// <summary>Makes the grid row whose cell column holds text the current, selected row; returns its index.</summary>
        public int SelectRow(string grid, int column, string text)
        {
            DataGridView view = Get<DataGridView>(grid);
            // Cells are compared as Convert.ToString renders them in the current culture, with
            // null read as an empty string. First throws when no row matches.
            DataGridViewRow row = view.Rows.Cast<DataGridViewRow>().First(r => Convert.ToString(r.Cells[column].Value) == text);
            view.CurrentCell = row.Cells[0];
            row.Selected = true;
            return row.Index;
        }

        /// <summary>Calls an event handler of the form, as the control's event does.</summary>
        public void Click(string handler)
        {
            Call(handler, Form, EventArgs.Empty);
        }

        public void CloseMessageBoxes(Action action)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            // A Windows Forms timer ticks on this thread's message loop. A modal message box runs
            // such a loop while the handler waits inside it, so the tick can close the box and let
            // the handler go on.
            timer.Tick += (s, e) =>
            {
                foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f != Form && f.GetType().Name.Contains("MessageBox")).ToList())
                {
                    FieldInfo text = open.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    Messages.Add(open.Text + ": " + (text == null ? "" : text.GetValue(open)));
                    open.Close();
                }
            };
            timer.Start();
            try
            {
                action();
            }
            catch (TargetInvocationException e)
            {
                // Reflection wraps a handler's exception in TargetInvocationException. The inner
                // exception is rethrown so tests see the handler's own error.
                throw e.InnerException;
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
        }

        /// <summary>
        /// File.Delete does not throw for a missing file, so a restarted instance and the one it
        /// came from can both dispose over the shared file.
        /// </summary>
        public void Dispose()
        {
            Form.Dispose();
            Thread.CurrentThread.CurrentCulture = culture;
            File.Delete(DataFile);
        }
    }
}
