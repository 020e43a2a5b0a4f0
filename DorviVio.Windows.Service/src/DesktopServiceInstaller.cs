/*
 * Installer class that install tooling finds through RunInstaller(true); it only creates a
 * component container and disposes of it with the installer.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace DorviVio.Windows.Service
{
    [RunInstaller(true)]
    public class DesktopServiceInstaller : Installer
    {
        private IContainer components;

        public DesktopServiceInstaller()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            // Managed resources are released only on an explicit Dispose, not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
