/*
 * Starts the program: opens the data store at the dataFile setting, which is resolved against the
 * program folder unless it is absolute. It fills the overview form's fields from appSettings and
 * runs the form as the main window. A missing or malformed dataFile, supplierId, isSuperHero or
 * showPrices setting throws before any window appears.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using Fentevo.Application.Repositories;

namespace Lunch
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // Has to run before the first window is created, so it comes ahead of the form's
            // construction.
            Application.SetCompatibleTextRenderingDefault(false);

            NameValueCollection settings = ConfigurationManager.AppSettings;
            DataStore.Open(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, settings["dataFile"]));

            LunchOverviewForm form = new LunchOverviewForm();
            form.supplierid = int.Parse(settings["supplierId"]);
            form.isSuperHero = bool.Parse(settings["isSuperHero"]);
            form.showPrices = bool.Parse(settings["showPrices"]);
            form.language = settings["language"];
            // TranslateKeywords counts the tabs without Settings for a user who is not a super user.
            if (!form.isSuperHero)
                form.tbcMainForm.TabPages.RemoveByKey("Settings");
            form.LoadData();
            Application.Run(form);
        }
    }
}
