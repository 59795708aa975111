/*
 * Setup window that starts the install on a button click and reflects the manager's events.
 * Progress lines are appended to the text box, success closes the form, and the end of any run
 * re-enables the button. Every handler goes through Run because the events arrive on a worker
 * thread.
 */
using System.Windows.Forms;

namespace NorraRen.SMM.Connector.Apps.SetupApp
{
    public partial class MainForm : Form
    {
        private ApplicationInstallManager InstallManager { get; set; }

        private CancellationTokenSource cancellationTokenSource = new();
        public MainForm()
        {
            this.InstallManager = new(cancellationTokenSource.Token);
            this.InstallManager.OnUpdateProgress += InstallManager_OnUpdateProgress;
            this.InstallManager.OnUpdateCompleted += InstallManager_OnUpdateCompleted;
            this.InstallManager.OnUpdateFinished += InstallManager_OnUpdateFinished;
            this.InitializeComponent();
        }

        private void InstallManager_OnUpdateFinished()
        {
            this.Run(() =>
            {
                this.button1.Enabled = true;
            });
        }

        private void InstallManager_OnUpdateCompleted()
        {
            this.cancellationTokenSource.Cancel();
            this.Run(() =>
            {
                this.Close();
            });
        }

        private void InstallManager_OnUpdateProgress(string message)
        {
            this.Run(() =>
            {
                // Appending to Text rewrites the whole contents each time, and each message gets
                // its own line.
                this.textBox1.Text += message + Environment.NewLine;
            });
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.textBox1.Text = "";
            // Stays disabled until OnUpdateFinished fires, so a second install cannot start from
            // this button while one is running.
            this.button1.Enabled = false;
            this.InstallManager.Start();
        }
    }
}
