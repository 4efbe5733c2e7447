using HtmlAgilityPack;
using Microsoft.Identity.Client;
using Microsoft.SharePoint.Client;
using Microsoft.Win32;
using mshtml;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using MelleRex.Helpers;
using MelleRex.Models.AASP;
using MelleRex.Models.Search;
using MelleRex.Models.Source;
using MelleRex.Models.ZFlow;
using MelleRex.Persistence;
using static MelleRex.Persistence.Logs;
using MelleRex.FenrelorExchangeManagement;
using Action = MelleRex.Models.Source.Action;
using Attachment = MelleRex.Models.ZFlow.Attachment;
using Element = MelleRex.Models.Search.Element;
using File = System.IO.File;

namespace MelleRex.Handlers
{
    /// <summary>
    /// Interação lógica para Browser.xam
    /// </summary>
    public partial class Browser : Window
    {
        /// <summary>
        /// Backs the Instance property; Browser_Closing sets it back to null so that a later access
        /// creates a new window.
        /// </summary>
        private static Browser instance;
        /// <summary>
        /// Created in the constructor and placed in _holder; handlers reach it through its
        /// Dispatcher because the job code runs on the worker thread, not the UI thread.
        /// </summary>
        private WebBrowser browser;
        /// <summary>
        /// Worker thread of the current job; each public job method replaces it before starting it,
        /// and Dispose and navigate call Abort on it.
        /// </summary>
        private Thread main;
        /// <summary>
        /// Navigating, navigate, goBack and clickButton (when Action.Wait is set) set this flag,
        /// and LoadCompleted clears it; Wait blocks the worker until it is false.
        /// </summary>
        private bool wait = false;

        /// <summary>
        /// Site configuration for the current job: named action blocks, top-level action lists,
        /// search element templates, the expected domain, a title and an output folder.
        /// </summary>
        private Origin source;
        /// <summary>
        /// Token values shared by every action of a job: job methods seed it, ReplaceActionsValue
        /// and ReplaceWithDictionary read it, and appendData, appendFromApi and the actions that
        /// store result links write to it. Entries are added with Add, so adding a key that is
        /// already present throws ArgumentException.
        /// </summary>
        private Dictionary<string, string> dictionaryValues;
        /// <summary>
        /// Scraped rows: each inner list holds one Element copied from each Source.SearchElements
        /// template, filled by readResultsFromPage, readJson and the two file readers and consumed
        /// by SaveData.
        /// </summary>
        private List<List<Element>> searchElements;
        /// <summary>
        /// Reset to false by every job method when it shows the window, set to true by
        /// Browser_Closing, and readable through Terminate.
        /// </summary>
        private bool terminate = false;
        /// <summary>
        /// Set by CreateSubActivity, CreateCase, CloseCase and UpdateActivity; navigate reads it
        /// only to write its failure log line, so other jobs log whatever value was left there.
        /// </summary>
        public Activity Activity;

        /// <summary>
        /// Creates the window on first access; building it creates WPF elements, so that first
        /// access has to happen on an STA thread such as the UI thread.
        /// </summary>
        public static Browser Instance
        {
            get
            {
                if (instance == null)
                    instance = new Browser();
                return instance;
            }
        }

        public Thread Main { get => main; }
        public bool Terminate { get => terminate; }
        /// <summary>
        /// Must be assigned before a job starts, because every worker reads Source.BlockElements or
        /// Source.ActionsElements as its first real step.
        /// </summary>
        public Origin Source { get => source; set => source = value; }
        public Dictionary<string, string> DictionaryValues { get => dictionaryValues; set => dictionaryValues = value; }
        public List<List<Element>> SearchElements { get => searchElements; set => searchElements = value; }

        /// <summary>
        /// Builds the browser in code: a new WebBrowser replaces whatever _holder contained, gets
        /// the navigation handlers that drive the wait flag, and has script error dialogs
        /// suppressed before any page loads.
        /// </summary>
        public Browser()
        {
            // This call is required by the designer.
            InitializeComponent();
            // Hooked first so that closing the window at any later point runs the teardown in
            // Browser_Closing.
            Closing += Browser_Closing;
            // Add event handlers.

            WebBrowser tempBrowser = new WebBrowser() { Name = "browser" };
            // Clearing first leaves _holder with this browser as its only child.
            _holder.Children.Clear();
            _holder.Children.Add(tempBrowser);
            browser = tempBrowser;

            // Configurando o browser
            browser.VerticalAlignment = VerticalAlignment.Stretch;
            browser.HorizontalAlignment = HorizontalAlignment.Stretch;

            // Navigating and LoadCompleted together bracket each page load and toggle the wait
            // flag that navigate, goBack and clickButton block on.
            browser.Navigating += Browser_Navigating;
            browser.LoadCompleted += Browser_LoadComplete;
            // Unloaded lets the browser detach its own handlers and dispose itself once it leaves
            // the visual tree.
            browser.Unloaded += Browser_Unloaded;
            // For silent navigation
            HideScriptErrors(browser, true);
            // Both collections start empty for each new window; Browser_Closing is the only place
            // that sets them to null.
            dictionaryValues = new Dictionary<string, string>();
            searchElements = new List<List<Element>>();
        }

        /// <summary>
        /// Undoes the constructor's wiring when the browser is unloaded: it drops its context menu,
        /// data context, resources and source, removes the three handlers added in the constructor
        /// and disposes the control.
        /// </summary>
        private void Browser_Unloaded(object sender, RoutedEventArgs e)
        {
            browser.ContextMenu = null;
            browser.DataContext = null;
            browser.Resources = null;
            browser.Source = null;
            browser.Navigating -= Browser_Navigating;
            browser.LoadCompleted -= Browser_LoadComplete;
            browser.Unloaded -= Browser_Unloaded;
            browser.Dispose();
        }

        /// <summary>
        /// Teardown on window close: sets terminate, calls Dispose to abort the worker and detach
        /// the browser, then drops every reference, clears the static instance and forces garbage
        /// collection.
        /// </summary>
        private void Browser_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            terminate = true;
            // Dispose has to run before main is set to null below, because its first step is
            // main.Abort().
            Dispose();
            main = null;
            source = null;
            dictionaryValues.Clear();
            dictionaryValues = null;
            searchElements.Clear();
            searchElements = null;
            // With instance null, the next Instance access builds a new window with a new browser,
            // dictionary and row list.
            instance = null;
            // Tells the runtime not to call this object's finalizer; the collect,
            // wait-for-finalizers, collect sequence then reclaims objects that only became
            // unreachable once finalizers ran in the first pass.
            GC.SuppressFinalize(this);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        /// <summary>
        /// Aborts the worker, clears bindings on the browser, then follows private WPF fields (the
        /// window's _swh, its _sourceWindow and that object's _keyboardInputSinkChildren) to find
        /// the keyboard input site whose Sink is the browser and unregister it, and finally removes
        /// the browser from _holder. If one of those private fields is absent, GetField returns
        /// null and the following GetValue throws.
        /// </summary>
        public void Dispose()
        {
            // main is null until a job method has run, so this line needs a started job.
            main.Abort();
            BindingOperations.ClearAllBindings(browser);
            Window window = getWindowElement(browser);
            FieldInfo _swhField = typeof(Window).GetField("_swh", BindingFlags.NonPublic | BindingFlags.Instance);
            object _swh = _swhField.GetValue(this);

            object _sourceWindow = _swh.GetType().GetField("_sourceWindow", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_swh);
            object wrapperEnumerable = _sourceWindow.GetType().GetField("_keyboardInputSinkChildren", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_sourceWindow);
            // The pattern test both casts and guards: if the private field holds anything other
            // than a sequence of IKeyboardInputSite, Dispose returns here and the browser stays in
            // _holder.
            if (!(wrapperEnumerable is IEnumerable<IKeyboardInputSite> sinks)) return;
            // Finds the input site registered for the browser; Unregister removes it from the
            // window's keyboard input routing, and ?. skips this when no site was found.
            IKeyboardInputSite trident_sink = sinks.FirstOrDefault(s => s.Sink == browser);
            (trident_sink)?.Unregister();

            _holder.Children.Remove(browser);
        }

        /// <summary>
        /// Walks up the visual parents until it reaches a Window or runs out of parents; it returns
        /// null when the element is not inside a window's tree.
        /// </summary>
        private static Window getWindowElement(DependencyObject element)
        {
            while (element != null && !(element is Window))
            {
                element = VisualTreeHelper.GetParent(element);
            }

            return element as Window;
        }

        /// <summary>
        /// Sets wait at the start of every navigation, including those started by a click or a page
        /// script, so Wait blocks until the matching LoadCompleted; the target URI is also written
        /// to the console.
        /// </summary>
        private void Browser_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            wait = true;
            Console.WriteLine(e.Uri);
        }

        /// <summary>
        /// Clears wait once the document has loaded, which lets Wait return on the worker thread.
        /// </summary>
        private void Browser_LoadComplete(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            wait = false;
        }

        private void Browser_LayoutUpdated(object sender, EventArgs e)
        {
            HTMLDocument document = (HTMLDocument)browser.Document;
            browser.LayoutUpdated -= Browser_LayoutUpdated;
        }

        /// <summary>
        /// Esconde os scripts de erros
        /// </summary>
        /// <param name="wb"></param>
        /// <param name="hide"></param>
        private void HideScriptErrors(WebBrowser wb, bool hide)
        {
            // _axIWebBrowser2 is the WebBrowser's private field for the underlying ActiveX
            // browser; if GetField finds no such field, the method returns and script errors are
            // not suppressed.
            FieldInfo fi = typeof(WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
            if (fi == null) return;

            object wb_obj = fi.GetValue(wb);

            // Not initialized yet
            if (wb_obj == null)
            {
                // The ActiveX object is created later, so the call is retried on Loaded; the
                // handler is never removed, so each later Loaded event sets Silent again.
                wb.Loaded += (o, s) => HideScriptErrors(wb, hide);
                return;
            }

            // Set Silent property
            wb_obj.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, wb_obj, new object[] { hide });
        }
        /// <summary>
        /// Blocks the calling thread and checks the flag once a second, so a finished load is
        /// noticed up to a second late. There is no timeout: if LoadCompleted never fires, the
        /// worker stays here until it is aborted.
        /// </summary>
        private void Wait()
        {
            while (wait)
            {
                Thread.Sleep(1000);
            }
        }


