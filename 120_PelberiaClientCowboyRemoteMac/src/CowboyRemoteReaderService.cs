/*
 * Launches a helper executable and relays each line it writes to standard output as a
 * ButtonPressed event. The constructor kills any running process with the helper's name, resolves
 * the executable path and configures the process. RunMonitor must then be called once to start it,
 * and Dispose kills and releases it.
 */
using System.IO;
using System.Diagnostics;
using System.Reflection;

namespace Pelberia.Client.CowboyRemote.Mac
{
    public class CowboyRemoteReaderService : ICowboyRemoteReaderService
    {
        private Process _proc;

        public event DataReceivedEventHandler ButtonPressed;

        private const string RemoteProcessName = "SynergyRemoteControl";
        private readonly string _synergyRemotePath;

        public CowboyRemoteReaderService()
        {
            KillExistingProcess();
            // The path goes two directory levels up from the entry assembly: /A/B/app.exe gives
            // /A/Resources/SynergyRemoteControl.
            _synergyRemotePath = Path.Combine(
                Path.GetDirectoryName(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location)),
                "Resources",
                RemoteProcessName
            );
            SetupProcess();
        }

        public void RunMonitor()
        {
            _proc.Start();
            // These asynchronous reads need the redirection set in SetupProcess. Standard error is
            // drained with no handler, so its lines are discarded.
            _proc.BeginOutputReadLine();
            _proc.BeginErrorReadLine();
        }

        private void StopMonitor()
        {
            try
            {
                // A Kill failure, such as the process having already exited, is ignored so that
                // disposal still runs.
                _proc.Kill();
            }
            catch
            {
                // ignored
            }
            finally
            {
                _proc.Dispose();
            }
        }
        
        private void KillExistingProcess()
        {
            foreach (Process exists in Process.GetProcessesByName(RemoteProcessName))
                exists.Kill();
        }

        private void SetupProcess()
        {
            _proc = new Process();
            _proc.OutputDataReceived += RemoteOutputReceived;
            _proc.StartInfo = new ProcessStartInfo
            {
                FileName = _synergyRemotePath
            };

            // The helper receives this process's id as its only argument.
            _proc.StartInfo.Arguments = 
                $"{Process.GetCurrentProcess().Id}";

            _proc.StartInfo.UseShellExecute = false;
            _proc.StartInfo.RedirectStandardOutput = true;
            _proc.EnableRaisingEvents = true;
            _proc.StartInfo.RedirectStandardInput = true;
            _proc.StartInfo.RedirectStandardError = true;
        }

        private void RemoteOutputReceived(object sender, DataReceivedEventArgs e)
        {
            ButtonPressed?.Invoke(sender, e);
        }

        public void Dispose()
        {
            StopMonitor();
        }
    }
}
