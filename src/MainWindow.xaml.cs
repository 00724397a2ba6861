using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using System.Diagnostics;
using System.Threading;

using System.Windows.Threading;


namespace Demo_ATThread
{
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
        /// Fixed list of standard names shown in the combo box; each value is passed unchanged as
        /// the checker's standard setting.
        /// </summary>
        public List<WCAG> mywcag = new List<WCAG>();
        public string wcag_value = "";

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
            wcagcbbox.ItemsSource = mywcag;
            
        }

        // fetching value of Combo Box

        private void wcagcbbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox senderAsComboBox = sender as ComboBox;
            // The container is null if the dropdown has not generated its items yet; the handler
            // then returns without updating wcag_value.
            var entry = senderAsComboBox.ItemContainerGenerator.ContainerFromItem(senderAsComboBox.SelectedItem) as ComboBoxItem;

            //The textblock is called wcagitem, but it lives inside the item template. FindVisualChildByName is a helper method that allows us to find it:
            if (entry == null)
                return;

            var textBox = FindVisualChildByName<TextBlock>(entry, "wcagitem");
            // The displayed text equals the item's wcag_guideline, so this reads the same value as
            // the bound WCAG object.
            wcag_value = textBox.Text;
            progress.Text = "WCAG selected...";
        }

        /// <summary>
        /// Depth-first search through the visual tree; returns the first element with a matching
        /// Name, or null if none matches or the match is not of type T.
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
            var timenow_string = DateTime.Now;
            string day_string = timenow_string.Day.ToString();
            string month_string = timenow_string.Month.ToString();
            string year_string = timenow_string.Year.ToString();
            string hour_string = timenow_string.Hour.ToString();
            string minutes_string = timenow_string.Minute.ToString();

            // Minute resolution only: two submits within the same minute produce the same
            // timestamp and overwrite each other's results, e.g. 5 March 2024 14:07 gives
            // "_5_3_2024_14_7".
            timestamp = "_" + day_string + "_" + month_string + "_" + year_string + "_" + hour_string + "_" + minutes_string;

            // Creating config file with URL name

            string config_string = "";
            // The URL and standard are concatenated into JSON without escaping, so a quote or
            // backslash in the entered URL produces invalid configuration. An unselected standard
            // leaves "standard" empty.
            config_string = "{\"defaults\": " + "{\"hideElements\": \"#carbonads\","
                                                                   + "\"standard\":\"" + wcag_value + "\"" + "}," +
                                                                   "\"urls\": [\"" + url.Text + "\"]}";

            // Relative path: the config and batch files are written to the process's current
            // working directory, which the batch command also references.
            StreamWriter config = new StreamWriter("vspally.pallyci");
            config.WriteLine(config_string);
            config.Close();

            // creating thread

            Thread accessibility_thread = new Thread(new ThreadStart(run_accessibility));
            accessibility_thread.Start();
        }

        // function to run the accessibility checker in a separate thread without freezing
        //  the Main Window and showing the progress

        private void run_accessibility()
        {
            Thread.Sleep(TimeSpan.FromSeconds(2));

            // BeginInvoke queues this work on the UI thread, so writing the batch file, the
            // three-second sleep and the checker's whole run block the window meanwhile.
            var result = this.Dispatcher.BeginInvoke(new Action(() =>
            {
                progress.Text = "Accessibility check process started !";
                string bat_path = ".\\vspally.bat";
                StreamWriter bat_file = new StreamWriter("vspally.bat");
                string command_string = "";
                // The checker's JSON output is redirected into a file named with the click-time
                // timestamp; run_report reads the same name, so both must use the same timestamp
                // value.
                command_string = "pa11y-ci  --config .\\vspally.pallyci  -j  > results" + timestamp + ".json";
                bat_file.WriteLine(command_string);
                bat_file.Close();

                Thread.Sleep(TimeSpan.FromSeconds(3));

                if (File.Exists(bat_path))
                {
                    progress.Text = "Accessibility Process started...";
                    Process checker = new Process();
                    checker.StartInfo.CreateNoWindow = true;
                    checker.StartInfo.UseShellExecute = false;
                    checker.StartInfo.FileName = bat_path;
                    checker.EnableRaisingEvents = true;
                    checker.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    checker.Start();
                    checker.WaitForExit();
                    if (checker.HasExited)
                    {
                        progress.Text = "Process done - report generation in progress...";
                    }
                }
            }));


            Thread.Sleep(TimeSpan.FromSeconds(2));

            // Wait blocks until the UI thread has finished the queued work, checker included.
            if (result.Wait() == DispatcherOperationStatus.Completed)
            {


                Thread report_thread = new Thread(new ThreadStart(run_report));
                report_thread.Start();


            }
        }

        private void run_report()
        {

            Thread.Sleep(TimeSpan.FromSeconds(2));

            var result = this.Dispatcher.BeginInvoke(new Action(() =>
            {
                progress.Text = "Report generation process started !";
                string bat_path = ".\\vspallyr.bat";
                StreamWriter bat_file = new StreamWriter("vspallyr.bat");
                string command_string = "";
                // Reads the results file written by the checker run and writes the HTML report
                // into a folder with the same timestamp suffix.
                command_string = "pa11y-ci-reporter-html  -s  .\\results" + timestamp + ".json -d .\\results_html" + timestamp;
                bat_file.WriteLine(command_string);
                bat_file.Close();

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
                        progress.Text = "Reports generated";
                    }
                }
            }));


            Thread.Sleep(TimeSpan.FromSeconds(5));
        }

        private void clear_Click(object sender, RoutedEventArgs e)
        {
            url.Text = "";

        }
    }
}
