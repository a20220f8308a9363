/*
 * Registers the executable with Windows as an automatically starting service that runs under the
 * LocalSystem account, named BriteZaService, when an installer tool runs this class.
 */
using System.ComponentModel;
using System.Configuration.Install;

namespace Suite.Device.BriteZa.WindowsService {

    /// <summary>
    /// RunInstaller(true) is what lets installation tools find and run this installer; without it
    /// the service is never registered.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer {

        private IContainer components = null;
        private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller1;
        private System.ServiceProcess.ServiceInstaller serviceInstaller1;

        public ProjectInstaller() {
            this.InitializeComponent();
        }

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // The disposing check skips managed cleanup when called from a finalizer.
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();
            // 
            // serviceProcessInstaller1
            // 
            this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            // 
            // serviceInstaller1
            // 
            this.serviceInstaller1.Description = "BriteZa Windows Service";
            this.serviceInstaller1.DisplayName = "Cyveto BriteZa";
            this.serviceInstaller1.ServiceName = "BriteZaService";
            this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller1,
            this.serviceInstaller1});

        }
        #endregion
    }
}