        /// <summary>
        /// Enters a lawsuit by running the CreateLawsuit block. Fields values that parse as dates
        /// are reformatted as dd/MM/yyyy for pt-BR, and fixed keys such as Adverse_name,
        /// Opening_date and Subject follow. After the block, a Lawsuit_link entry stored by one of
        /// its actions means success: the link is saved and sync status 2 recorded; without it,
        /// status 5.
        /// </summary>
        public void CreateLawsuit(Lawsuit lawsuit)
        {
            // Dispatcher.Invoke is synchronous, so the window is shown and terminate is reset
            // before the worker thread exists.
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.Visibility = Visibility.Visible;
                this.ShowInTaskbar = true;
                this.Show();
                terminate = false;
            });

            // One new thread per job; threads are foreground by default, so this one keeps the
            // process alive until it finishes or is aborted.
            main = new Thread(() =>
            {
                bool executeAllActions = true;
                // The source must define a block named CreateLawsuit; its actions run in list
                // order.
                List<Models.Source.Action> actions = Source.BlockElements.Where(be => be.Name == "CreateLawsuit").FirstOrDefault().Actions;
                lawsuit.Fields.ToList().ForEach(f =>
                {
                    // A value that passes DateTime.TryParse, which uses the current culture, is
                    // passed to Shift.formatDate with the dd/MM/yyyy pattern; any other text is
                    // stored unchanged. Field keys must not repeat the fixed keys added below, or
                    // Add throws.
                    dictionaryValues.Add(f.Key, DateTime.TryParse(f.Value, out DateTime date) ? Shift.formatDate(f.Value, "dd/MM/yyyy", "pt-BR") : f.Value);
                });
                // Adverse is optional: when it or its Name is null, Adverse_name is stored as an
                // empty string rather than null.
                dictionaryValues.Add("Adverse_name", lawsuit.Adverse?.Name?.ToString() ?? "");
                dictionaryValues.Add("Accountable", lawsuit.Accountable);
                dictionaryValues.Add("Physical", lawsuit.Physical.ToString());
                dictionaryValues.Add("Folder_number", lawsuit.FolderNumber);
                dictionaryValues.Add("Opening_date", Shift.formatDate(lawsuit.OpeningDate.ToString(), "dd/MM/yyyy", "pt-BR"));
                dictionaryValues.Add("Distribution_date", Shift.formatDate(lawsuit.DistributionDate.ToString(), "dd/MM/yyyy", "pt-BR"));
                dictionaryValues.Add("Client", lawsuit.Client);
                dictionaryValues.Add("Field_of_law", lawsuit.FieldOfLaw);
                dictionaryValues.Add("Subject", lawsuit.Subject);
                // Adverse_juridical_person is present only when the flag is true; when it is
                // false, or Adverse is null, the key is absent rather than holding False.
                if (lawsuit.Adverse?.Juridical_person == true)
                {
                    dictionaryValues.Add("Adverse_juridical_person", lawsuit.Adverse.Juridical_person.ToString());
                }
                foreach (Action action in actions)
                {
                    // Each action runs to completion before the next starts, because Wait blocks
                    // the worker until the action's task ends; task.Result keeps only the outcome
                    // of the last action.
                    Task<bool> task = executeAction(action);
                    task.Wait();
                    executeAllActions = task.Result;
                }

                // The key is set only by an action of the block, so its presence is the success
                // signal for the whole run.
                if (dictionaryValues.ContainsKey("Lawsuit_link"))
                {
                    lawsuit.Link = dictionaryValues["Lawsuit_link"];
                    lawsuit.UpdateUrl();
                    lawsuit.UpdateSycn(2);
                }
                else
                {
                    lawsuit.UpdateSycn(5);
                }
            });
            // Start returns immediately; the job's end can only be observed through the Main
            // thread or the status it records.
            Main.Start();
        }

        /// <summary>
        /// Seeds the dictionary like CreateLawsuit but runs the UpdateLawsuit block and records
        /// sync status 2 in every case, without looking for a stored link.
        /// </summary>
        public void UpdateLawsuit(Lawsuit lawsuit)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.Visibility = Visibility.Visible;
                this.ShowInTaskbar = true;
                this.Show();
                terminate = false;
            });

            main = new Thread(() =>
            {
                bool executeAllActions = true;
                List<Models.Source.Action> actions = Source.BlockElements.Where(be => be.Name == "UpdateLawsuit").FirstOrDefault().Actions;
                lawsuit.Fields.ToList().ForEach(f =>
                {
                    dictionaryValues.Add(f.Key, DateTime.TryParse(f.Value, out DateTime date) ? Shift.formatDate(f.Value, "dd/MM/yyyy", "pt-BR") : f.Value);
                });
                dictionaryValues.Add("Adverse_name", lawsuit.Adverse?.Name?.ToString() ?? "");
                dictionaryValues.Add("Accountable", lawsuit.Accountable);
                dictionaryValues.Add("Physical", lawsuit.Physical.ToString());
                dictionaryValues.Add("Folder_number", lawsuit.FolderNumber);
                // Opening_date and Distribution_date go in as the lawsuit's own strings here,
                // without the dd/MM/yyyy reformatting that CreateLawsuit applies.
                dictionaryValues.Add("Opening_date", lawsuit.OpeningDate);
                dictionaryValues.Add("Distribution_date", lawsuit.DistributionDate);
                dictionaryValues.Add("Client", lawsuit.Client);
                dictionaryValues.Add("Field_of_law", lawsuit.FieldOfLaw);
                dictionaryValues.Add("Subject", lawsuit.Subject);
                if (lawsuit.Adverse?.Juridical_person == true)
                {
                    dictionaryValues.Add("Adverse_juridical_person", lawsuit.Adverse.Juridical_person.ToString());
                }
                foreach (Action action in actions)
                {
                    Task<bool> task = executeAction(action);
                    task.Wait();
                    executeAllActions = task.Result;
                }
                lawsuit.UpdateSycn(2);
            });

            Main.Start();
        }

        /// <summary>
        /// Enters a lawsuit phase through the CreateLawsuitPhase block. After the fields, it loads
        /// orgao.json and, when the Órgão_Judicial value equals some entry's Abreviacao and Nome
        /// joined by ' - ', replaces that value with the entry's Id. A LawsuitPhaseLink entry left
        /// by the actions means success (link saved, status 2); its absence gives status 5.
        /// </summary>
        public void CreateLawsuitPhase(LawsuitPhase lawsuitPhase)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.Visibility = Visibility.Visible;
                this.ShowInTaskbar = true;
                this.Show();
                terminate = false;
            });

            main = new Thread(() =>
            {
                bool executeAllActions = true;
                List<Models.Source.Action> actions = Source.BlockElements.Where(be => be.Name == "CreateLawsuitPhase").FirstOrDefault().Actions;

                lawsuitPhase.Fields.ToList().ForEach(f =>
                {
                    dictionaryValues.Add(f.Key, DateTime.TryParse(f.Value, out DateTime date) ? Shift.formatDate(f.Value, "dd/MM/yyyy", "pt-BR") : f.Value);
                });

                // Environment.CurrentDirectory is the process working directory, not necessarily
                // the executable's folder, so the file is found only when Persistence\orgao.json
                // sits under the working directory.
                string dirAppPath = Environment.CurrentDirectory;
                string json = File.ReadAllText(dirAppPath + @"\Persistence\" + "orgao.json");
                List<Orgao> orgaos = JsonConvert.DeserializeObject<List<Orgao>>(json);

                dictionaryValues.Add("ParentLink", lawsuitPhase.ParentLink);
                dictionaryValues.Add("Number", lawsuitPhase.Number);
                dictionaryValues.Add("Type", lawsuitPhase.Type);
                dictionaryValues.Add("Accountable", lawsuitPhase.Accountable);
                dictionaryValues.Add("OpeningDate", Shift.formatDate(lawsuitPhase.OpeningDate.ToString(), "dd/MM/yyyy", "pt-BR"));
                dictionaryValues.Add("Current", lawsuitPhase.Current.ToString());

                // Requires an Órgão_Judicial key from the phase fields; without it the indexer
                // throws KeyNotFoundException. Example: the value 'ABC - Vara Cível' matches an
                // entry with Abreviacao 'ABC' and Nome 'Vara Cível'; with no match the text stays
                // as it was.
                var orgaoJudical = orgaos.Where(o => o.Abreviacao + " - " + o.Nome == dictionaryValues["Órgão_Judicial"]).FirstOrDefault();
                if (orgaoJudical != null)
                {
                    // Removed before being added again, because Add refuses a key that already
                    // exists.
                    dictionaryValues.Remove("Órgão_Judicial");
                    dictionaryValues.Add("Órgão_Judicial", orgaoJudical.Id.ToString());
                }

                foreach (Action action in actions)
                {
                    Task<bool> task = executeAction(action);
                    task.Wait();
                    executeAllActions = task.Result;
                }

                if (dictionaryValues.ContainsKey("LawsuitPhaseLink"))
                {
                    lawsuitPhase.Link = dictionaryValues["LawsuitPhaseLink"];
                    lawsuitPhase.UpdateUrl();
                    lawsuitPhase.UpdateSycn(2);
                }else
                {
                    lawsuitPhase.UpdateSycn(5);
                }
            });
            Main.Start();
        }

        /// <summary>
        /// Enters a phase progress through the CreateLawsuitPhaseProgress block, seeding the same
        /// keys as the phase job. A LawsuitPhaseProgressLink entry left by the actions means
        /// success (status 2, link saved); otherwise status 5.
        /// </summary>
        public void CreateLawsuitPhaseProgress(LawsuitPhaseProgress lawsuitPhaseProgress)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.Visibility = Visibility.Visible;
                this.ShowInTaskbar = true;
                this.Show();
                terminate = false;
            });

            main = new Thread(() =>
            {
                // A progress with fewer than five fields is marked with status 5 and skipped
                // before anything is added to the dictionary or any action runs.
                if (lawsuitPhaseProgress.Fields.Count() < 5)
                {
                    lawsuitPhaseProgress.UpdateSycn(5);
                    return;
                }

                bool executeAllActions = true;
                List<Models.Source.Action> actions = Source.BlockElements.Where(be => be.Name == "CreateLawsuitPhaseProgress").FirstOrDefault().Actions;
                lawsuitPhaseProgress.Fields.ToList().ForEach(f =>
                {
                    dictionaryValues.Add(f.Key, DateTime.TryParse(f.Value, out DateTime date) ? Shift.formatDate(f.Value, "dd/MM/yyyy", "pt-BR") : f.Value);
                });

                string dirAppPath = Environment.CurrentDirectory;
                string json = File.ReadAllText(dirAppPath + @"\Persistence\" + "orgao.json");
                List<Orgao> orgaos = JsonConvert.DeserializeObject<List<Orgao>>(json);
              
                dictionaryValues.Add("ParentLink", lawsuitPhaseProgress.ParentLink);
                dictionaryValues.Add("Number", lawsuitPhaseProgress.Number);
                dictionaryValues.Add("Type", lawsuitPhaseProgress.Type);
                dictionaryValues.Add("Accountable", lawsuitPhaseProgress.Accountable);
                // The progress's Date is stored under OpeningDate, the same key CreateLawsuitPhase
                // uses.
                dictionaryValues.Add("OpeningDate", Shift.formatDate(lawsuitPhaseProgress.Date.ToString(), "dd/MM/yyyy", "pt-BR"));
                dictionaryValues.Add("Current", lawsuitPhaseProgress.Current.ToString());

                foreach (Action action in actions)
                {
                    Task<bool> task = executeAction(action);
                    task.Wait();
                    executeAllActions = task.Result;
                }

                if (dictionaryValues.ContainsKey("LawsuitPhaseProgressLink"))
                {
                    lawsuitPhaseProgress.Link = dictionaryValues["LawsuitPhaseProgressLink"];
                    lawsuitPhaseProgress.UpdateUrl();
                    lawsuitPhaseProgress.UpdateSycn(2);
                }
                else
                {
                    lawsuitPhaseProgress.UpdateSycn(5);
                }
            });
            Main.Start();
        }

        /// <summary>
        /// Upper-cases the input and maps REMOTA to 1, POSSÍVEL to 2 and PROVÁVEL to 3; any other
        /// text, including a value that is already a digit, gives an empty string. Null input
        /// throws on ToUpper.
        /// </summary>
        private string translateAnaliseDeRisco(string value)
        {
            string translateValue = string.Empty;
            switch (value.ToUpper())
            {
                case "REMOTA":
                    translateValue = "1";
                    break;
                case "POSSÍVEL":
                    translateValue = "2";
                    break;
                case "PROVÁVEL":
                    translateValue = "3";
                    break;
            }
            return translateValue;
        }

        /// <summary>
        /// Strips CRLF, formats keys that contain "valor" as pt-BR currency without the symbol, and
        /// maps the risk rating to 1–3. The risk mapping reads the untrimmed original value; the key
        /// is compared with its spaces as underscores, as the dictionary stores it.
        /// </summary>
        private string valueHelper(KeyValuePair<string, string> pair)
        {
            // Only the exact pair \r\n is removed; a lone \n or \r stays in the value.
            string preview = Regex.Replace(pair.Value.Trim(), "\r\n", "");
            // Example: the key 'Valor da causa' contains 'valor' after lower-casing, so its value
            // is sent through currencyHelper.
            if (pair.Key.ToLower().Contains("valor"))
            {
                preview = currencyHelper(preview);
            }
            // Lower-casing and turning spaces into underscores makes 'Análise de Risco' and
            // 'Análise_de_Risco' both match.
            if (pair.Key.ToLower().Replace(' ', '_') == "análise_de_risco")
            {
                preview = translateAnaliseDeRisco(pair.Value);
            }
            return preview;
        }

        /// <summary>
        /// Reformats a number as pt-BR currency without the symbol; empty text, or text that does
        /// not parse as a decimal in the current culture, is returned unchanged.
        /// </summary>
        private string currencyHelper(string value)
        {
            decimal valueNumber;
            if (String.IsNullOrEmpty(value) || !decimal.TryParse(value, out valueNumber))
            {
                return value;
            }
            var culture = System.Globalization.CultureInfo.CreateSpecificCulture("pt-BR");
            // Both parses use the current culture while the output uses pt-BR. Example with a
            // pt-BR current culture: '1.500,5' passes TryParse, loses its dots to become '1500,5',
            // parses to 1500.5, formats as 'R$ 1.500,50' and is returned as '1.500,50'.
            value = value.Replace(".", "");
            value = decimal.Parse(value).ToString("C", culture);
            value = value.Replace("R$ ", "");
            return value;
        }

        /// <summary>
        /// Runs a caller-supplied action block against values read from a JSON file. Keys have
        /// spaces turned into underscores and values go through valueHelper, then the Data entry is
        /// overwritten with a fixed value. No status is recorded when the block ends.
        /// </summary>
        public void CreateWithLocal(string file, BlockElement mainActionBlock)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.Visibility = Visibility.Visible;
                this.ShowInTaskbar = true;
                this.Show();
                terminate = false;
            });

            main = new Thread(() =>
            {
                bool executeAllActions = true;
                // The file is read as one JSON object whose values are deserialized as strings.
                string json = File.ReadAllText(@file);
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                Dictionary<string, string> dataInformation = serializer.Deserialize<Dictionary<string, string>>(json);
                foreach (KeyValuePair<string, string> pair in dataInformation)
                {
                    // Two file keys that differ only by space versus underscore map to the same
                    // dictionary key, and the second Add throws.
                    dictionaryValues.Add(pair.Key.Replace(' ', '_'), valueHelper(pair));
                }
                // Remove just returns false when there is no Data entry, so the Add that follows
                // always finds the key free.
                dictionaryValues.Remove("Data");
                dictionaryValues.Add("Data", "22/12/2021");
                foreach (var action in mainActionBlock.Actions)
                {
                    Task<bool> task = executeAction(action);
                    task.Wait();
                    executeAllActions = task.Result;
                }
            });

            Main.Start();
        }

        /// <summary>
        /// Like CreateWithLocal, but it runs the source's CreateLawsuitPhaseProgressLocal block and
        /// stores file values as they are, without valueHelper and without overwriting Data.
        /// </summary>
        public void CreateLawsuitPhaseProgressLocal(string file)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.Visibility = Visibility.Visible;
                this.ShowInTaskbar = true;
                this.Show();
                terminate = false;
            });

            main = new Thread(() =>
            {
                bool executeAllActions = true;
                List<Models.Source.Action> actions = Source.BlockElements.Where(be => be.Name == "CreateLawsuitPhaseProgressLocal").FirstOrDefault().Actions;
                string json = File.ReadAllText(@file);
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                Dictionary<string, string> dataInformation = serializer.Deserialize<Dictionary<string, string>>(json);
                foreach (KeyValuePair<string, string> pair in dataInformation)
                {
                    dictionaryValues.Add(pair.Key.Replace(' ', '_'), pair.Value);
                }

                foreach (Action action in actions)
                {
                    Task<bool> task = executeAction(action);
                    task.Wait();
                    executeAllActions = task.Result;
                }
            });
            Main.Start();
        }

        /// <summary>
        /// Same flow as CreateWithLocal without the Data override: file values go through
        /// valueHelper, the given block runs, and no status is recorded.
        /// </summary>
        public void CreateLawsuitDeposit(string file, BlockElement mainActionBlock)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.Visibility = Visibility.Visible;
                this.ShowInTaskbar = true;
                this.Show();
                terminate = false;
            });

            main = new Thread(() =>
            {
                bool executeAllActions = true;
                string json = File.ReadAllText(@file);
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                Dictionary<string, string> dataInformation = serializer.Deserialize<Dictionary<string, string>>(json);
                foreach (KeyValuePair<string, string> pair in dataInformation)
                {
                    dictionaryValues.Add(pair.Key.Replace(' ', '_'), valueHelper(pair));
                }
                foreach (var action in mainActionBlock.Actions)
                {
                    Task<bool> task = executeAction(action);
                    task.Wait();
                    executeAllActions = task.Result;
                }
            });
            Main.Start();
        }

        /// <summary>
        /// Enters a demand through the CreateLawsuitDemand block. Two field keys are converted
        /// before storage: Análise_de_Risco text becomes 1, 2 or 3, and Causa_de_Pedir HTML is
        /// reduced to its text. A LawsuitDemandLink entry left by the actions means success (status
        /// 2, link saved); otherwise status 5.
        /// </summary>
        public void CreateLawsuitDemand(LawsuitDemand lawsuitDemand)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.Visibility = Visibility.Visible;
                this.ShowInTaskbar = true;
                this.Show();
                terminate = false;
            });

            main = new Thread(() =>
            {
                bool executeAllActions = true;
                List<Models.Source.Action> actions = Source.BlockElements.Where(be => be.Name == "CreateLawsuitDemand").FirstOrDefault().Actions;
                lawsuitDemand.Fields.ToList().ForEach(f =>
                {
                    var value = f.Value;
                    if(f.Key == "Análise_de_Risco")
                    {
                        // Unlike translateAnaliseDeRisco, this switch matches case-sensitively and
                        // leaves unrecognised text unchanged instead of emptying it.
                        switch (f.Value)
                        {
                            case "Remota":
                                value = "1";
                                break;
                            case "Possível":
                                value = "2";
                                break;
                            case "Provável":
                                value = "3";
                                break;
                        }
                    }
                    if(f.Key == "Causa_de_Pedir")
                    {
                        var doc = new HtmlDocument();
                        doc.LoadHtml(f.Value);
                        value = doc.DocumentNode.InnerText;                        
                    }          
                    // The date test reads the raw f.Value, so a raw value that parses as a date is
                    // stored date-formatted; otherwise the converted value is stored.
                    dictionaryValues.Add(f.Key, DateTime.TryParse(f.Value, out DateTime date) ? Shift.formatDate(f.Value, "dd/MM/yyyy", "pt-BR") : value);
                });
                dictionaryValues.Add("ParentLink", lawsuitDemand.ParentLink);
                dictionaryValues.Add("Accountable", lawsuitDemand.Accountable);
                dictionaryValues.Add("OpeningDate", Shift.formatDate(lawsuitDemand.OpeningDate.ToString(), "dd/MM/yyyy", "pt-BR"));

                foreach (Action action in actions)
                {
                    Task<bool> task = executeAction(action);
                    task.Wait();
                    executeAllActions = task.Result;
                }

                if (dictionaryValues.ContainsKey("LawsuitDemandLink"))
                {
                    lawsuitDemand.Link = dictionaryValues["LawsuitDemandLink"];
                    lawsuitDemand.UpdateUrl();
                    lawsuitDemand.UpdateSycn(2);
                }
                else
                {
                    lawsuitDemand.UpdateSycn(5);
                }
            });
            Main.Start();
        }

        /// <summary>
        /// Runs every top-level action list of the source in order, then hands the rows collected
        /// in searchElements to SaveData; action results are not checked, so SaveData runs even
        /// when actions fail.
        /// </summary>
        public void ExecuteAndSave(string path)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.Visibility = Visibility.Visible;
                this.ShowInTaskbar = true;
                this.Show();
                terminate = false;
            });
            main = new Thread(() =>
            {
                foreach (ActionsElement actionsElement in Source.ActionsElements)
                {
                    foreach (Action action in actionsElement.Actions)
                    {
                        executeAction(action).Wait();
                    }
                }

                SaveData(path);
            });

            main.Start();
        }

        /// <summary>
        /// For each scraped row not yet in the search log, writes an .ocr file under path and
        /// appends a log entry. A row's log key is its SearchLog element values joined with spaces;
        /// the page text is its Meta element values joined with newlines. A log entry has four
        /// parts separated by ||: the time in pt-BR general format, the source title, the file path
        /// and the log key. SearchLog.Save runs after each new row, so rows saved before a later
        /// failure stay logged.
        /// </summary>
        private void SaveData(string path)
        {
            int indexSearchElement = 1;
            searchElements.ForEach(data =>
            {
                indexSearchElement++;
                string log = string.Join(" ", data
                    .Where(d => d.GoTo == "SearchLog")
                    .Select(e => e.Value).ToArray());

                // A row is skipped when hasLog finds its key as any ||-separated part of an
                // existing log entry, compared with and without its line breaks.
                if (hasLog(log) == false)
                {
                    var now = DateTime.Now;
                    // Example: with OutputFolder 'Out', the name is 'Publicação-Out-' followed by
                    // the current time in yyyyMMdd-HHmmssffff form, down to ten-thousandths of a
                    // second.
                    string name = string.Format("Publicação-{0}-{1}", source.OutputFolder, now.ToString("yyyyMMdd-HHmmssffff"));
                    BrireRex.Binder.OCR.Document ocr = new BrireRex.Binder.OCR.Document();
                    ocr.Pages.Add(new BrireRex.Binder.OCR.Page(string.Join(Environment.NewLine, data
                          .Where(d => d.GoTo == "Meta")
                          .Select(e => e.Value).ToArray())));
                    // CreateDirectory does nothing when the folder already exists.
                    Directory.CreateDirectory(path);
                    string ocr_file = Helpers.Naming.GetFileFullPath(path, name, ext: ".ocr");
                    try { ocr.Save(ocr_file); }
                    // A row whose file could not be written is not logged, so a later run captures it again.
                    catch (Exception) { return; }
                    var cultureinfo = new System.Globalization.CultureInfo("pt-BR");
                    SearchLog.SearchResults.Add(now.ToString("G", cultureinfo) + "||" + source.Title + "||" + ocr_file + "||" + log);
                    SearchLog.Save();
                }
            });
        }

        /// <summary>
        /// Runs every top-level action list of the source for one input file, then builds and files
        /// an activity from the values the actions left in the dictionary.
        /// </summary>
        public void ExecuteAndMove(Models.Items.File file, string outputPath)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.Visibility = Visibility.Visible;
                this.ShowInTaskbar = true;
                this.Show();
                terminate = false;
            });

            main = new Thread(() =>
            {
                bool executeAllActions = true;

                foreach (ActionsElement actionsElement in Source.ActionsElements)
                {
                    foreach (Action action in actionsElement.Actions)
                    {
                        Task<bool> task = executeAction(action);
                        task.Wait();
                        executeAllActions = task.Result;
                    }
                }

                // Builds a "Verificar" activity from scraped values. Missing required keys throw
                // before the record is saved. Only once createActivity succeeds is the file marked
                // INTEGRATED and moved to outputPath; if it fails, the file is marked ERROR and its
                // .ztd keeps INTEGRATION, so the activity is filed again on the next start.
                Activity activity = new Activity();
                activity.Date = dictionaryValues["ActivityDate"];
                activity.DateFinal = dictionaryValues["ActivityDate"];
                activity.TypeId = 152; //Id Verificar
                activity.Subject = "Verificar";
                activity.Client = dictionaryValues["Cliente"];
                activity.Sponsor = dictionaryValues["userName"];
                activity.Fields.Add("1", activity.Sponsor);
                activity.Fields.Add("2", activity.Client);
                activity.Fields.Add("3", dictionaryValues["Número da pasta"]);
                activity.Fields.Add("4", dictionaryValues["URL da atividade"]);
                // ProcessUrl, SharpointUrl and Parecer are optional: FirstOrDefault on a
                // dictionary yields a default pair whose Key is null, so a missing key gives an
                // empty field.
                activity.Fields.Add("5", dictionaryValues.Where(x => x.Key == "ProcessUrl").FirstOrDefault().Key != null ? dictionaryValues["ProcessUrl"] : "");
                activity.Fields.Add("6", dictionaryValues.Where(x => x.Key == "SharpointUrl").FirstOrDefault().Key != null ? dictionaryValues["SharpointUrl"] : "");
                // The publication date is sent as yyyy-MM-dd HH:mm:ss, while most other values in
                // this class use dd/MM/yyyy.
                activity.Fields.Add("7", Shift.formatDate(dictionaryValues["Data da publicação"], "yyyy-MM-dd HH:mm:ss", "pt-BR"));
                activity.Fields.Add("9", dictionaryValues["SearchElements.Fields.Conteudo"]);
                activity.Fields.Add("10", dictionaryValues.Where(x => x.Key == "Parecer").FirstOrDefault().Key != null ? dictionaryValues["Parecer"] : "");
                try
                {
                    activity.createActivity();

                    file.METAObject.Status = "INTEGRATED";
                    file.METAObject.Save(file.META);
                    file.Status = "INTEGRATED";
                    file.Move(outputPath);
                }
                catch (Exception)
                {
                    file.Status = "ERROR";
                }
            });
            Main.Start();
        }

        /// <summary>
        /// Runs every top-level action list of the source and stops; nothing is saved or recorded,
        /// so the only effects are the ones the actions have on the page and the dictionary.
        /// </summary>
        public void ExecuteDemo()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.Visibility = Visibility.Visible;
                this.ShowInTaskbar = true;
                this.Show();
                terminate = false;
            });

            main = new Thread(() =>
            {
                bool executeAllActions = true;

                foreach (ActionsElement actionsElement in Source.ActionsElements)
                {
                    foreach (Action action in actionsElement.Actions)
                    {
                        Task<bool> task = executeAction(action);
                        task.Wait();
                        executeAllActions = task.Result;
                    }
                }
            });

            Main.Start();
        }

        /// <summary>
        /// Copies one activity to the target site in stages, each driven by an action list from
        /// Source: all top-level lists first, then CreateParecer when the activity has a Parecer
        /// and TypeId 1, then CreateComment once per comment, then CreateDeadline once per
        /// deadline, then DoneActivity, and finally activity.DoneActivity. Per-item keys are added
        /// before their block runs and removed afterwards, so the next item's Add does not collide.
        /// </summary>
        public void SyncActivity(Activity activity)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.Visibility = Visibility.Visible;
                this.ShowInTaskbar = true;
                this.Show();
                terminate = false;
            });
            main = new Thread(() =>
            {
                bool execute = true;
                DictionaryValues.Add("ActivityUrl", activity.DataJuri);
                DictionaryValues.Add("Responsável", activity.Sponsor);
                DictionaryValues.Add("EmailResponsável", activity.SponsorEmail);
                DictionaryValues.Add("Cliente", activity.Client);
                DictionaryValues.Add("NumeroPasta", activity.ProcessNumber);
                // Data and DataFatal are formatted as dd/MM/yyyy through Shift.formatDate like the
                // other date keys.
                DictionaryValues.Add("Data", Shift.formatDate(activity.Date, "dd/MM/yyyy", "pt-BR"));
                DictionaryValues.Add("DataFatal", Shift.formatDate(activity.DateFinal, "dd/MM/yyyy", "pt-BR"));

                List<Action> createCommentActions;
                List<Action> createParecerActions;

                foreach (ActionsElement actionsElement in Source.ActionsElements)
                {
                    foreach (Action action in actionsElement.Actions)
                    {
                        Task<bool> task = executeAction(action);
                        task.Wait();
                        execute = task.Result;
                    }
                }

                if (activity.Parecer != null)
                {
                    if(activity.TypeId == 1)
                    {
                        DictionaryValues.Add("ActivityParecer", activity.Parecer);
                        // The null check below tests the block's Actions list, so a block named
                        // CreateParecer must exist.
                        createParecerActions = Source.BlockElements.Where(be => be.Name == "CreateParecer").FirstOrDefault().Actions;
                        if(createParecerActions != null)
                        {
                            foreach (Action action in createParecerActions)
                            {
                                Task<bool> task = executeAction(action);
                                task.Wait();
                                execute = task.Result;
                            }
                        }                        
                    }
                }

                createCommentActions = Source.BlockElements.Where(be => be.Name == "CreateComment").FirstOrDefault().Actions;
                if (createCommentActions != null)
                {
                    // Comments are sorted by CreatedAt, so they are entered oldest first.
                    activity.Comments.OrderBy(c => c.CreatedAt).ToList()
                    .ForEach(comment =>
                    {
                        // Each comment's three keys exist only while its actions run; they are
                        // removed right after.
                        DictionaryValues.Add("CommentResponser", comment.CreatedByName);
                        DictionaryValues.Add("CommentSubject", comment.Subject);
                        DictionaryValues.Add("CommentValue", comment.Value);

                        foreach (Action action in createCommentActions)
                        {
                            Task<bool> task = executeAction(action);
                            task.Wait();
                            execute = task.Result;
                        }

                        DictionaryValues.Remove("CommentResponser");
                        DictionaryValues.Remove("CommentSubject");
                        DictionaryValues.Remove("CommentValue");
                    });
                }
                // Looked up once for all deadlines; when the block has no action list, every
                // deadline is skipped.
                List<Action> createDeadlineActions = Source.BlockElements.Where(be => be.Name == "CreateDeadline").FirstOrDefault().Actions;
                activity.Deadlines.ForEach(deadline =>
                {
                    if (createDeadlineActions != null)
                    {
                        DictionaryValues.Add("DeadlineResponser", deadline.SponserName);
                        DictionaryValues.Add("DeadlineResponserEmail", deadline.SponserEmail);
                        DictionaryValues.Add("DeadlineSubject", deadline.Subject);
                        DictionaryValues.Add("DeadlineDate", Shift.formatDate(deadline.Pre, "dd/MM/yyyy", "pt-BR"));
                        DictionaryValues.Add("DeadlineFinal", Shift.formatDate(deadline.Value, "dd/MM/yyyy", "pt-BR"));
                        // SearchElements.Fields.Tipo is set to Publicação only while the deadline
                        // actions run.
                        DictionaryValues.Add("SearchElements.Fields.Tipo", "Publicação");


                        foreach (Action action in createDeadlineActions)
                        {
                            Task<bool> task = executeAction(action);
                            task.Wait();
                            execute = task.Result;
                        }
                        // After the site actions, a type-4 child activity is created from what
                        // they left: DeadlineDate and DeadlineFinal as formatted above, Cliente
                        // from the start of the job, and URL da atividade, which an action must
                        // have stored or the indexer throws.
                        Activity deadlineActivity = new Activity();
                        deadlineActivity.EntityId = activity.EntityId;
                        deadlineActivity.ParentId = activity.Id;
                        deadlineActivity.Date = dictionaryValues["DeadlineDate"];
                        deadlineActivity.DateFinal = dictionaryValues["DeadlineFinal"];
                        deadlineActivity.TypeId = 4;
                        deadlineActivity.Subject = dictionaryValues["DeadlineSubject"];
                        deadlineActivity.Client = dictionaryValues["Cliente"];
                        deadlineActivity.Sponsor = dictionaryValues["DeadlineResponser"];
                        deadlineActivity.Fields.Add("1", deadlineActivity.Client);
                        deadlineActivity.Fields.Add("2", deadlineActivity.Sponsor);
                        // Optional values fall back to empty strings, so fields 3, 5 and 6 are
                        // never null.
                        deadlineActivity.Fields.Add("3", !String.IsNullOrEmpty(activity.ProcessNumber) ? activity.ProcessNumber : "");
                        deadlineActivity.Fields.Add("4", dictionaryValues["URL da atividade"]);
                        deadlineActivity.Fields.Add("5", activity.ProcessURL != null ? activity.ProcessURL : "");
                        deadlineActivity.Fields.Add("6", activity.Sharepoint != null ? activity.Sharepoint : "");
                        deadlineActivity.createActivity();

                        DictionaryValues.Remove("DeadlineResponser");
                        DictionaryValues.Remove("DeadlineResponserEmail");
                        DictionaryValues.Remove("DeadlineSubject");
                        DictionaryValues.Remove("DeadlineDate");
                        DictionaryValues.Remove("DeadlineFinal");
                        DictionaryValues.Remove("SearchElements.Fields.Tipo");
                        // Each deadline also removes keys its actions may have added (Número da
                        // pasta, URL da atividade and the keys 1 to 6), so the next deadline's
                        // actions can add them again; Remove on a missing key just returns false.
                        DictionaryValues.Remove("Número da pasta");
                        DictionaryValues.Remove("URL da atividade");
                        DictionaryValues.Remove("1");
                        DictionaryValues.Remove("2");
                        DictionaryValues.Remove("3");
                        DictionaryValues.Remove("4");
                        DictionaryValues.Remove("5");
                        DictionaryValues.Remove("6");
                    }
                });
                // A block named DoneActivity must exist; its actions run before
                // activity.DoneActivity records the result.
                List<Action> actions = Source.BlockElements.Where(be => be.Name == "DoneActivity").FirstOrDefault().Actions;
                if(actions != null)
                {
                    foreach (Action action in actions)
                    {
                        Task<bool> task = executeAction(action);
                        task.Wait();
                        execute = task.Result;
                    }
                }
                
                activity.DoneActivity();
            });
            Main.Start();
        }
        /// <summary>
        /// Uploads an activity's attachments and its e-mail text to a SharePoint folder
        /// Consultas/&lt;client&gt;/&lt;process number&gt;, with attachments in a received or sent
        /// subfolder. The first attachment upload that returns null records sync status 3 and ends
        /// the job; otherwise the e-mail body text is uploaded as &lt;subject&gt;.txt, the folder
        /// link is stored in the activity, and status 2 is recorded. Unlike UploadAttachments, no
        /// try block surrounds this work.
        /// </summary>
        public void OldUploadAttachments(Activity activity)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.Visibility = Visibility.Visible;
                this.ShowInTaskbar = true;
                this.Show();
                terminate = false;
            });
            main = new Thread(() =>
            {
                // Example: ClientCode '12' and Client 'Alfa' give '12 Alfa'; a null ClientCode
                // uses the client name alone, while an empty code still adds a leading space.
                string client = activity.ClientCode != null ? $"{activity.ClientCode} {activity.Client}" : activity.Client;
                string folder = $"Consultas/{client}/{activity.ProcessNumber}";
                // An Action of 'Sharepoint' selects Anexos Recebidos; any other value selects
                // Anexos Enviados.
                string subFolder = activity.Action == "Sharepoint" ? "Anexos Recebidos" : "Anexos Enviados";
                // With no attachments, the target is the base folder itself and no subfolder is
                // used.
                string folderPath = activity.Attachments.Count() == 0 ? folder : $"{folder}/{subFolder}";

                FenrelorSharePointManager sharepointManager = new FenrelorSharePointManager(GalvaVioSharePoint.UserName, GalvaVioSharePoint.Password);
                sharepointManager.ConnectToSharePointOnline(GalvaVioSharePoint.ConsultaUrl);
                List documents = sharepointManager.GetCollection("Documentos");

                // The path is passed without leading or trailing slashes.
                Folder sharepointFolder = sharepointManager.GetFolder(documents, folderPath.Trim('/'));

                // The folder is built when the one returned is not named exactly after the last
                // path segment; for example, for .../Anexos Enviados the returned folder must be
                // named Anexos Enviados.
                if (sharepointFolder.Name != folderPath.Split('/').Last() || !sharepointFolder.Name.StartsWith(folderPath.Split('/').Last()))
                {
                    sharepointFolder = sharepointManager.BuildFolder(documents, folderPath);
                }

                Microsoft.SharePoint.Client.File spFile = null;

                foreach (var file in activity.Attachments)
                {
                    spFile = sharepointManager.UploadFile(sharepointFolder, file.Name, file.Content);
                    if (spFile == null)
                    {
                        activity.UpdateActivitySycn(3);
                        return;
                    }
                    // The link is the site URL followed by the file's server-relative URL, and
                    // UpdateLinkOnZion sends it back for each file.
                    file.Link = new Uri(GalvaVioSharePoint.SiteUrl + spFile.ServerRelativeUrl);
                    file.UpdateLinkOnZion();
                }

                // The e-mail text goes to the base folder, so the code steps back to it when the
                // current folder is a subfolder.
                if (sharepointFolder.Name != folder.Split('/').Last() || !sharepointFolder.Name.StartsWith(folder.Split('/').Last()))
                {
                    //Parent Folder
                    sharepointFolder = sharepointManager.GetFolder(documents, folder);
                }

                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(activity.EmailContent);
                // EmailContent must contain a body element, because SelectSingleNode returns null
                // without one; only the body's text is kept, converted to UTF-8 bytes and passed
                // to UploadFile as a base64 string.
                string emailText = doc.DocumentNode.SelectSingleNode("//body").InnerText;
                byte[] content = Encoding.UTF8.GetBytes(emailText);

                spFile = sharepointManager.UploadFile(sharepointFolder, activity.EmailSubject+".txt", Convert.ToBase64String(content));

                // The stored link points at the folder, not at any file: the site URL, a slash and
                // the folder's server-relative URL.
                activity.Sharepoint = new Uri(GalvaVioSharePoint.SiteUrl + "/" + sharepointFolder.ServerRelativeUrl).AbsoluteUri;
                activity.UpdateActivityFieldValue("Link do Sharepoint", activity.Sharepoint);
                activity.UpdateActivitySycn(2);
            });
            Main.Start();
        }

        /// <summary>
        /// Archives an activity's attachments and e-mail in SharePoint. When the activity has reply
        /// content, the attachments go to Anexos Enviados and the reply is archived; otherwise they
        /// go to Anexos Recebidos and the original e-mail is archived. The e-mail HTML is written
        /// as an .eml through a pickup directory, uploaded as &lt;subject&gt;.eml and deleted
        /// locally. A null upload result records status 3, any exception records 12, and success
        /// records 2.
        /// </summary>
        public void UploadAttachments(Activity activity)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.Visibility = Visibility.Visible;
                this.ShowInTaskbar = true;
                this.Show();
                terminate = false;
            });
            main = new Thread(() =>
            {
                try
                {
                    // Here an empty ClientCode is treated like null, so an empty code adds no
                    // leading space to the client segment.
                    string client = activity.ClientCode != null && activity.ClientCode != string.Empty ? $"{activity.ClientCode} {activity.Client}" : activity.Client;
                    string folder = $"Consultas/{client}/{activity.ProcessNumber}";
                    string subFolder = null;
                    string htmlContent = null;
                    string subject = null;
                    if (String.IsNullOrEmpty(activity.EmailReplyContent))
                    {
                        subFolder = "Anexos Recebidos";
                        htmlContent = activity.EmailContent;
                        subject = activity.EmailSubject;
                    }
                    else
                    {
                        subFolder = "Anexos Enviados";
                        htmlContent = activity.EmailReplyContent;
                        subject = activity.EmailSubject;
                    }

                    // With no attachments the base folder is used directly, as in
                    // OldUploadAttachments.
                    string folderPath = activity.Attachments.Count() == 0 ? folder : $"{folder}/{subFolder}";
                    FenrelorSharePointManager sharepointManager = new FenrelorSharePointManager(GalvaVioSharePoint.UserName, GalvaVioSharePoint.Password);
                    sharepointManager.ConnectToSharePointOnline(GalvaVioSharePoint.ConsultaUrl);
                    List documents = sharepointManager.GetCollection("Documentos");

                    Folder sharepointFolder = sharepointManager.GetFolder(documents, folderPath.Trim('/'));

                    if (sharepointFolder.Name != folderPath.Split('/').Last() || !sharepointFolder.Name.StartsWith(folderPath.Split('/').Last()))
                    {
                        sharepointFolder = sharepointManager.BuildFolder(documents, folderPath);
                    }

                    Microsoft.SharePoint.Client.File spFile = null;

                    foreach (var file in activity.Attachments)
                    {
                        spFile = sharepointManager.UploadFile(sharepointFolder, file.Name, file.Content);
                        if (spFile == null)
                        {
                            activity.UpdateActivitySycn(3);
                            return;
                        }
                        file.Link = new Uri(GalvaVioSharePoint.SiteUrl + spFile.ServerRelativeUrl);
                        file.UpdateLinkOnZion();
                    }

                    if (sharepointFolder.Name != folder.Split('/').Last() || !sharepointFolder.Name.StartsWith(folder.Split('/').Last()))
                    {
                        //Parent Folder
                        sharepointFolder = sharepointManager.GetFolder(documents, folder);
                    }

                    activity.Sharepoint = new Uri(GalvaVioSharePoint.SiteUrl + "/" + sharepointFolder.ServerRelativeUrl).AbsoluteUri;
                    activity.UpdateActivityFieldValue("Link do Sharepoint", activity.Sharepoint);

                    // The folder link has already been saved above, so it is recorded even when
                    // there is no e-mail HTML to archive.
                    if (String.IsNullOrEmpty(htmlContent))
                    {
                        activity.UpdateActivitySycn(2);
                        return;
                        
                    }
                    HtmlDocument doc = new HtmlDocument();
                    doc.LoadHtml(htmlContent);
                    // InnerHtml keeps the markup, because the message below is sent with an HTML
                    // body.
                    string emailText = doc.DocumentNode.InnerHtml;

                    string from = "consultas@lawoffice.example";
                    string dest = activity.EmailTo ?? "consultas@lawoffice.example";
                    // With SpecifiedPickupDirectory, SmtpClient.Send writes the message as an .eml
                    // file into this folder instead of contacting a mail server.
                    string eml_temp_path = "C:\\Temp\\Email";
                    Directory.CreateDirectory(eml_temp_path);

                    using (SmtpClient smtpClient = new SmtpClient())
                    {
                        // When EmailTo is null, the recipient falls back to the same address as
                        // the sender.
                        MailMessage mail = new MailMessage(from, dest, subject, emailText);
                        mail.IsBodyHtml = true;
                        mail.BodyEncoding = Encoding.UTF8;
                        smtpClient.UseDefaultCredentials = true;
                        smtpClient.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                        smtpClient.PickupDirectoryLocation = eml_temp_path;
                        try
                        {
                            smtpClient.Send(mail);
                        }
                        catch (System.Exception)
                        {
                            // Rethrown to the outer catch, which records status 12.
                            throw;
                        }
                    }

                    //Pegar último
                    System.IO.FileInfo file_email_generated = new DirectoryInfo(eml_temp_path).GetFiles().OrderByDescending(f => f.LastWriteTime).First();
                    // The third argument here is the local path of the .eml file, whereas the
                    // attachment uploads pass each file's Content.
                    spFile = sharepointManager.UploadFile(sharepointFolder, $"{subject}.eml", file_email_generated.FullName);
                    if (spFile == null)
                    {
                        activity.UpdateActivitySycn(3);
                        return;
                    }
                    // The .eml is deleted only after a successful upload; when UploadFile returns
                    // null, the file stays in the folder.
                    File.Delete(file_email_generated.FullName);
                    activity.UpdateActivitySycn(2);
                }
                catch (System.Exception)
                {
                    // Status 12 covers any exception in the whole job, including folder lookups,
                    // uploads and the rethrown SmtpClient error.
                    activity.UpdateActivitySycn(12);
                }
            });
            Main.Start();
        }

        /// <summary>
        /// Creates the activity on the target site under an existing record through the
        /// CreateActivity block. The creation URL prefers ParentDataJuri, then CaseURL, then
        /// ProcessURL. A URL da atividade entry left by the actions is saved as DataJuri with
        /// status 2; without it, status 5.
        /// </summary>
        public void CreateSubActivity(Activity activity)
        {
            // Stored so that navigate can name this activity in its failure log.
            Activity = activity;
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.Visibility = Visibility.Visible;
                this.ShowInTaskbar = true;
                this.Show();
                terminate = false;
            });
            main = new Thread(() =>
            {
                //Verificar se url do processo existe se gravar no sharepoint
                if (String.IsNullOrEmpty(activity.ProcessURL) && String.IsNullOrEmpty(activity.CaseURL) && (activity.ParentId == null || activity.ParentId <= 0) && string.IsNullOrEmpty(activity.ParentDataJuri))
                {
                    Console.WriteLine();
                    // With no process URL, case URL, positive ParentId or ParentDataJuri there is
                    // nothing to attach the activity to; the job ends without recording a status.
                    return;
                }
                bool executeAllActions = true;
                List<Action> actions = Source.BlockElements.Where(be => be.Name == "CreateActivity").FirstOrDefault().Actions;   

                // ?? skips only nulls: an empty ParentDataJuri is used as it is, even when CaseURL
                // or ProcessURL is set.
                DictionaryValues.Add("UrlToCreate", activity.ParentDataJuri ?? activity.CaseURL ?? activity.ProcessURL);

                if (!string.IsNullOrEmpty(activity.Content))
                {
                    try
                    {
                        var content = new HtmlDocument();
                        content.LoadHtml(activity.Content);
                        // InnerText leaves entities such as &nbsp; as literal text, so that one is
                        // stripped here; other entities stay in the text.
                        DictionaryValues.Add("Content", content.DocumentNode.InnerText.Replace("&nbsp;", string.Empty));
                    }
                    catch (Exception)
                    {
                        // If the HTML cannot be processed, the raw content is stored instead.
                        DictionaryValues.Add("Content", activity.Content);
                    }
                }

                DictionaryValues.Add("ZionId", activity.Id.ToString());
                DictionaryValues.Add("Responser", activity.Sponsor);
                DictionaryValues.Add("ResponserEmail", activity.SponsorEmail);                
                DictionaryValues.Add("Subject", activity.Subject);
                DictionaryValues.Add("Date", Shift.formatDate(activity.Date, "dd/MM/yyyy", "pt-BR"));
                DictionaryValues.Add("DateFinal", Shift.formatDate(activity.DateFinal, "dd/MM/yyyy", "pt-BR"));                
                DictionaryValues.Add("Group", activity.Group);
                DictionaryValues.Add("SearchElements.Fields.Tipo", "Publicação");

                // Hour is added only when present, so actions can test for it with
                // CHECKDICTIONARYKEY.
                if (!String.IsNullOrEmpty(activity.Hour))
                {
                    DictionaryValues.Add("Hour", activity.Hour);
                }
                foreach (Action action in actions)
                {
                    Task<bool> task = executeAction(action);
                    task.Wait();
                    executeAllActions = task.Result;
                }


                if (dictionaryValues.ContainsKey("URL da atividade"))
                {
                    activity.DataJuri = dictionaryValues["URL da atividade"];
                    activity.UpdateActivityUrl();
                    activity.UpdateActivitySycn(2);
                }
                else
                {
                    activity.UpdateActivitySycn(5);
                }
            });
            Main.Start();
        }

        /// <summary>
        /// Opens a case on the target site for an activity that already has a SharePoint link. The
        /// e-mail HTML is reduced to text, the subject is collapsed to an area by translateArea,
        /// and the CreateCase actions run. A CaseUrl entry they store is saved as the case link
        /// with status 2; otherwise status 5.
        /// </summary>
        public void CreateCase(Activity activity)
        {
            Activity = activity;
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.Visibility = Visibility.Visible;
                this.ShowInTaskbar = true;
                this.Show();
                terminate = false;
            });
            main = new Thread(() =>
            {
                //Verificar se url do processo existe se gravar no sharepoint
                if (String.IsNullOrEmpty(activity.Sharepoint))
                {
                    // Without a SharePoint link, the job ends without recording a status.
                    Console.WriteLine();
                    return;
                }
                bool executeAllActions = true;
                List<Action> actions = Source.BlockElements.Where(be => be.Name == "CreateCase").FirstOrDefault().Actions;

                var html = new HtmlDocument();
                html.LoadHtml(activity.EmailContent);
                string emailContent = html.DocumentNode.InnerText;

                // The seeded key is CaseURL while the success key checked below is CaseUrl; the
                // default string comparer is case-sensitive, so these are separate entries.
                DictionaryValues.Add("CaseURL", activity.CaseURL);
                DictionaryValues.Add("Responser", activity.Sponsor);
                DictionaryValues.Add("ResponserEmail", activity.SponsorEmail);
                DictionaryValues.Add("Area", translateArea(activity.Subject));
                DictionaryValues.Add("CreatedAt", Shift.formatDate(activity.CreatedAt, "dd/MM/yyyy", "pt-BR"));
                DictionaryValues.Add("EmailSubject", activity.EmailSubject);
                DictionaryValues.Add("EmailContent", emailContent);
                DictionaryValues.Add("Priority", activity.Priority);
                DictionaryValues.Add("Sharepoint", activity.Sharepoint);
                DictionaryValues.Add("Client", activity.Client);
                DictionaryValues.Add("FolderNumber", activity.ProcessNumber);

                foreach (Action action in actions)
                {
                    Task<bool> task = executeAction(action);
                    task.Wait();
                    executeAllActions = task.Result;
                }

                if (dictionaryValues.ContainsKey("CaseUrl"))
                {
                    activity.CaseURL = dictionaryValues["CaseUrl"];
                    activity.UpdateActivityFieldValue("Link do Caso", activity.CaseURL);
                    activity.UpdateActivitySycn(2);
                }
                else
                {
                    activity.UpdateActivitySycn(5);
                }
            });
            Main.Start();
        }

        /// <summary>
        /// Closes the case at CaseURL. The reply e-mail reduced to text, the sync creation date and
        /// identity values go into the dictionary, the CloseCase actions run, and status 2 is
        /// recorded whatever their outcome.
        /// </summary>
        public void CloseCase(Activity activity)
        {
            Activity = activity;
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.Visibility = Visibility.Visible;
                this.ShowInTaskbar = true;
                this.Show();
                terminate = false;
            });
            main = new Thread(() =>
            {
                if (String.IsNullOrEmpty(activity.CaseURL))
                {
                    Console.WriteLine();
                    // Without a case link, the job ends without recording a status.
                    return;
                }
                bool executeAllActions = true;
                List<Action> actions = Source.BlockElements.Where(be => be.Name == "CloseCase").FirstOrDefault().Actions;


                var html = new HtmlDocument();
                html.LoadHtml(activity.EmailReplyContent);
                string emailContent = html.DocumentNode.InnerText;

                DictionaryValues.Add("CaseUrl", activity.CaseURL);
                DictionaryValues.Add("Responser", activity.Sponsor);
                DictionaryValues.Add("Client", activity.Client);
                DictionaryValues.Add("SyncCreateAt", Shift.formatDate(activity.SyncCreateAt, "dd/MM/yyyy", "pt-BR"));
                DictionaryValues.Add("EmailReplyContent", emailContent);

                foreach (Action action in actions)
                {
                    Task<bool> task = executeAction(action);
                    task.Wait();
                    executeAllActions = task.Result;
                }

                activity.UpdateActivitySycn(2);
            });

            Main.Start();
        }

        /// <summary>
        /// Collapses the listed labour and contract subjects to their group names; any other
        /// subject, including unlisted Trabalhista or Contratos values, is returned unchanged.
        /// Example: 'Contratos - Locação' gives 'Contratos'.
        /// </summary>
        private string translateArea(string area)
        {
            switch (area)
            {
                case "Trabalhista - Justa Causa":
                case "Trabalhista - Outras Sanções":
                case "Trabalhista - Contrato de Trabalho":
                case "Trabalhista - Estágio":
                case "Trabalhista - Afastamento INSS":
                case "Trabalhista - Outros":
                    return "Trabalhista"; 
                case "Contratos - Prestação de Serviços":
                case "Contratos - Locação":
                case "Contratos - Compra e Venda":
                case "Contratos - Plano de saúde (Convênios)":
                case "Contratos - Internacional":
                case "Contratos - Outros":
                    return "Contratos";
                default:
                    return area;
            }
        }

        /// <summary>
        /// Updates an existing activity on the target site. The block depends on status: '2' runs
        /// FinalizeActivity; otherwise UpdateActivityConsulta is used when the activity has a case
        /// URL and UpdateActivity when it does not. The method seeds identity, dates, status text,
        /// content, an optional comment and the parecer text, runs the block and records status 2
        /// without checking the results.
        /// </summary>
        public void UpdateActivity(Activity activity)
        {
            Activity = activity;
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.Visibility = Visibility.Visible;
                this.ShowInTaskbar = true;
                this.Show();
                terminate = false;
            });
            main = new Thread(() =>
            {
                bool executeAllActions = true;
                // CaseURL is tested only for null, so an empty string still selects
                // UpdateActivityConsulta.
                List<Action> actions = activity.Status == "2" ? Source.BlockElements.Where(be => be.Name == "FinalizeActivity").FirstOrDefault().Actions :
                    Source.BlockElements.Where(be => be.Name == (activity.CaseURL != null ? "UpdateActivityConsulta" : "UpdateActivity")).FirstOrDefault().Actions;
                DictionaryValues.Add("ZionId", activity.Id.ToString());
                DictionaryValues.Add("ActivityUrl", activity.DataJuri);
                DictionaryValues.Add("Responser", activity.Sponsor);
                DictionaryValues.Add("ResponserEmail", activity.SponsorEmail);
                DictionaryValues.Add("Subject", activity.Subject);
                DictionaryValues.Add("Date", Shift.formatDate(activity.Date, "dd/MM/yyyy", "pt-BR"));
                DictionaryValues.Add("DateFinal", Shift.formatDate(activity.DateFinal, "dd/MM/yyyy", "pt-BR"));
                DictionaryValues.Add("Group", activity.Group);
                DictionaryValues.Add("SearchElements.Fields.Tipo", "Publicação");
                // The status code is sent as its label, e.g. '4' becomes Aguardando.
                DictionaryValues.Add("ActivityStatus", translateActivityStatus(activity.Status));
                DictionaryValues.Add("Client", activity.Client);
                DictionaryValues.Add("FolderNumber", activity.ProcessNumber);

                if (!String.IsNullOrEmpty(activity.Hour))
                {
                    DictionaryValues.Add("Hour", activity.Hour);
                }

                if (!string.IsNullOrEmpty(activity.Content))
                {
                    try
                    {
                        var content = new HtmlDocument();
                        content.LoadHtml(activity.Content);
                        DictionaryValues.Add("Content", content.DocumentNode.InnerText.Replace("&nbsp;",string.Empty));
                    }
                    catch (Exception)
                    {
                        DictionaryValues.Add("Content", activity.Content);
                    }
                }
                // Comment keys are added only when a comment exists; CommentSubject reuses the
                // activity's subject.
                if(activity.Comment != null)
                {
                    DictionaryValues.Add("CommentResponser", activity.CommentCreateBy);
                    DictionaryValues.Add("CommentSubject", activity.Subject);
                    DictionaryValues.Add("CommentValue", activity.Comment);
                }
                if(!String.IsNullOrEmpty(activity.Parecer))
                {
                    var parecerHtml = new HtmlDocument();
                    parecerHtml.LoadHtml(activity.Parecer);                    
                    string parecerText = parecerHtml.DocumentNode.InnerText;
                    // The parecer is sent as plain text, with its HTML tags removed.
                    DictionaryValues.Add("ActivityParecer", parecerText);
                }
                foreach (Action action in actions)
                {
                    Task<bool> task = executeAction(action);
                    task.Wait();
                    executeAllActions = task.Result;
                }
                activity.UpdateActivitySycn(2);
            });

            Main.Start();
        }

        /// <summary>
        /// Maps a status code to its label: '' and '0' give Cancelado, '2' and '3' give Concluído,
        /// '4' gives Aguardando, and anything else, including '1' and null, gives Não iniciado.
        /// Listing default first does not change how C# matches the cases.
        /// </summary>
        private string translateActivityStatus(string status)
        {
            switch (status)
            {
                default:
                    status = "Não iniciado";
                    break;
                case "":
                case "0":
                    status = "Cancelado";
                    break;
                case "2":
                case "3":
                    status = "Concluído";
                    break;
                case "4":
                    status = "Aguardando";
                    break;
            }
            return status;
        }

        /// <summary>
        /// Cancels an activity on the target site: it runs the Authenticate block, then
        /// CreateComment once per comment oldest first, then CancelingActivity, and finally calls
        /// activity.CanceledActivity. Unlike SyncActivity, it runs only the Authenticate block
        /// instead of every top-level list.
        /// </summary>
        public void SyncActivityCanceling(Activity activity)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.Visibility = Visibility.Visible;
                this.ShowInTaskbar = true;
                this.Show();
                terminate = false;
            });
            main = new Thread(() =>
            {
                bool execute = true;
                DictionaryValues.Add("ActivityUrl", activity.DataJuri);
                // An Authenticate block must exist; its actions run before any comment is entered.
                List<Action> actions = Source.BlockElements.Where(be => be.Name == "Authenticate").FirstOrDefault().Actions;
                foreach (Action action in actions)
                {
                    Task<bool> task = executeAction(action);
                    task.Wait();
                    execute = task.Result;
                }

                List<Action> createCommentActions = Source.BlockElements.Where(be => be.Name == "CreateComment").FirstOrDefault().Actions;
                if (createCommentActions != null)
                {
                    activity.Comments.OrderBy(c => c.CreatedAt).ToList()
                    .ForEach(comment =>
                    {
                        DictionaryValues.Add("CommentResponser", comment.CreatedByName);
                        DictionaryValues.Add("CommentSubject", comment.Subject);
                        DictionaryValues.Add("CommentValue", comment.Value);

                        foreach (Action action in createCommentActions)
                        {
                            Task<bool> task = executeAction(action);
                            task.Wait();
                            execute = task.Result;
                        }

                        DictionaryValues.Remove("CommentResponser");
                        DictionaryValues.Remove("CommentSubject");
                        DictionaryValues.Remove("CommentValue");
                    });
                }
                 // The same local variable is reused for the cancelling block; its null check
                 // covers only a block whose Actions list is null.
                 actions = Source.BlockElements.Where(be => be.Name == "CancelingActivity").FirstOrDefault().Actions;
                if (actions != null)
                {
                    foreach (Action action in actions)
                    {
                        Task<bool> task = executeAction(action);
                        task.Wait();
                        execute = task.Result;
                    }
                }

                activity.CanceledActivity();
            });
            Main.Start();
        }

        /// <summary>
        /// Picks the handler from the upper-cased action type. Most handlers are synchronous and
        /// run on the calling worker thread; NAVIGATE, CLICK, LOOP and GOBACK are async but block
        /// internally with Wait or Thread.Sleep, so a caller's task.Wait() returns only after the
        /// step has finished. An unknown type throws NotSupportedException, which reaches a waiting
        /// caller wrapped in an AggregateException.
        /// </summary>
        private async Task<bool> executeAction(Action action)
        {
            switch (action.Type.ToUpper())
            {
                case "BLOCK":
                    // BLOCK runs the block named in Value; blocks may contain further BLOCK
                    // actions, which recurse through this method.
                    return executeBLock(action);
                case "NAVIGATE":
                    return await navigate(action);
                case "CHECKDOMAIN":
                    return checkDomain(action);
                case "CHECKINPUT":
                    return checkInput(action);
                case "READ":
                    return readResultsFromPage(action);
                case "READJSON":
                    return readJson(action);
                case "SPECIAL":
                    // SPECIAL and SPECIAL2 read rows from fixed local files rather than from the
                    // page.
                    return readTabSeparatedExport(action);
                case "SPECIAL2":
                    return readJsonFileRows(action);
                case "READDOWNLOAD":
                    return readResultsFromDownloadFile(action);
                case "FILL":
                    return fillInput(action);
                case "SELECT":
                    return selectOption(action);
                case "CLICK":
                    return await clickButton(action);
                case "IF":
                    return executeIf(action);
                case "LOOP":
                    // LOOP with Value 'true' repeats until an inner action returns false; any
                    // other Value is read as a counted comparison such as '< 3'.
                    if (action.Value == "true")
                        return await loopWithBoolean(action);
                    else
                        return await loopWithOperator(action);
                case "INVOKE":
                    return invoke(action);
                case "GOBACK":
                    return await goBack(action);
                case "APPENDDATA":
                    return appendData(action);
                case "LOG":
                    return saveIntegrationLog(action);

                case "CHANGEATTRIBUTEVALUE":
                    return changeAttributeValue(action);
                case "APPENDFROMAPI":
                    return appendFromApi(action);
                case "CHECKDICTIONARYKEY":
                    return checkDictionaryKey(action);
                default:
                    throw new NotSupportedException(action.Type);
            }
        }

        /// <summary>
        /// Runs CQuery.Find with the selector in where, against the whole document or against the
        /// given collection when one is passed. The document is fetched on the UI thread; an empty
        /// list comes back when the document has no all collection and no collection was given.
        /// </summary>
        private List<IHTMLElement> getHTMLElements(string where, IHTMLElementCollection elementCollection = null)
        {
            HTMLDocument doc = GetHTMLDocument();
            if (doc.all == null && elementCollection == null)
                return new List<IHTMLElement>();
            List<IHTMLElementCollection> elements = new List<IHTMLElementCollection>() { elementCollection != null ? elementCollection : doc.all };
            return CQuery.Find(where, elements);
        }

        /// <summary>
        /// Branches on whether action.Value is a dictionary key. When it is present and ResultTrue
        /// has actions, they run; otherwise ResultFalse runs if it has any. It returns false only
        /// when neither branch ran; for example, a present key with an empty ResultTrue falls
        /// through to ResultFalse.
        /// </summary>
        private bool checkDictionaryKey(Action action)
        {
            if (dictionaryValues.ContainsKey(action.Value) && action.ResultTrue.Count > 0)
            {
                action.ResultTrue.ForEach(a => { executeAction(a).Wait(); });
                return true;
            }
            else if (action.ResultFalse.Count > 0)
            {
                action.ResultFalse.ForEach(a => { executeAction(a).Wait(); });
                return true;
            }
            return false;
        }
        /// <summary>
        /// Loads a JSON array of objects from a fixed local file and turns each object into a row:
        /// every search template takes the object's value under its Where key. Any error, including
        /// a template key missing from an object, returns false, and rows added before the error
        /// stay in searchElements.
        /// </summary>
        private bool readJsonFileRows(Action action)
        {
            try
            {
                string filePath = @"C:\Users\operator\Downloads\Nao_feitos.json";
                string text = File.ReadAllText(filePath);
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                List<Dictionary<string, string>> elementsValue = serializer.Deserialize<List<Dictionary<string, string>>>(text);
                foreach (Dictionary<string, string> item in elementsValue)
                {
                    List<Element> listElements = new List<Element>();
                    source.SearchElements.ForEach(element =>
                    {
                        // The templates are reused across rows: their Value is overwritten for
                        // each row and a new Element copy goes into the row, so the rows hold
                        // copies while the templates keep the last row's values.
                        element.Value = item["" + element.Where + ""];
                        listElements.Add(new Element(element.Name, element.Where, element.Value, element.GoTo, element.IsHtml, element.Attribute));
                    });
                    searchElements.Add(listElements);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads a fixed tab-separated export line by line, skipping the header line and blank
        /// lines. Each template's Where is a column index, or -1 for an empty value, and filled
        /// values are prefixed with the template name. Example: Where '1' on the line
        /// 'A&lt;tab&gt;B&lt;tab&gt;C' gives 'Name: B'. A non-numeric Where or an index past the
        /// last column makes the read return false, keeping rows added so far.
        /// </summary>
        private bool readTabSeparatedExport(Action action)
        {
            try
            {
                using (StreamReader sr = new StreamReader("C:\\Users\\operator\\Downloads\\ADVISE_02.02.txt"))
                {
                    // The is-pattern loop ends when ReadLine returns null at the end of the file.
                    while (sr.ReadLine() is string line)
                    {
                        if (line == "DIÁRIO\tPROCESSO\tPUBLICAÇÃO EM\tCOMARCA\tVARA\tDISPONIBILIZAÇÃO EM\tPALAVRA CHAVE\tCADERNO\tCONTRATANTE\tUSUÁRIO\tEDIÇÃO\tPÁGINA INICIAL\tPÁGINA FINAL\tDESPACHO\tCONTEUDO" || line == string.Empty) continue;
                        string[] elementsValue = line.Split('\t');
                        List<Element> listElements = new List<Element>();
                        source.SearchElements.ForEach(element =>
                        {
                            if (element.Where == "-1")
                            {
                                element.Value = "";
                            }
                            else
                            {
                                int indexArrayValue = int.Parse(element.Where);
                                element.Value = element.Name + ": " + elementsValue[indexArrayValue];
                            }
                            listElements.Add(new Element(element.Name, element.Where, element.Value, element.GoTo, element.IsHtml, element.Attribute));
                        });
                        searchElements.Add(listElements);
                    }
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private bool readResultsFromDownloadFile(Action action)
        {
            return true;
        }

        /// <summary>
        /// Sends a GET for the path in Where after dictionary tokens are replaced, reads the
        /// response as a flat JSON object of strings, and adds each pair to the dictionary. Any
        /// error, including a key already present, returns false; pairs added before a duplicate
        /// stay.
        /// </summary>
        private bool appendFromApi(Action action)
        {
            try
            {
                string where = action.ReplaceWithDictionary(action.Where, DictionaryValues);
                string data = new BrireRex.WebService.Client(WSProperties.UrlApi)._request("GET", where, WSProperties.Token, null, string.Empty, null);
                var serializer = new JavaScriptSerializer();
                Dictionary<string, string> elementsValue = serializer.Deserialize<Dictionary<string, string>>(data);
                elementsValue.ToList().ForEach(x => dictionaryValues.Add(x.Key, x.Value));
                return true;
            }
            catch (Exception)
            {
                return false;
            }


        }

        /// <summary>
        /// Sets one attribute on the first element matching Where. Value is split at the first '='
        /// only, so 'title=a=b' sets title to 'a=b', and a Value without '=' sets the named
        /// attribute to an empty string.
        /// </summary>
        private bool changeAttributeValue(Action action)
        {
            IHTMLElement element = getHTMLElements(action.Where).FirstOrDefault();
            if (element == null) return false;

            string[] valuesAttributes = action.Value.Split("=".ToCharArray(), 2);
            element.setAttribute(valuesAttributes[0], valuesAttributes.Length == 1 ? string.Empty : valuesAttributes[1], 1);

            return true;
        }

        /// <summary>
        /// Downloads JSON from the URL built by ReplaceActionsValue and reads it as an
        /// IntimacoesCollection with case-insensitive property names. Each entry becomes a row: a
        /// template whose Where is ALL takes GetParamAASP, and any other template takes
        /// GetParamValue with its Where. An empty response or any error returns false.
        /// </summary>
        private bool readJson(Action action)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    string where = ReplaceActionsValue(action);
                    var json = client.DownloadString(where);
                    if (String.IsNullOrEmpty(json))
                        return false;

                    var result = System.Text.Json.JsonSerializer.Deserialize<IntimacoesCollection>(json,new System.Text.Json.JsonSerializerOptions() { PropertyNameCaseInsensitive = true });
                    result.Intimacoes.ForEach(intimacao =>
                    {
                        List<Element> listElements = new List<Element>();
                        source.SearchElements.ForEach(element =>
                        {
                            element.Value = element.Where.ToUpper() == "ALL" ? intimacao.GetParamAASP() : intimacao.GetParamValue(element.Where);
                            listElements.Add(new Element(element.Name, element.Where, element.Value, element.GoTo, element.IsHtml, element.Attribute));
                        });
                        searchElements.Add(listElements);
                    });
                };

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private bool invokeOnClick(Action action)
        {
            IHTMLElement element = getHTMLElements(action.Where).FirstOrDefault();
            if (element != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs the source block named by action.Value, waiting for each action in turn, and
        /// returns true without looking at their results; it returns false only when no block has
        /// that name.
        /// </summary>
        private bool executeBLock(Action action)
        {
            BlockElement blockElement = source.BlockElements.Where(b => b.Name == action.Value).FirstOrDefault();
            if (blockElement != null)
            {
                foreach (Action blockAction in blockElement.Actions)
                {
                    Task<bool> task = executeAction(blockAction);
                    task.Wait();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns only after LoadCompleted clears the wait flag. A URL that fails to parse writes
        /// a line to C:\Temp\ActivitySYNC.txt, with empty activity values in a job that set no
        /// Activity, and aborts the worker thread.
        /// </summary>
        private async Task<bool> navigate(Action action)
        {
            string val = ReplaceActionsValue(action);
            // Navigate has to run on the browser's own thread, hence the Dispatcher.Invoke.
            browser.Dispatcher.Invoke(() =>
            {
                try
                {
                    Uri uri = new Uri(val);
                    browser.Navigate(uri.AbsoluteUri);
                }
                catch (Exception)
                {
                    var log = string.Format("Id: {0} Type: {1} Url: {2} \n", Activity?.Id, Activity?.TypeId, Activity?.DataJuri);
                    File.AppendAllText(@"C:\Temp\ActivitySYNC.txt", log);
                    main.Abort();
                }
            });
            // The flag is set here directly, not only by Navigating, and Wait then blocks until
            // LoadCompleted clears it.
            wait = true;
            Wait();
            return true;
        }

        /// <summary>
        /// Turns each element matching Where into one row. For each template, the value is the
        /// innerText of the first match of the template's Where inside that element, or an
        /// attribute of the element itself when Attribute is set. A fixed caption is removed and,
        /// when IsHtml is set, the value is reduced to text. Returns false only when nothing
        /// matches Where.
        /// </summary>
        private bool readResultsFromPage(Action action)
        {
            List<IHTMLElement> listElement = getHTMLElements(action.Where).ToList();
            if (listElement.Count == 0) return false;
            listElement.ForEach(hElement =>
            {
                List<Element> listElements = new List<Element>();
                source.SearchElements.ForEach(element =>
                {
                    if (String.IsNullOrEmpty(element.Attribute))
                    {
                        // ?. and ?? give an empty string when the template's selector finds
                        // nothing inside this element.
                        element.Value = getHTMLElements(element.Where, (IHTMLElementCollection)hElement.all).FirstOrDefault()?.innerText ?? string.Empty;
                    }
                    else
                    {
                        element.Value = hElement.getAttribute(element.Attribute, 0);
                    }

                    // The pattern contains no regex metacharacters, so this removes that exact
                    // text wherever it occurs.
                    element.Value = Regex.Replace(element.Value, "  Exibir comentários  Inserir comentários ", string.Empty);

                    if (element.IsHtml)
                    {
                        HtmlDocument doc = new HtmlDocument();
                        doc.LoadHtml(element.Value);
                        element.Value = doc.DocumentNode.InnerText;
                    }

                    listElements.Add(new Element(element.Name, element.Where, element.Value, element.GoTo, element.IsHtml, element.Attribute));
                });
                searchElements.Add(listElements);
            });

            return true;
        }

        /// <summary>
        /// Calls a page script function named either in an element's href (found through Where) or
        /// in Value. The text before '(' minus 'javascript:' is the function name, and the text
        /// after it, with ')' and quotes removed and split at commas, gives the arguments. Example:
        /// javascript:__doPostBack('a','') calls __doPostBack with 'a' and ''. With Check set, the
        /// method snapshots that element first and polls every 200 ms until CQuery reports a
        /// change.
        /// </summary>
        private bool invoke(Action action)
        {
            // nextPage, document.all, 'javascript:__doPostBack('_ctl0:btnAcessar','')

            if (action.Where != null)
            {
                // '@' characters are removed from Where before the search.
                IHTMLElement element = getHTMLElements(action.Where.Replace("@", "")).FirstOrDefault();
                if (element != null)
                {
                    string[] jsNames = ((string)element.getAttribute("href", 0)).Split('(');
                    string scriptName = jsNames[0].Replace("javascript:", string.Empty);
                    string[] args = jsNames[1].Trim(')').Replace("'", "").Split(',');

                    // The snapshot is taken before the script runs, so the wait below covers the
                    // script's effect; First throws when Check matches nothing.
                    IHTMLElement checkSnapshot = string.IsNullOrEmpty(action.Check) ?
                        null : getHTMLElements(action.Check).First();

                    browser.Dispatcher.Invoke(() => browser.InvokeScript(scriptName, args));

                    if (checkSnapshot != null)
                    {
                        // Polls every 200 ms for as long as CompareInnerHtmlByElements returns
                        // true for the snapshot and a fresh lookup of Check; there is no upper
                        // bound on the wait.
                        while (CQuery.CompareInnerHtmlByElements(checkSnapshot, getHTMLElements(action.Check).First()))
                        {
                            Thread.Sleep(200);
                        }
                        return true;
                    }
                    return true;
                }
            }
            // Reached when Where is null or matches no element; this branch runs only when Value
            // contains 'javascript'.
            if (action.Value != null)
            {
                if (Regex.IsMatch(action.Value, "javascript"))
                {
                    string[] jsNames = action.Value.Split('(');
                    string scriptName = jsNames[0].Trim().Replace("javascript:", String.Empty).Trim();
                    string[] args = jsNames[1].Trim(')').Replace("'", "").Split(',');

                    IHTMLElement checkSnapshot = string.IsNullOrEmpty(action.Check) ?
                        null : getHTMLElements(action.Check).First();

                    browser.Dispatcher.Invoke(() => browser.InvokeScript(scriptName, args));
                    if (checkSnapshot != null)
                    {
                        while (CQuery.CompareInnerHtmlByElements(checkSnapshot, getHTMLElements(action.Check).First()))
                        {
                            Thread.Sleep(200);
                        }
                        return true;
                    }
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Writes the resolved value into the value attribute of every element matching Where, not
        /// just the first; returns false when nothing matches.
        /// </summary>
        private bool fillInput(Action action)
        {
            List<IHTMLElement> listElement = getHTMLElements(action.Where);
            if (listElement.Count > 0)
            {
                listElement.ForEach(element =>
                {
                    element.setAttribute("value", ReplaceActionsValue(action), 1);

                });
                return true;
            }
            return false;
        }

        /// <summary>
        /// Ticks or clears the first element matching Where from the resolved value: 1, SIM and
        /// TRUE in any case tick it, while 0, NÃO and anything else clear it. The element must be
        /// an input element, because the as cast gives null for anything else.
        /// </summary>
        private bool checkInput(Action action)
        {
            IHTMLElement element = getHTMLElements(action.Where).FirstOrDefault();
            if (element == null) return false;

            string val = ReplaceActionsValue(action);
            switch (val.ToUpper())
            {
                case "0":
                case "NÃO":
                    val = "False";
                    break;
                case "1":
                case "SIM":
                case "TRUE":
                    val = "True";
                    break;
                default:
                    val = "False";
                    break;
            }

            (element as HTMLInputElement).@checked = bool.Parse(val);

            return true;
        }

        /// <summary>
        /// After ReplaceWithDictionary substitutes dictionary values, Where is the selector of the
        /// option to pick, and the first match gets its selected attribute set.
        /// </summary>
        private bool selectOption(Action action)
        {
            string val = action.ReplaceWithDictionary(action.Where, DictionaryValues);

            IHTMLElement element = getHTMLElements(val).FirstOrDefault();
            if (element != null)
            {
                element.setAttribute("selected", "Selected", 1);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Clicks the first match of Where, or the match at Index when Index is 0 or more. With
        /// Check set, it snapshots that element before the click, polls every 200 ms until it
        /// changes, and returns without waiting for a load. Without Check, Wait blocks only if a
        /// navigation or action.Wait has set the flag.
        /// </summary>
        private async Task<bool> clickButton(Action action)
        {
            IHTMLElement checkSnapshot = action.Check != null ? getHTMLElements(action.Check).First() : null;
            // An Index beyond the last match throws ArgumentOutOfRangeException.
            IHTMLElement element = action.Index < 0 ? getHTMLElements(action.Where).FirstOrDefault() : getHTMLElements(action.Where)?[action.Index];
            if (element != null)
            {
                element.click();
                if (checkSnapshot != null)
                {
                    while (CQuery.CompareInnerHtmlByElements(checkSnapshot, getHTMLElements(action.Check).First()))
                    {
                        Thread.Sleep(200);
                    }
                    return true;
                }

                // Setting the flag here makes Wait block until the next LoadCompleted, even if the
                // click's navigation has not started yet.
                if (action.Wait)
                {
                    wait = true;
                }
                Wait();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Splits Value into an operator and operands, resolves the left side from the dictionary
        /// and compares it with the innerText of the first element matching Where. Supported
        /// operators are == and != (text equality), === and !== (regex match or no match), and =_=,
        /// which always counts as true; == also holds when both resolved sides are equal. Without a
        /// matching element, neither branch runs and the result is false.
        /// </summary>
        private bool executeIf(Action action)
        {
            // The first regex match is taken as the operator, or a run of digits if digits come
            // first. Example: '{Status}==Ativo' yields '==', with parts '{Status}' and 'Ativo';
            // '===' is matched whole because of the trailing =?.
            string comparison = Regex.Matches(action.Value, "([!=_<>]{1,2}=?)|\\d+")
                .Cast<Match>().Select(match => match.Value).First();
            string[] parts = action.Value.Split(new string[] { comparison }, StringSplitOptions.RemoveEmptyEntries);

            string leftSide = string.Empty;
            if (parts.Count() > 0)
            {
                leftSide = action.ReplaceWithDictionary(parts[0], DictionaryValues);
                // Removes any remaining copy of the operator from the resolved left side.
                leftSide = leftSide.Replace(comparison, string.Empty);
            }

            IHTMLElement element = getHTMLElements(action.Where).FirstOrDefault();
            if (element != null)
            {
                // Most tests compare the page element's text with the left side; the right operand
                // is used only by the second == test.
                if (comparison == "=_=" ||
                   (comparison == "==" && element.innerText == leftSide) ||
                   (comparison == "==" && parts.Count() > 1 && action.ReplaceWithDictionary(parts[0], DictionaryValues) == action.ReplaceWithDictionary(parts[1], DictionaryValues)) ||
                   (comparison == "===" && Regex.IsMatch(element.innerText, leftSide)) ||
                   (comparison == "!=" && element.innerText != leftSide) ||
                   (comparison == "!==" && !Regex.IsMatch(element.innerText, leftSide)))
                {
                    action.ResultTrue.ForEach(a => { executeAction(a).Wait(); });
                    return true;
                }
                else if (action.ResultFalse.Count > 0)
                {
                    Console.WriteLine("ELLSEEEEEEE");
                    action.ResultFalse.ForEach(a => { executeAction(a).Wait(); });
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Runs InnerActions while a counter starting at 0 satisfies the comparison in Value; the
        /// &amp;lt; and &amp;gt; forms are accepted for markup-escaped input. Example: '&lt; 3'
        /// runs the inner list with count 0, 1 and 2, while '&gt; 0' runs it zero times. An inner
        /// action returning false only ends that pass, and the method returns true.
        /// </summary>
        private async Task<bool> loopWithOperator(Action action)
        {
            string val = action.ReplaceWithDictionary(action.Value, DictionaryValues);
            // After token replacement, Value must contain the operator first and a number second;
            // parts[1] is that number, parsed again at each test.
            List<string> parts = Regex.Matches(val, "(&lt;=?|&gt;=?|[!=<>]{1}=?)|\\d+")
                .Cast<Match>().Select(match => match.Value).ToList();

            bool executeAllActions = true;
            for (int count = 0; ((parts[0] == "<" || parts[0] == "&lt;") && count < int.Parse(parts[1])) ||
                                ((parts[0] == "<=" || parts[0] == "&lt;=") && count <= int.Parse(parts[1])) ||
                                ((parts[0] == ">" || parts[0] == "&gt;") && count > int.Parse(parts[1])) ||
                                ((parts[0] == ">=" || parts[0] == "&gt;=") && count >= int.Parse(parts[1])) ||
                                (parts[0] == "==" && count == int.Parse(parts[1])) ||
                                (parts[0] == "!=" && count != int.Parse(parts[1]));
                count++)
            {
                foreach (Action innerAction in action.InnerActions)
                {
                    if (await executeAction(innerAction) == false)
                    {
                        break;
                    }
                }
            }

            return executeAllActions;
        }

        /// <summary>
        /// Repeats InnerActions until one returns false and then stops at once; executeAction sends
        /// only a Value of 'true' here, so the first pass always runs. A loop built on
        /// readResultsFromPage, for instance, ends when nothing matches.
        /// </summary>
        private async Task<bool> loopWithBoolean(Action action)
        {
            bool value = bool.Parse(action.Value);

            while (value)
            {
                foreach (Action innerAction in action.InnerActions)
                {
                    if (await executeAction(innerAction) == false)
                    {
                        value = false;
                        break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Reads the loaded document's domain on the UI thread and runs ResultTrue when there is no
        /// document, the domain is empty, or it differs from source.Domain. It returns true in both
        /// cases.
        /// </summary>
        private bool checkDomain(Action action)
        {
            HTMLDocument doc = null;
            string domain = null;

            browser.Dispatcher.Invoke(() =>
            {
                doc = (HTMLDocument)browser.Document;
                if (doc != null)
                    domain = doc.domain;
            });

            if (domain == null || domain == string.Empty || domain != source.Domain)
            {
                action.ResultTrue.ForEach(a => { executeAction(a).Wait(); });
                return true;
            }
            else
                return true;
        }

        /// <summary>
        /// Steps back in the browser history on the UI thread, then sets the flag and waits for the
        /// resulting load.
        /// </summary>
        private async Task<bool> goBack(Action action)
        {
            browser.Dispatcher.Invoke(() =>
            {
                browser.GoBack();
            });
            wait = true;
            Wait();
            return true;
        }

        /// <summary>
        /// Stores a value under the key named in action.Value. When Where resolves to 'currentUrl',
        /// the browser's address is stored; otherwise the first element matching Where, or the
        /// first whose text matches Regex when one is given, supplies its innerText or the named
        /// attribute. An existing key is replaced in the element case, but in the currentUrl case
        /// Add throws if the key already exists.
        /// </summary>
        private bool appendData(Action action)
        {
            string where = action.ReplaceWithDictionary(action.Where, DictionaryValues);

            if (where == "currentUrl")
            {
                DictionaryValues.Add(action.Value, getUrl());
                return true;
            }
            else
            {
                IHTMLElement element = null;

                if (action.Regex != null)
                    element = getHTMLElements(where).Where(e => e.innerText != null && Regex.IsMatch(e.innerText, action.Regex)).Select(e => e).FirstOrDefault();
                else
                    element = getHTMLElements(where).FirstOrDefault();

                if (element != null)
                {
                    // A default pair has a null Key, so this is a presence test; removing the old
                    // entry lets the Add below replace its value.
                    if (DictionaryValues.Where(x => x.Key == action.Value).FirstOrDefault().Key != null)
                        DictionaryValues.Remove(action.Value);

                    if (action.Attribute != null)
                    {
                        DictionaryValues.Add(action.Value, (string)element.getAttribute(action.Attribute, 0));
                    }
                    else
                    {
                        DictionaryValues.Add(action.Value, element.innerText);
                    }
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Appends the resolved value to IntegrationLog.csv in the logs folder, directly after
        /// DateTime.Now in the current culture's default format, with no separator between the two.
        /// </summary>
        private bool saveIntegrationLog(Action action)
        {
            var value = ReplaceActionsValue(action);
            File.AppendAllText(Basic.LogsFolder + "IntegrationLog.csv", $"{DateTime.Now}{value}\n");
            return true;
        }

        /// <summary>
        /// Reads the browser's Source on the UI thread; Source is null before any navigation, so
        /// AbsoluteUri would throw then.
        /// </summary>
        private string getUrl()
        {
            string url = string.Empty;
            browser.Dispatcher.Invoke(() =>
            {
                url = browser.Source.AbsoluteUri;
            });

            return url;
        }

        /// <summary>
        /// Returns the current document, read on the UI thread; it is null before any page has
        /// loaded.
        /// </summary>
        private HTMLDocument GetHTMLDocument()
        {
            HTMLDocument doc = null;
            browser.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
            {
                doc = (HTMLDocument)browser.Document;
            }));
            return doc;
        }

        /// <summary>
        /// Returns true when text, with or without its Environment.NewLine breaks, equals any
        /// ||-separated part of any stored search result line. Example: for a stored line
        /// 'a||b||c||key', both 'key' and 'b' are found.
        /// </summary>
        private bool hasLog(string text)
        {
            foreach (var result in SearchLog.SearchResults)
            {
                var array = result.Split(new string[] { "||" }, StringSplitOptions.None).ToList();
                foreach (var element in array)
                {
                    var newElemWithoutBreakline = text.Replace(Environment.NewLine, "");
                    if (element == newElemWithoutBreakline)
                    {
                        return true;
                    }
                    if (element == text)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the final text of action.Value. The regex splits it into {token} groups and runs
        /// of URL-like characters, and the matches are concatenated without anything between them,
        /// so 'a b' becomes 'ab'. A piece resolves to a date for $_Now forms, to its dictionary
        /// value through ReplaceWithDictionary when the key exists, or otherwise to itself with
        /// 'amp;' removed. A plain run equal to a key is substituted too, braces or not. Replace
        /// rules and MaxLength are then applied.
        /// </summary>
        private string ReplaceActionsValue(Action action)
        {
            string value = string.Empty;

            // The {0} quantifier makes the leading bracket class match nothing, so the second
            // alternative is simply a run of letters, digits and the listed URL characters.
            List<string> parts = Regex.Matches(action.Value, @"\{[^\}]*\}|([:=\[\(\{]{0}[a-zA-Z0-9_%@\-\.\/:?=&;]{1,})")
                .Cast<Match>().Select(m => m.Value).ToList();
            
            parts.ForEach(part =>
            {
                string tokenName = part.Trim('{').Trim('}');
                string preview = string.Empty;

                // Example: '$_Now<14?0:1' at 15h fails the hour test and takes count 1 for
                // getBusinessDay, while before 14h it takes count 0, today; '$_Now.2' takes count
                // 2 directly and plain '$_Now' takes 0.
                if (Regex.IsMatch(tokenName, @"\$_Now"))
                {
                    //{{$_Now.1}}         Dia Útil
                    //{{$_Now.0}}   Hoje
                    //{{$_Now?14:1}}      Se a hora atual for menor que 14, envia hoje, caso o contrário, dia útil  

                    DateTime now = DateTime.Now;
                    int count = 0;
                    string[] ternaryParts = tokenName.Split('?');
                    if (ternaryParts.Count() == 1)
                    {
                        if (Regex.IsMatch(ternaryParts[0], @"\."))
                        {
                            count = int.Parse(tokenName.Split('.').Last());
                        }
                    }
                    else
                    {
                        string comparison = Regex.Matches(ternaryParts[0], "([!=<>]{1,2}[<>=]?)")
                            .Cast<Match>().Select(match => match.Value).First();
                        string[] valueParams = ternaryParts[0].Split(new string[] { comparison }, StringSplitOptions.RemoveEmptyEntries);
                        var valueParamsHour = int.Parse(valueParams[1]);
                        var dayCounts = ternaryParts[1].Split(new char[] { ':' });

                        if (comparison == "==" && now.Hour == valueParamsHour ||
                                comparison == "!=" && now.Hour != valueParamsHour ||
                                comparison == "<=" && now.Hour <= valueParamsHour ||
                                comparison == ">=" && now.Hour >= valueParamsHour ||
                                comparison == ">" && now.Hour > valueParamsHour ||
                                comparison == "<" && now.Hour < valueParamsHour)
                        {
                            count = int.Parse(dayCounts[0]);
                        }
                        else
                        {
                            count = int.Parse(dayCounts[1]);

                        }
                    }

                    // Count 0 gives today; the '/' in the pattern is replaced by the current
                    // culture's date separator.
                    preview = count == 0 ? now.ToString("dd/MM/yyyy") : getBusinessDay(DateTime.Now, count).ToString("dd/MM/yyyy");
                }

                if (DictionaryValues.ContainsKey(tokenName))
                {
                    if (string.IsNullOrEmpty(DictionaryValues[tokenName]))
                    {
                        // A key whose value is empty drops the piece entirely: part is emptied and
                        // preview stays empty, so nothing is appended.
                        part = string.Empty;
                    }
                    else
                    {
                        // The two date inputs get the business-day shift of Action.ReplaceWithDictionary.
                        preview += new Action { Where = action.Where }.ReplaceWithDictionary("{" + tokenName + "}", DictionaryValues);
                    }
                }

                // Tokens that resolve to nothing are appended as written, braces included.
                if (preview != string.Empty)
                    value += preview;
                else
                    value += Regex.Replace(part, "amp;", string.Empty);
            });

            // Replace holds pattern,replacement pairs separated by ';', each applied as a regex in
            // order, and every pair needs a comma. Example: '\.,;-,/' removes dots and then turns
            // hyphens into slashes.
            if (!String.IsNullOrEmpty(action.Replace))
            {
                List<string> replaces = action.Replace.Split(';').ToList();

                replaces.ForEach(replace =>
               {
                   string[] strings = replace.Split(new char[] { ',' });
                   value = Regex.Replace(value, strings[0], strings[1]);
               });
            }
            // A MaxLength of 0 or less means no limit; otherwise the text is cut, so MaxLength 5
            // turns 'abcdefg' into 'abcde'.
            return action.MaxLength > 0 ? value.Substring(0, Math.Min(value.Length, action.MaxLength)) : value;
        }

        /// <summary>
        /// For day 0 or more, picks that index from the list Shift.getDaysWithInterval builds for a
        /// 30-day interval from the date, so day must be below the list's length. For a negative
        /// day, it steps back one calendar day at a time and counts only days that
        /// Shift.isDuringTheWeek accepts. Example: day -2 from a Monday, with Monday to Friday as
        /// weekdays, passes Sunday and Saturday, counts Friday as -1 and stops on Thursday at -2.
        /// </summary>
        private DateTime getBusinessDay(DateTime dateTime, int day)
        {
            DateTime result = dateTime;
            if (day >= 0)
            {
                List<DateTime> days = Shift.getDaysWithInterval(result, 30, true);
                result = days[day];
            }
            else
            {
                int weekdaysMoved = 0;
                while (weekdaysMoved > day)
                {
                    result = result.AddDays(-1);
                    if (Shift.isDuringTheWeek(result))
                        weekdaysMoved--;
                }
            }

            return result;
        }
    }


}
