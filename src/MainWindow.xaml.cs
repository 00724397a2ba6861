/*
 * Lets the user pick a WCAG standard and enter a URL, then runs the pa11y-ci checker and the
 * pa11y-ci HTML reporter one after the other, each from a batch file it writes itself.
 * submit_Click stamps the run, writes the JSON config and starts a thread for run_accessibility.
 * Once the checker's task has finished, that thread starts run_report on another thread. Both
 * stages read the shared timestamp field, which links the results JSON file to the HTML report
 * folder. They post status text to the progress TextBlock through the Dispatcher because they run
 * off the UI thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

using System.Windows.Threading;


namespace Demo_ATThread
{
    /// <summary>
    /// Item type for the combo box list; its one property holds the standard name that ends up in
    /// the config's standard field.
    /// </summary>
    public class WCAG
    {
        public string wcag_guideline { get; set; }
    }
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Filled in the constructor with four standard names and bound as the combo box's
        /// ItemsSource.
        /// </summary>
        public List<WCAG> mywcag = new List<WCAG>();
        /// <summary>
        /// Set only by the selection handler, so it stays empty if Submit is pressed before any
        /// choice.
        /// </summary>
        public string wcag_value = "";

        /// <summary>
        /// Rebuilt on each submit and read later by both background stages to name the results file
        /// and the report folder.
        /// </summary>
        public string timestamp = "";

        public MainWindow()
        {
            InitializeComponent();

            mywcag.Add(new WCAG
            {
                wcag_guideline = "WCAG2A"
            });
            mywcag.Add(new WCAG
            {
                wcag_guideline = "WCAG2AA"
            });
            mywcag.Add(new WCAG
            {
                wcag_guideline = "WCAG2AAA"
            });
            mywcag.Add(new WCAG
            {
                wcag_guideline = "WCAG21"
            });

            progress.Text = "Progress messages here...";
            // The list is assigned after all four entries are added, so the combo box shows them
            // from the start.
            wcagcbbox.ItemsSource = mywcag;
            
        }

        // fetching value of Combo Box

        private void wcagcbbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox senderAsComboBox = sender as ComboBox;
            // The container is null if the dropdown has not generated its items yet; the value
            // then comes from the bound WCAG object.
            var entry = senderAsComboBox.ItemContainerGenerator.ContainerFromItem(senderAsComboBox.SelectedItem) as ComboBoxItem;

            //The textblock is called wcagitem, but it lives inside the item template. FindVisualChildByName is a helper method that allows us to find it:
            if (entry == null)
            {
                wcag_value = ((WCAG)senderAsComboBox.SelectedItem).wcag_guideline;
                progress.Text = "WCAG selected...";
                return;
            }

            // Reads the displayed text from the template's TextBlock rather than from the bound
            // object.
            var textBlock = FindVisualChildByName<TextBlock>(entry, "wcagitem");
            wcag_value = textBlock.Text;
            progress.Text = "WCAG selected...";
        }

        /// <summary>
        /// Depth-first walk of the visual tree below parent that returns the first descendant whose
        /// Name equals name, cast to T. A name match of another type gives null at once instead of
        /// searching further. It returns null when no descendant matches.
        /// </summary>
        private static T FindVisualChildByName<T>(DependencyObject parent, string name) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                string controlName = child.GetValue(FrameworkElement.NameProperty) as string;
                if (controlName == name)
                {
                    return child as T;
                }

                var result = FindVisualChildByName<T>(child, name);
                if (result != null)
                    return result;
            }
            return null;
        }

        // submit button

        private void submit_Click(object sender, RoutedEventArgs e)
        {

            // Creating Timestamp
            var timenow = DateTime.Now;
            string day_string = timenow.Day.ToString();
            string month_string = timenow.Month.ToString();
            string year_string = timenow.Year.ToString();
            string hour_string = timenow.Hour.ToString();
            string minutes_string = timenow.Minute.ToString();
            string seconds_string = timenow.Second.ToString();

            // Second resolution, e.g. 5 March 2024 14:07:09 gives "_5_3_2024_14_7_9".
            timestamp = "_" + day_string + "_" + month_string + "_" + year_string + "_" + hour_string + "_" + minutes_string + "_" + seconds_string;

            // Creating config file with URL name

            string config_string = "";
            // Built by concatenation, so WCAG2AA and a URL text of X give {"defaults":
            // {"hideElements": "#carbonads","standard":"WCAG2AA"},"urls": ["X"]}.
            config_string = "{\"defaults\": " + "{\"hideElements\": \"#carbonads\","
                                                                   + "\"standard\":\"" + wcag_value + "\"" + "}," +
                                                                   "\"urls\": [\"" + url.Text + "\"]}";

            // The path is relative to the working directory and the file is overwritten on every
            // submit; the batch command refers to it by the same relative name.
            StreamWriter config = new StreamWriter("vspally.pallyci");
            config.WriteLine(config_string);
            config.Close();

            // creating thread

            Thread accessibility_thread = new Thread(new ThreadStart(run_accessibility));
            // Running the stages on their own thread lets the click handler return at once, so the
            // window stays responsive.
            accessibility_thread.Start();
        }

        // function to run the accessibility checker in a separate thread without freezing
        //  the Main Window and showing the progress

        private void run_accessibility()
        {
            Thread.Sleep(TimeSpan.FromSeconds(2));

            // Task.Run keeps the batch file, the sleep and the checker's run off the UI thread;
            // only the progress text goes through the Dispatcher.
            var result = Task.Run(new Action(() =>
            {
                this.Dispatcher.Invoke(new Action(() => progress.Text = "Accessibility check process started !"));
                string bat_path = ".\\vspally.bat";
                StreamWriter bat_file = new StreamWriter("vspally.bat");
                string command_string = "";
                // The -j output is redirected into results plus the timestamp, e.g.
                // results_5_3_2024_14_7_9.json; run_report reads this same name.
                command_string = "pa11y-ci  --config .\\vspally.pallyci  -j  > results" + timestamp + ".json";
                bat_file.WriteLine(command_string);
                bat_file.Close();

                Thread.Sleep(TimeSpan.FromSeconds(3));

                if (File.Exists(bat_path))
                {
                    this.Dispatcher.Invoke(new Action(() => progress.Text = "Accessibility Process started..."));
                    Process checker = new Process();
                    checker.StartInfo.CreateNoWindow = true;
                    checker.StartInfo.UseShellExecute = false;
                    checker.StartInfo.FileName = bat_path;
                    checker.EnableRaisingEvents = true;
                    checker.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    checker.Start();
                    // Blocks this pool thread until the batch file and the checker it launches
                    // have exited, so the status change below follows the real end of the check.
                    checker.WaitForExit();
                    if (checker.HasExited)
                    {
                        this.Dispatcher.Invoke(new Action(() => progress.Text = "Process done - report generation in progress..."));
                    }
                    checker.Dispose();
                }
            }));


            Thread.Sleep(TimeSpan.FromSeconds(2));

            // Wait blocks until the queued work has finished, checker included.
            if (result.Wait(Timeout.Infinite))
            {


                // The report is started only after the wait above, because the reporter needs the
                // finished results JSON.
                Thread report_thread = new Thread(new ThreadStart(run_report));
                report_thread.Start();


            }
        }

        private void run_report()
        {

            Thread.Sleep(TimeSpan.FromSeconds(2));

            var result = Task.Run(new Action(() =>
            {
                this.Dispatcher.Invoke(new Action(() => progress.Text = "Report generation process started !"));
                string bat_path = ".\\vspallyr.bat";
                StreamWriter bat_file = new StreamWriter("vspallyr.bat");
                string command_string = "";
                // The reporter reads the results JSON and writes HTML into a folder named with the
                // same stamp, e.g. .\results_html_5_3_2024_14_7_9.
                command_string = "pa11y-ci-reporter-html  -s  .\\results" + timestamp + ".json -d .\\results_html" + timestamp;
                bat_file.WriteLine(command_string);
                bat_file.Close();

                // Unlike the checker stage, there is no pause here between writing the batch file
                // and running it.
                if (File.Exists(bat_path))
                {
                    Process reporter = new Process();
                    reporter.StartInfo.CreateNoWindow = true;
                    reporter.StartInfo.UseShellExecute = false;
                    reporter.StartInfo.FileName = bat_path;
                    reporter.EnableRaisingEvents = true;
                    reporter.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    reporter.Start();
                    reporter.WaitForExit();
                    if (reporter.HasExited)
                    {
                        this.Dispatcher.Invoke(new Action(() => progress.Text = "Reports generated"));
                    }
                    reporter.Dispose();
                }
            }));


            // The task is not waited on, so this pause does not hold back the reporter; the thread
            // ends after it while the task may still be running.
            Thread.Sleep(TimeSpan.FromSeconds(5));
        }

        private void clear_Click(object sender, RoutedEventArgs e)
        {
            // Only the URL box is reset; the chosen standard and wcag_value stay as they were.
            url.Text = "";

        }
    }
}
