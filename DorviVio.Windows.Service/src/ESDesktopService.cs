/*
 * Windows service that exposes ShadowCopyService through a WcfNetPipeHost while it runs. Starting
 * opens the host endpoint and stopping closes it. Both steps log and swallow exceptions, so a
 * failed start still leaves the service running with a null host. Start is a public entry for
 * console mode, because OnStart is protected.
 */
using GalsaRio.Common.Wpf.Wcf;
using PostSharp.Patterns.Diagnostics;
using System.ComponentModel;
using System.ServiceProcess;

namespace DorviVio.Windows.Service
{
    public class ESDesktopService : ServiceBase
    {
        private static NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        private WcfNetPipeHost shadowCopyServiceHost;
        private IContainer components;

        public ESDesktopService()
        {
            InitializeComponent();
        }

        public void Start(string[] args)
        {
            OnStart(args);
        }

        [Log]
        protected override void OnStart(string[] args)
        {
            InitHostEndpoint();
        }

        [Log]
        protected override void OnStop()
        {
            CloseHostEndpoint();
        }

        [Log]
        private void InitHostEndpoint()
        {
            try
            {
                // Hosts ShadowCopyService as the implementation of the IShadowCopyService
                // contract.
                shadowCopyServiceHost = new WcfNetPipeHost(typeof(ShadowCopyService), typeof(DorviVio.Windows.Sync.Delta.Wcf.IShadowCopyService), "DorviVio.Windows.Desktop.ShadowCopyService");
                shadowCopyServiceHost.InitHostEndpoint();
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex);
                // Clearing the host makes CloseHostEndpoint skip it later.
                shadowCopyServiceHost = null;
            }
        }

        [Log]
        private void CloseHostEndpoint()
        {
            try
            {
                if (shadowCopyServiceHost != null)
                {
                    shadowCopyServiceHost.CloseHostEndpoint();
                }
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex);
                shadowCopyServiceHost = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// ServiceBase.Run uses this name to identify the service.
        /// </summary>
        private void InitializeComponent()
        {
            ServiceName = "DorviVio Desktop Service";
        }
    }
}
